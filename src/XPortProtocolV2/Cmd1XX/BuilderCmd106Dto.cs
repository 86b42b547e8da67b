/*
 * Holds the settings for timers 6 to 9, sent under the WriteTimer2 id that the constructor sets.
 * BuilderCmd106 reads every property and writes eight bytes per timer, in a fixed order. A
 * property added or removed here only reaches the payload once the builder reads it in the
 * matching position.
 */
namespace XPortProtocolV2.Cmd1XX
{
    using XPortProtocolV2;

    /// <summary>DTO til kommando 106: xpSetTimer2</summary>
    public class BuilderCmd106Dto : BuilderCmdBaseDto
    {
        /// <summary>TimerStates der benyttes</summary>
        public enum TimerStateEnum : byte
        {
            /// <summary>
            /// Byte-backed so the builder can cast a state straight to one payload byte: Clr is 0,
            /// Set is 1 and Active is 2.
            /// </summary>
            Clr = 0,
            Set = 1,
            Active = 2
        }

        /// <summary>Tidspunkt timer 6 skal starte</summary>
        public TimerStateEnum Timer6State { get; set; }

        public byte Timer6StartHour { get; set; }

        public byte Timer6StartMinutes { get; set; }

        public byte Timer6StopHour { get; set; }

        public byte Timer6StopMinutes { get; set; }

        /// <summary>
        /// The day goes out unchanged, and nothing here checks it against the month.
        /// </summary>
        public byte Timer6Day { get; set; }

        /// <summary>
        /// The month is expected as 1 to 12; the builder subtracts one before sending it.
        /// </summary>
        public byte Timer6Month { get; set; }

        /// <summary>
        /// The year is a full calendar year such as 2024, which the builder sends as 124. Only
        /// years from 1900 to 2155 fit.
        /// </summary>
        public int Timer6Year { get; set; }

        /// <summary>Tidspunkt timer 7 skal starte</summary>
        public TimerStateEnum Timer7State { get; set; }

        public byte Timer7StartHour { get; set; }

        public byte Timer7StartMinutes { get; set; }

        public byte Timer7StopHour { get; set; }

        public byte Timer7StopMinutes { get; set; }

        public byte Timer7Day { get; set; }

        public byte Timer7Month { get; set; }

        public int Timer7Year { get; set; }

        /// <summary>Tidspunkt timer 8 skal starte</summary>
        public TimerStateEnum Timer8State { get; set; }

        public byte Timer8StartHour { get; set; }

        public byte Timer8StartMinutes { get; set; }

        public byte Timer8StopHour { get; set; }

        public byte Timer8StopMinutes { get; set; }

        public byte Timer8Day { get; set; }

        public byte Timer8Month { get; set; }

        public int Timer8Year { get; set; }

        /// <summary>Tidspunkt timer 9 skal starte</summary>
        public TimerStateEnum Timer9State { get; set; }

        public byte Timer9StartHour { get; set; }

        public byte Timer9StartMinutes { get; set; }

        public byte Timer9StopHour { get; set; }

        public byte Timer9StopMinutes { get; set; }

        public byte Timer9Day { get; set; }

        public byte Timer9Month { get; set; }

        public int Timer9Year { get; set; }

        public BuilderCmd106Dto()
        {
            this.Command = CommandIdEnum.WriteTimer2;
        }
    }
}
