using System.Collections.Generic;

namespace XPortProtocolV2
{
   public class Parser:IParse
    {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte cmd, byte[] arr)
        {
            IReadCommand iReadCommand = null;
            switch (cmd)
            {
                case 200:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd200();
                    break;
                case 201:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd201();
                    break;
                case 202:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd202();
                    break;
                case 203:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd203();
                    break;
                case 204:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd204();
                    break;
                case 205:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd205();
                    break;
                case 206:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd206();
                    break;
                case 207:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd207();
                    break;
                case 210:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd210();
                    break;
                case 211:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd211();
                    break;
                case 213:
                    iReadCommand = new XPortProtocolV2.Cmd2XX.ParserCmd213();
                    break;
                default:
                    break;
            }

            return iReadCommand.Parse(protocolVersion, arr);
           
        }
    }
}
