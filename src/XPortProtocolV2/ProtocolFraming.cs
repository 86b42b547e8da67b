/*
 * Wraps and unwraps frames laid out as start 0x02, command, length, payload, checksum, end 0x03.
 * The checksum is the byte-wrapped sum of command, length and payload. Encode builds one frame.
 * Decode collects incoming chunks in _buffer across calls and hands back at most one frame per
 * call. SetStream followed by DecodeStream walks one whole array and returns every good frame's
 * payload minus its first byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XPortProtocolV2
{
    public class ProtocolFraming
    {
        const byte START_OF_FRAME = 0x02;
        const byte END_OF_FRAME = 0x03;

        List<byte> _buffer;
        /// <summary>
        /// The five bytes around the payload: start, command, length, checksum and end.
        /// </summary>
        int AdditionalProtocolBytes
        {
            get { return 5; }
        }

        public ProtocolFraming()
        {
            _buffer = new List<byte>();
        }

        /// <summary>
        /// Example: command 0x65 with data 01 02 gives 02 65 02 01 02 6A 03. The length byte is
        /// data.Length cast to a byte, so 300 data bytes would be announced as 44.
        /// </summary>
        public byte[] Encode(byte command, byte[] data)
        {
            var ret = new List<byte>()
            {
                {START_OF_FRAME},
                {command},
                {(byte) data.Length}
            };

            ret.AddRange(data);
            var checkSum = (byte)(command + data.Length);
            for (var i = 0; i < data.Length; i++)
                checkSum += data[i];

            ret.Add(checkSum);
            ret.Add(END_OF_FRAME);
            return ret.ToArray();
        }
        private byte[] _stream;
        private int _idx;

        public void SetStream(byte[] stream)
        {
            _stream = stream;
            _idx = 0;
        }
        public byte Next()
        {
            return _stream[_idx++];
        }

        /// <summary>
        /// Bytes before a start byte are skipped. A frame whose end byte is not 0x03 is dropped and
        /// scanning goes on. A checksum mismatch returns false at once, with result holding the
        /// payloads found so far, not yet trimmed.
        /// </summary>
        public bool DecodeStream(out List<byte[]> result)
        {
            result = new List<byte[]>();
            while (_idx != _stream.Length)
            {
                var peekByte = Next();
                if (peekByte == START_OF_FRAME)
                {
                    var cmd = Next();
                    var len = Next();

                    var apl = new List<byte>();
                    for (var i = 0; i < len; i++)
                    {
                        apl.Add(Next());
                    }
                    var checksum = Next();

                    byte sum = 0;
                    sum += cmd;
                    sum += len;
                    for (var i = 0; i < len; i++)
                    {
                        sum += apl[i];
                    }

                    if (sum != checksum)
                    {
                        // checkSum error
                        return false;
                    }

                    var end = Next();
                    if (end == END_OF_FRAME)
                    {
                        result.Add(apl.ToArray());
                    }
                }

            }

            var result2 = new List<byte[]>();
            foreach (var x in result)
            {
                // Removes the first payload byte of each frame; an empty payload stays empty.
                result2.Add(x.Skip(1).ToArray());
            }
            result = result2;

            return true;
        }


        /// <summary>
        /// Returns cmd 255 and an empty apl whenever it returns false.
        /// </summary>
        public bool Decode(byte[] frameBytes, out byte cmd, out byte[] apl)
        {
            cmd = 255;
            apl = new byte[] { };

            _buffer.AddRange(frameBytes);

            //Vent til der ER 5 bytes i bufferen
            if (_buffer.Count >= AdditionalProtocolBytes)
            {
                //Whiles the stream short, or doesent start with 0x02, remove first byte
                while (_buffer.Count >= AdditionalProtocolBytes && _buffer[0] != START_OF_FRAME)
                {
                    _buffer.RemoveAt(0);
                    if (_buffer.Count < AdditionalProtocolBytes) return false;
                }

                if (_buffer[0] != START_OF_FRAME)
                    return false;

                byte aplLen = _buffer[0x02];

                if (_buffer.Count < (aplLen + AdditionalProtocolBytes)) return false;

                // An end byte that is not 0x03 drops only the start byte, so a later call resumes
                // the search one byte further on.
                if (_buffer[aplLen + 4] != END_OF_FRAME)
                {
                    // not a frame: look for the next start byte
                    _buffer.RemoveAt(0);
                    return false;
                }
                byte checkSum = _buffer[aplLen + 3];

                byte calculatedCheckSum = 0;
                // Sums buffer indexes 1 through aplLen + 2, which are the command, length and
                // payload.
                for (var i = 1; i <= (aplLen + 2); i++)
                    calculatedCheckSum += _buffer[i];

                if (calculatedCheckSum != checkSum)
                {
                    // a damaged frame: drop it
                    _buffer.RemoveRange(0, aplLen + AdditionalProtocolBytes);
                    return false;
                }

            }

            if (_buffer.Count >= AdditionalProtocolBytes)
            {
                cmd = _buffer[0x01];
                byte aplLen = _buffer[0x02];

                apl = _buffer.GetRange(0x03, aplLen).ToArray();

                // Only this frame is removed. Any further bytes wait in _buffer for the next call,
                // which can pass an empty array to drain them.
                _buffer.RemoveRange(0, aplLen + AdditionalProtocolBytes);

                return true;
            }

            return false;
        }

    }
}
