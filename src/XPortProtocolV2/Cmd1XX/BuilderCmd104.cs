/*
 * Packs the four passwords into a 48-byte payload in a fixed order: sysadmin, admin, organist and
 * guest. Each one goes through EncodeFixedLengthString with a width of 12.
 */
namespace XPortProtocolV2.Cmd1XX
{
    using System.Collections.Generic;

    /// <summary>Klasse til skrivning af passwords</summary>
    public class BuilderCmd104 : BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            // The cast throws InvalidCastException if a DTO of another type is passed in.
            var typedDto = (BuilderCmd104Dto)dto;
            var bytes = new List<byte>();

            var passwordSysAdmin = this.EncodeFixedLengthString(typedDto.PasswordSysAdmin, 12);
            bytes.AddRange(passwordSysAdmin);

            var passwordAdmin = this.EncodeFixedLengthString(typedDto.PasswordAdmin, 12);
            bytes.AddRange(passwordAdmin);

            var passwordOrganist = this.EncodeFixedLengthString(typedDto.PasswordOrganist, 12);
            bytes.AddRange(passwordOrganist);

            var passwordGæst = this.EncodeFixedLengthString(typedDto.PasswordGæst, 12);
            bytes.AddRange(passwordGæst);

            return bytes.ToArray();
        }
    }
}
