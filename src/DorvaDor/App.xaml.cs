/*
 * Starts the program by hand: builds a Unity container holding one shared region manager, shows
 * the Shell window bound to a resolved ShellViewModel, then navigates "ContentRegion" to
 * FirstView.
 */
using System.Windows;
using DorvaDor.ViewModels;
using DorvaDor.Views;
using Microsoft.Practices.Unity;
using Prism.Regions;

namespace DorvaDor
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var container = new UnityContainer();
            container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());

            var shell = new Shell { DataContext = container.Resolve<ShellViewModel>() };
            shell.Show();

            container.Resolve<IRegionManager>().RequestNavigate("ContentRegion", "FirstView");
        }
    }
}
