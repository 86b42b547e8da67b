namespace XPortProtocolV2.Cmd1XX
{
    /// <summary>Kommando til at udføre handlinger. (Præcis som i config 111)</summary>
    public class BuilderCmd111Dto : BuilderCmdBaseDto
    {
        /// <summary>1 = Vind/Regn Limit kontakter.</summary>
        public byte InterfaceInfo { get; set; }

        public BuilderCmd111Dto()
        {
            this.Command = CommandIdEnum.WriteInterfaceInfo;
        }
    }
}
