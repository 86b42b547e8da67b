/*
 * Holds the settings for timers 1 to 5, sent under the WriteTimer1 command id that the constructor
 * sets. Each timer has the same eight values: a state, a start hour and minute, a stop hour and
 * minute, and a day, month and year. Every value is a byte except the year, which is an int
 * holding a full calendar year such as 2024. Its range is therefore wider than one byte.
 */
namespace XPortProtocolV2.Cmd1XX
{
    using XPortProtocolV2;

    /// <summary>DTO til kommando 103: xpSetTimer</summary>
    public class BuilderCmd103Dto : BuilderCmdBaseDto
    {
        /// <summary>TimerStates der benyttes</summary>
        public enum TimerStateEnum : byte
        {
            /// <summary>
            /// The underlying type is byte, so a state can be cast straight to one payload byte,
            /// with Clr as 0, Set as 1 and Active as 2.
            /// </summary>
            Clr = 0,
            Set = 1,
            Active = 2
        }

        /// <summary>Tidspunkt timer 1 skal starte</summary>
        public TimerStateEnum Timer1State { get; set; }

        /// <summary>
        /// Hours and minutes are plain bytes and nothing here checks their range, so any value from
        /// 0 to 255 is accepted.
        /// </summary>
        public byte Timer1StartHour { get; set; }

        public byte Timer1StartMinutes { get; set; }

        public byte Timer1StopHour { get; set; }

        public byte Timer1StopMinutes { get; set; }

        /// <summary>
        /// BuilderCmd106Dto has the same shape for day and month, and its builder sends a month of
        /// 1 to 12 as 0 to 11.
        /// </summary>
        public byte Timer1Day { get; set; }

        public byte Timer1Month { get; set; }

        public int Timer1Year { get; set; }

        /// <summary>Tidspunkt timer 2 skal starte</summary>
        public TimerStateEnum Timer2State { get; set; }

        public byte Timer2StartHour { get; set; }

        public byte Timer2StartMinutes { get; set; }

        public byte Timer2StopHour { get; set; }

        public byte Timer2StopMinutes { get; set; }

        public byte Timer2Day { get; set; }

        public byte Timer2Month { get; set; }

        public int Timer2Year { get; set; }

        /// <summary>Tidspunkt timer 3 skal starte</summary>
        public TimerStateEnum Timer3State { get; set; }

        public byte Timer3StartHour { get; set; }

        public byte Timer3StartMinutes { get; set; }

        public byte Timer3StopHour { get; set; }

        public byte Timer3StopMinutes { get; set; }

        public byte Timer3Day { get; set; }

        public byte Timer3Month { get; set; }

        public int Timer3Year { get; set; }

        /// <summary>Tidspunkt timer 4 skal starte</summary>
        public TimerStateEnum Timer4State { get; set; }

        public byte Timer4StartHour { get; set; }

        public byte Timer4StartMinutes { get; set; }

        public byte Timer4StopHour { get; set; }

        public byte Timer4StopMinutes { get; set; }

        public byte Timer4Day { get; set; }

        public byte Timer4Month { get; set; }

        public int Timer4Year { get; set; }

        /// <summary>Tidspunkt timer 5 skal starte</summary>
        public TimerStateEnum Timer5State { get; set; }

        public byte Timer5StartHour { get; set; }

        public byte Timer5StartMinutes { get; set; }

        public byte Timer5StopHour { get; set; }

        public byte Timer5StopMinutes { get; set; }

        public byte Timer5Day { get; set; }

        public byte Timer5Month { get; set; }

        public int Timer5Year { get; set; }

        public BuilderCmd103Dto()
        {
            // Setting Command here ties every instance to WriteTimer1, the id that pairs this DTO
            // with its write command.
            this.Command = CommandIdEnum.WriteTimer1;
        }
    }
}
