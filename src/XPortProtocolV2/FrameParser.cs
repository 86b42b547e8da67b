/*
 * Decodes a received payload by its command id: ids above 99 go to a new Parser, with
 * protocolVersion passed on. Lower ids yield only an Ack or Nack entry.
 */
using System.Collections.Generic;

namespace XPortProtocolV2
{
    public class FrameParser:IFrameParser
    {
        IParse _parser;
        public Dictionary<ProtocolPropertyNameEnum, string> Decode(byte protocolVersion, byte cmd, byte[] arr)
        {
            if(cmd > 99)
            {
                _parser = new Parser();
                return _parser.Parse(protocolVersion, cmd, arr);
            }
            else 
            {
                // Ids up to 99 other than Ack and Nack return an empty dictionary rather than
                // failing.
                var result = new Dictionary<ProtocolPropertyNameEnum, string>();
                
                if (cmd == (byte)CommandIdEnum.Ack)
                {
                    result.Add(ProtocolPropertyNameEnum.Ack, "ack");
                }
                else if (cmd == (byte)CommandIdEnum.Nack)
                {
                    result.Add(ProtocolPropertyNameEnum.Nack, "nack");
                }
                return result;
            }
        }
    }
}
