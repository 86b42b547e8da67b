/*
 * Internal per-command parser contract, implemented by each ParserCmd2XX class above.
 */
using System.Collections.Generic;
namespace XPortProtocolV2 {
    interface IReadCommand {
        Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr);
    }
}
