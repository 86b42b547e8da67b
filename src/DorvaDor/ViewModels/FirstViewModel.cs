/*
 * Start view that closes the device socket and resets the session each time it is shown, and shows
 * a protocol error when navigation passes one. Arriving broadcasts EditStart. Leaving through the
 * Next command broadcasts EditEnd before navigating to the church chooser, so listeners see the
 * two notifications around time spent here.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using DorvaDor.Services.BuildVersion;
using DorvaDor.Services.SavedChurch;
using DorvaDor.Services.Session;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Shared;

namespace DorvaDor.ViewModels
{
    public class FirstViewModel : BindableBase, INavigationAware
    {
        private string _message;
        public DelegateCommand NextCommand { get; set; }

        private readonly IRegionManager _regionManager;
        private readonly IBuildVersionService _buildVersionService;

        private readonly IOnDeviceSocket _onDeviceSocket;
        private readonly ISessionService _sessionService;


        public string Message {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public FirstViewModel(IRegionManager regionManager, IBuildVersionService buildVersionService, IOnDeviceSocket onDeviceSocket, ISessionService sessionService)
        {
            _sessionService = sessionService;
            _onDeviceSocket = onDeviceSocket;
            NextCommand = new DelegateCommand(NextClicked);
            _regionManager = regionManager;
            _buildVersionService = buildVersionService; 
        }

        private void NextClicked()
        { 
        // EditEnd is sent before the navigation request is made.
        Messenger.Default.Send(new NotificationMessage(AppConfig.EditEnd));

            _regionManager.RequestNavigate("ContentRegion", "ChooseChurchView");
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Messenger.Default.Send(new NotificationMessage(AppConfig.EditStart));

            // Closing the socket and resetting the session on arrival makes every visit start with
            // no connection and no user type.
            _onDeviceSocket.Close();
            _sessionService.Reset();
            this.Message = "";
            var navigationParameters = navigationContext.Parameters;


            try
            {
                // Only the pair why = "protocol-not-supported" produces a message, which then uses
                // "interface_info". For example, "2" gives "Protokolfejl. Protokol 2 er ikke
                // undersøttet.".
                if (navigationParameters.Any())
                {
                    foreach (var parameter in navigationParameters)
                    {
                        // The cast throws if the value is not a string. The catch below then ends
                        // the scan and leaves Message as it was at that point.
                        if (parameter.Key == "why" && (string)parameter.Value == "protocol-not-supported")
                        {
                            var interfaceInfo = (string)navigationParameters["interface_info"];
                            this.Message = $"Protokolfejl. Protokol {interfaceInfo} er ikke undersøttet.";
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Returning true means the same instance is reused, so the reset runs on every return
        /// here.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
