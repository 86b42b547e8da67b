/*
 * A plain view model with no base type, no state and no commands.
 */
namespace DorvaDor.ViewModels
{
    public class BlankViewModel
    {
        public BlankViewModel()
        {
        }
    }
}
