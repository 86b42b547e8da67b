/*
 * Decodes the payload for command 207 into type, version and revision data for three modules when
 * the protocol version is at least 0x12. Each group starts with a two-byte type followed by
 * single-byte fields. The controller group uses 8 bytes, the display group 6 and the sensor group
 * 5, which makes 19 in all. Types are zero-padded to four digits and the other fields to two.
 */
using System;
using System.Collections.Generic;
namespace XPortProtocolV2.Cmd2XX {
    public class ParserCmd207: ParserBase, IReadCommand {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr) {
            SetData(arr);
            if (protocolVersion >= 0x12) {
                BArr = NextX(2);
                // BitConverter.ToUInt16 follows the host's byte order. On a little-endian machine,
                // the bytes 0x34 0x12 give 0x1234, which is 4660 and is formatted as "4660".
                Uint16 = BitConverter.ToUInt16(BArr, 0);
                // The D4 format pads but never truncates, so 7 becomes "0007" and 12345 stays
                // "12345".
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerType, String.Format("{0:D4}", Uint16));
                Uint8 = Next1();
                // The D2 format turns 5 into "05", while 123 stays "123".
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerVersion, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerRevision, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerServices, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerBase, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerProtocolCtrlDisplay, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerProtocolCtrlXport, String.Format("{0:D2}", Uint8));
                BArr = NextX(2);
                Uint16 = BitConverter.ToUInt16(BArr, 0);
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerDisplayType, String.Format("{0:D4}", Uint16));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerDisplayVersion, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerDisplayRevision, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerDisplayServices, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerDisplayProtocolCtrlDisplay, String.Format("{0:D2}", Uint8));

                // The sensor group is the last one and has no protocol field, so it ends after
                // three single-byte values.
                BArr = NextX(2);
                Uint16 = BitConverter.ToUInt16(BArr, 0);
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerSensorType, String.Format("{0:D4}", Uint16));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerSensorVersion, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerSensorRevision, String.Format("{0:D2}", Uint8));
                Uint8 = Next1();
                Result.Add(ProtocolPropertyNameEnum.ModuleControllerSensorServices, String.Format("{0:D2}", Uint8));
            }
            return Result;
        }
    }
}
