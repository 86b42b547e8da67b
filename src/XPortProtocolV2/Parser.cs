/*
 * Picks the Cmd2XX reader for a received command id and returns the name-to-value dictionary that
 * reader builds from the payload.
 */
using System.Collections.Generic;

namespace XPortProtocolV2
{
   public class Parser:IParse
    {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte cmd, byte[] arr)
        {
            // A new reader is created on each call, so no reader state carries over between
            // payloads.
            IReadCommand iReadCommand = null;
            // The byte is cast straight to CommandIdEnum. Any id without a case here, named or
            // not, falls to default and leaves iReadCommand null, so the Parse call below throws
            // NullReferenceException.
            switch ((CommandIdEnum)cmd)
            {
                case CommandIdEnum.ReadTemperature:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd200();
                    break;
                case CommandIdEnum.ReadSystemTime:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd201();
                    break;
                case CommandIdEnum.ReadStatus:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd202();
                    break;
                case CommandIdEnum.ReadTimer1:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd203();
                    break;
                case CommandIdEnum.ReadPassword:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd204();
                    break;
                case CommandIdEnum.ReadConfiguration:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd205();
                    break;
                case CommandIdEnum.ReadTimer2:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd206();
                    break;
                case CommandIdEnum.ReadModules:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd207();
                    break;
                case CommandIdEnum.ReadService:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd210();
                    break;
                case CommandIdEnum.ReadInterfaceInfo:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd211();
                    break;
                case CommandIdEnum.ReadSensorLabel:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd213();
                    break;
                default:
                    break;
            }

            // protocolVersion is passed through unchanged, leaving any per-version layout choice
            // to the reader.
            return iReadCommand.Parse(protocolVersion, arr);
           
        }
    }
}
