/*
 * Runs request/response exchanges with a device over one IOnDeviceSocket. Reads send a command id
 * with an empty payload through ProtocolFraming, decode the reply with FrameParser into a
 * dictionary keyed by ProtocolPropertyNameEnum, and retry up to four times. Writes encode a DTO
 * with FrameBuilder and succeed only when the device answers ACK. Log downloads first ask for a
 * byte count, then request the data in blocks of up to 1024 bytes and collect each block's frames.
 * Replies are matched to requests only by order on the shared socket, so exchanges on one instance
 * must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XPortProtocolV2;
using Cmd1XX = XPortProtocolV2.Cmd1XX;

namespace Shared
{
    public class SharedComFunc
    {
        /// <summary>
        /// A block is 16 frames of 64 data bytes, 1024 bytes in all; GetNumberOfBytesInBlock caps
        /// each download request at that size.
        /// </summary>
        private const int NUMBER_OF_BYTES_IN_FRAME = 64;
        private const int NUMBER_OF_FRAMES_IN_BLOCK = 16;

        private const int ERR_SOCKET = -1;
        private const int ERR_TIMEOUT = -2;

        /// <summary>
        /// Command ids that a device reply carries to accept or refuse a write; 6 and 21 are the
        /// ASCII ACK and NAK control codes.
        /// </summary>
        private const byte COM_RX_ACK = 6;
        private const byte COM_RX_NAK = 21;

        private readonly IOnDeviceSocket _onDeviceSocket;

        public SharedComFunc(IOnDeviceSocket onDeviceSocket)
        {
            _onDeviceSocket = onDeviceSocket;
        }

        /// <summary>
        /// Like the other public reads, this returns ReadWithRetry's dictionary, which on success
        /// holds the parsed values plus ProtocolFrameAckNak "ok". After four failed attempts or an
        /// exception, the result is an empty dictionary, so an empty result signals failure.
        /// </summary>
        public Dictionary<ProtocolPropertyNameEnum, string> TemperatureRead(byte protocolVersion)
        {
            try
            {
                return ReadWithRetry(protocolVersion, (byte)CommandIdEnum.ReadTemperature);
            }
            catch (Exception ex)
            {
            }

            return new Dictionary<ProtocolPropertyNameEnum, string>();
        }


        /// <summary>
        /// Like the other public writes, this returns true only when the device acknowledged the
        /// frame with ACK; any send, receive, framing or exception failure gives false.
        /// </summary>
        public bool TemperatureWrite(Cmd1XX.BuilderCmd100Dto dto)
        {
            try
            {
                return Write(dto);
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        public Dictionary<ProtocolPropertyNameEnum, string> SystemTimeRead(byte protocolVersion)
        {
            try
            {
                return ReadWithRetry(protocolVersion, (byte)CommandIdEnum.ReadSystemTime);
            }
            catch (Exception ex)
            {
            }

            return new Dictionary<ProtocolPropertyNameEnum, string>();
        }

        /// <summary>
        /// Calls Write without a try block; Write catches its own exceptions, so this behaves like
        /// the wrapped writes.
        /// </summary>
        public bool SystemTimeWrite(Cmd1XX.BuilderCmd101Dto dto)
        {
            return Write(dto);
        }

        /// <summary>
        /// Reads both timer commands and merges them into one dictionary that ends with a single
        /// status. That status is ProtocolFrameAckNak "success" if anything was read,
        /// ProtocolFrameError "empty result" if both reads came back empty, or ProtocolFrameError
        /// "Exception" if the merge threw.
        /// </summary>
        public Dictionary<ProtocolPropertyNameEnum, string> TimersRead(byte protocolVersion)
        {
            Dictionary<ProtocolPropertyNameEnum, string> timers = new Dictionary<ProtocolPropertyNameEnum, string>();
            try
            {
                Dictionary<ProtocolPropertyNameEnum, string> temp;
                temp = ReadWithRetry(protocolVersion, (byte)CommandIdEnum.ReadTimer1);
                // Each successful read carries its own ProtocolFrameAckNak "ok"; dropping it here
                // leaves the merged result with one status key, added below.
                foreach (var item in temp)
                {
                    if (item.Key != ProtocolPropertyNameEnum.ProtocolFrameAckNak)
                    {
                        timers.Add(item.Key, item.Value);
                    }
                }

                temp = ReadWithRetry(protocolVersion, (byte)CommandIdEnum.ReadTimer2);
                foreach (var item in temp)
                {
                    if (item.Key != ProtocolPropertyNameEnum.ProtocolFrameAckNak)
                    {
                        timers.Add(item.Key, item.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached, for example, when both replies hold the same key, because
                // Dictionary.Add throws on a duplicate. Values merged before the throw stay in the
                // result.
                timers.Add(ProtocolPropertyNameEnum.ProtocolFrameError, "Exception");
            }

            if (!timers.ContainsKey(ProtocolPropertyNameEnum.ProtocolFrameError))
            {
                if (timers.Count == 0)
                    timers.Add(ProtocolPropertyNameEnum.ProtocolFrameError, "empty result");
                else
                    timers.Add(ProtocolPropertyNameEnum.ProtocolFrameAckNak, "success");
            }
            return timers;
        }

        /// <summary>
        /// Both frames are always sent, even if the first is refused; the result is true only when
        /// both were acknowledged.
        /// </summary>
        public bool TimersWrite(Cmd1XX.BuilderCmd103Dto dto1, Cmd1XX.BuilderCmd106Dto dto2)
        {
            bool ok1 = Write(dto1);
            bool ok2 = Write(dto2);

            bool ok = true;
            if (!ok1) ok = false;
            if (!ok2) ok = false;

            return ok;
        }

        public Dictionary<ProtocolPropertyNameEnum, string> PasswordRead(byte protocolVersion)
        {
            try
            {
                return ReadWithRetry(protocolVersion, (byte)CommandIdEnum.ReadPassword);
            }
            catch (Exception ex)
            {
                return new Dictionary<ProtocolPropertyNameEnum, string>();
            }
        }

        public bool PasswordWrite(Cmd1XX.BuilderCmd104Dto dto)
        {
            try
            {
                return Write(dto);
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        public Dictionary<ProtocolPropertyNameEnum, string> ConfigurationRead(byte protocolVersion)
        {
            try
            {
                return ReadWithRetry(protocolVersion, (byte)CommandIdEnum.ReadConfiguration);
            }
            catch (Exception ex)
            {
                return new Dictionary<ProtocolPropertyNameEnum, string>();
            }
        }

        public bool ConfigurationWrite(Cmd1XX.BuilderCmd105Dto dto)
        {
            try
            {
                return Write(dto);
            }
            catch (Exception ex)
            {
            }

            return false;
        }
        public Dictionary<ProtocolPropertyNameEnum, string> StatusRead(byte protocolVersion)
        {
            try
            {
                return ReadWithRetry(protocolVersion, (byte)CommandIdEnum.ReadStatus);
            }
            catch (Exception ex)
            {
            }
            return new Dictionary<ProtocolPropertyNameEnum, string>();
        }

        public bool StatusWrite(Cmd1XX.BuilderCmd102Dto dto)
        {
            try
            {
                return Write(dto);
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        public Dictionary<ProtocolPropertyNameEnum, string> ModulesRead(byte protocolVersion)
        {
            try
            {
               return ReadWithRetry(protocolVersion, (byte)CommandIdEnum.ReadModules);
            }
            catch (Exception ex)
            {
            }
            return new Dictionary<ProtocolPropertyNameEnum, string>();
        }

        public bool DownloadControlWrite(Cmd1XX.BuilderCmd107Dto dto)
        {
            try
            {
                return Write(dto);
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        /// <summary>
        /// Takes no protocol version and passes 0 for this reply.
        /// </summary>
        public Dictionary<ProtocolPropertyNameEnum, string> InterfaceVersionRead()
        {
            try
            {
                return ReadWithRetry(0, (byte)CommandIdEnum.ReadInterfaceInfo);
            }
            catch (Exception ex)
            {
            }

            return new Dictionary<ProtocolPropertyNameEnum, string>();
        }

        public bool InterfaceVersionWrite(Cmd1XX.BuilderCmd111Dto dto)
        {
            try
            {
                return Write(dto);
            }
            catch (Exception ex)
            {
            }

            return false;
        }

        public Dictionary<ProtocolPropertyNameEnum, string> SensorLabelRead(byte protocolVersion)
        {
            try
            {
                return ReadWithRetry(protocolVersion, (byte)CommandIdEnum.ReadSensorLabel);
            }
            catch (Exception ex)
            {
            }
            return new Dictionary<ProtocolPropertyNameEnum, string>();
        }

        /// <summary>
        /// Calls Read until its result lacks ProtocolFrameError, at most four times. Trace: with
        /// errors on attempts 1 and 2 and success on attempt 3, the third dictionary is returned.
        /// With errors on all four attempts, cnt reaches 4, which equals maxRetry, and an empty
        /// dictionary is returned rather than the last error result.
        /// </summary>
        private Dictionary<ProtocolPropertyNameEnum, string> ReadWithRetry(byte protocolVersion, byte command)
        {
            int maxRetry = 4;
            int cnt = 0;
            Dictionary<ProtocolPropertyNameEnum, string> retVal;
            do
            {
                retVal = Read(protocolVersion, command);

                if (retVal.ContainsKey(ProtocolPropertyNameEnum.ProtocolFrameError))
                {
                    cnt++;
                    if (maxRetry == cnt)
                    {
                        retVal = new Dictionary<ProtocolPropertyNameEnum, string>();
                        return retVal;
                    }
                }
            } while (retVal.ContainsKey(ProtocolPropertyNameEnum.ProtocolFrameError));

            return retVal;
        }

        /// <summary>
        /// One exchange: sends the command with no payload, reads one reply, unframes it and parses
        /// the payload for the given protocol version. The result carries ProtocolFrameError "nack"
        /// when unframing fails and ProtocolFrameError "not-ok" when anything throws. Otherwise it
        /// holds the parsed values plus ProtocolFrameAckNak "ok".
        /// </summary>
        private Dictionary<ProtocolPropertyNameEnum, string> Read(byte protocolVersion, byte command)
        {
            Dictionary<ProtocolPropertyNameEnum, string> retVal = new Dictionary<ProtocolPropertyNameEnum, string>();

            bool skip = false;
            try
            {
                ProtocolFraming framing = new ProtocolFraming();
                byte[] frame = framing.Encode(command, new byte[] { });

                _onDeviceSocket.Send(frame);

                byte[] rxBuffer = new byte[1024];
                // Only one Receive call is made, so the whole reply must arrive in a single read
                // of at most 1024 bytes.
                int ret = _onDeviceSocket.Receive(rxBuffer);
                // If Receive reported -1, allocating a negative-length array throws, and the catch
                // below turns that into the "not-ok" error.
                byte[] result = new byte[ret];
                Array.Copy(rxBuffer, result, ret);

                byte comRx;
                byte[] data;
                // Returns before the status step below, so this error result has no
                // ProtocolFrameAckNak entry.
                if (!framing.Decode(result, out comRx, out data))
                {
                    retVal.Add(ProtocolPropertyNameEnum.ProtocolFrameError, "nack");
                    return retVal;
                }

                IFrameParser parser = new FrameParser();
                retVal = parser.Decode(protocolVersion, comRx, data);
            }
            catch (Exception ex)
            {
                skip = true;
            }

            // When an exception was caught, retVal is still the empty dictionary created above,
            // because the parser's result is assigned only as the last step of the try block.
            if (skip)
            {
                retVal.Add(ProtocolPropertyNameEnum.ProtocolFrameError, "not-ok");
            }
            else
            {
                retVal.Add(ProtocolPropertyNameEnum.ProtocolFrameAckNak, "ok");
            }

            return retVal;
        }

        /// <summary>
        /// Calls Write until it succeeds, giving up with false after four refused or failed
        /// attempts.
        /// </summary>
        private bool WriteWithRetry(BuilderCmdBaseDto dto)
        {
            int maxRetry = 4;
            int cnt = 0;
            bool isWriteOk = false;
            do
            {

                isWriteOk = Write(dto);

                if (!isWriteOk)
                {
                    cnt++;
                    if (maxRetry == cnt)
                    {
                        return false;
                    }
                }
            } while (!isWriteOk);

            return isWriteOk;
        }

        /// <summary>
        /// Encodes the DTO's payload with FrameBuilder, frames it under the DTO's command id, sends
        /// it and reads a short reply. Returns true only when the reply unframes and its command id
        /// is ACK. A socket error, an undecodable reply, NAK, any other id or an exception gives
        /// false.
        /// </summary>
        private bool Write(BuilderCmdBaseDto dto)
        {
            bool ok = false;
            try
            {
                IFrameBuilder builder = new FrameBuilder();
                byte[] data = builder.Encode(dto);

                ProtocolFraming framing = new ProtocolFraming();
                byte[] frame = framing.Encode((byte)dto.Command, data);

                _onDeviceSocket.Send(frame);

                // The acknowledgement is expected in one Receive of at most 5 bytes.
                byte[] rxBuffer = new byte[5];
                int ret = _onDeviceSocket.Receive(rxBuffer);
                if (ret == ERR_SOCKET)
                {
                    return false;
                }

                byte[] result = new byte[ret];
                Array.Copy(rxBuffer, result, ret);

                byte comRx;
                byte[] dataRx;

                if (!framing.Decode(result, out comRx, out dataRx))
                {
                    return false;
                }

                ok = false;

                // Any reply id other than ACK leaves ok false, NAK included.
                if (comRx == COM_RX_ACK)
                {
                    ok = true;
                }
                else if (comRx == COM_RX_NAK)
                {
                    ok = false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return ok;
        }

        #region DownloadTestLog

        /// <summary>
        /// Asks the device for the test log size, then downloads the log block by block into
        /// frames. On false, either the size query failed and frames is untouched, or a block
        /// failed and frames holds the blocks received before it. On true, frames holds every
        /// block's decoded frames in order.
        /// </summary>
        public bool DownloadTestLogData(ref List<byte[]> frames)
        {
            int numberOfBytesToRead = 0;
            int numberOfBytesDownloaded = 0;

            int numberOfBytesToDownload;
            if (!DownloadTestInfo(out numberOfBytesToDownload))
            {
                return false;
            }

            frames = new List<byte[]>();
            if (!DownloadTestLog(numberOfBytesToDownload, out frames,
                    ref numberOfBytesToRead, ref numberOfBytesDownloaded))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the size from the ReadService reply. The whole payload is reversed before its
        /// first two bytes are read. On a little-endian host, a 2-byte payload {0x01, 0x00}
        /// therefore gives 0x0100, which is 256: the first byte is the high one.
        /// </summary>
        private bool DownloadTestInfo(out int wNumberOfBytesToDownload)
        {
            wNumberOfBytesToDownload = 0;
            ProtocolFraming framing = new ProtocolFraming();
            byte[] frame = framing.Encode((byte)CommandIdEnum.ReadService, new byte[] { });
            _onDeviceSocket.Send(frame);

            // The size reply is read in one Receive of at most 7 bytes.
            byte[] rxBuffer = new byte[7];
            int ret = _onDeviceSocket.Receive(rxBuffer);
            if (ret == ERR_SOCKET)
            {
                return false;
            }

            byte[] result = new byte[ret];
            Array.Copy(rxBuffer, result, ret);

            byte comRx;
            byte[] data;
            if (!framing.Decode(result, out comRx, out data))
            {
                return false;
            }

            Array.Reverse(data);
            UInt16 wTemp = BitConverter.ToUInt16(data, 0);
            wNumberOfBytesToDownload = wTemp;

            return true;
        }

        /// <summary>
        /// Loops until the downloaded count equals the requested size, each pass asking for the
        /// remainder capped at one block. Trace for 2500 bytes: the passes ask for 1024, 1024 and
        /// 452 bytes, and the count reaches 2500 after the third pass if each block's frames total
        /// what was asked.
        /// </summary>
        private bool DownloadTestLog(int numberOfBytesToDownload, out List<byte[]> frames,
            ref int numberOfBytesToRead, ref int numberOfBytesDownloaded)
        {
            frames = new List<byte[]>();
            do
            {
                numberOfBytesToRead = numberOfBytesToDownload - numberOfBytesDownloaded;
                if (numberOfBytesToRead > GetNumberOfBytesInBlock())
                {
                    numberOfBytesToRead = GetNumberOfBytesInBlock();
                }


                if (!SendRequestForTestLog())
                {
                    return false;
                }

                List<byte[]> retFrames;
                if (!ReadSerialStream(out retFrames, ref numberOfBytesToRead))
                {
                    return false;
                }
                // This counts the lengths of the frames that DecodeStream returned, not the raw
                // bytes read, which ReadSerialStream sized with 6 extra bytes per frame.
                int numberOfBytes = 0;
                foreach (byte[] item in retFrames)
                {
                    numberOfBytes += item.Length;
                }

                numberOfBytesDownloaded += numberOfBytes;

                frames.AddRange(retFrames);

            } while (numberOfBytesDownloaded != numberOfBytesToDownload);

            return true;
        }

        /// <summary>
        /// Sends the block request for the test log: a frame with the ReadInterfaceInfo command id
        /// and no payload. It returns true whatever Send reports, leaving error detection to the
        /// read that follows.
        /// </summary>
        private bool SendRequestForTestLog()
        {
            ProtocolFraming framing = new ProtocolFraming();
            byte[] frame = framing.Encode((byte)CommandIdEnum.ReadInterfaceInfo, new byte[] { });
            _onDeviceSocket.Send(frame);

            return true;
        }
        #endregion

        #region DownloadLog
        /// <summary>
        /// Same flow as DownloadTestLogData, but with the ReadDownloadInfo size query and
        /// DownloadLogData block requests. It also calls progress with the percentage done after
        /// each block, so progress must not be null.
        /// </summary>
        public bool DownloadLogData(ref List<byte[]> frames, Action<int> progress)
        {
            int numberOfBytesToRead = 0;
            int numberOfBytesDownloaded = 0;

            int numberOfBytesToDownload;
            if (!DownloadInfo(out numberOfBytesToDownload))
            {
                return false;
            }

            frames = new List<byte[]>();
            if (!DownloadLog(numberOfBytesToDownload, out frames,
                    ref numberOfBytesToRead, ref numberOfBytesDownloaded, progress))
            {
                return false;
            }

            return true;
        }

        private bool DownloadInfo(out int wNumberOfBytesToDownload)
        {
            wNumberOfBytesToDownload = 0;
            ProtocolFraming framing = new ProtocolFraming();
            byte[] frame = framing.Encode((byte)CommandIdEnum.ReadDownloadInfo, new byte[] { });
            _onDeviceSocket.Send(frame);

            byte[] rxBuffer = new byte[7];
            int ret = _onDeviceSocket.Receive(rxBuffer);
            if (ret == ERR_SOCKET)
            {
                return false;
            }

            byte[] result = new byte[ret];
            Array.Copy(rxBuffer, result, ret);

            byte comRx;
            byte[] data;
            if (!framing.Decode(result, out comRx, out data))
            {
                return false;
            }

            // Unlike the test log size, this payload is not reversed, so on a little-endian host
            // {0x01, 0x00} reads as 1: the first byte is the low one.
            UInt16 wTemp = BitConverter.ToUInt16(data, 0);
            wNumberOfBytesToDownload = wTemp;

            return true;
        }

        private bool DownloadLog(int numberOfBytesToDownload, out List<byte[]> frames,
            ref int numberOfBytesToRead, ref int numberOfBytesDownloaded, Action<int> progress)
        {
            frames = new List<byte[]>();
            do
            {
                numberOfBytesToRead = numberOfBytesToDownload - numberOfBytesDownloaded;
                if (numberOfBytesToRead > GetNumberOfBytesInBlock())
                {
                    numberOfBytesToRead = GetNumberOfBytesInBlock();
                }


                if (!SendRequestForLog())
                {
                    return false;
                }

                List<byte[]> retFrames;
                if (!ReadSerialStream(out retFrames, ref numberOfBytesToRead))
                {
                    return false;
                }
                int numberOfBytes = 0;
                foreach (byte[] item in retFrames)
                {
                    numberOfBytes += item.Length;
                }

                numberOfBytesDownloaded += numberOfBytes;

                frames.AddRange(retFrames);

                // Truncated percentage of the total: for 1024 of 3000 bytes, 34.13 becomes 34, and
                // the final block reports 100.
                double percentDone = ((double)numberOfBytesDownloaded / numberOfBytesToDownload) * 100;

                progress((int)percentDone);

            } while (numberOfBytesDownloaded != numberOfBytesToDownload);

            return true;
        }

        /// <summary>
        /// Requests the next log block with the DownloadLogData command id and no payload; like the
        /// test-log request, it ignores Send's result.
        /// </summary>
        private bool SendRequestForLog()
        {
            ProtocolFraming framing = new ProtocolFraming();
            byte[] frame = framing.Encode((byte)CommandIdEnum.DownloadLogData, new byte[] { });
            _onDeviceSocket.Send(frame);

            return true;
        }
        #endregion

        #region Serial communication

        /// <summary>
        /// Reads one block's worth of raw stream and splits it into frames. Each frame of up to 64
        /// data bytes is counted as carrying 6 bytes of framing. So 452 data bytes span 8 frames
        /// and 500 bytes are read, and a full block of 1024 bytes spans 16 frames and reads 1120
        /// bytes.
        /// </summary>
        private bool ReadSerialStream(out List<byte[]> frames, ref int numberOfBytesToRead)
        {
            frames = new List<byte[]>();
            int numberOfFrames = (int)Math.Ceiling(numberOfBytesToRead / (double)NUMBER_OF_BYTES_IN_FRAME);
            // numberOfBytesToRead is passed by ref, so the caller's variable now holds this larger
            // raw count; both download loops recompute it at the top of each pass.
            numberOfBytesToRead += numberOfFrames * 6;

            byte[] rxBuffer;
            if (!Receive(numberOfBytesToRead, out rxBuffer))
            {
                return false;
            }

            ProtocolFraming framing = new ProtocolFraming();

            // A false from DecodeStream rejects the whole block, and no partial frames are
            // returned.
            framing.SetStream(rxBuffer);

            List<byte[]> retFrames;
            if (!framing.DecodeStream(out retFrames))
            {
                return false;
            }

            frames.AddRange(retFrames);

            return true;
        }

        /// <summary>
        /// Fills a buffer of exactly wNumberOfBytesToRead bytes, looping because one socket read
        /// may return fewer bytes than asked. On false, buffer is null.
        /// </summary>
        private bool Receive(int wNumberOfBytesToRead, out byte[] buffer)
        {
            buffer = null;

            byte[] rxBuffer = new byte[wNumberOfBytesToRead];
            int cnt = 0;
            do
            {
                // cnt is both the write offset and the running total. For example, when asking for
                // 1120 bytes, reads of 600 and 520 fill offsets 0-599 and then 600-1119, which
                // ends the loop.
                int ret = _onDeviceSocket.Receive(rxBuffer, cnt, wNumberOfBytesToRead - cnt);
                // 0 means the peer closed the connection and -1 means a socket error; either one
                // abandons the whole block.
                if (ret == 0 || ret == ERR_SOCKET)
                {
                    return false;
                }

                cnt += ret;

            } while (cnt != wNumberOfBytesToRead);
            buffer = rxBuffer;
            return true;
        }
        #endregion

        /// <summary>
        /// 64 times 16 gives 1024 bytes per download request.
        /// </summary>
        private int GetNumberOfBytesInBlock()
        {
            return NUMBER_OF_BYTES_IN_FRAME * NUMBER_OF_FRAMES_IN_BLOCK;
        }
    }
}
