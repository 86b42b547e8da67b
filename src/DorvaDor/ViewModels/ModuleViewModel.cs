/*
 * Shows type, version and service details for the controller, display and sensor modules, read
 * from the device each time the view is shown. OnNavigatedTo asks SharedComFunc for the module
 * data using the session's interface version. It discards the reply unless the reply has an
 * ack/nak entry and no error entry, then copies the entries into bindable string properties. Each
 * version string joins a version entry and a revision entry with a dot.
 */
using System;
using System.Linq;
using DorvaDor.Services.Session;
using Prism.Mvvm;
using Prism.Regions;
using Shared;
using XPortProtocolV2;

namespace DorvaDor.ViewModels
{
    public class ModuleViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Each property below is a plain bound string set by OnNavigatedTo. A rejected or failed
        /// read leaves it unchanged.
        /// </summary>
        private string _controllerType;
        public string ControllerType
        {
            get { return _controllerType; }
            set { SetProperty(ref _controllerType, value); }
        }

        private string _controllerVersion;
        public string ControllerVersion
        {
            get { return _controllerVersion; }
            set { SetProperty(ref _controllerVersion, value); }
        }

        private string _controllerServices;
        public string ControllerServices
        {
            get { return _controllerServices; }
            set { SetProperty(ref _controllerServices, value); }
        }

        private string _controllerBase;
        public string ControllerBase
        {
            get { return _controllerBase; }
            set { SetProperty(ref _controllerBase, value); }
        }

        private string _controllerProtocolControllerDisplay;
        public string ControllerProtocolControllerDisplay
        {
            get { return _controllerProtocolControllerDisplay; }
            set { SetProperty(ref _controllerProtocolControllerDisplay, value); }
        }

        private string _controllerProtocolControllerXport;
        public string ControllerProtocolControllerXport
        {
            get { return _controllerProtocolControllerXport; }
            set { SetProperty(ref _controllerProtocolControllerXport, value); }
        }

        private string _displayType;
        public string DisplayType
        {
            get { return _displayType; }
            set { SetProperty(ref _displayType, value); }
        }

        private string _displayVersion;
        public string DisplayVersion
        {
            get { return _displayVersion; }
            set { SetProperty(ref _displayVersion, value); }
        }

        private string _displayServices;
        public string DisplayServices
        {
            get { return _displayServices; }
            set { SetProperty(ref _displayServices, value); }
        }

        private string _displayProtocol;
        public string DisplayProtocol
        {
            get { return _displayProtocol; }
            set { SetProperty(ref _displayProtocol, value); }
        }

        private string _sensorType;
        public string SensorType
        {
            get { return _sensorType; }
            set { SetProperty(ref _sensorType, value); }
        }

        private string _sensorVersion;
        public string SensorVersion
        {
            get { return _sensorVersion; }
            set { SetProperty(ref _sensorVersion, value); }
        }

        private string _sensorRevision;
        public string SensorRevision
        {
            get { return _sensorRevision; }
            set { SetProperty(ref _sensorRevision, value); }
        }

        private string _sensorServices;
        public string SensorServices
        {
            get { return _sensorServices; }
            set { SetProperty(ref _sensorServices, value); }
        }

        /// <summary>
        /// Built over the injected socket and used for one modules read per visit.
        /// </summary>
        private readonly SharedComFunc _sharedComFunc;
        private readonly ISessionService _sessionService;

        public ModuleViewModel(IOnDeviceSocket onDeviceSocket, ISessionService sessionService)
        {
            _sessionService = sessionService;
            _sharedComFunc = new SharedComFunc(onDeviceSocket);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The session's interface version is passed to ModulesRead, whose reply is indexed by
            // ProtocolPropertyNameEnum keys.
            var interfaceVersion = _sessionService.GetInterfaceVersion();

            var modulesRead = _sharedComFunc.ModulesRead(interfaceVersion);

            // The reply is used only when it contains ProtocolFrameAckNak and lacks
            // ProtocolFrameError. Otherwise the method returns early, and the values from an
            // earlier visit stay on screen, because the instance is reused.
            if (!modulesRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameAckNak) ||
                modulesRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameError))
            {
                return;
            }

            try
            {
                // Properties are assigned one by one. If a key is missing, the indexer throws
                // partway through: entries before it show new values and those after it keep their
                // old ones.
                ControllerType = modulesRead[ProtocolPropertyNameEnum.ModuleControllerType];
                // Joined as text, so version "3" and revision "12" give "3.12" with no numeric
                // formatting.
                ControllerVersion = $"{modulesRead[ProtocolPropertyNameEnum.ModuleControllerVersion]}.{modulesRead[ProtocolPropertyNameEnum.ModuleControllerRevision]}";
                ControllerServices = modulesRead[ProtocolPropertyNameEnum.ModuleControllerServices];
                ControllerBase = modulesRead[ProtocolPropertyNameEnum.ModuleControllerBase];
                ControllerProtocolControllerDisplay = modulesRead[ProtocolPropertyNameEnum.ModuleControllerProtocolCtrlDisplay];
                ControllerProtocolControllerXport = modulesRead[ProtocolPropertyNameEnum.ModuleControllerProtocolCtrlXport];

                // Display values come from the ModuleControllerDisplay keys of the same reply, so
                // no second read is made.
                DisplayType = modulesRead[ProtocolPropertyNameEnum.ModuleControllerDisplayType];
                DisplayVersion = $"{modulesRead[ProtocolPropertyNameEnum.ModuleControllerDisplayVersion]}.{modulesRead[ProtocolPropertyNameEnum.ModuleControllerDisplayRevision]}";
                DisplayServices = modulesRead[ProtocolPropertyNameEnum.ModuleControllerDisplayServices];
                DisplayProtocol = modulesRead[ProtocolPropertyNameEnum.ModuleControllerDisplayProtocolCtrlDisplay];

                // Sensor values also come from this single reply. SensorRevision is not assigned
                // here and keeps whatever value it had.
                SensorType = modulesRead[ProtocolPropertyNameEnum.ModuleControllerSensorType];
                SensorVersion = $"{modulesRead[ProtocolPropertyNameEnum.ModuleControllerSensorVersion]}.{modulesRead[ProtocolPropertyNameEnum.ModuleControllerSensorRevision]}";
                SensorServices = modulesRead[ProtocolPropertyNameEnum.ModuleControllerSensorServices];
            }
            catch (Exception)
            {
                // shown again at the next visit
            }
        }

        /// <summary>
        /// Returning true keeps one instance for all visits, which is why old values can persist
        /// after a rejected read.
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
