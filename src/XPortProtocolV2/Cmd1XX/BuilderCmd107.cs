/*
 * Sends three flag bytes, each 1 for true and 0 for false, in the order reboot, clear log and
 * reset storage.
 */
namespace XPortProtocolV2.Cmd1XX
{
    using System.Collections.Generic;

    /// <summary>Builder der benyttes til genstart</summary>
    public class BuilderCmd107 : BuilderBase, IWriteCommand
    {
        public byte[] Build(BuilderCmdBaseDto dto)
        {
            var typedDto = (BuilderCmd107Dto)dto;
            var bytes = new List<byte>();

            bytes.Add(typedDto.Reboot ? (byte)1 : (byte)0);
            bytes.Add(typedDto.ClearLog ? (byte)1 : (byte)0);
            bytes.Add(typedDto.ResetStorage ? (byte)1 : (byte)0);

            return bytes.ToArray();
        }
    }
}
