/*
 * Reads a single byte as the interface version for command 211. Unlike the other parsers, it reads
 * this byte at every protocol version.
 */
using System;
using System.Collections.Generic;

namespace XPortProtocolV2.Cmd2XX {
    public class ParserCmd211 : ParserBase, IReadCommand {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr) {
            SetData(arr);
            Uint8 = Next1();
            // The byte is padded to two digits, so 3 becomes "03".
            Result.Add(ProtocolPropertyNameEnum.InterfaceVersion, String.Format("{0:D2}", Uint8));

            return Result;
        }
    }
}
