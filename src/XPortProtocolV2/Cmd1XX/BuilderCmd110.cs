namespace XPortProtocolV2.Cmd1XX
{
    using System.Collections.Generic;

    /// <summary>BuilderCmd110 bygger kommando 110.
    /// Kommandoen har ikke nogen payload, men protokollen kræver at den kommer.</summary>
    public class BuilderCmd110 : BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var typedDto = (BuilderCmd110Dto)dto;
            var bytes = new List<byte>();

            return bytes.ToArray();
        }
    }
}
