namespace XPortProtocolV2.Cmd1XX
{
    /// <summary>Kommando til at udføre handlinger. (Præcis som i config 107)</summary>
    public class BuilderCmd107Dto : BuilderCmdBaseDto
    {
        /// <summary>Udfør reboot</summary>
        public bool Reboot { get; set; }

        /// <summary>Ryd log index</summary>
        public bool ClearLog { get; set; }

        /// <summary>Ryd konfigurationsområdet</summary>
        public bool ResetStorage { get; set; }

        public BuilderCmd107Dto()
        {
            this.Command = CommandIdEnum.WriteDownloadControl;
        }
    }
}
