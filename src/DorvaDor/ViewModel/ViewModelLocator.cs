/*
 * Points the common service locator at MVVM Light's default SimpleIoc container, registers
 * MainViewModel there, and exposes it as Main for binding.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace DorvaDor.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();

        public static void Cleanup()
        {
        }
    }
}
