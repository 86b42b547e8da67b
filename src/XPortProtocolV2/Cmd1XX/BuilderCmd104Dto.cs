/*
 * Carries the four password strings for WritePassword; the builder writes them as 12-byte fields
 * in the order declared here.
 */
namespace XPortProtocolV2.Cmd1XX
{
    /// <summary>DTO til kommando 104: xpSetPassword</summary>
    public class BuilderCmd104Dto : BuilderCmdBaseDto
    {
        public string PasswordSysAdmin { get; set; }

        public string PasswordAdmin { get; set; }

        public string PasswordOrganist { get; set; }

        public string PasswordGæst { get; set; }

        public BuilderCmd104Dto()
        {
            this.Command = CommandIdEnum.WritePassword;
        }
    }
}
