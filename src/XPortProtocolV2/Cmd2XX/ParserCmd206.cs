/*
 * Decodes the reply payload for command 206 into timer records 6 to 9, using the same eight-byte
 * layout and conversions that command 203 uses for timers 1 to 5. Parse hands the payload to
 * SetData and then calls Next1 once per field, so the statement order is the byte layout, 32 bytes
 * in all. Each timer produces a raw state, an on/off flag, start and stop times, and a calendar
 * date. Nothing is read below protocol version 0x12, and the keys collect in the inherited Result
 * map.
 */
using System.Collections.Generic;
namespace XPortProtocolV2.Cmd2XX {
    /// <summary>
    /// As an IReadCommand it gets no command byte, so the payload passed in must already belong to
    /// command 206.
    /// </summary>
    public class ParserCmd206: ParserBase, IReadCommand {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr) {
            SetData(arr);
            // Below 0x12 this block is skipped, and Parse returns Result without adding any timer
            // keys.
            if (protocolVersion >= 0x12) {
                // The raw state is kept as text and also decides Timer6Enabled.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer6State, Str);
                // States 1 and 2 mean "on". Zero and every other value mean "off".
                if ((Uint8 == 1) || (Uint8 == 2)) {
                    Result.Add(ProtocolPropertyNameEnum.Timer6Enabled, "on");
                }
                else {
                    Result.Add(ProtocolPropertyNameEnum.Timer6Enabled, "off");
                }
                // Hour and minute bytes are copied as decimal text with no range check.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer6StartHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer6StartMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer6StopHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer6StopMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer6Day, Str);
                // The month is zero-based, so a byte of 4 gives "5".
                Uint8 = Next1();
                Str = (Uint8 + 1).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer6Month, Str);
                // The year offset treats 100 as 2000, so a byte of 125 gives 125 - 100 + 2000 =
                // 2025.
                Uint8 = Next1();
                Str = (Uint8 - 100 + 2000).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer6Year, Str);

                // Timer 7 begins with the ninth byte read and repeats the same conversions.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer7State, Str);
                if ((Uint8 == 1) || (Uint8 == 2)) {
                    Result.Add(ProtocolPropertyNameEnum.Timer7Enabled, "on");
                }
                else {
                    Result.Add(ProtocolPropertyNameEnum.Timer7Enabled, "off");
                }
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer7StartHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer7StartMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer7StopHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer7StopMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer7Day, Str);
                Uint8 = Next1();
                Str = (Uint8 + 1).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer7Month, Str);
                Uint8 = Next1();
                Str = (Uint8 - 100 + 2000).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer7Year, Str);

                // Timer 8 begins with the seventeenth byte read.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer8State, Str);
                if ((Uint8 == 1) || (Uint8 == 2)) {
                    Result.Add(ProtocolPropertyNameEnum.Timer8Enabled, "on");
                }
                else {
                    Result.Add(ProtocolPropertyNameEnum.Timer8Enabled, "off");
                }
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer8StartHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer8StartMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer8StopHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer8StopMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer8Day, Str);
                Uint8 = Next1();
                Str = (Uint8 + 1).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer8Month, Str);
                Uint8 = Next1();
                Str = (Uint8 - 100 + 2000).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer8Year, Str);

                // Timer 9 begins with the twenty-fifth byte read and is the last record in this
                // payload.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer9State, Str);
                if ((Uint8 == 1) || (Uint8 == 2)) {
                    Result.Add(ProtocolPropertyNameEnum.Timer9Enabled, "on");
                }
                else {
                    Result.Add(ProtocolPropertyNameEnum.Timer9Enabled, "off");
                }
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer9StartHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer9StartMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer9StopHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer9StopMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer9Day, Str);
                Uint8 = Next1();
                Str = (Uint8 + 1).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer9Month, Str);
                Uint8 = Next1();
                Str = (Uint8 - 100 + 2000).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer9Year, Str);
            }
            // Every key is added with Dictionary.Add, so a key already present in Result when
            // Parse runs makes the call throw.
            return Result;
        }
    }
}
