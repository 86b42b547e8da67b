/*
 * Public contract for producing a write command's bytes from a BuilderCmdBaseDto.
 */
namespace XPortProtocolV2 {
    public interface IWriteCommand {
        byte[] Build(BuilderCmdBaseDto dto);
    }
}
