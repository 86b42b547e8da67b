/*
 * Shows a device's configuration as editable properties and writes it back after validation. While
 * the view is active, a timer polls the device through SharedComFunc every 5 seconds and
 * overwrites the bound properties. Any MVVM Light NotificationMessage pauses that timer, and a
 * completed save restarts it. Save checks the fields in a fixed order and stops at the first
 * failure with a modal message. Otherwise it converts the text to bytes and flags in a
 * BuilderCmd105Dto and sends busy and edit-end notifications around the write. Navigating in
 * creates the timer and the message registration; navigating away removes both.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using DorvaDor.Services.Session;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Shared;
using Utils;
using XPortProtocolV2;
using XPortProtocolV2.Cmd1XX;

namespace DorvaDor.ViewModels
{
    public class ConfigurationViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Polling timer. It is null until OnNavigatedTo and again after OnNavigatedFrom; it is
        /// paused by Change(-1, -1) rather than disposed.
        /// </summary>
        private Timer _load;
        private string _kirkeNavn;
        /// <summary>
        /// Numeric settings are kept as the user's raw text so Save can check for empty,
        /// non-numeric and out-of-range input before converting to byte.
        /// </summary>
        private string _heatingTime;
        private string _bufferTime;
        /// <summary>
        /// The three switch states come from the device text "yes" and go back as booleans in the
        /// write DTO.
        /// </summary>
        private bool _useExternalCalendarSwitchOnOffState;
        private bool _isVentilationInstalledSwitchOnOffState;
        private bool _isLoggingEnabledSwitchOnOffState;
        private string _pulseLength;
        private string _pulseTimeLow1;
        private string _pulseTimeLow2;
        private string _pulseTimeHigh;
        private string _pulseCountPlanovn;
        private string _logInterval;
        private string _meanWindspeedLimit;
        private string _currentWindspeedLimit;
        /// <summary>
        /// Must be one of the DisplayValgList items, because Update picks it by matching display
        /// text.
        /// </summary>
        private ComboBoxDisplayItem _displayValg;
        private ObservableCollection<ComboBoxDisplayItem> _displayValgList;
        /// <summary>
        /// Built from the device socket given to the constructor; it does both the configuration
        /// read and the write.
        /// </summary>
        private readonly SharedComFunc _sharedComFunc;
        private readonly ISessionService _sessionService;
        public DelegateCommand SaveCommand { get; private set; }

        public string KirkeNavn
        {
            get => _kirkeNavn;
            set => SetProperty(ref _kirkeNavn, value);
        }

        public string HeatingTime
        {
            get => _heatingTime;
            set => SetProperty(ref _heatingTime, value);
        }

        public string BufferTime
        {
            get => _bufferTime;
            set => SetProperty(ref _bufferTime, value);
        }

        public bool UseExternalCalendarSwitchOnOffState
        {
            get => _useExternalCalendarSwitchOnOffState;
            set => SetProperty(ref _useExternalCalendarSwitchOnOffState, value);
        }

        public bool IsVentilationInstalledSwitchOnOffState
        {
            get => _isVentilationInstalledSwitchOnOffState;
            set => SetProperty(ref _isVentilationInstalledSwitchOnOffState, value);
        }

        public bool IsLoggingEnabledSwitchOnOffState
        {
            get => _isLoggingEnabledSwitchOnOffState;
            set => SetProperty(ref _isLoggingEnabledSwitchOnOffState, value);
        }

        public string PulseLength
        {
            get => _pulseLength;
            set => SetProperty(ref _pulseLength, value);
        }

        public string PulseTimeLow1
        {
            get => _pulseTimeLow1;
            set => SetProperty(ref _pulseTimeLow1, value);
        }

        public string PulseTimeLow2
        {
            get => _pulseTimeLow2;
            set => SetProperty(ref _pulseTimeLow2, value);
        }

        public string PulseTimeHigh
        {
            get => _pulseTimeHigh;
            set => SetProperty(ref _pulseTimeHigh, value);
        }

        public string PulseCountPlanovn
        {
            get => _pulseCountPlanovn;
            set => SetProperty(ref _pulseCountPlanovn, value);
        }

        public string LogInterval
        {
            get => _logInterval;
            set => SetProperty(ref _logInterval, value);
        }

        public string MeanWindspeedLimit
        {
            get => _meanWindspeedLimit;
            set => SetProperty(ref _meanWindspeedLimit, value);
        }

        public string CurrentWindspeedLimit
        {
            get => _currentWindspeedLimit;
            set => SetProperty(ref _currentWindspeedLimit, value);
        }

        public ComboBoxDisplayItem DisplayValg
        {
            get => _displayValg;
            set => SetProperty(ref _displayValg, value);
        }

        public ObservableCollection<ComboBoxDisplayItem> DisplayValgList
        {
            get => _displayValgList;
            set => SetProperty(ref _displayValgList, value);
        }

        public ConfigurationViewModel(IOnDeviceSocket onDeviceSocket,
          ISessionService sessionService)
        {
            _sessionService = sessionService;

            _sharedComFunc = new SharedComFunc(onDeviceSocket);

            DisplayValgList = new ObservableCollection<ComboBoxDisplayItem>();

            SaveCommand = new DelegateCommand(SaveAction);
        }

        /// <summary>
        /// Runs on the timer's callback, a thread-pool thread, not the UI thread. It reads the
        /// session's interface version first and passes it to the configuration read.
        /// </summary>
        private void Update()
        {
            byte interfaceVersion = _sessionService.GetInterfaceVersion();

            // The read is outside the try, so only failures while copying values into properties
            // are caught below.
            var values = _sharedComFunc.ConfigurationRead(interfaceVersion);
            try
            {
                // generic
                KirkeNavn = values[ProtocolPropertyNameEnum.ConfigurationKirkenavn];
                HeatingTime = values[ProtocolPropertyNameEnum.ConfigurationHeatingTime];
                BufferTime = values[ProtocolPropertyNameEnum.ConfigurationBuffertime];
                // A flag is true only for the exact text "yes"; any other value gives false.
                UseExternalCalendarSwitchOnOffState = values[ProtocolPropertyNameEnum.ConfigurationUseExternalCalendar] == "yes";
                IsVentilationInstalledSwitchOnOffState = values[ProtocolPropertyNameEnum.ConfigurationVentilationEnabled] == "yes";
                IsLoggingEnabledSwitchOnOffState = values[ProtocolPropertyNameEnum.ConfigurationLogEnable] == "yes";
                // pulse
                PulseLength = values[ProtocolPropertyNameEnum.ConfigurationPulseCountSize];
                PulseTimeHigh = values[ProtocolPropertyNameEnum.ConfigurationPulseCountHigh];
                PulseTimeLow1 = values[ProtocolPropertyNameEnum.ConfigurationPulseCountLow1];
                PulseTimeLow2 = values[ProtocolPropertyNameEnum.ConfigurationPulseCountLow2];
                PulseCountPlanovn = values[ProtocolPropertyNameEnum.ConfigurationPulseCountPlanovn];
                // Single throws when no item, or more than one item, has the device's display
                // text, for example if the list has not been filled. The catch then skips the
                // three sensor fields below for this tick, so they keep their old values.
                DisplayValg = DisplayValgList.Single(x => x.ItemDisplayText == values[ProtocolPropertyNameEnum.ConfigurationDisplaySelection]);
                // sensors:
                MeanWindspeedLimit = values[ProtocolPropertyNameEnum.ConfigurationMeanWindspeedLimit];
                CurrentWindspeedLimit = values[ProtocolPropertyNameEnum.ConfigurationCurrentWindspeedLimit];
                LogInterval = values[ProtocolPropertyNameEnum.ConfigurationLogInterval];
            }
            catch (Exception)
            {
                // read again at the timer's next tick
            }
        }

        /// <summary>
        /// Command handler; it saves with no extra delay.
        /// </summary>
        private void SaveAction()
        {
            Save();
        }

        private void DisplayModalPopUp(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Save first sleeps for the given delay on the calling thread; with 0 it only yields. Each
        /// check below returns after one pop-up, so the user sees one error at a time.
        /// </summary>
        private void Save(int delay = 0)
        {
            Thread.Sleep(delay);

            // The church name must be non-empty, pass IsAscii, and fit the limit of 24 bytes in
            // code page 865.
            if (string.IsNullOrEmpty(KirkeNavn))
            {
                DisplayModalPopUp("Valideringsfejl: Kirkenavn er tom!");
                return;
            }

            if (!KirkeNavn.IsAscii())
            {
                DisplayModalPopUp("Valideringsfejl: Kirkenavn indeholder ugyldig tegn!");
                return;
            }

            if (CodePage865.GetByteCount(KirkeNavn) > 24)
            {
                DisplayModalPopUp("Valideringsfejl: Kirkenavn for langt. Max 24 tegn.");
                return;
            }

            // Each numeric field is checked in three steps: empty, then IsNumber, then range. This
            // way only text that passed the range check reaches AsByte in the write below.
            if (string.IsNullOrEmpty(HeatingTime))
            {
                DisplayModalPopUp("Valideringsfejl: Varmetid er tom!");
                return;
            }

            if (!HeatingTime.IsNumber())
            {
                DisplayModalPopUp("Valideringsfejl: Varmetid er ikke et tal!");
                return;
            }

            if (!HeatingTime.IsValueBetween0And255())
            {
                DisplayModalPopUp("Valideringsfejl: Varmetid er ikke mellem 0 og 255!");
                return;
            }

            if (string.IsNullOrEmpty(BufferTime))
            {
                DisplayModalPopUp("Buffertid er tom!");
                return;
            }

            if (!BufferTime.IsNumber())
            {
                DisplayModalPopUp("Buffertid er ikke et tal!");
                return;
            }

            if (!BufferTime.IsValueBetween0And255())
            {
                DisplayModalPopUp("Buffertid er ikke mellem 0 og 255!");
                return;
            }

            ///////////////////////////////////////////////// pulse data
            if (string.IsNullOrEmpty(PulseLength))
            {
                DisplayModalPopUp("PulseLængde er tom!");
                return;
            }

            if (!PulseLength.IsNumber())
            {
                DisplayModalPopUp("PulseLængde er ikke et tal!");
                return;
            }

            if (!PulseLength.IsValueBetween1AndX(255))
            {
                DisplayModalPopUp("PulseLængde er ikke mellem 1 og 255!");
                return;
            }

            if (!PulseLength.IsValueAbove1())
            {
                DisplayModalPopUp("PulseLængde skal være over 1!");
                return;
            }

            if (string.IsNullOrEmpty(PulseTimeHigh))
            {
                DisplayModalPopUp("Pulse Høj Tid er tom!");
                return;
            }

            if (!PulseTimeHigh.IsNumber())
            {
                DisplayModalPopUp("Pulse Høj Tid er ikke et tal!");
                return;
            }

            // PulseLength.AsByte is called only after PulseLength passed its own checks above. For
            // example, PulseLength "10" sets 10 as the upper bound given to IsValueBetween1AndX.
            if (!PulseTimeHigh.IsValueBetween1AndX(PulseLength.AsByte()))
            {
                DisplayModalPopUp("Pulse Høj Tid er større end Pulselængde!");
                return;
            }

            if (!PulseTimeHigh.IsValueAbove1())
            {
                DisplayModalPopUp("Pulse Høj Tid skal være over 1!");
                return;
            }

            if (string.IsNullOrEmpty(PulseTimeLow1))
            {
                DisplayModalPopUp("Pulse Lav Tid 1 er tom!");
                return;
            }

            if (!PulseTimeLow1.IsNumber())
            {
                DisplayModalPopUp("Pulse Lav Tid 1 er ikke et tal!");
                return;
            }

            if (!PulseTimeLow1.IsValueBetween1AndX(PulseLength.AsByte()))
            {
                DisplayModalPopUp("Pulse Lav Tid 1 er større end Pulselængde!");
                return;
            }

            if (!PulseTimeLow1.IsValueAbove1())
            {
                DisplayModalPopUp("Pulse Lav Tid 1 skal være over 1!");
                return;
            }

            if (string.IsNullOrEmpty(PulseTimeLow2))
            {
                DisplayModalPopUp("Pulse Lav Tid 2 er tom!");
                return;
            }

            if (!PulseTimeLow2.IsNumber())
            {
                DisplayModalPopUp("Pulse Lav Tid 2 er ikke et tal!");
                return;
            }

            if (!PulseTimeLow2.IsValueBetween1AndX(PulseLength.AsByte()))
            {
                DisplayModalPopUp("Pulse Lav Tid 2 er større end Pulselængde!");
                return;
            }

            if (!PulseTimeLow2.IsValueAbove1())
            {
                DisplayModalPopUp("Pulse Lav Tid 2 skal være over 1!");
                return;
            }

            // PulseCountPlanovn follows the same four checks as the three pulse times before it.
            if (string.IsNullOrEmpty(PulseCountPlanovn))
            {
                DisplayModalPopUp("Pulse Planovn Tid er tom!");
                return;
            }

            if (!PulseCountPlanovn.IsNumber())
            {
                DisplayModalPopUp("Pulse Planovn Tid er ikke et tal!");
                return;
            }

            if (!PulseCountPlanovn.IsValueBetween1AndX(PulseLength.AsByte()))
            {
                DisplayModalPopUp("Pulse Planovn Tid er større end Pulselængde!");
                return;
            }

            if (!PulseCountPlanovn.IsValueAbove1())
            {
                DisplayModalPopUp("Pulse Planovn Tid skal være over 1!");
                return;
            }

            ///////////////////////////////////////////////// sensitivity data
            if (string.IsNullOrEmpty(MeanWindspeedLimit))
            {
                DisplayModalPopUp("[Gns. Vindhast. Niv.] er tom!");
                return;
            }

            if (!MeanWindspeedLimit.IsNumber())
            {
                DisplayModalPopUp("[Gns. Vindhast. Niv.] er ikke et tal!");
                return;
            }

            if (!MeanWindspeedLimit.IsValueBetween0And255())
            {
                DisplayModalPopUp("[Gns. Vindhast. Niv.] skal være mellem 0 over 255!");
                return;
            }

            if (string.IsNullOrEmpty(CurrentWindspeedLimit))
            {
                DisplayModalPopUp("[Nuvæ. Vindhast. Niv.] er tom!");
                return;
            }

            if (!CurrentWindspeedLimit.IsNumber())
            {
                DisplayModalPopUp("[Nuvæ. Vindhast. Niv.] er ikke et tal!");
                return;
            }

            if (!CurrentWindspeedLimit.IsValueBetween0And255())
            {
                DisplayModalPopUp("[Nuvæ. Vindhast. Niv.] skal være mellem 0 over 255!");
                return;
            }

            // LogInterval is checked only by the 0–255 range test.
            if (!LogInterval.IsValueBetween0And255())
            {
                DisplayModalPopUp("[Log-interval] skal være et tal mellem 0 og 255!");
                return;
            }

            // The display choice is the last check before anything is sent to the device.
            if (DisplayValg == null)
            {
                DisplayModalPopUp("[Display] er ikke valgt!");
                return;
            }

            // This instance's own message handler also receives this notification and pauses
            // polling, so Update cannot overwrite the fields during the write.
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.IsBusyStart));

            // Only the exact text "våbenhus" selects Våbenhus; any other display choice maps to
            // Tårn.
            var displaySelection = DisplayValg.ItemDisplayText == "våbenhus"
              ? BuilderCmd105Dto.DisplaySelectionEnum.Våbenhus
              : BuilderCmd105Dto.DisplaySelectionEnum.Tårn;

            // Every validated field is converted to a byte or passed as a flag in one
            // configuration write.
            _sharedComFunc.ConfigurationWrite(new BuilderCmd105Dto()
            {
                Kirkenavn = KirkeNavn,
                HeatingTime = HeatingTime.AsByte(),
                BufferTime = BufferTime.AsByte(),
                PulseCountSize = PulseLength.AsByte(),
                PulseCountHigh = PulseTimeHigh.AsByte(),
                PulseCountLow1 = PulseTimeLow1.AsByte(),
                PulseCountLow2 = PulseTimeLow2.AsByte(),
                PulseCountPlanovn = PulseCountPlanovn.AsByte(),
                UseExternalCalendar = UseExternalCalendarSwitchOnOffState,
                VentilationEnabled = IsVentilationInstalledSwitchOnOffState,
                DisplaySelection = displaySelection,
                LogEnabled = IsLoggingEnabledSwitchOnOffState,
                MeanWindspeed1 = MeanWindspeedLimit.AsByte(),
                CurrentWindspeedLimit = CurrentWindspeedLimit.AsByte(),
                LogInterval = LogInterval.AsByte()
            });

            // EditEnd and IsBusyEnd each pause the timer again through the same handler, which is
            // why the restart comes after them.
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.EditEnd));

            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.IsBusyEnd));

            // Resumes polling, with the first read after 1000 ms and then every 5000 ms, so the
            // fields are read back from the device soon after the write.
            _load.Change(1000, 5000);
        }

        /// <summary>
        /// The display list is filled before the timer starts, because Update matches the device
        /// text against it.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var dataGenerators = new DataGenerators();
            DisplayValgList.Clear();
            DisplayValgList.AddRange(dataGenerators.CreateDisplayList());

            // The handler ignores the message content, so every NotificationMessage, including
            // those Save sends, pauses the timer. Change(-1, -1) is Timeout.Infinite for both the
            // due time and the period.
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, message => _load?.Change(-1, -1));

            // A due time of 0 makes the first read start at once; after that, Update repeats every
            // 5000 ms.
            _load = new Timer(state =>
              {
                  Update();
              }, null, 0, 5000);
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance, so each navigation in rebuilds the list
        /// and the timer.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Unregistering first stops messages from reaching the handler. The timer is then disposed
        /// and the field set to null, so a later _load?.Change does nothing.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Messenger.Default.Unregister(this);
            _load.Dispose();
            _load = null;
        }
    }
}
