/*
 * Internal contract for turning a BuilderCmdBaseDto into a command's bytes.
 */
namespace XPortProtocolV2 {
    interface IBuilder {
        byte[] Build(BuilderCmdBaseDto dto);
    }
}
