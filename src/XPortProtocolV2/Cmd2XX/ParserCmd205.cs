/*
 * Decodes the payload for command 205 into configuration settings when the protocol version is at
 * least 0x12. A 24-byte text field comes first and is followed by fifteen single-byte values, 39
 * bytes in all. Numeric settings become decimal strings. Flag bytes are mapped to fixed words,
 * with zero taking one word and any nonzero value the other.
 */
using System.Collections.Generic;
namespace XPortProtocolV2.Cmd2XX {
    public class ParserCmd205:ParserBase, IReadCommand {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr) {
            SetData(arr);
            if (protocolVersion >= 0x12) {
                // The text field consumes 24 bytes before the first single-byte setting, so the
                // heating time is read from the twenty-fifth byte.
                BArr = NextX(24);
                // As with the passwords, '*' becomes a space and trailing spaces are trimmed.
                Str = CodePage865.Decode(arr, 0, 24).Replace("*", " ").TrimEnd();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationKirkenavn, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationHeatingTime, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationBuffertime, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                // The four pulse-count values are raw decimal strings with no scaling.
                Result.Add(ProtocolPropertyNameEnum.ConfigurationPulseCountSize, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationPulseCountHigh, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationPulseCountLow1, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationPulseCountLow2, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationPulseCountPlanovn, Str);
                Uint8 = Next1();
                // Any nonzero byte reads as "yes", not only 1, so 1 and 255 both give "yes" and
                // only 0 gives "no".
                Str = (Uint8 != 0) ? "yes" : "no";
                Result.Add(ProtocolPropertyNameEnum.ConfigurationUseExternalCalendar, Str);
                Uint8 = Next1();
                Str = (Uint8 != 0) ? "yes" : "no";
                Result.Add(ProtocolPropertyNameEnum.ConfigurationVentilationEnabled, Str);
                Uint8 = Next1();
                // A nonzero byte selects "tårn" and zero selects "våbenhus". These are the only
                // two text values this key can take.
                Str = (Uint8 != 0) ? "tårn" : "våbenhus";
                Result.Add(ProtocolPropertyNameEnum.ConfigurationDisplaySelection, Str);
                Uint8 = Next1();
                // Zero yields "debug" and any other value yields "release".
                Str = (Uint8 != 0) ? "release" : "debug";
                Result.Add(ProtocolPropertyNameEnum.ConfigurationMode, Str);
                Uint8 = Next1();
                Str = (Uint8 != 0) ? "yes" : "no";
                Result.Add(ProtocolPropertyNameEnum.ConfigurationLogEnable, Str);
                // The wind speed limits and the log interval are raw byte values in decimal.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationMeanWindspeedLimit, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationCurrentWindspeedLimit, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.ConfigurationLogInterval, Str);
            }
            return Result;
        }
    }
}
