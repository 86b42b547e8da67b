/*
 * Contract that parses a payload into property strings, given its command byte.
 */
using System.Collections.Generic;
namespace XPortProtocolV2 {
    public interface IParse {
        Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte cmd, byte[] arr);
    }
}
