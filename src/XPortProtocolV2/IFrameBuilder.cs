/*
 * Public contract that encodes a BuilderCmdBaseDto into a byte frame.
 */
namespace XPortProtocolV2 {
    public interface IFrameBuilder {
        byte[] Encode(BuilderCmdBaseDto dto);
    }
}
