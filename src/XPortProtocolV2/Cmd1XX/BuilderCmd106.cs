/*
 * Turns a BuilderCmd106Dto into a 32-byte payload for timers 6 to 9, with eight bytes per timer.
 * The order within each timer is state, start hour, start minute, stop hour, stop minute, day,
 * month and year. Only month and year are rewritten; the other values go out unchanged.
 */
namespace XPortProtocolV2.Cmd1XX
{
    using System.Collections.Generic;

    /// <summary>Bygger kommando der benyttes til at sætte timer 6 til 9</summary>
    public class BuilderCmd106 : BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            // The cast throws InvalidCastException for any other DTO type.
            var typedDto = (BuilderCmd106Dto)dto;
            var bytes = new List<byte>();

            // Timer 6
            bytes.Add((byte)typedDto.Timer6State);
            bytes.Add(typedDto.Timer6StartHour);
            bytes.Add(typedDto.Timer6StartMinutes);
            bytes.Add(typedDto.Timer6StopHour);
            bytes.Add(typedDto.Timer6StopMinutes);
            bytes.Add(typedDto.Timer6Day);
            // Months go out zero-based, so 1 to 12 becomes 0 to 11. In the default unchecked
            // context a month of 0 wraps to 255.
            bytes.Add((byte)(typedDto.Timer6Month - 1));
            // The year is sent with 2000 counted as 100, so 2024 + 100 - 2000 = 124. Only 1900 to
            // 2155 fit in a byte; other years wrap. ParserCmd201 reverses this mapping when it
            // reads a year.
            bytes.Add((byte)(typedDto.Timer6Year + 100 - 2000));

            // Timer 7
            bytes.Add((byte)typedDto.Timer7State);
            bytes.Add(typedDto.Timer7StartHour);
            bytes.Add(typedDto.Timer7StartMinutes);
            bytes.Add(typedDto.Timer7StopHour);
            bytes.Add(typedDto.Timer7StopMinutes);
            bytes.Add(typedDto.Timer7Day);
            bytes.Add((byte)(typedDto.Timer7Month - 1));
            bytes.Add((byte)(typedDto.Timer7Year + 100 - 2000));

            // Timer 8
            bytes.Add((byte)typedDto.Timer8State);
            bytes.Add(typedDto.Timer8StartHour);
            bytes.Add(typedDto.Timer8StartMinutes);
            bytes.Add(typedDto.Timer8StopHour);
            bytes.Add(typedDto.Timer8StopMinutes);
            bytes.Add(typedDto.Timer8Day);
            bytes.Add((byte)(typedDto.Timer8Month - 1));
            bytes.Add((byte)(typedDto.Timer8Year + 100 - 2000));

            // Timer 9
            bytes.Add((byte)typedDto.Timer9State);
            bytes.Add(typedDto.Timer9StartHour);
            bytes.Add(typedDto.Timer9StartMinutes);
            bytes.Add(typedDto.Timer9StopHour);
            bytes.Add(typedDto.Timer9StopMinutes);
            bytes.Add(typedDto.Timer9Day);
            bytes.Add((byte)(typedDto.Timer9Month - 1));
            bytes.Add((byte)(typedDto.Timer9Year + 100 - 2000));

            return bytes.ToArray();
        }
    }
}
