/*
 * An MVVM Light view model whose only member is an empty parameterless constructor, so it holds no
 * state.
 */
using GalaSoft.MvvmLight;

namespace DorvaDor.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
        }
    }
}
