/*
 * Base for write requests; Command selects the builder Builder.Build uses.
 */
namespace XPortProtocolV2
{
    public class BuilderCmdBaseDto
    {
        public CommandIdEnum Command { get; set; }

        
    }
}
