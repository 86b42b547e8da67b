/*
 * Scans a byte buffer for log records and turns each valid one into a typed ControllerLogEntryV1.
 * A record is the start byte 201, a checksum, a length, a log id, a four-byte timestamp in
 * seconds, then length minus 8 payload bytes. The checksum is the sum, wrapped to a byte, of every
 * byte after it. SetData must come before HasMoreData or Parse. Parse returns the entries found so
 * far as soon as the buffer ends, even in the middle of a record.
 */
using System;
using System.Collections.Generic;

namespace XPortProtocolV2
{
    public class LogParser
    {
        private byte[] _data;
        /// <summary>
        /// Position of the next unread byte. SetData does not reset it, so a second buffer is read
        /// from the old position.
        /// </summary>
        private int _idx;

        public LogParser()
        {
            
        }
        public bool HasMoreData()
        {
            return (!(_data.Length == _idx));
        }
        /// <summary>
        /// At the end of the buffer it returns 0 and sets isEnd instead of throwing, so every
        /// caller checks isEnd before using the byte.
        /// </summary>
        public byte Next(ref bool isEnd)
        {
            isEnd = false;
            if (_data.Length == _idx)
            {
                isEnd = true;
                return 0;
            }
            else
            {
                return _data[_idx++];
            }
        }
        public void SetData(byte[] data)
        {
            _data = data;
        }

        public List<ControllerLogEntryV1> Parse()
        {
            var list = new List<ControllerLogEntryV1>();
            bool startFound = false;
            do
            {
                // While no start byte has been found, bytes are dropped one at a time until a 201
                // appears.
                if (!startFound)
                {
                    var end = false;
                    var data = Next(ref end);
                    if (end) return list;
                    if (data != 201)
                    {
                        continue;
                    }
                    startFound = true;
                }



                var end2 = false;
                var checksum = Next(ref end2);
                if (end2) return list;

                // The sum starts after the checksum byte, so it covers the length, log id,
                // timestamp and payload. Byte addition wraps, so 200 + 100 gives 44.
                byte sum = 0;

                var end3 = false;
                var length = Next(ref  end3);
                sum += length;
                if (end3) return list;

                var end4 = false;
                var logid = Next(ref  end4);
                sum += logid;
                if (end4) return list;

                var end5 = false;
                var syncron0 = Next(ref  end5);
                sum += syncron0;
                if (end5) return list;

                var end6 = false;
                var syncron1 = Next(ref  end6);
                sum += syncron1;
                if (end6) return list;

                var end7 = false;
                var syncron2 = Next(ref  end7);
                sum += syncron2;
                if (end7) return list;

                var end8 = false;
                var syncron3 = Next(ref  end8);
                sum += syncron3;
                if (end8) return list;

                // The four bytes are a signed count of seconds in platform byte order, added to
                // the base date below: 86400 gives one day after it.
                var spanTicks = TimeSpan.FromTicks(BitConverter.ToInt32(new[] { syncron0, syncron1, syncron2, syncron3 }, 0) * TimeSpan.TicksPerSecond);
                var timeSpanDate = new DateTime(1970, 01, 01);
                var syncron = timeSpanDate.Add(spanTicks);

                var arr = new List<byte>();

                // Length includes the 8 header bytes (start, checksum, length, id and four
                // timestamp bytes). Length 24 leaves 16 payload bytes, the size of a log id 0
                // record; a length under 8 leaves no payload.
                for (var i = 0; i < length - 8; i++)
                {
                    var end9 = false;
                    var nextData = Next(ref end9);
                    sum += nextData;
                    if (end9) return list;

                    arr.Add(nextData);
                }
                // Cleared whether or not the checksum matches, so the next pass hunts for a fresh
                // start byte instead of reading a header at once.
                startFound = false;
                // Log ids map to entry types: 0 environment, 1 state, 2 power-up, 3 error, 4
                // system mode and 5 the second environment layout. Records with a bad checksum or
                // any other id are skipped with no entry added.
                if ((sum == checksum))
                {
                    // Temp
                    if (logid == 0)
                    {
                        var entry = new EnvironmentControllerLogEntryV1
                        {
                            Syncron = syncron,
                            CheckSum = checksum,
                            Length = length,
                            LogId = logid,
                            Data = arr.ToArray(),
                        };
                        // Parse runs at once on the payload, so a payload shorter than the type's
                        // layout throws out of LogParser.Parse.
                        entry.Parse();
                        list.Add(entry);
                    }
                    // State
                    else if (logid == 1)
                    {
                        var entry = new StateControllerLogEntryV1
                        {
                            Syncron = syncron,
                            CheckSum = checksum,
                            Length = length,
                            LogId = logid,
                            Data = arr.ToArray(),
                        };
                        entry.Parse();
                        list.Add(entry);

                    }
                    // PowerUp
                    else if (logid == 2)
                    {
                        var entry = new PowerUpControllerLogEntryV1
                        {
                            Syncron = syncron,
                            CheckSum = checksum,
                            Length = length,
                            LogId = logid,
                            Data = arr.ToArray(),
                        };
                        entry.Parse();
                        list.Add(entry);
                    }
                    // Error
                    else if (logid == 3)
                    {
                        var entry = new ErrorControllerLogEntryV1
                        {
                            Syncron = syncron,
                            CheckSum = checksum,
                            Length = length,
                            LogId = logid,
                            Data = arr.ToArray(),
                        };
                        entry.Parse();
                        list.Add(entry);
                    }
                    // SysMode
                    else if (logid == 4)
                    {
                        var entry = new SysModeControllerLogEntryV1
                        {
                            Syncron = syncron,
                            CheckSum = checksum,
                            Length = length,
                            LogId = logid,
                            Data = arr.ToArray(),
                        };
                        entry.Parse();
                        list.Add(entry);

                    }
                    // Temp 2
                    else if (logid == 5)
                    {
                        var entry = new Environment2ControllerLogEntryV1
                        {
                            Syncron = syncron,
                            CheckSum = checksum,
                            Length = length,
                            LogId = logid,
                            Data = arr.ToArray(),
                        };
                        entry.Parse();
                        list.Add(entry);

                    }
                    

               }
                
                // The loop stops here only when a record finishes exactly at the end of the
                // buffer. Otherwise it goes on hunting, and Next's end flag ends it.
                if (_idx == _data.Length) break;
            }
            while (true);

            return list;
        }
    }

    /// <summary>
    /// Power-up records hold one two-byte signed boot count, shown as a whole number.
    /// </summary>
    public class PowerUpControllerLogEntryV1 : ControllerLogEntryV1
    {
        public string BootNumber { get; set; }
        public void Parse()
        {
            BootNumber = ParseAsTwoByteNumber();
            
        }
    }
}
