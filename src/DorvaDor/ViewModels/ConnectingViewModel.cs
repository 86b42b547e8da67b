/*
 * Runs the connection screen. When navigated to with a location and port, it opens the device
 * socket and reads the device's interface version, which it stores in the session. It then writes
 * the client's version to the device and reads the password set using the stored version. If every
 * step succeeds, it navigates to the password entry view with those passwords. If any step fails,
 * it navigates away with a reason parameter and returns. Every navigation request runs on the
 * application dispatcher.
 */
using DorvaDor.Services.Session;
using Prism.Mvvm;
using Prism.Regions;
using Shared;
using System.Linq;
using System.Threading;
using System.Windows;
using XPortProtocolV2;
using XPortProtocolV2.Cmd1XX;

namespace DorvaDor.ViewModels
{
    public class ConnectingViewModel : BindableBase, INavigationAware
    {
        private string _message;
        private readonly IRegionManager _regionManager;
        private readonly ISessionService _sessionService;
        private readonly IOnDeviceSocket _onDeviceSocket;
        /// <summary>
        /// Built in OnNavigatedTo only after the socket connects, and rebuilt on each navigation,
        /// so it always wraps the socket that is currently connected.
        /// </summary>
        private SharedComFunc _sharedComFunc;
        
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }
        
        public ConnectingViewModel(IRegionManager regionManager, IOnDeviceSocket onDeviceSocket, ISessionService sessionService)
        {
            _regionManager = regionManager;
            _sessionService = sessionService;
            _onDeviceSocket = onDeviceSocket;
        }
        private void OnDeviceTransportLayerService_Message(object sender, string message)
        {
            Message = message;
        }

        /// <summary>
        /// Returning true lets the region reuse this instance for every request to this view, so
        /// OnNavigatedTo runs the whole connect sequence again each time.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The casts and int.Parse throw if either parameter is missing or not a string, or if
            // the port is not numeric, for example "abc".
            var location = (string)navigationContext.Parameters["location"];
            var port = (string)navigationContext.Parameters["port"];
            // A false result means no connection, which is reported as an unreachable address.
            var response = _onDeviceSocket.Connect(location, int.Parse(port));
            
            if (!response)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    NavigationParameters navigationParameters = new NavigationParameters();
                    navigationParameters.Add("cause", "unreachable-ip");
                    _regionManager.RequestNavigate("ContentRegion", "ChooseChurchView", navigationParameters);
                    return;
                });
                return;
            }
            
            // Blocks the calling thread for 500 ms before the first command is sent over the new
            // connection.
            Thread.Sleep(500);
            _sharedComFunc = new SharedComFunc(_onDeviceSocket);
            // SingleOrDefault throws if the reply holds more than one interface version entry.
            var interfaceVersionEntry =
                _sharedComFunc.InterfaceVersionRead().SingleOrDefault(x =>
                    x.Key == ProtocolPropertyNameEnum.InterfaceVersion);
            // A reply with no interface version entry is treated as the device being in use.
            if (interfaceVersionEntry.IsDefault())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    NavigationParameters inUseParameters = new NavigationParameters();
                    inUseParameters.Add("cause", "in-use");
                    _regionManager.RequestNavigate("ContentRegion", "ChooseChurchView", inUseParameters);
                });
                return;
            }
            // Parses the version text, so "3" becomes 3; text outside 0 to 255 or not numeric
            // throws.
            var interfaceVersion = byte.Parse(interfaceVersionEntry.Value);
            _sessionService.SetInterfaceVersion(interfaceVersion);

            // If the device rejects the client version, the device's own version text goes to the
            // first view as interface_info.
            if (!_sharedComFunc.InterfaceVersionWrite(new BuilderCmd111Dto()
                              {InterfaceInfo = AppConfig.ClientInterfaceVersion}))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    NavigationParameters protocolParameters = new NavigationParameters();
                    protocolParameters.Add("why", "protocol-not-supported");
                    protocolParameters.Add("interface_info", interfaceVersionEntry.Value);
                    _regionManager.RequestNavigate("ContentRegion", "FirstView", protocolParameters);
                });
                return;
            }

            // Read back from the session so the password request uses the version stored above.
            var version = _sessionService.GetInterfaceVersion();

            var passwordRead = _sharedComFunc.PasswordRead(version);
            // Succeeds only when the reply has an ACK/NAK frame entry and no error frame entry;
            // anything else counts as in use.
            if (!passwordRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameAckNak)
                || passwordRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameError))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    NavigationParameters inUseParameters = new NavigationParameters();
                    inUseParameters.Add("cause", "in-use");
                    _regionManager.RequestNavigate("ContentRegion", "ChooseChurchView", inUseParameters);
                });
                return;
            }

            // All four passwords from the reply go to the password view under these keys.
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("sysadmin", passwordRead[ProtocolPropertyNameEnum.PasswordSysAdmin]);
            navigationParameters.Add("admin", passwordRead[ProtocolPropertyNameEnum.PasswordAdmin]);
            navigationParameters.Add("organist", passwordRead[ProtocolPropertyNameEnum.PasswordOrganist]);
            navigationParameters.Add("gæst", passwordRead[ProtocolPropertyNameEnum.PasswordGæst]);
            Application.Current.Dispatcher.Invoke(() =>
            {
                _regionManager.RequestNavigate("ContentRegion", "EnterPasswordView", navigationParameters);
            });
        }
    }
}
