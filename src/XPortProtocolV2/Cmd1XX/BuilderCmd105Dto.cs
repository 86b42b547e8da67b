namespace XPortProtocolV2.Cmd1XX
{
    using XPortProtocolV2;

    /// <summary>DTO til kommando 105: xpSetConfiguration</summary>
    public class BuilderCmd105Dto : BuilderCmdBaseDto
    {
        /// <summary>Mulige skærm-konfigurationer</summary>
        public enum DisplaySelectionEnum : byte
        {
            Våbenhus = 0,
            Tårn = 1,
        }

        /// <summary>Kirkens navn</summary>
        public string Kirkenavn { get; set; }

        /// <summary>Varmbetingtid i minutter</summary>
        public byte HeatingTime { get; set; }

        /// <summary>Bufferbetingtid, ventilation inden varme i minutter</summary>
        public byte BufferTime { get; set; }

        /// <summary>Pulssize for skib, kor og orgel</summary>
        public byte PulseCountSize { get; set; }

        /// <summary>Pulssize for skib, kor og orgel</summary>
        public byte PulseCountHigh { get; set; }

        /// <summary>Pulssize for våbenhus og plankeværk</summary>
        public byte PulseCountLow1 { get; set; }

        /// <summary>Pulssize for udeføler</summary>
        public byte PulseCountLow2 { get; set; }

        /// <summary>Pulssize for orgel i plankeværk</summary>
        public byte PulseCountPlanovn { get; set; }

        /// <summary>Konfigurer om målestationen skal benytte ekstern kalender</summary>
        public bool UseExternalCalendar { get; set; }

        /// <summary>Konfigurer om målestationen skal benytte udluftning</summary>
        public bool VentilationEnabled { get; set; }

        /// <summary>Angiver hvilket display der er installeret</summary>
        public DisplaySelectionEnum DisplaySelection { get; set; }

        /// <summary>Konfigurer om anlæg skal logge windspeed og regn</summary>
        public bool LogEnabled { get; set; }

        /// <summary>Windspeed limit 1</summary>
        public byte MeanWindspeed1 { get; set; }

        /// <summary>Windspeed limit 2</summary>
        public byte CurrentWindspeedLimit { get; set; }

        /// <summary>Intervallet som målinger loggers med</summary>
        public byte LogInterval { get; set; }

        public BuilderCmd105Dto()
        {
            this.Command = CommandIdEnum.WriteConfiguration;
        }
    }
}
