/*
 * Public contract that decodes a payload by protocol version and command byte.
 */
using System.Collections.Generic;
namespace XPortProtocolV2 {
    public interface IFrameParser {
        Dictionary<ProtocolPropertyNameEnum, string> Decode(byte protocolVersionEnum, byte cmd, byte[] arr);
    }
}
