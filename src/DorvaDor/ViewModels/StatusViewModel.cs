/*
 * Shows and edits the controller's on/off state for the main plant, base heat, organ heat and
 * ventilation. On navigation the option lists are refilled, a timer starts polling Update every 5
 * seconds on a thread-pool thread, and the user type decides which controls are enabled. Update
 * reads status and configuration through the shared socket and selects, for each group, the list
 * item whose text matches the reported value. Save turns the four selections into one status
 * write. Any NotificationMessage pauses polling and Save restarts it, while leaving the view
 * disposes the timer.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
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
    /// <summary>
    /// Bound by the status view; each of the four groups has an enable flag, a selected item and an
    /// options list, and the options must be filled before Update or Save can match anything.
    /// </summary>
    public class StatusViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Polling timer; null before the first navigation and after leaving, and its Change calls
        /// both pause polling with (-1, -1) and resume it.
        /// </summary>
        private Timer _load;
        /// <summary>
        /// True for guest and organist users; Update then keeps IsVentilationInstalled false
        /// whatever the configuration says.
        /// </summary>
        private bool _isReadOnly;
        private bool _isSaveButtonEnabled;

        public DelegateCommand SaveCommand { get; private set; }

        public bool IsSaveButtonEnabled
        {
            get { return _isSaveButtonEnabled; }
            set { SetProperty(ref _isSaveButtonEnabled, value); }
        }

        #region SystemModeRequestStatusAnlæg

        /// <summary>
        /// Enables the main plant selector; only users who are neither guest nor organist get it.
        /// </summary>
        private bool _isSystemModeRequestAnlægEnabled;
        public bool IsSystemModeRequestAnlægEnabled
        {
            get { return _isSystemModeRequestAnlægEnabled; }
            set { SetProperty(ref _isSystemModeRequestAnlægEnabled, value); }
        }

        /// <summary>
        /// Set by Update to the list item whose text equals the reported value in upper case, and
        /// read by Save.
        /// </summary>
        private ComboBoxDisplayItem _systemModeRequestStatusAnlæg;
        public ComboBoxDisplayItem SystemModeRequestStatusAnlæg
        {
            get { return _systemModeRequestStatusAnlæg; }
            set { SetProperty(ref _systemModeRequestStatusAnlæg, value); }
        }

        private ObservableCollection<ComboBoxDisplayItem> _systemModeRequestStatusAnlægList;
        public ObservableCollection<ComboBoxDisplayItem> SystemModeRequestStatusAnlægList
        {
            get { return _systemModeRequestStatusAnlægList; }
            set { SetProperty(ref _systemModeRequestStatusAnlægList, value); }
        }

        #endregion

        #region SystemModeRequestStatusGrundvarme

        private bool _isSystemModeRequestGrundvarmeEnabled;
        public bool IsSystemModeRequestGrundvarmeEnabled
        {
            get { return _isSystemModeRequestGrundvarmeEnabled; }
            set { SetProperty(ref _isSystemModeRequestGrundvarmeEnabled, value); }
        }

        private ComboBoxDisplayItem _systemModeRequestStatusGrundvarme;
        public ComboBoxDisplayItem SystemModeRequestStatusGrundvarme
        {
            get { return _systemModeRequestStatusGrundvarme; }
            set { SetProperty(ref _systemModeRequestStatusGrundvarme, value); }
        }

        private ObservableCollection<ComboBoxDisplayItem> _systemModeRequestStatusGrundvarmeList;
        public ObservableCollection<ComboBoxDisplayItem> SystemModeRequestStatusGrundvarmeList
        {
            get { return _systemModeRequestStatusGrundvarmeList; }
            set { SetProperty(ref _systemModeRequestStatusGrundvarmeList, value); }
        }

        #endregion

        #region SystemModeRequestStatusOrgelvarme

        /// <summary>
        /// The only selector an organist may change.
        /// </summary>
        private bool _isSystemModeRequestOrgelvarmeEnabled;
        public bool IsSystemModeRequestOrgelvarmeEnabled
        {
            get { return _isSystemModeRequestOrgelvarmeEnabled; }
            set { SetProperty(ref _isSystemModeRequestOrgelvarmeEnabled, value); }
        }

        private ComboBoxDisplayItem _systemModeRequestStatusOrgelvarme;
        public ComboBoxDisplayItem SystemModeRequestStatusOrgelvarme
        {
            get { return _systemModeRequestStatusOrgelvarme; }
            set { SetProperty(ref _systemModeRequestStatusOrgelvarme, value); }
        }

        private ObservableCollection<ComboBoxDisplayItem> _systemModeRequestStatusOrgelvarmeList;
        public ObservableCollection<ComboBoxDisplayItem> SystemModeRequestStatusOrgelvarmeList
        {
            get { return _systemModeRequestStatusOrgelvarmeList; }
            set { SetProperty(ref _systemModeRequestStatusOrgelvarmeList, value); }
        }
        #endregion

        #region SystemModeRequestStatusUdluftning

        /// <summary>
        /// Serves as the ventilation group's enable flag; Update sets it from the configuration
        /// unless the view is read-only.
        /// </summary>
        private bool _isVentilationInstalled;
        public bool IsVentilationInstalled
        {
            get { return _isVentilationInstalled; }
            set { SetProperty(ref _isVentilationInstalled, value); }
        }

        private ComboBoxDisplayItem _systemModeRequestStatusUdluftning;
        public ComboBoxDisplayItem SystemModeRequestStatusUdluftning
        {
            get { return _systemModeRequestStatusUdluftning; }
            set { SetProperty(ref _systemModeRequestStatusUdluftning, value); }
        }

        private ObservableCollection<ComboBoxDisplayItem> _systemModeRequestStatusUdluftningList;
        public ObservableCollection<ComboBoxDisplayItem> SystemModeRequestStatusUdluftningList
        {
            get { return _systemModeRequestStatusUdluftningList; }
            set { SetProperty(ref _systemModeRequestStatusUdluftningList, value); }
        }

        #endregion

        /// <summary>
        /// Raw system mode text from the last status read, shown as it arrives.
        /// </summary>
        private string _currentSystemMode;
        public string CurrentSystemMode
        {
            get { return _currentSystemMode; }
            set { SetProperty(ref _currentSystemMode, value); }
        }

        /// <summary>
        /// Log buffer usage formatted with a percent sign, e.g. a reported 42 becomes "42 %".
        /// </summary>
        private string _logUsageInPercent;
        public string LogUsageInPercent
        {
            get { return _logUsageInPercent; }
            set { SetProperty(ref _logUsageInPercent, value); }
        }

        private readonly SharedComFunc _sharedComFunc;
        private readonly ISessionService _sessionService;

        public StatusViewModel(IOnDeviceSocket onDeviceSocket, ISessionService sessionService)
        {
            _sessionService = sessionService;
            // All reads and writes go through this wrapper around the injected socket.
            _sharedComFunc = new SharedComFunc(onDeviceSocket);

            // The lists are created once here and refilled on each navigation, so bindings keep
            // the same collection objects.
            SystemModeRequestStatusAnlægList = new ObservableCollection<ComboBoxDisplayItem>();
            SystemModeRequestStatusGrundvarmeList = new ObservableCollection<ComboBoxDisplayItem>();
            SystemModeRequestStatusOrgelvarmeList = new ObservableCollection<ComboBoxDisplayItem>();
            SystemModeRequestStatusUdluftningList = new ObservableCollection<ComboBoxDisplayItem>();

            SaveCommand = new DelegateCommand(SaveAction);
        }

        /// <summary>
        /// Runs on a thread-pool thread from the timer. Reads status, then configuration, and stops
        /// at the first reply that lacks the ack/nak entry or carries a frame error, leaving the
        /// shown values as they were.
        /// </summary>
        private void Update()
        {
            var protocolVersion = _sessionService.GetInterfaceVersion();
            var resultStatusRead = _sharedComFunc.StatusRead(protocolVersion);
            if (!resultStatusRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameAckNak)
                || resultStatusRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameError)) return;

            try
            {
                // Each value must match exactly one list item after upper-casing; e.g. a reported
                // "on" becomes "ON" and selects that item. A missing key, or zero or several
                // matches, throws, and the assignments made before the throw stay in place.
                SystemModeRequestStatusAnlæg = SystemModeRequestStatusAnlægList.Single(x => x.ItemDisplayText == resultStatusRead[ProtocolPropertyNameEnum.StatusSmrStatusAnlæg].ToUpperInvariant());
                SystemModeRequestStatusGrundvarme = SystemModeRequestStatusGrundvarmeList.Single(x => x.ItemDisplayText == resultStatusRead[ProtocolPropertyNameEnum.StatusGrundvarmeOnOffState].ToUpperInvariant());
                SystemModeRequestStatusOrgelvarme = SystemModeRequestStatusOrgelvarmeList.Single(x => x.ItemDisplayText == resultStatusRead[ProtocolPropertyNameEnum.StatusOrgelvarmeOnOffState].ToUpperInvariant());
                SystemModeRequestStatusUdluftning = SystemModeRequestStatusUdluftningList.Single(x => x.ItemDisplayText == resultStatusRead[ProtocolPropertyNameEnum.StatusVentilationOnOffState].ToUpperInvariant());
                CurrentSystemMode = resultStatusRead[ProtocolPropertyNameEnum.StatusSeSystemMode];
                LogUsageInPercent = string.Format("{0} %", resultStatusRead[ProtocolPropertyNameEnum.StatusLogBufferUsageInPercent]);
            }
            catch (Exception)
            {
                // read again at the timer's next tick
                return;
            }

            // Configuration is read only when the whole status block was applied.
            var resultConfigurationRead = _sharedComFunc.ConfigurationRead(protocolVersion);
            if (!resultConfigurationRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameAckNak)
                || resultConfigurationRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameError)) return;

            try
            {
                // Guests and organists never get the ventilation control enabled, whatever the
                // controller reports.
                if (_isReadOnly)
                {
                    IsVentilationInstalled = false;
                }
                else
                {
                    // Exact, case-sensitive comparison: only "yes" turns ventilation on; a missing
                    // key throws and is swallowed below, leaving the previous value.
                    IsVentilationInstalled = resultConfigurationRead[ProtocolPropertyNameEnum.ConfigurationVentilationEnabled] == "yes";
                }
            }
            catch (Exception)
            {
            }
        }

        private void SaveAction()
        {
            Save();
        }

        /// <summary>
        /// Writes the four selections as one status command. The delay defaults to 0 and blocks the
        /// calling thread; SaveAction passes none.
        /// </summary>
        private void Save(int delay = 0)
        {
            Thread.Sleep(delay);

            // With any selection still null there is nothing to write, so polling is just resumed.
            if (SystemModeRequestStatusAnlæg == null || SystemModeRequestStatusGrundvarme == null
                || SystemModeRequestStatusOrgelvarme == null || SystemModeRequestStatusUdluftning == null)
            {
                // nothing read from the controller yet
                _load.Change(1000, 5000);
                return;
            }

            // Defaults for a plant that is off: Sluk with low power. "HØJ" gives Tænd and Høj,
            // "LAV" gives Tænd and Lav, and any other text keeps the defaults.
            var anlæg = BuilderCmd102Dto.TændSlukEnum.Sluk;   // 1
            var effekt = BuilderCmd102Dto.EffektEnum.Lav;    // 1
            if (SystemModeRequestStatusAnlæg.ItemDisplayText == "HØJ" || SystemModeRequestStatusAnlæg.ItemDisplayText == "LAV")
            {
                anlæg = BuilderCmd102Dto.TændSlukEnum.Tænd;
                if (SystemModeRequestStatusAnlæg.ItemDisplayText == "HØJ")
                {
                    effekt = BuilderCmd102Dto.EffektEnum.Høj;
                }
            }

            // Each remaining group is Tænd only for the exact text "ON"; every other text sends
            // Sluk.
            var grundvarme = BuilderCmd102Dto.TændSlukEnum.Sluk;
            if (SystemModeRequestStatusGrundvarme.ItemDisplayText == "ON")
            {
                grundvarme = BuilderCmd102Dto.TændSlukEnum.Tænd;
            }

            var orgel = BuilderCmd102Dto.TændSlukEnum.Sluk;
            if (SystemModeRequestStatusOrgelvarme.ItemDisplayText == "ON")
            {
                orgel = BuilderCmd102Dto.TændSlukEnum.Tænd;
            }

            var udluftning = BuilderCmd102Dto.TændSlukEnum.Sluk;
            if (SystemModeRequestStatusUdluftning.ItemDisplayText == "ON")
            {
                udluftning = BuilderCmd102Dto.TændSlukEnum.Tænd;
            }

            // This instance's own message handler also receives these notifications, so sending
            // IsBusyStart pauses the timer and no poll runs during the write.
            Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyStart));

            _sharedComFunc.StatusWrite(new BuilderCmd102Dto
            {
                Anlæg = anlæg,
                HøjLavEffekt = effekt,
                Grundvarme = grundvarme,
                Orgel = orgel,
                Udluftning = udluftning
            });

            // EditEnd and IsBusyEnd follow the write in that order; each also reaches the handler
            // that stops the timer.
            Messenger.Default.Send(new NotificationMessage(AppConfig.EditEnd));

            Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyEnd));

            // Restarts polling after the pause: the first Update comes 1 second from now, then
            // every 5 seconds, so the view shows what the controller now reports.
            _load.Change(1000, 5000);
        }

        /// <summary>
        /// Prepares the view each time it is shown: refills the option lists, starts polling and
        /// applies the user type's permissions.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var dataGenerators = new DataGenerators();

            #region SystemModeRequestStatusAnlæg

            // Clearing before refilling keeps the bound collection and avoids duplicate items on
            // repeated navigation.
            SystemModeRequestStatusAnlægList.Clear();
            SystemModeRequestStatusAnlægList.AddRange(dataGenerators.CreateStatusAnlægList());

            #endregion

            #region SystemModeRequestStatusGrundvarme

            SystemModeRequestStatusGrundvarmeList.Clear();
            SystemModeRequestStatusGrundvarmeList.AddRange(dataGenerators.CreateStatusOnOffList());

            #endregion

            #region SystemModeRequestStatusOrgelvarme

            SystemModeRequestStatusOrgelvarmeList.Clear();
            SystemModeRequestStatusOrgelvarmeList.AddRange(dataGenerators.CreateStatusOnOffList());

            #endregion

            #region SystemModeRequestStatusUdluftning

            SystemModeRequestStatusUdluftningList.Clear();
            SystemModeRequestStatusUdluftningList.AddRange(dataGenerators.CreateStatusOnOffList());

            #endregion

            IsSystemModeRequestAnlægEnabled = true;
            IsSystemModeRequestGrundvarmeEnabled = true;
            IsSystemModeRequestOrgelvarmeEnabled = true;
            IsVentilationInstalled = true;

            // Any NotificationMessage, from this instance or elsewhere, stops the timer; only Save
            // or a new navigation restarts polling.
            Messenger.Default.Register<NotificationMessage>(this, (message) =>
            {
                _load?.Change(-1, -1);
            });


            // A due time of 0 makes the first Update run at once on a thread-pool thread, then
            // every 5000 ms.
            _load = new Timer(state =>
            {
                Update();
            }, null, 0, 5000);


            // Permissions are reset to full access first, then narrowed for guest and organist;
            // any other user type keeps full access.
            var logOnStatus = _sessionService.GetUserType();

            IsSystemModeRequestAnlægEnabled = true;
            IsSystemModeRequestGrundvarmeEnabled = true;
            IsSystemModeRequestOrgelvarmeEnabled = true;
            IsVentilationInstalled = true;
            IsSaveButtonEnabled = true;
            _isReadOnly = false;

            // Guests get a fully read-only view with saving disabled.
            if (logOnStatus == UserTypeEnum.Guest)
            {
                _isReadOnly = true;
                IsSystemModeRequestAnlægEnabled = false;
                IsSystemModeRequestGrundvarmeEnabled = false;
                IsSystemModeRequestOrgelvarmeEnabled = false;
                IsVentilationInstalled = false;
                IsSaveButtonEnabled = false;
            }

            // Organists may change only organ heat and save; Save still sends all four selections,
            // so the others go back as last read.
            if (logOnStatus == UserTypeEnum.Organist)
            {
                _isReadOnly = true;
                IsSystemModeRequestAnlægEnabled = false;
                IsSystemModeRequestGrundvarmeEnabled = false;
                IsSystemModeRequestOrgelvarmeEnabled = true;
                IsVentilationInstalled = false;
                IsSaveButtonEnabled = true;
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Leaving the view drops every messenger registration of this instance and disposes the
        /// timer, so no further Update polls the controller until OnNavigatedTo starts a new one.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Messenger.Default.Unregister(this);
            _load.Dispose();
            _load = null;
        }
    }
}
