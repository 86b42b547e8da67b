/*
 * Decodes the payload for command 204 as four fixed 12-byte password fields, 48 bytes in all, read
 * in order when the protocol version is at least 0x12.
 */
using System.Collections.Generic;
namespace XPortProtocolV2.Cmd2XX {
    public class ParserCmd204:ParserBase, IReadCommand {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr) {
            SetData(arr);
            if (protocolVersion >= 0x12) {
                BArr = NextX(12);
                // Each field is decoded with CodePage865. Every '*' becomes a space and trailing
                // spaces are trimmed, so "abc*********" yields "abc" and "a*b" yields "a b".
                Str = CodePage865.Decode(BArr, 0, 12).Replace("*", " ").TrimEnd();
                Result.Add(ProtocolPropertyNameEnum.PasswordSysAdmin, Str);
                BArr = NextX(12);
                Str = CodePage865.Decode(BArr, 0, 12).Replace("*", " ").TrimEnd();
                Result.Add(ProtocolPropertyNameEnum.PasswordAdmin, Str);
                BArr = NextX(12);
                Str = CodePage865.Decode(BArr, 0, 12).Replace("*", " ").TrimEnd();
                Result.Add(ProtocolPropertyNameEnum.PasswordOrganist, Str);
                BArr = NextX(12);
                Str = CodePage865.Decode(BArr, 0, 12).Replace("*", " ").TrimEnd();
                Result.Add(ProtocolPropertyNameEnum.PasswordGæst, Str);
            }
            return Result;
        }
    }
}
