/*
 * Turns a write request into its payload bytes by picking the Cmd1XX builder that matches the
 * request's Command and handing the request to it. A new builder is created on each call. Each
 * builder casts the request to its own DTO type, so the DTO's class must match its Command or the
 * cast throws InvalidCastException.
 */
namespace XPortProtocolV2
{
    public class Builder:IBuilder
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            IWriteCommand cmd = null;

            switch (dto.Command)
            {
                case CommandIdEnum.WriteTemperature:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd100();
                    break;
                case CommandIdEnum.WriteSystemTime:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd101();
                    break;
                case CommandIdEnum.WriteStatus:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd102();
                    break;
                case CommandIdEnum.WriteTimer1:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd103();
                    break;
                case CommandIdEnum.WritePassword:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd104();
                    break;
                case CommandIdEnum.WriteConfiguration:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd105();
                    break;
                case CommandIdEnum.WriteTimer2:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd106();
                    break;
                case CommandIdEnum.WriteDownloadControl:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd107();
                    break;
                case CommandIdEnum.WriteService:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd110();
                    break;
                case CommandIdEnum.WriteInterfaceInfo:
                    cmd = new XPortProtocolV2.Cmd1XX.BuilderCmd111();
                    break;
                // Any Command not listed here leaves cmd null, so the Build call below throws
                // NullReferenceException instead of returning bytes.
                default:
                    break;

            }
            return cmd.Build(dto);
        }
    }
}
