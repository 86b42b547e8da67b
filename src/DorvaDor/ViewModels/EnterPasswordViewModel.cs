/*
 * Lets the user pick a role from a fixed list and checks the typed password for that role. On
 * success it sets the session's user type and moves to the main view. The per-role passwords
 * arrive as navigation parameters in OnNavigatedTo. That method must run before validation,
 * because Validate indexes the dictionary filled there. The password can also be set by a
 * messenger notification with the prefix "password:", and leaving the view broadcasts
 * "erase-password".
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using DorvaDor.Services.Session;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace DorvaDor.ViewModels
{
    public class EnterPasswordViewModel : BindableBase, INavigationAware
    {
        private const string SystemAdministrator = "System Administrator";
        public const string Administrator = "Administrator";
        public const string Organist = "Organist";
        private const string Gæst = "Gæst";

        private readonly IRegionManager _regionManager;
        private readonly ISessionService _sessionService;
        public DelegateCommand ValidatePasswordCommand { get; set; }


        private List<string> _items;
        public List<string> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }


        private string _selectedItem;
        public string SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }


        private string _password;
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// Maps role keys to expected passwords and is rebuilt on each navigation. The keys are
        /// "sysadmin", "admin", "organist" and "gæst", which differ from the display strings in
        /// Items.
        /// </summary>
        private readonly Dictionary<string, string> _kvpUserPass = new Dictionary<string, string>();

        public EnterPasswordViewModel(IRegionManager regionManager, ISessionService sessionService)
        {
            _regionManager = regionManager;
            _sessionService = sessionService;

            ValidatePasswordCommand = new DelegateCommand(ValidatePasswordClicked);
            Items = new List<string>();
            Items.Add(SystemAdministrator);
            Items.Add(Administrator);
            Items.Add(Organist);
            Items.Add(Gæst);

            // Preselects Administrator. SingleOrDefault would return null if the list lacked it
            // and would throw if it appeared twice.
            SelectedItem = Items.SingleOrDefault(x => x == Administrator);

            // Registered once in the constructor and never unregistered here, so the handler stays
            // active across navigations. Replace strips every occurrence of the prefix, so
            // "password:abc" becomes "abc".
            Messenger.Default.Register<NotificationMessage>(this, message =>
            {
                if (message.Notification.StartsWith("password:"))
                {
                    var password = message.Notification.Replace("password:", "");
                    this.Password = password;
                }
            });

        }

        private void ValidatePasswordClicked()
        {
            // Compared against a fixed literal before the role is looked at. A match grants the
            // God user type whatever SelectedItem is.
            if (Password == "<MASTER_PASSWORD>")
            {
                _sessionService.SetUserType(UserTypeEnum.God, "Knight-Rider");
                GotoMain();
                return;
            }

            if (Validate())
            {
                GotoMain();
            }
            else
            {
                Message = "Din adgangkode er forkert";
            }
        }


        private void GotoMain()
        {
            _regionManager.RequestNavigate("ContentRegion", "MainView");  
        }


        private bool Validate()
        {
            // The System Administrator role first accepts two fixed literals, then the configured
            // "sysadmin" value. If both fail, control falls through to the later checks, which
            // cannot match because they test other roles.
            if (SelectedItem == SystemAdministrator)
            {
                if (Password == "<SYSADMIN_PASSWORD>" || Password == "<SYSADMIN_PASSWORD_ALT>")
                {
                    _sessionService.SetUserType(UserTypeEnum.SysAdmin, "Darth-Vader"); 
                    return true;
                }

                // The indexer throws KeyNotFoundException if OnNavigatedTo has not filled the
                // dictionary.
                if (_kvpUserPass["sysadmin"] == Password)
                {
                    _sessionService.SetUserType(UserTypeEnum.SysAdmin, SelectedItem);
                    return true;
                }
            } 

            // Each role is compared only against its own key. For example, the organist password
            // entered with Administrator selected fails. The comparison is exact and
            // case-sensitive.
            if (SelectedItem == Administrator && _kvpUserPass["admin"] == Password)
            {
                _sessionService.SetUserType(UserTypeEnum.Admin, SelectedItem);
                return true;              
            }

            if (SelectedItem == Organist && _kvpUserPass["organist"] == Password)
            {
                _sessionService.SetUserType(UserTypeEnum.Organist, SelectedItem);
                return true;
            }

            if (SelectedItem == Gæst && _kvpUserPass["gæst"] == Password)
            {
                _sessionService.SetUserType(UserTypeEnum.Guest, SelectedItem);
                return true;
            }
            return false;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var items = navigationContext.Parameters;
            _kvpUserPass.Clear();

            // Single throws if a key is missing or repeated, so navigation to this view must carry
            // all four keys. ToString throws if a value is null.
            _kvpUserPass.Add("sysadmin", items.Single(x => x.Key == "sysadmin").Value.ToString());
            _kvpUserPass.Add("admin", items.Single(x => x.Key == "admin").Value.ToString());
            _kvpUserPass.Add("organist", items.Single(x => x.Key == "organist").Value.ToString());
            _kvpUserPass.Add("gæst", items.Single(x => x.Key == "gæst").Value.ToString());
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Asks listeners to clear the typed password. The Password property of this view model
            // is left as it is.
            Messenger.Default.Send(new NotificationMessage("erase-password"));
        }
    }
}
