/*
 * Edits the schedule of one program: whether it is enabled, a start date, and start and stop times
 * chosen from hour and minute combo lists. OnNavigatedTo rebuilds the four lists from scratch and
 * picks entries from the navigation parameters, or from the current time when the program is not
 * enabled. The minute lists hold only quarter-hours when both incoming minute values fall on a
 * quarter-hour. KeepChanges packs the chosen values and the program id into navigation parameters
 * and navigates ContentMenuRegion to ProgramsView, which is how the edit is handed back.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using Common.Logging;
using Utils;

namespace DorvaDor.ViewModels
{
    public class ProgramsItemViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// One logger per type, used only for a debug trace of the incoming schedule values.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRegionManager _regionManager;
        
        /// <summary>
        /// Not bound to the UI; taken from the "id" parameter on navigation in and sent back
        /// unchanged by KeepChanges.
        /// </summary>
        private int _id;
        private bool _isEnabled;
        private DateTime _selectedStartDate;
        private DateTime _maximumDate;
        private DateTime _minimumDate;
        private ComboBoxDisplayItem _selectedStartHours;
        private ObservableCollection<ComboBoxDisplayItem> _startHourList;
        private ComboBoxDisplayItem _selectedStartMinutes;
        private ObservableCollection<ComboBoxDisplayItem> _startMinutesList;
        private ComboBoxDisplayItem _selectedStopHours;
        private ObservableCollection<ComboBoxDisplayItem> _stopHourList;
        private ComboBoxDisplayItem _selectedStopMinutes;
        private ObservableCollection<ComboBoxDisplayItem> _stopMinutesList;

        public ProgramsItemViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;

            // UI bindings
            this.MaximumDate = new DateTime(2030, 1, 1);
            // MinimumDate is fixed when the instance is built and is not refreshed on later
            // navigations, even though the instance is reused.
            this.MinimumDate = DateTime.Now;

            this.StartHourList = new ObservableCollection<ComboBoxDisplayItem>();
            this.StartMinutesList = new ObservableCollection<ComboBoxDisplayItem>();
            this.StopHourList = new ObservableCollection<ComboBoxDisplayItem>();
            this.StopMinutesList = new ObservableCollection<ComboBoxDisplayItem>();

            // Placeholder selections keep these properties non-null before the first navigation,
            // so KeepChanges can read ItemValue without a null reference.
            SelectedStartHours = new ComboBoxDisplayItem();
            SelectedStartMinutes = new ComboBoxDisplayItem();
            SelectedStopHours = new ComboBoxDisplayItem();
            SelectedStopMinutes = new ComboBoxDisplayItem();

            KeepChangesCommand = new DelegateCommand(KeepChanges);
        }
        #region Bindings
        public DelegateCommand KeepChangesCommand { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        public DateTime SelectedStartDate
        {
            get { return _selectedStartDate; }
            set { SetProperty(ref _selectedStartDate, value); }
        }

        public DateTime MaximumDate
        {
            get { return _maximumDate; }
            set { SetProperty(ref _maximumDate, value); }
        }

        public DateTime MinimumDate
        {
            get { return _minimumDate; }
            set { SetProperty(ref _minimumDate, value); }
        }

        public ComboBoxDisplayItem SelectedStartHours
        {
            get { return _selectedStartHours; }
            set { SetProperty(ref _selectedStartHours, value); }
        }

        public ObservableCollection<ComboBoxDisplayItem> StartHourList
        {
            get { return _startHourList; }
            set { SetProperty(ref _startHourList, value); }
        }

        public ComboBoxDisplayItem SelectedStartMinutes
        {
            get { return _selectedStartMinutes; }
            set { SetProperty(ref _selectedStartMinutes, value); }
        }

        public ObservableCollection<ComboBoxDisplayItem> StartMinutesList
        {
            get { return _startMinutesList; }
            set { SetProperty(ref _startMinutesList, value); }
        }

        public ComboBoxDisplayItem SelectedStopHours
        {
            get { return _selectedStopHours; }
            set { SetProperty(ref _selectedStopHours, value); }
        }

        public ObservableCollection<ComboBoxDisplayItem> StopHourList
        {
            get { return _stopHourList; }
            set { SetProperty(ref _stopHourList, value); }
        }

        public ComboBoxDisplayItem SelectedStopMinutes
        {
            get { return _selectedStopMinutes; }
            set { SetProperty(ref _selectedStopMinutes, value); }
        }

        public ObservableCollection<ComboBoxDisplayItem> StopMinutesList
        {
            get { return _stopMinutesList; }
            set { SetProperty(ref _stopMinutesList, value); }
        }
        #endregion

        #region Methods
        private void KeepChanges()
        {
            // Each value travels under its own key. The date is split into year, month and day,
            // the times are the int ItemValue of each selected combo item, and "state" repeats
            // IsEnabled as the string "1" or "0".
            var parameters = new NavigationParameters
            {
                {"id", _id},
                {"isEnabled", IsEnabled},
                {"startDateYear", SelectedStartDate.Year},
                {"startDateMonth", SelectedStartDate.Month},
                {"startDateDay", SelectedStartDate.Day},
                {"startHours", SelectedStartHours.ItemValue},
                {"startMinutes", SelectedStartMinutes.ItemValue},
                {"stopHours", SelectedStopHours.ItemValue},
                {"stopMinutes", SelectedStopMinutes.ItemValue},
                {"state", IsEnabled ? "1" : "0"} // program is enabled
            };
            
            // The parameters are the only thing that carries the edit to ProgramsView; no state is
            // stored here beyond this call.
            _regionManager.RequestNavigate("ContentMenuRegion", "ProgramsView", parameters);
        }
        #endregion

        #region INavigationMethods
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses this instance, and the clearing at the top of
            // OnNavigatedTo is what stops the lists from growing on each visit.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Clear all entries
            StartHourList.Clear();
            StartMinutesList.Clear();
            StopHourList.Clear();
            StopMinutesList.Clear();

            NavigationParameters parameters = navigationContext.Parameters;

            // Fetch navigation values
            int startDateYear = parameters["startDateYear"].AsInt();
            int startDateMonth = parameters["startDateMonth"].AsInt();
            int startDateDay = parameters["startDateDay"].AsInt();
            int startHour = parameters["startHour"].AsInt();
            int startMinutes = parameters["startMinutes"].AsInt();
            int stopHour = parameters["stopHour"].AsInt();
            int stopMinutes = parameters["stopMinutes"].AsInt();
            
            Log.Debug($"{startDateYear} {startDateMonth} {startDateDay} {startHour} {startMinutes} {stopHour} {stopMinutes}");

            // Create the list of items (hours) to select
            foreach (var hour in Create0To24HourEntries())
            {
                // Each display string is parsed back into ItemValue, so "07" becomes 7, and the
                // Single lookups below match on that int.
                StartHourList.Add(new ComboBoxDisplayItem
                {
                    ItemValue = int.Parse(hour),
                    ItemDisplayText = hour
                });
            }

            foreach (var hour in Create0To24HourEntries())
            {
                StopHourList.Add(new ComboBoxDisplayItem
                {
                    ItemValue = int.Parse(hour),
                    ItemDisplayText = hour
                });
            }

            // Create the list of items (minutes) to select
            // If we have a 15 minutes value on both ends, restrict to that, else give the whole array
            bool using15MinInterval = false;
            // Example: startMinutes 30 and stopMinutes 45 give both combos the list 00, 15, 30,
            // 45. startMinutes 10 with stopMinutes 45 gives both the full 00 to 59 list, because
            // one choice is shared by start and stop. The test uses the incoming values even when
            // the program is not enabled.
            var list15Min = new List<int> { 0, 15, 30, 45 };
            if (list15Min.Contains(startMinutes) && list15Min.Contains(stopMinutes))
            {
                // The flag is kept because the disabled branch below picks different defaults
                // depending on which minute list was built.
                using15MinInterval = true;
                foreach (var minute in Create15MinIntervalEntries())
                {
                    StartMinutesList.Add(new ComboBoxDisplayItem
                    {
                        ItemValue = int.Parse(minute),
                        ItemDisplayText = minute
                    });
                }
                
                foreach (var minute in Create15MinIntervalEntries())
                {
                    StopMinutesList.Add(new ComboBoxDisplayItem
                    {
                        ItemValue = int.Parse(minute),
                        ItemDisplayText = minute
                    });
                }
            }
            else
            {
                foreach (var minute in Create0To59MinIntervalEntries())
                {
                    StartMinutesList.Add(new ComboBoxDisplayItem
                    {
                        ItemValue = int.Parse(minute),
                        ItemDisplayText = minute
                    });
                }

                foreach (var minute in Create0To59MinIntervalEntries())
                {
                    StopMinutesList.Add(new ComboBoxDisplayItem
                    {
                        ItemValue = int.Parse(minute),
                        ItemDisplayText = minute
                    });
                }
            }

            // Fetch data and populate ui components
            _id = (int)parameters["id"];
            // IsEnabled becomes true on every navigation, whatever the incoming "isEnabled" value;
            // that value only chooses which branch fills the selections.
            IsEnabled = true;
            // Unboxed with a direct cast, so "isEnabled" must arrive as a bool, just as "id" above
            // must arrive as an int; any other type throws.
            if ((bool)parameters["isEnabled"])
            {
                // Update property of the item clicked
                SelectedStartHours = StartHourList.Single(x => x.ItemValue == startHour);
                // Single throws unless exactly one item matches, so hours must lie in 0 to 23 and
                // minutes in 0 to 59. A quarter-hour value always finds its entry, because that
                // list is built only when both minute values are in it.
                SelectedStartMinutes = StartMinutesList.Single(x => x.ItemValue == startMinutes);
                SelectedStopHours = StopHourList.Single(x => x.ItemValue == stopHour);
                SelectedStopMinutes = StopMinutesList.Single(x => x.ItemValue == stopMinutes);

                // The DateTime constructor throws ArgumentOutOfRangeException for an impossible
                // date such as month 13 or 30 February. The result is already at midnight.
                var selectedDate = new DateTime(startDateYear, startDateMonth, startDateDay);
                SelectedStartDate = selectedDate.Date;
            }
            else
            {
                // A program that is not enabled gets defaults from today's date and time instead
                // of the incoming values.
                var date = DateTime.Now;
                startDateYear = date.Year;
                startDateMonth = date.Month;
                startDateDay = date.Day;

                if (using15MinInterval)
                {
                    // With quarter-hour lists, every selection falls to the first entry, which
                    // gives 00:00 to 00:00.
                    startHour = StartHourList[0].ItemValue;
                    startMinutes =  StartMinutesList[0].ItemValue;
                    stopHour = StopHourList[0].ItemValue;
                    stopMinutes = StopMinutesList[0].ItemValue;
                }
                else
                {
                    // With full lists, the range runs from now to one hour later at the same
                    // minute and wraps past midnight. At 14:07 it is 14:07 to 15:07; at 23:40 the
                    // stop hour is (23 + 1) % 24 = 0, which gives 00:40.
                    startHour = date.Hour;
                    startMinutes = date.Minute;
                    stopHour = (date.Hour + 1) % 24;
                    stopMinutes = date.Minute;
                }

                // Update property of the item clicked
                SelectedStartHours = StartHourList.Single(x => x.ItemValue == startHour);
                SelectedStartMinutes = StartMinutesList.Single(x => x.ItemValue == startMinutes);
                SelectedStopHours = StopHourList.Single(x => x.ItemValue == stopHour);
                SelectedStopMinutes = StopMinutesList.Single(x => x.ItemValue == stopMinutes);

                // Only the date part of now is kept, so the start date is today at midnight.
                SelectedStartDate = new DateTime(startDateYear, startDateMonth, startDateDay);
            }
        }
        #endregion

        #region Widgetdimensions
        /// <summary>
        /// Their int values match list15Min in OnNavigatedTo, which is what lets the quarter-hour
        /// selections find their entries.
        /// </summary>
        private List<string> Create15MinIntervalEntries()
        {
            return new List<string>
            {
                "00", "15", "30", "45"
            };
        }

        /// <summary>
        /// Enumerable.Range(0, 24) yields the 24 values 0 to 23, each written with two digits, so 7
        /// becomes "07".
        /// </summary>
        private List<string> Create0To24HourEntries()
        {
            var items = new List<string>();
            foreach (var i in Enumerable.Range(0, 24))
            {
                items.Add($"{i:D2}");
            }
            return items;
        }

        /// <summary>
        /// Sixty entries, "00" to "59", used for both minute combos when the incoming minutes are
        /// not both quarter-hours.
        /// </summary>
        private List<string> Create0To59MinIntervalEntries()
        {
            var items = new List<string>();
            foreach (var i in Enumerable.Range(0, 60))
            {
                items.Add($"{i:D2}");
            }
            return items;
        }
        #endregion
    }
}
