/*
 * Writes a one-byte payload holding InterfaceInfo exactly as it is set on the DTO, with no range
 * check.
 */
namespace XPortProtocolV2.Cmd1XX
{
    using System.Collections.Generic;

    /// <summary>Builder der benyttes til at skrive interface info</summary>
    public class BuilderCmd111 : BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var typedDto = (BuilderCmd111Dto)dto;
            var bytes = new List<byte>();

            bytes.Add(typedDto.InterfaceInfo);

            return bytes.ToArray();
        }
    }
}
