/*
 * Hosts the logged-in shell. It builds a menu whose entries depend on the session's user type and
 * the controller's log setting, navigates the inner content region when a menu entry is picked,
 * and tracks editing and busy flags from messenger notifications. The menu is built in the
 * constructor and again on every arrival. Each build reads configuration from the device through
 * SharedComFunc and then selects Status. The messenger subscription exists only between
 * OnNavigatedTo and OnNavigatedFrom, and the Logout entry restarts the process instead of
 * navigating.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using DorvaDor.Services.SavedChurch;
using DorvaDor.Services.Session;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using DorvaDor.Services.BuildVersion;
using Shared;
using XPortProtocolV2;

namespace DorvaDor.ViewModels
{
    public class MainViewModel : BindableBase, INavigationAware
    {
        private readonly IRegionManager _regionManager;
        private readonly ISessionService _sessionService;
        private string _version;

        public string Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value); }
        }


        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public DelegateCommand MenuSelectedCommand { get; set; }

        private ObservableCollection<MenuItem> _menuList = new ObservableCollection<MenuItem>();
        public ObservableCollection<MenuItem> MenuList
        {
            get { return _menuList; }
            set { SetProperty(ref _menuList, value); }
        }


        private MenuItem _menuSelectedItem;
        public MenuItem MenuSelectedItem
        {
            get { return _menuSelectedItem; }
            set { SetProperty(ref _menuSelectedItem, value); }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                SetProperty(ref _isBusy, value);
            }
        }


        private bool _isEditing;
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                SetProperty(ref _isEditing, value);
            }
        }

        /// <summary>
        /// Built over the injected socket. ApplyMenu uses it for one configuration read each time
        /// it runs.
        /// </summary>
        private readonly SharedComFunc _sharedComFunc;

        public MainViewModel(IRegionManager regionManager, ISessionService sessionService, IBuildVersionService buildVersionService,
             IOnDeviceSocket onDeviceSocket)
        {
            _regionManager = regionManager;
            _sessionService = sessionService;
            _sharedComFunc = new SharedComFunc(onDeviceSocket);

            MenuSelectedCommand = new DelegateCommand(MenuSelected);
                     

            Version = buildVersionService.Get(); 

            ApplyMenu();
        }

        private void MenuSelected()
        {
            // Returns quietly when the command fires with nothing selected.
            if (MenuSelectedItem == null)
                return;
            if (MenuSelectedItem.Url.StartsWith("app://"))
            {
                Title = "";

                try
                {
                    System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                catch
                {
                }   
            }
            else
            {
                // Any other Url is a view name navigated inside ContentMenuRegion, with the menu
                // text shown as the title.
                Title = MenuSelectedItem.MenuText;
                _regionManager.RequestNavigate("ContentMenuRegion", MenuSelectedItem.Url);
            }
        }

        private void ApplyMenu()
        {  
           

            // Clearing first stops repeated calls, from the constructor and then from each
            // arrival, from duplicating entries.
            MenuList.Clear();
            var interfaceVersion = _sessionService.GetInterfaceVersion();
            var configRead = _sharedComFunc.ConfigurationRead(interfaceVersion);

            // Defaults to false, so a missing key or a failed read hides the controller-dependent
            // Log entry. Only the exact string "yes" enables it.
            var controllerLogEnabled = false;
            try
            {
                controllerLogEnabled = (configRead[ProtocolPropertyNameEnum.ConfigurationLogEnable] == "yes");
            } catch (Exception e){} 


            var userType = _sessionService.GetUserType();


            // Both blocks below test UserTypeEnum with >=, so a user type passing both gets both
            // sets of entries. This flag then prevents a second Log entry.
            var logMenuAdded = false;
            if (userType >= UserTypeEnum.Admin)
            {
                MenuList.Add(new MenuItem { MenuText = "Systemtid", Url = "SystemTimeView" });
                MenuList.Add(new MenuItem { MenuText = "Programmer", Url = "ProgramsView" });

                // Only exactly Admin gets Adgangskoder here. Types passing the God test get it
                // from that block.
                if (userType == UserTypeEnum.Admin)
                {
                    MenuList.Add(new MenuItem { MenuText = "Adgangskoder", Url = "PasswordsView" });   
                }

                if (controllerLogEnabled)
                {
                    MenuList.Add(new MenuItem { MenuText = "Log", Url = "ControllerLogView" });
                    logMenuAdded = true;
                }
            }

            if (userType >= UserTypeEnum.God)
            {
                MenuList.Add(new MenuItem { MenuText = "Konfiguration", Url = "ConfigurationView" });                
                MenuList.Add(new MenuItem { MenuText = "Moduler", Url = "ModuleView" });
                MenuList.Add(new MenuItem { MenuText = "Adgangskoder", Url = "PasswordsView" });

                // Types passing the God test see Log whatever the controller setting is.
                if (!logMenuAdded)
                {
                    MenuList.Add(new MenuItem { MenuText = "Log", Url = "ControllerLogView" });  
                }
            }


            // Status, Temperaturer and Logout are added for every user type, always last and in
            // this order.
            MenuList.Add(new MenuItem { MenuText = "Status", Url = "StatusView" });
            MenuList.Add(new MenuItem { MenuText = "Temperaturer", Url = "TemperaturesView" });
            MenuList.Add(new MenuItem { MenuText = "Logout", Url ="app:///FirstView"}); 

            // Each rebuild resets the title and content region to Status. Single needs exactly one
            // Status entry, which the list above always has.
            Title = "Status";
            _regionManager.RequestNavigate("ContentMenuRegion", "StatusView");
            MenuSelectedItem = MenuList.Single(x => x.MenuText == "Status");
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Each arrival registers once, and OnNavigatedFrom removes every registration for this
            // instance, so repeated visits do not stack handlers. Notifications other than these
            // four are ignored.
            Messenger.Default.Register<NotificationMessage>(this, message =>
            {
                if (message.Notification == AppConfig.EditStart)
                {
                    IsEditing = true;
                    return;
                }
                if (message.Notification == AppConfig.EditEnd)
                {
                    IsEditing = false;
                    return;
                }
                if (message.Notification == AppConfig.IsBusyStart)
                {
                    IsBusy = true;
                    return;
                }

                if (message.Notification == AppConfig.IsBusyEnd)
                {
                    IsBusy = false;
                }

            });

            // Rebuilds the menu, so a changed user type or log setting takes effect on each
            // arrival.
            ApplyMenu();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Messenger.Default.Unregister(this);
        }
    }


    public class MenuItem
    {
        public string MenuText { get; set; }
        public string Url { get; set; }
    }
}
