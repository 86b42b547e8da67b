/*
 * Polls a controller every five seconds for temperature, humidity, wind and rain readings and
 * thermostat values, and writes the chosen thermostat values back. Prism navigation drives the
 * life cycle: OnNavigatedTo fills the thermostat lists, registers a message handler and starts the
 * timer, and OnNavigatedFrom undoes this. Each tick runs Update, which reads labels once and then
 * the readings through SharedComFunc, picking each thermostat value by matching its display text
 * in a list. Save parses the selected items and writes them. Any NotificationMessage pauses the
 * timer, and Save restarts it. The session's user type sets read-only mode, and its interface
 * version decides which fields are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using DorvaDor.Services.Session;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Utils;
using XPortProtocolV2;
using XPortProtocolV2.Cmd1XX;
using XPortProtocolV2.Extensions;

namespace DorvaDor.ViewModels
{
    public class TemperaturesViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Polling timer. It is null before OnNavigatedTo and after OnNavigatedFrom. Its callback
        /// runs Update on a thread-pool thread, and Change either pauses it with (-1, -1) or
        /// reschedules it.
        /// </summary>
        private Timer _load;
        /// <summary>
        /// Set in OnNavigatedTo for Guest and Organist users. While it is true, IsEnabled turns
        /// every sensor-present flag from the controller into false.
        /// </summary>
        private bool _isReadOnly;
        private bool _isSaveButtonEnabled;

        private bool _sensorPresentPlan;
        private bool _sensorPresentUde;

        private string _labelPlanovne;
        private string _temperaturPlan;
        private string _labelUde;
        private string _temperaturUde;
        private string _relativFugtighedSkib;
        private string _relativFugtighedUde;

        private string _labelGrundvarme;

        private bool _grundvarmeEnabled;

        /// <summary>
        /// Each selected item must be an instance from its matching list, because Update picks it
        /// from that list by display text.
        /// </summary>
        private ComboBoxDisplayItem _termostatGrundvarme;
        private ObservableCollection<ComboBoxDisplayItem> _termostatGrundvarmeList;

        private string _labelSkib;

        private bool _sensorPresentSkib;
        private string _temperaturSkib;
        private ComboBoxDisplayItem _termostatSkib;
        private ObservableCollection<ComboBoxDisplayItem> _termostatSkibList;

        private string _labelKor;

        private bool _sensorPresentKor;
        private string _temperaturKor;
        private ComboBoxDisplayItem _termostatKor;
        private ObservableCollection<ComboBoxDisplayItem> _termostatKorList;
        private string _labelOrgel;

        private bool _sensorPresentOrgel;
        private string _temperaturOrgel;
        private ComboBoxDisplayItem _termostatOrgel;
        private ObservableCollection<ComboBoxDisplayItem> _termostatOrgelList;
        private string _labelVåben;

        private bool _sensorPresentVåben;
        private string _temperaturVåben;
        private ComboBoxDisplayItem _termostatVåbenhus;
        private ObservableCollection<ComboBoxDisplayItem> _termostatVåbenhusList;

        
        /// <summary>
        /// Display strings for the two wind and rain inputs, filled from the raw controller values
        /// in Update.
        /// </summary>
        private string _meanWindSpeed1;
        private string _currentWindSpeed1;
        private string _raining1;
        private string _meanWindSpeed2;
        private string _currentWindSpeed2;
        private string _raining2;

        /// <summary>
        /// Built around the injected socket in the constructor. Every controller read and write in
        /// this class goes through it.
        /// </summary>
        private readonly Shared.SharedComFunc _sharedComFunc;
        private readonly ISessionService _sessionService;
        /// <summary>
        /// Becomes true only after an Update whose temperature frame passed the ack and error
        /// check, even if reading its fields then threw. Nothing resets it, so labels are fetched
        /// once for the life of this instance, including when Prism reuses the instance.
        /// </summary>
        private bool _labelSet;
        public DelegateCommand SaveCommand { get; private set; }

        public bool IsSaveButtonEnabled
        {
            get { return _isSaveButtonEnabled; }
            set { SetProperty(ref _isSaveButtonEnabled, value); }
        }

        public bool SensorPresentPlan
        {
            get { return _sensorPresentPlan; }
            set { SetProperty(ref _sensorPresentPlan, value); }
        }

        public bool SensorPresentUde
        {
            get { return _sensorPresentUde; }
            set { SetProperty(ref _sensorPresentUde, value); }
        }
        /// <summary>
        /// Starts true. Interface versions below 20 never update it, so there it stays true.
        /// </summary>
        private bool _sensorPresentWindSpeed0 = true;

        public bool SensorPresentWindSpeed0
        {
            get { return _sensorPresentWindSpeed0; }
            set { SetProperty(ref _sensorPresentWindSpeed0, value); }
        }
        private bool _sensorPresentWindSpeed1 = true;

        public bool SensorPresentWindSpeed1
        {
            get { return _sensorPresentWindSpeed1; }
            set { SetProperty(ref _sensorPresentWindSpeed1, value); }
        }

        /// <summary>
        /// On version 20 and up, true only when either wind sensor is present. Below version 20,
        /// every successful read forces it to true.
        /// </summary>
        private bool _sensorWindAndRainHeadersLabels = true;

        public bool SensorWindAndRainHeadersLabels
        {
            get { return _sensorWindAndRainHeadersLabels; }
            set { SetProperty(ref _sensorWindAndRainHeadersLabels, value); }
        }

        public string LabelPlanovne
        {
            get { return _labelPlanovne; }
            set { SetProperty(ref _labelPlanovne, value); }
        }
        public string TemperaturPlan
        {
            get { return _temperaturPlan; }
            set { SetProperty(ref _temperaturPlan, value); }
        }
        public string LabelUde
        {
            get { return _labelUde; }
            set { SetProperty(ref _labelUde, value); }
        }
        public string TemperaturUde
        {
            get { return _temperaturUde; }
            set { SetProperty(ref _temperaturUde, value); }
        }
        public string RelativFugtighedSkib
        {
            get { return _relativFugtighedSkib; }
            set { SetProperty(ref _relativFugtighedSkib, value); }
        }

        public string RelativFugtighedUde
        {
            get { return _relativFugtighedUde; }
            set { SetProperty(ref _relativFugtighedUde, value); }
        }
        public string LabelGrundvarme
        {
            get { return _labelGrundvarme; }
            set { SetProperty(ref _labelGrundvarme, value); }
        }
        public bool IsGrundvarmeEnabled
        {
            get { return _grundvarmeEnabled; }
            set { SetProperty(ref _grundvarmeEnabled, value); }
        }

        public ComboBoxDisplayItem TermostatGrundvarme
        {
            get { return _termostatGrundvarme; }
            set { SetProperty(ref _termostatGrundvarme, value); }
        }

        public ObservableCollection<ComboBoxDisplayItem> TermostatGrundvarmeList
        {
            get { return _termostatGrundvarmeList; }
            set { SetProperty(ref _termostatGrundvarmeList, value); }
        }
        public string LabelSkib
        {
            get { return _labelSkib; }
            set { SetProperty(ref _labelSkib, value); }
        }
        public bool SensorPresentSkib
        {
            get { return _sensorPresentSkib; }
            set { SetProperty(ref _sensorPresentSkib, value); }
        }

        public string TemperaturSkib
        {
            get { return _temperaturSkib; }
            set { SetProperty(ref _temperaturSkib, value); }
        }

        public ComboBoxDisplayItem TermostatSkib
        {
            get { return _termostatSkib; }
            set { SetProperty(ref _termostatSkib, value); }
        }
        public ObservableCollection<ComboBoxDisplayItem> TermostatSkibList
        {
            get { return _termostatSkibList; }
            set { SetProperty(ref _termostatSkibList, value); }
        }
        public string LabelKor
        {
            get { return _labelKor; }
            set { SetProperty(ref _labelKor, value); }
        }
        public bool SensorPresentKor
        {
            get { return _sensorPresentKor; }
            set { SetProperty(ref _sensorPresentKor, value); }
        }

        public string TemperaturKor
        {
            get { return _temperaturKor; }
            set { SetProperty(ref _temperaturKor, value); }
        }

        public ComboBoxDisplayItem TermostatKor
        {
            get { return _termostatKor; }
            set { SetProperty(ref _termostatKor, value); }
        }
        public ObservableCollection<ComboBoxDisplayItem> TermostatKorList
        {
            get { return _termostatKorList; }
            set { SetProperty(ref _termostatKorList, value); }
        }

        public string LabelOrgel
        {
            get { return _labelOrgel; }
            set { SetProperty(ref _labelOrgel, value); }
        }
        public bool SensorPresentOrgel
        {
            get { return _sensorPresentOrgel; }
            set { SetProperty(ref _sensorPresentOrgel, value); }
        }

        public string TemperaturOrgel
        {
            get { return _temperaturOrgel; }
            set { SetProperty(ref _temperaturOrgel, value); }
        }

        public ComboBoxDisplayItem TermostatOrgel
        {
            get { return _termostatOrgel; }
            set { SetProperty(ref _termostatOrgel, value); }
        }

        public ObservableCollection<ComboBoxDisplayItem> TermostatOrgelList
        {
            get { return _termostatOrgelList; }
            set { SetProperty(ref _termostatOrgelList, value); }
        }

        public string LabelVåben
        {
            get { return _labelVåben; }
            set { SetProperty(ref _labelVåben, value); }
        }
        public bool SensorPresentVåben
        {
            get { return _sensorPresentVåben; }
            set { SetProperty(ref _sensorPresentVåben, value); }
        }

        public string TemperaturVåben
        {
            get { return _temperaturVåben; }
            set { SetProperty(ref _temperaturVåben, value); }
        }

        public ComboBoxDisplayItem TermostatVåbenhus
        {
            get { return _termostatVåbenhus; }
            set { SetProperty(ref _termostatVåbenhus, value); }
        }

        public ObservableCollection<ComboBoxDisplayItem> TermostatVåbenhusList
        {
            get { return _termostatVåbenhusList; }
            set { SetProperty(ref _termostatVåbenhusList, value); }
        }

        public string MeanWindSpeed1
        {
            get { return _meanWindSpeed1; }
            set { SetProperty(ref _meanWindSpeed1, value); }
        }
        public string CurrentWindSpeed1
        {
            get { return _currentWindSpeed1; }
            set { SetProperty(ref _currentWindSpeed1, value); }
        }
        public string Raining1
        {
            get { return _raining1; }
            set { SetProperty(ref _raining1, value); }
        }
        public string MeanWindSpeed2
        {
            get { return _meanWindSpeed2; }
            set { SetProperty(ref _meanWindSpeed2, value); }
        }
        public string CurrentWindSpeed2
        {
            get { return _currentWindSpeed2; }
            set { SetProperty(ref _currentWindSpeed2, value); }
        }
        public string Raining2
        {
            get { return _raining2; }
            set { SetProperty(ref _raining2, value); }
        }

        /// <summary>
        /// The lists are created only here. OnNavigatedTo clears and refills them, so bindings keep
        /// the same collection instances.
        /// </summary>
        public TemperaturesViewModel(Shared.IOnDeviceSocket onDeviceSocket, ISessionService sessionService)
        {
            _sessionService = sessionService;
            _sharedComFunc = new Shared.SharedComFunc(onDeviceSocket);

            TermostatSkibList = new ObservableCollection<ComboBoxDisplayItem>();
            TermostatKorList = new ObservableCollection<ComboBoxDisplayItem>();
            TermostatOrgelList = new ObservableCollection<ComboBoxDisplayItem>();
            TermostatVåbenhusList = new ObservableCollection<ComboBoxDisplayItem>();
            TermostatGrundvarmeList = new ObservableCollection<ComboBoxDisplayItem>();
            SaveCommand = new DelegateCommand(SaveAction);
        }

        /// <summary>
        /// Masks a controller flag with the read-only state. For example, for a Guest user a sensor
        /// reported as "1" still yields false.
        /// </summary>
        private bool IsEnabled(bool evaluationValue)
        {
            if (_isReadOnly) return false;
            return evaluationValue;
        }

        /// <summary>
        /// Runs on each timer tick, in this order: fixed labels, controller labels, then readings.
        /// A rejected frame returns at once and skips the rest of the tick, and the next tick tries
        /// again.
        /// </summary>
        private void Update()
        {
            byte interfaceVersion = _sessionService.GetInterfaceVersion();

            // Version 18 and up gets fixed default labels; below 18 the labels stay null. The
            // _labelSet guard keeps later ticks from overwriting labels already read from the
            // controller.
            if (interfaceVersion >= 18 && !_labelSet)
            {
                LabelSkib = "Skib";
                LabelKor = "Kor";
                LabelOrgel = "Orgel";
                LabelVåben = "Våbenhus";
                LabelPlanovne = "Planovne";
                LabelGrundvarme = "Grundvarme";
                LabelUde = "Ude";
            }

            // Version 19 and up then replaces six of the defaults with the controller's labels,
            // while LabelGrundvarme keeps its default. For example, on version 19 LabelSkib is
            // first set to "Skib" and then to whatever the controller returns for Label1Skib.
            if (interfaceVersion >= 19 && !_labelSet)
            {
                var sensorLabels = _sharedComFunc.SensorLabelRead(interfaceVersion);

                // A usable frame must contain a ProtocolFrameAckNak entry and no
                // ProtocolFrameError entry. Otherwise the whole tick is abandoned, including the
                // temperature read, and _labelSet stays false, so labels are tried again next
                // tick.
                if (!sensorLabels.Any(x =>
                    x.Key == ProtocolPropertyNameEnum.ProtocolFrameAckNak) ||
                    sensorLabels.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameError))
                {
                    return;
                }

                // A missing key throws partway through. Labels assigned before it keep their new
                // values, the rest keep the defaults, and the temperature read still follows.
                try
                {
                    LabelSkib = sensorLabels[ProtocolPropertyNameEnum.Label1Skib];
                    LabelKor = sensorLabels[ProtocolPropertyNameEnum.Label2Kor];
                    LabelOrgel = sensorLabels[ProtocolPropertyNameEnum.Label3Orgel];
                    LabelVåben = sensorLabels[ProtocolPropertyNameEnum.Label4Våben];
                    LabelPlanovne = sensorLabels[ProtocolPropertyNameEnum.Label5Planovn];
                    LabelUde = sensorLabels[ProtocolPropertyNameEnum.Label6Ude];
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Uses the same ack and error check as the labels. A rejected frame returns before
            // _labelSet is set.
            Dictionary<ProtocolPropertyNameEnum, string> result = _sharedComFunc.TemperatureRead(interfaceVersion);

            if (!result.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameAckNak) ||
                  result.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameError))
            {
                return;
            }

            // Any missing key or failed match throws and skips every assignment after it for this
            // tick. Those properties keep their previous values.
            try
            {
                // The controller reports presence as the string "1". Any other value gives false,
                // and so does every value in read-only mode.
                SensorPresentSkib = IsEnabled(result[ProtocolPropertyNameEnum.SensorPresentSkib] == "1");
                SensorPresentKor = IsEnabled(result[ProtocolPropertyNameEnum.SensorPresentKor] == "1");
                SensorPresentOrgel = IsEnabled(result[ProtocolPropertyNameEnum.SensorPresentOrgel] == "1");
                SensorPresentVåben = IsEnabled(result[ProtocolPropertyNameEnum.SensorPresentVåben] == "1");
                SensorPresentPlan = IsEnabled(result[ProtocolPropertyNameEnum.SensorPresentPlan] == "1");
                SensorPresentUde = IsEnabled(result[ProtocolPropertyNameEnum.SensorPresentUde] == "1"); 

                TemperaturSkib = result[ProtocolPropertyNameEnum.TemperaturSkib];
                TemperaturKor = result[ProtocolPropertyNameEnum.TemperaturKor];
                TemperaturOrgel = result[ProtocolPropertyNameEnum.TemperaturOrgel];
                TemperaturVåben = result[ProtocolPropertyNameEnum.TemperaturVåben];
                TemperaturPlan = result[ProtocolPropertyNameEnum.TemperaturPlan];
                TemperaturUde = result[ProtocolPropertyNameEnum.TemperaturUde];
                RelativFugtighedUde = result[ProtocolPropertyNameEnum.RelativFugtighedUde];
                RelativFugtighedSkib = result[ProtocolPropertyNameEnum.RelativFugtighedSkib];
                
                // Single needs exactly one list item whose text equals the controller string. For
                // example, if the controller reports a value the generator never produced, Single
                // throws, and this field and all later ones (wind, rain) keep their old values on
                // every tick until the value matches. Duplicate list items would throw as well.
                TermostatSkib = TermostatSkibList.Single(x => x.ItemDisplayText == result[ProtocolPropertyNameEnum.TermostatSkib]);
                TermostatKor = TermostatKorList.Single(x => x.ItemDisplayText == result[ProtocolPropertyNameEnum.TermostatKor]);
                TermostatOrgel = TermostatOrgelList.Single(x => x.ItemDisplayText == result[ProtocolPropertyNameEnum.TermostatOrgel]);
                TermostatVåbenhus = TermostatVåbenhusList.Single(x => x.ItemDisplayText == result[ProtocolPropertyNameEnum.TermostatVåbenhus]);
                TermostatGrundvarme = TermostatGrundvarmeList.Single(x => x.ItemDisplayText == result[ProtocolPropertyNameEnum.TermostatGrundvarme]);

                // Wind values pass through ToDivideBy10ToString. Rain becomes "Ja" only for the
                // raw string "1"; any other value gives "Nej".
                MeanWindSpeed1 = result[ProtocolPropertyNameEnum.MeanWindspeed1].ToDivideBy10ToString();
                CurrentWindSpeed1 = result[ProtocolPropertyNameEnum.CurrentWindspeed1].ToDivideBy10ToString();
                Raining1 = result[ProtocolPropertyNameEnum.Raining1] == "1" ? "Ja" : "Nej";
                MeanWindSpeed2 = result[ProtocolPropertyNameEnum.MeanWindspeed2].ToDivideBy10ToString();
                CurrentWindSpeed2 = result[ProtocolPropertyNameEnum.CurrentWindspeed2].ToDivideBy10ToString();
                Raining2 = result[ProtocolPropertyNameEnum.Raining2] == "1" ? "Ja" : "Nej";
                // Reset to true on each successful read, so versions below 20 always show the
                // headers. Version 20 and up recomputes it just below.
                SensorWindAndRainHeadersLabels = true;

                // Only version 20 and up reports the wind-sensor flags. When neither sensor is
                // present, the headers are hidden.
                if (interfaceVersion >= 20)
                {
                    SensorPresentWindSpeed0 = IsEnabled(result[ProtocolPropertyNameEnum.SensorPresentWindSpeed0] == "1");
                    SensorPresentWindSpeed1 = IsEnabled(result[ProtocolPropertyNameEnum.SensorPresentWindSpeed1] == "1");
                    SensorWindAndRainHeadersLabels = SensorPresentWindSpeed0 || SensorPresentWindSpeed1;
                }
            }
            catch (Exception)
            {
                // read again at the timer's next tick
            }

            _labelSet = true;
        }

        /// <summary>
        /// Target of SaveCommand. It relies on Save's default delay of zero.
        /// </summary>
        private void SaveAction()
        {
            Save();
        }

        /// <summary>
        /// Writes the five selected thermostat values to the controller and then resumes polling.
        /// With the default delay of 0, Thread.Sleep only gives up the rest of the thread's time
        /// slice.
        /// </summary>
        private void Save(int delay = 0)
        {
            Thread.Sleep(delay);

            // The selections stay null until an Update has matched controller values. Saving
            // before then writes nothing and only reschedules polling: a read after one second,
            // then one every five seconds.
            if (TermostatSkib == null || TermostatKor == null || TermostatOrgel == null || TermostatVåbenhus == null || TermostatGrundvarme == null)
            {
                // nothing read from the controller yet
                _load.Change(1000, 5000);
                return;
            }

            // Each value is the selected item's display text, converted by
            // ParseToDoubleDanishCulture. This is the same text Update matched against the
            // controller string.
            var valSkib = TermostatSkib.ItemDisplayText.ParseToDoubleDanishCulture();
            var valKor = TermostatKor.ItemDisplayText.ParseToDoubleDanishCulture();
            var valOrgel = TermostatOrgel.ItemDisplayText.ParseToDoubleDanishCulture();
            var valVåben = TermostatVåbenhus.ItemDisplayText.ParseToDoubleDanishCulture();
            var valGrund = TermostatGrundvarme.ItemDisplayText.ParseToDoubleDanishCulture();

            // MVVM Light's Messenger calls this instance's own handler as well, so this busy
            // notice pauses the timer and no new tick starts during the write.
            Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyStart));

            _sharedComFunc.TemperatureWrite(new BuilderCmd100Dto
            {
                TermostatSkib = valSkib,
                TermostatKor = valKor,
                TermostatOrgel = valOrgel,
                TermostatVåbenhus = valVåben,
                TermostatGrundvarme = valGrund
            });

            // EditEnd and IsBusyEnd also reach this instance's handler, and each pauses the timer
            // again.
            Messenger.Default.Send(new NotificationMessage(AppConfig.EditEnd));

            Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyEnd));

            // Must come after the three notifications, because each of them pauses the timer
            // through the handler registered in OnNavigatedTo. Restarting earlier would leave
            // polling stopped.
            _load.Change(1000, 5000);
        }
        /// <summary>
        /// Runs on every navigation to this view, including when Prism reuses this instance.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            DataGenerators dataGen = new DataGenerators();

            // Clearing before refilling keeps each list free of duplicates across repeated visits,
            // which the Single lookups in Update depend on.
            TermostatSkibList.Clear();
            // Skib, Kor, Orgel and Våbenhus share one generator; Grundvarme uses a different one.
            TermostatSkibList.AddRange(dataGen.Create10To25TemperatureInterval());

            TermostatKorList.Clear();
            TermostatKorList.AddRange(dataGen.Create10To25TemperatureInterval());

            TermostatOrgelList.Clear();
            TermostatOrgelList.AddRange(dataGen.Create10To25TemperatureInterval());

            TermostatVåbenhusList.Clear();
            TermostatVåbenhusList.AddRange(dataGen.Create10To25TemperatureInterval());

            TermostatGrundvarmeList.Clear();
            TermostatGrundvarmeList.AddRange(dataGen.Create2To15TemperatureInterval());

            // The handler ignores the message content, so every NotificationMessage, including
            // those this class sends, pauses polling until Save calls Change again. The ?. covers
            // a message that arrives before the timer below is created.
            Messenger.Default.Register<NotificationMessage>(this, message =>
            {
                _load?.Change(-1, -1);
            });

            // A due time of 0 runs the first Update at once on a thread-pool thread, and later
            // ones every 5000 ms.
            _load = new Timer(state => { Update(); }, null, 0, 5000);

            // Each visit starts editable and is then narrowed for the current user, so a change of
            // user between visits takes effect.
            _isReadOnly = false;
            IsSaveButtonEnabled = true;
            IsGrundvarmeEnabled = true;

            var userType = _sessionService.GetUserType();

            // Guest and Organist users see readings but cannot save or change Grundvarme, and they
            // never get a true sensor-present flag. Every other user type can edit, including None
            // after a session Reset.
            if (userType == UserTypeEnum.Guest || userType == UserTypeEnum.Organist)
            {
                _isReadOnly = true;
                IsSaveButtonEnabled = false;
                IsGrundvarmeEnabled = false;
            }

        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation to the view instead
        /// of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Unregistering first stops the handler from touching _load once it is disposed. Setting
        /// _load to null leaves the next OnNavigatedTo to create a fresh timer.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Messenger.Default.Unregister(this);
            _load.Dispose();
            _load = null;
        }
    }
}
