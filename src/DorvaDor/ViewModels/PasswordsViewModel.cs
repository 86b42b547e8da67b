/*
 * Lets the user view and change the four device passwords (SysAdmin, Admin, Organist, Gæst) over
 * the device socket. On navigation in, the current passwords are read through a SharedComFunc
 * built from the injected socket, using the interface version held by the session service, and the
 * SysAdmin field is shown only to a SysAdmin user. SaveCommand checks all four values in turn and
 * writes them back in one command DTO only if every check passes, broadcasting busy and edit-end
 * notifications through the MVVM Light messenger around the write.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.Unity;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Prism.Regions;
using Utils;
using XPortProtocolV2;
using XPortProtocolV2.Cmd1XX;
using Shared;
using DorvaDor.Services.Session;

namespace DorvaDor.ViewModels
{
    public class PasswordsViewModel : BindableBase, INavigationAware
    {
        private bool _sysAdminVisible;
        private string _sysAdmin;
        private string _admin;
        private string _organist;
        private string _gæst;
        private Brush _validationMessageColor;
        private readonly SharedComFunc _sharedComFunc;
        private readonly ISessionService _sessionService;

        public PasswordsViewModel(IOnDeviceSocket onDeviceSocket, ISessionService sessionService)
        {
            // The socket is wrapped once here, and both PasswordRead on navigation and
            // PasswordWrite on save go through this same instance.
            _sharedComFunc = new SharedComFunc(onDeviceSocket);
            _sessionService = sessionService;

            // SaveAction calls Save with its default delay of 0, so the sleep in Save has no
            // effect on the command path.
            this.SaveCommand = new DelegateCommand(this.SaveAction);
        }

        #region Bindings
        public DelegateCommand SaveCommand { get; private set; }

        public bool SysAdminVisible
        {
            get { return _sysAdminVisible; }
            set { this.SetProperty(ref _sysAdminVisible, value); }
        }

        public string SysAdmin
        {
            get { return _sysAdmin; }
            set { this.SetProperty(ref _sysAdmin, value); }
        }

        public string Admin
        {
            get { return _admin; }
            set { this.SetProperty(ref _admin, value); }
        }

        public string Organist
        {
            get { return _organist; }
            set { this.SetProperty(ref _organist, value); }
        }

        public string Gæst
        {
            get { return _gæst; }
            set { this.SetProperty(ref _gæst, value); }
        }

        public Brush ValidationMessageColor
        {
            get { return _validationMessageColor; }
            set { this.SetProperty(ref _validationMessageColor, value); }
        }
        #endregion

        #region Methods
        private void SaveAction()
        {
            Save();
        }

        private void DisplayModalPopUp(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Checks the passwords in a fixed order (SysAdmin, Admin, Organist, Gæst), each with three
        /// tests: not null or empty, IsAscii, and a CodePage865 byte count of at most 12. The first
        /// failing test shows a modal box and returns, so only one message appears per save and
        /// nothing is sent to the device.
        /// </summary>
        private void Save(int delay = 0)
        {
            // HACK to be able to display a notification in another thread, this is to be able to switch the view back instantly
            System.Threading.Thread.Sleep(delay);

            // Red is set before any test, so a rejected save leaves the colour red; it turns green
            // only after all twelve tests have passed.
            ValidationMessageColor = new SolidColorBrush(Colors.Red);

            if (string.IsNullOrEmpty(this.SysAdmin))
            {
                this.DisplayModalPopUp("SysAdmin er tom!");
                return;
            }
            if (!this.SysAdmin.IsAscii())
            {
                this.DisplayModalPopUp("SysAdmin indeholder ugyldig tegn!");
                return;
            }
            if (CodePage865.GetByteCount(this.SysAdmin) > 12)
            {
                this.DisplayModalPopUp("SysAdmin for langt. Max 12 tegn.");
                return;
            }

            if (string.IsNullOrEmpty(this.Admin))
            {
                this.DisplayModalPopUp("Admin er tom!");
                return;
            }
            if (!this.Admin.IsAscii())
            {
                this.DisplayModalPopUp("Admin indeholder ugyldig tegn!");
                return;
            }
            if (CodePage865.GetByteCount(this.Admin) > 12)
            {
                this.DisplayModalPopUp("Admin for langt. Max 12 tegn.");
                return;
            }

            if (string.IsNullOrEmpty(this.Organist))
            {
                this.DisplayModalPopUp("Organist er tom!");
                return;
            }
            if (!this.Organist.IsAscii())
            {
                this.DisplayModalPopUp("Organist indeholder ugyldig tegn!");
                return;
            }
            if (CodePage865.GetByteCount(this.Organist) > 12)
            {
                this.DisplayModalPopUp("Organist for langt. Max 12 tegn.");
                return;
            }

            if (string.IsNullOrEmpty(this.Gæst))
            {
                this.DisplayModalPopUp("Gæst er tom!");
                return;
            }
            if (!this.Gæst.IsAscii())
            {
                this.DisplayModalPopUp("Gæst indeholder ugyldig tegn!");
                return;
            }
            if (CodePage865.GetByteCount(this.Gæst) > 12)
            {
                this.DisplayModalPopUp("Gæst for langt. Max 12 tegn.");
                return;
            }

            ValidationMessageColor = new SolidColorBrush(Colors.Green);

            // IsBusyStart goes out before the device write and IsBusyEnd after it, with EditEnd in
            // between, so listeners see the busy state cover the whole write.
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.IsBusyStart));
            _sharedComFunc.PasswordWrite(new BuilderCmd104Dto()
            {
                PasswordSysAdmin = SysAdmin,
                PasswordAdmin = Admin,
                PasswordOrganist = Organist,
                PasswordGæst = Gæst
            });

            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.EditEnd));
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.IsBusyEnd));
        }
        #endregion

        #region INavigationMethods
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            byte interfaceVersion = this._sessionService.GetInterfaceVersion();

            var values = this._sharedComFunc.PasswordRead(interfaceVersion);

            // The reply counts only if it holds an AckNak entry and no error entry. Otherwise the
            // method returns before the fields and SysAdminVisible are touched, and they keep
            // their previous values.
            if (!values.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameAckNak) || values.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameError))
                return;

            try
            { 
            // Indexing a key that is missing from the reply throws, and the empty catch swallows
            // it. Fields assigned before the throw keep their new values, and SysAdminVisible is
            // still updated below.
            SysAdmin = values[ProtocolPropertyNameEnum.PasswordSysAdmin];
            Admin = values[ProtocolPropertyNameEnum.PasswordAdmin];
            Organist = values[ProtocolPropertyNameEnum.PasswordOrganist];
            Gæst = values[ProtocolPropertyNameEnum.PasswordGæst];
            }
            catch (Exception)
            {
            }

            // Only a SysAdmin session sees the SysAdmin field, but its value is loaded into
            // SysAdmin and checked by Save for every user type.
            this.SysAdminVisible = (this._sessionService.GetUserType() == UserTypeEnum.SysAdmin);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this one instance for each navigation to the view,
            // so OnNavigatedTo reads the passwords again on every visit.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        #endregion
    }
}
