/*
 * Shows and sets a device's system clock. OnNavigatedTo fills hour and minute lists and starts a
 * timer that reads the device time through SharedComFunc every five seconds, parsing each reply
 * into date, hour and minute selections. Every NotificationMessage on the default messenger pauses
 * that polling, including the ones this class sends itself, so values being edited are not
 * overwritten by the next read. Save writes the chosen time, then restarts polling, and
 * OnNavigatedFrom unregisters and disposes the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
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
    public class SystemTimeViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Polling timer, null before OnNavigatedTo and after OnNavigatedFrom; Change(-1, -1)
        /// pauses it without disposing, and Save assumes it is set.
        /// </summary>
        private Timer _load;
        /// <summary>
        /// True from navigation until the first NotificationMessage arrives; while true, each
        /// successful read also copies the device time into SetTimeAsString.
        /// </summary>
        private bool _updateSetTime;

        public DelegateCommand SetTimeToNowCommand
        {
            get;
            private set;
        }

        public DelegateCommand SaveCommand { get; private set; }

        private DateTime _selectedDate;

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                SetProperty(ref _selectedDate, value);
            }
        }

        private DateTime _maximumDate;

        public DateTime MaximumDate
        {
            get { return _maximumDate; }
            set
            {
                SetProperty(ref _maximumDate, value);
            }
        }

        private DateTime _minimumDate;

        public DateTime MinimumDate
        {
            get { return _minimumDate; }
            set
            {
                SetProperty(ref _minimumDate, value);
            }
        }

        private ComboBoxDisplayItem _selectedHours;

        public ComboBoxDisplayItem SelectedHours
        {
            get { return _selectedHours; }
            set
            {
                SetProperty(ref _selectedHours, value);
            }
        }

        private ObservableCollection<ComboBoxDisplayItem> _hourList;

        public ObservableCollection<ComboBoxDisplayItem> HourList
        {
            get { return _hourList; }
            set
            {
                SetProperty(ref _hourList, value);
            }
        }

        private ComboBoxDisplayItem _selectedMinutes;

        public ComboBoxDisplayItem SelectedMinutes
        {
            get { return _selectedMinutes; }
            set
            {
                SetProperty(ref _selectedMinutes, value);
            }
        }

        private ObservableCollection<ComboBoxDisplayItem> _minutesList;

        public ObservableCollection<ComboBoxDisplayItem> MinutesList
        {
            get { return _minutesList; }
            set { SetProperty(ref _minutesList, value); }
        }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        private string _fullDateTime;

        public string FullDateTime
        {
            get { return _fullDateTime; }
            set { SetProperty(ref _fullDateTime, value); }
        }

        private string _setTimeAsString;

        public string SetTimeAsString
        {
            get { return _setTimeAsString; }
            set { SetProperty(ref _setTimeAsString, value); }
        }

        private string _message;

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        private readonly SharedComFunc _sharedComFunc;
        private readonly ISessionService _sessionService;

        public SystemTimeViewModel(IOnDeviceSocket onDeviceSocket, ISessionService sessionService)
        {
            SetTimeToNowCommand = new DelegateCommand(SetTimeToNow);
            _sessionService = sessionService;
            // Bounds for the selectable date: from the moment this instance is built up to 1
            // January 2030.
            MaximumDate = new DateTime(2030, 1, 1);
            MinimumDate = DateTime.Now;
            HourList = new ObservableCollection<ComboBoxDisplayItem>();
            MinutesList = new ObservableCollection<ComboBoxDisplayItem>();
            // Empty placeholder items keep the selections non-null until real list entries are
            // chosen.
            SelectedHours = new ComboBoxDisplayItem();
            SelectedMinutes = new ComboBoxDisplayItem();
            _sharedComFunc = new SharedComFunc(onDeviceSocket);
            SaveCommand = new DelegateCommand(SaveAction);
        }

        private void SetTimeToNow()
        {
            // Pause polling first so a tick arriving mid-edit cannot replace the values set below;
            // the EditStart message also reaches this instance's own handler, which pauses again
            // and clears _updateSetTime.
            _load?.Change(-1, -1);
            Messenger.Default.Send(new NotificationMessage(AppConfig.EditStart));
            DateTime dateTime = DateTime.Now;
            SelectedDate = dateTime.Date;
            // Single needs exactly one match, which holds once OnNavigatedTo has filled the lists
            // with every value 0–23 and 0–59; on an empty list it throws.
            SelectedHours = HourList.Single(x => x.ItemValue == dateTime.Hour);
            SelectedMinutes = MinutesList.Single(x => x.ItemValue == dateTime.Minute);
            FullDateTime = dateTime.ToStringDanishFormat();
            // Same text as FullDateTime but with every '.' replaced by ':'.
            SetTimeAsString = dateTime.ToStringDanishFormat().Replace(".", ":");
        }

        private void Update()
        {
            // Runs on a thread-pool thread via the timer callback.
            byte curIFVersion = _sessionService.GetInterfaceVersion();
            Dictionary<ProtocolPropertyNameEnum, string> results = _sharedComFunc.SystemTimeRead(curIFVersion);
            // A usable reply must carry an ack/nak entry and no error entry; otherwise nothing
            // changes and the next tick tries again.
            if (!results.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameAckNak) || results.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameError))
            {
                return;
            }

            try
            {
                // A missing SystemTime key throws and lands in the catch; FullDateTime is assigned
                // before parsing, so unparsable text is still shown.
                FullDateTime = results[ProtocolPropertyNameEnum.SystemTime];
                if (_updateSetTime)
                {
                    SetTimeAsString = FullDateTime;
                }

                // Expects hour and minute, then day-month-year, e.g. a leading "09:30" selects
                // hour entry 9 and minute entry 30.
                var dt = DateTime.ParseExact(FullDateTime, "HH:mm dd-MM-yyyy", CultureInfo.InvariantCulture);
                SelectedDate = dt.Date;
                SelectedHours = HourList.Single(x => x.ItemValue == dt.Hour);
                SelectedMinutes = MinutesList.Single(x => x.ItemValue == dt.Minute);
            }
            catch (Exception)
            {
                // read again at the timer's next tick
            }
        }

        private void SaveAction()
        {
            Save();
        }

        /// <summary>
        /// delay is in milliseconds; SaveAction uses the default 0.
        /// </summary>
        private void Save(int delay = 0)
        {
            Thread.Sleep(delay);
            Message = "";
            IsEnabled = false;
            Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyStart));
            // Seconds are always written as zero; only date, hour and minute are chosen.
            var newDateTime = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, SelectedHours.ItemValue, SelectedMinutes.ItemValue, 0);
            _sharedComFunc.SystemTimeWrite(new BuilderCmd101Dto
            {
                SystemTime = newDateTime
            });
            FullDateTime = newDateTime.ToStringDanishFormat().Replace(".", ":");
            Messenger.Default.Send(new NotificationMessage(AppConfig.EditEnd));
            Messenger.Default.Send(new NotificationMessage(AppConfig.IsBusyEnd));
            // Must follow the messages above, since the handler pauses the timer on each of them;
            // polling then resumes after one second and repeats every five.
            _load.Change(1000, 5000);
            IsEnabled = true;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Clearing first keeps repeated navigation from adding duplicate entries, which would
            // make Single throw.
            HourList.Clear();
            MinutesList.Clear();
            foreach (string time in Create0To24HourEntries())
            {
                HourList.Add(new ComboBoxDisplayItem
                {
                    ItemValue = int.Parse(time),
                    ItemDisplayText = time
                });
            }

            foreach (string time in Create0To59MinIntervalEntries())
            {
                MinutesList.Add(new ComboBoxDisplayItem
                {
                    ItemValue = int.Parse(time),
                    ItemDisplayText = time
                });
            }

            _updateSetTime = true;
            // Registered per navigation and removed in OnNavigatedFrom; the handler ignores
            // message content, so any NotificationMessage counts as the start of an edit.
            Messenger.Default.Register<NotificationMessage>(this, message =>
            {
                _load?.Change(-1, -1);
                _updateSetTime = false;
            });

            // Due time 0 reads the device immediately, then every 5000 ms.
            _load = new Timer(state => Update(), null, 0, 5000);
            IsEnabled = true;
        }

        /// <summary>
        /// Always true, so the region reuses this instance on every navigation.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Unregister before disposing so no message handler runs against the timer being
            // released; nulling it makes the null-conditional pauses no-ops.
            Messenger.Default.Unregister(this);
            _load.Dispose();
            _load = null;
        }

        /// <summary>
        /// Produces 24 zero-padded strings, "00" through "23", whose parsed values become the hour
        /// items.
        /// </summary>
        private List<string> Create0To24HourEntries()
        {
            var retList = new List<string>();
            foreach (int time in Enumerable.Range(0, 24))
            {
                retList.Add($"{time:D2}");
            }
            return retList;
        }

        /// <summary>
        /// Produces 60 zero-padded strings, "00" through "59", one per minute.
        /// </summary>
        private List<string> Create0To59MinIntervalEntries()
        {
            var retList = new List<string>();
            foreach (int time in Enumerable.Range(0, 60))
            {
                retList.Add($"{time:D2}");
            }
            return retList;
        }
    }
}
