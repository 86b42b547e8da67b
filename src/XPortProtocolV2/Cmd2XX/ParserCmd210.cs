/*
 * Decodes the payload for command 210 into a one-byte log interval followed by a two-byte power-up
 * value, read only when the protocol version is at least 0x12.
 */
using System;
using System.Collections.Generic;

namespace XPortProtocolV2.Cmd2XX {
    public class ParserCmd210 : ParserBase, IReadCommand {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr) {
            SetData(arr);
            if (protocolVersion >= 0x12) {
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ServiceLogInterval, String.Format("{0:D2}", Uint8));
                BArr = NextX(2);
                // The power-up value is read in host byte order and padded to four digits.
                Uint16 = BitConverter.ToUInt16(BArr, 0);
                Result.Add(ProtocolPropertyNameEnum.ServicePowerUp, String.Format("{0:D4}", Uint16));
            }
            return Result;
        }
    }
}
