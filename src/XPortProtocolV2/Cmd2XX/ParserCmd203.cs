/*
 * Decodes the reply payload for command 203 into five timer records, turning each byte into a text
 * value keyed by a ProtocolPropertyNameEnum member. Parse hands the payload to SetData before any
 * read, and then calls Next1 once per field, so the order of the statements is the byte layout:
 * eight bytes per timer, forty in all. Each record yields a raw state with a derived on/off flag,
 * a start and stop hour and minute, and a day, month and year that are shifted into calendar form.
 * Values accumulate in the inherited Result map, which Parse returns. Nothing is read unless the
 * protocol version is at least 0x12.
 */
using System.Collections.Generic;

namespace XPortProtocolV2.Cmd2XX {
    /// <summary>
    /// Implements IReadCommand, whose Parse takes no command byte, so the caller must pass only a
    /// payload that already belongs to command 203.
    /// </summary>
    public class ParserCmd203: ParserBase, IReadCommand {
        public Dictionary<ProtocolPropertyNameEnum, string> Parse(byte protocolVersion, byte[] arr) {
            SetData(arr);
            // Versions below 0x12 skip the whole block, and Parse then returns Result without
            // adding any timer keys. Version 0x12 itself and every higher version read all five
            // timers.
            if (protocolVersion >= 0x12) {
                // The state byte is stored verbatim, so 2 becomes "2", and it also decides the
                // Timer1Enabled flag that follows.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer1State, Str);
                // Only states 1 and 2 count as enabled. A state of 0, 3 or any other value maps to
                // "off".
                if ((Uint8 == 1) || (Uint8 == 2)) {
                    Result.Add(ProtocolPropertyNameEnum.Timer1Enabled, "on");
                }
                else {
                    Result.Add(ProtocolPropertyNameEnum.Timer1Enabled, "off");
                }
                // Hours and minutes pass through as plain decimal strings with no range check, so
                // a byte of 75 stays "75".
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer1StartHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer1StartMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer1StopHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer1StopMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer1Day, Str);
                Uint8 = Next1();
                // The month arrives zero-based: a byte of 0 gives "1" and a byte of 11 gives "12".
                Str = (Uint8 + 1).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer1Month, Str);
                Uint8 = Next1();
                // The year is stored as an offset where 100 means 2000. A byte of 124 gives 124 -
                // 100 + 2000 = 2024, and a byte of 99 gives 1999.
                Str = (Uint8 - 100 + 2000).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer1Year, Str);

                // Timer 2 repeats timer 1's eight-byte layout and conversions, beginning with the
                // ninth byte read.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer2State, Str);
                if ((Uint8 == 1) || (Uint8 == 2)) {
                    Result.Add(ProtocolPropertyNameEnum.Timer2Enabled, "on");
                }
                else {
                    Result.Add(ProtocolPropertyNameEnum.Timer2Enabled, "off");
                }
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer2StartHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer2StartMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer2StopHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer2StopMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer2Day, Str);
                Uint8 = Next1();
                Str = (Uint8 + 1).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer2Month, Str);
                Uint8 = Next1();
                Str = (Uint8 - 100 + 2000).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer2Year, Str);

                // Timer 3 begins with the seventeenth byte read and uses the same layout.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer3State, Str);
                if ((Uint8 == 1) || (Uint8 == 2)) {
                    Result.Add(ProtocolPropertyNameEnum.Timer3Enabled, "on");
                }
                else {
                    Result.Add(ProtocolPropertyNameEnum.Timer3Enabled, "off");
                }
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer3StartHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer3StartMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer3StopHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer3StopMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer3Day, Str);
                Uint8 = Next1();
                Str = (Uint8 + 1).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer3Month, Str);
                Uint8 = Next1();
                Str = (Uint8 - 100 + 2000).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer3Year, Str);

                // Timer 4 begins with the twenty-fifth byte read.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer4State, Str);
                if ((Uint8 == 1) || (Uint8 == 2)) {
                    Result.Add(ProtocolPropertyNameEnum.Timer4Enabled, "on");
                }
                else {
                    Result.Add(ProtocolPropertyNameEnum.Timer4Enabled, "off");
                }
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer4StartHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer4StartMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer4StopHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer4StopMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer4Day, Str);
                Uint8 = Next1();
                Str = (Uint8 + 1).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer4Month, Str);
                Uint8 = Next1();
                Str = (Uint8 - 100 + 2000).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer4Year, Str);

                // Timer 5 begins with the thirty-third byte read and closes the forty-byte block.
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer5State, Str);
                if ((Uint8 == 1) || (Uint8 == 2)) {
                    Result.Add(ProtocolPropertyNameEnum.Timer5Enabled, "on");
                }
                else {
                    Result.Add(ProtocolPropertyNameEnum.Timer5Enabled, "off");
                }
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer5StartHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer5StartMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer5StopHour, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer5StopMinutes, Str);
                Uint8 = Next1();
                Str = Uint8.ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer5Day, Str);
                Uint8 = Next1();
                Str = (Uint8 + 1).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer5Month, Str);
                Uint8 = Next1();
                Str = (Uint8 - 100 + 2000).ToString();
                Result.Add(ProtocolPropertyNameEnum.Timer5Year, Str);
            }
            // Every key is added through Dictionary.Add, which throws if Result already holds that
            // key when Parse runs.
            return Result;
        }
    }
}
