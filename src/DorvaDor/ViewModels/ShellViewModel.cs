/*
 * Registers the application's services and every navigable view in the Unity container while the
 * shell view model is built, then logs the build version. Later resolution of these interfaces,
 * and navigation by view name, depend on these registrations having run.
 */
using System.Reflection;
using Common.Logging;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorvaDor.Services.ApplicationState;
using DorvaDor.Services.BuildVersion;
using DorvaDor.Services.SavedChurch;
using DorvaDor.Services.Session;
using DorvaDor.Views;
using Microsoft.Practices.Unity;
using Prism.Mvvm;
using Prism.Unity;
using Shared;

namespace DorvaDor.ViewModels
{
    public class ShellViewModel : BindableBase
    {
        /// <summary>
        /// Logger named after the declaring type, which is found through reflection on the running
        /// method.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IUnityContainer _container;

        public ShellViewModel(IUnityContainer container)
        {
            _container = container;

            #region dependency injection configuration of services and pages

            // Registered without a lifetime manager, so Unity builds a new instance on each
            // resolve.
            _container.RegisterType<IApplicationStateService, ApplicationStateService>();
            _container.RegisterType<IBuildVersionService, BuildVersionService>();
            _container.RegisterType<ISavedChurchService, SavedChurchService>();
            // The container-controlled lifetime makes this one socket instance shared by every
            // type that resolves the interface.
            _container.RegisterType<IOnDeviceSocket, OnDeviceSocketWindows>(new ContainerControlledLifetimeManager());

            // Prism registers each view under its type name, which is the key a navigation request
            // uses to build it.
            _container.RegisterTypeForNavigation<FirstView>();
            _container.RegisterTypeForNavigation<ChooseChurchView>();
            _container.RegisterTypeForNavigation<EditChurchView>();
            _container.RegisterTypeForNavigation<EnterPasswordView>();
            _container.RegisterTypeForNavigation<ConnectingView>();
            _container.RegisterTypeForNavigation<SystemTimeView>();

            _container.RegisterTypeForNavigation<ProgramsView>();
            _container.RegisterTypeForNavigation<ProgramsItem>();
            _container.RegisterTypeForNavigation<StatusView>();
            _container.RegisterTypeForNavigation<ConfigurationView>();
            _container.RegisterTypeForNavigation<TemperaturesView>();
            _container.RegisterTypeForNavigation<PasswordsView>();
            _container.RegisterTypeForNavigation<MainView>();
            _container.RegisterTypeForNavigation<ModuleView>();
            _container.RegisterTypeForNavigation<ControllerLogView>();
            _container.RegisterTypeForNavigation<BlankView>();

            var sessionService = new SessionService(); // allways needed
            // Registering the instance gives every resolver this same object, so the user type and
            // interface version read through it come from one shared session.
            _container.RegisterInstance<ISessionService>(sessionService);

            #endregion

            // Resolved only after its registration above; without that mapping the interface could
            // not be resolved.
            var buildVersionService = _container.Resolve<IBuildVersionService>();

            Messenger.Default.Register<NotificationMessage>(this, (str) =>
            {
            });

            Log.DebugFormat("Dependencies registered. Application version {0}.", buildVersionService.Get());
        }
    }
}
