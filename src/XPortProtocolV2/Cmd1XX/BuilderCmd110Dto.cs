namespace XPortProtocolV2.Cmd1XX
{
    /// <summary>BuilderCmd110Dto er en tom Dto til kommando 110.</summary>
    public class BuilderCmd110Dto : BuilderCmdBaseDto
    {
        public BuilderCmd110Dto()
        {
            this.Command = CommandIdEnum.WriteService;
        }
    }
}
