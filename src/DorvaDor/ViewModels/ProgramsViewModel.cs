/*
 * Loads nine device timer programs into a bindable list, hands one to an edit page, and writes the
 * whole set back to the device. Navigating here with no parameters clears the list, reads the
 * configuration and the timers through SharedComFunc using the session's interface version, then
 * adds items with Id 1 to 9 on the UI dispatcher. Tapping an item packs its fields into
 * NavigationParameters for the "ProgramsItem" view. Navigating back with parameters updates the
 * matching item in place. Saving looks up all nine items by Id, fills two command DTOs (timers 1–5
 * and 6–9) and passes both to one TimersWrite call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Shared;
using Utils;
using XPortProtocolV2;

namespace DorvaDor.ViewModels
{
    /// <summary>
    /// Because IsNavigationTarget always returns true, Prism reuses this instance, so ProgramList
    /// and its edited items persist across trips to the edit page and back.
    /// </summary>
    public class ProgramsViewModel : BindableBase, INavigationAware
    {
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Built in the constructor around the injected socket; every device read and write in this
        /// class goes through it.
        /// </summary>
        private readonly SharedComFunc _sharedComFunc;
        /// <summary>
        /// Only used to get the interface version passed to the configuration and timer reads.
        /// </summary>
        private readonly Services.Session.ISessionService _sessionService;

        /// <summary>
        /// Bound to the save action; it has no CanExecute, so it can run even while ProgramList is
        /// empty, and SaveTimers then throws on its first lookup.
        /// </summary>
        public DelegateCommand SaveCommand { get; set; }
        /// <summary>
        /// Runs ItemClicked, which reads SelectedItem, so the binding must update SelectedItem
        /// before this command fires.
        /// </summary>
        public DelegateCommand ItemTappedCommand { get; set; }
        private bool _calendarAllowUserChange;

        /// <summary>
        /// True only when the device configuration reports the external calendar setting as exactly
        /// "no"; any other value, including different casing, leaves it false.
        /// </summary>
        public bool CalendarAllowUserChange
        {
            get { return _calendarAllowUserChange; }
            set { SetProperty(ref _calendarAllowUserChange, value); }
        }

        private ObservableCollection<ProgramItem> _programList;
        /// <summary>
        /// Holds at most one item per Id 1 to 9 after a load; SaveTimers depends on each Id
        /// appearing exactly once.
        /// </summary>
        public ObservableCollection<ProgramItem> ProgramList
        {
            get { return _programList; }
            set { SetProperty(ref _programList, value); }
        }

        private ProgramItem _selectedItem;

        /// <summary>
        /// Set by the view's selection binding; ItemClicked ignores taps while it is null.
        /// </summary>
        public ProgramItem SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        /// <summary>
        /// Creates an empty list so bindings and Single lookups have a collection before the first
        /// load fills it.
        /// </summary>
        public ProgramsViewModel(IRegionManager regionManager, IOnDeviceSocket onDeviceSocket, Services.Session.ISessionService sessionService)
        {
            _regionManager = regionManager;
            _sessionService = sessionService;
            // The helper is created here rather than injected, so each view model instance has its
            // own wrapper over the same socket.
            _sharedComFunc = new SharedComFunc(onDeviceSocket);

            ProgramList = new ObservableCollection<ProgramItem>();

            SaveCommand = new DelegateCommand(SaveAction);
            ItemTappedCommand = new DelegateCommand(ItemClicked);
        }

        /// <summary>
        /// Turns the selected item's stored DTO into navigation parameters for the edit view;
        /// nothing is copied back here, since edits return through OnNavigatedTo.
        /// </summary>
        private void ItemClicked()
        {
            // A tap with no selection, such as a tap that cleared the selection, does nothing and
            // sends no EditStart.
            if (SelectedItem == null)
                return;

            // EditStart goes out before navigating; this method itself sends no matching EditEnd.
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.EditStart));

            var dto = SelectedItem.Source;

            var parameters = new NavigationParameters();
            parameters.Add("id", dto.Id);
            // Any state other than exactly "0" counts as enabled here, e.g. "1" or "2" gives true,
            // while SaveTimers maps only "1" to Set.
            parameters.Add("isEnabled", dto.State != "0");
            parameters.Add("startDateYear", dto.Year);
            parameters.Add("startDateMonth", dto.Month);
            parameters.Add("startDateDay", dto.Day);
            parameters.Add("startHour", dto.StartHours);
            parameters.Add("startMinutes", dto.StartMinutes);
            parameters.Add("stopHour", dto.StopHours);
            parameters.Add("stopMinutes", dto.StopMinutes);
            parameters.Add("state", dto.State);
            // Fields travel as the raw strings held by the DTO; only isEnabled is computed, and
            // the raw state is also passed alongside it.
            _regionManager.RequestNavigate("ContentMenuRegion", "ProgramsItem", parameters);
        }

        /// <summary>
        /// Brackets the save with start and end notifications so listeners can show a busy or
        /// editing state for its whole duration.
        /// </summary>
        private void SaveAction()
        {
            // Both start messages are sent before the write, and both end messages afterward
            // whatever the outcome, so listeners always see a matched pair.
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.EditStart));
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.IsBusyStart));

            try
            {
                // Any exception from a lookup, conversion or the write ends the save here; the
                // user gets no error, only the end notifications.
                SaveTimers();
            }
            catch (Exception)
            {
                // the list is not read in full: nothing is written
            }

            // Reached on success and on failure alike, because the catch above swallows
            // everything.
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.EditEnd));
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(AppConfig.IsBusyEnd));
        }

        /// <summary>
        /// Builds both command DTOs completely before sending, so a failure while reading any of
        /// the nine items stops everything before TimersWrite and the device gets nothing.
        /// </summary>
        private void SaveTimers()
        {
            // Timers 1 to 5 go in this DTO and timers 6 to 9 in cmd106; the inner braces only
            // scope the timer locals.
            var cmd103 = new XPortProtocolV2.Cmd1XX.BuilderCmd103Dto();
            {
                // Single throws when no item has Id 1 or when two do, for example after an empty
                // or partial load, and that exception aborts the save.
                var timer1 = ProgramList.Single(x => x.Id == 1);
                // Only the exact string "1" maps to Set; "0", any other text, null or empty all
                // map to Clr.
                cmd103.Timer1State = timer1.Source.State == "1"
                    ? XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Set
                    : XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Clr;
                // Hours, minutes, day and month are converted with AsByte, but the year uses
                // AsInt, since it does not fit the byte fields.
                cmd103.Timer1StartHour = timer1.Source.StartHours.AsByte();
                cmd103.Timer1StartMinutes = timer1.Source.StartMinutes.AsByte();
                cmd103.Timer1StopHour = timer1.Source.StopHours.AsByte();
                cmd103.Timer1StopMinutes = timer1.Source.StopMinutes.AsByte();
                cmd103.Timer1Day = timer1.Source.Day.AsByte();
                cmd103.Timer1Month = timer1.Source.Month.AsByte();
                // Year is the only field stored as an int in the command DTO.
                cmd103.Timer1Year = timer1.Source.Year.AsInt();

                // Timers 2 to 5 repeat the timer 1 mapping field for field, each found by its own
                // Id.
                var timer2 = ProgramList.Single(x => x.Id == 2);
                cmd103.Timer2State = timer2.Source.State == "1"
                    ? XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Set
                    : XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Clr;
                cmd103.Timer2StartHour = timer2.Source.StartHours.AsByte();
                cmd103.Timer2StartMinutes = timer2.Source.StartMinutes.AsByte();
                cmd103.Timer2StopHour = timer2.Source.StopHours.AsByte();
                cmd103.Timer2StopMinutes = timer2.Source.StopMinutes.AsByte();
                cmd103.Timer2Day = timer2.Source.Day.AsByte();
                cmd103.Timer2Month = timer2.Source.Month.AsByte();
                cmd103.Timer2Year = timer2.Source.Year.AsInt();

                var timer3 = ProgramList.Single(x => x.Id == 3);
                cmd103.Timer3State = timer3.Source.State == "1" 
                    ? XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Set 
                    : XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Clr;
                cmd103.Timer3StartHour = timer3.Source.StartHours.AsByte();
                cmd103.Timer3StartMinutes = timer3.Source.StartMinutes.AsByte();
                cmd103.Timer3StopHour = timer3.Source.StopHours.AsByte();
                cmd103.Timer3StopMinutes = timer3.Source.StopMinutes.AsByte();
                cmd103.Timer3Day = timer3.Source.Day.AsByte();
                cmd103.Timer3Month = timer3.Source.Month.AsByte();
                cmd103.Timer3Year = timer3.Source.Year.AsInt();

                var timer4 = ProgramList.Single(x => x.Id == 4);
                cmd103.Timer4State = timer4.Source.State == "1"
                    ? XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Set
                    : XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Clr;
                cmd103.Timer4StartHour = timer4.Source.StartHours.AsByte();
                cmd103.Timer4StartMinutes = timer4.Source.StartMinutes.AsByte();
                cmd103.Timer4StopHour = timer4.Source.StopHours.AsByte();
                cmd103.Timer4StopMinutes = timer4.Source.StopMinutes.AsByte();
                cmd103.Timer4Day = timer4.Source.Day.AsByte();
                cmd103.Timer4Month = timer4.Source.Month.AsByte();
                cmd103.Timer4Year = timer4.Source.Year.AsInt();

                var timer5 = ProgramList.Single(x => x.Id == 5);
                cmd103.Timer5State = timer5.Source.State == "1"
                    ? XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Set
                    : XPortProtocolV2.Cmd1XX.BuilderCmd103Dto.TimerStateEnum.Clr;
                cmd103.Timer5StartHour = timer5.Source.StartHours.AsByte();
                cmd103.Timer5StartMinutes = timer5.Source.StartMinutes.AsByte();
                cmd103.Timer5StopHour = timer5.Source.StopHours.AsByte();
                cmd103.Timer5StopMinutes = timer5.Source.StopMinutes.AsByte();
                cmd103.Timer5Day = timer5.Source.Day.AsByte();
                cmd103.Timer5Month = timer5.Source.Month.AsByte();
                cmd103.Timer5Year = timer5.Source.Year.AsInt();
            }
            
            // The second DTO has its own TimerStateEnum type, so the Set/Clr values here come from
            // BuilderCmd106Dto, not BuilderCmd103Dto.
            var cmd106 = new XPortProtocolV2.Cmd1XX.BuilderCmd106Dto();
            {
                // Timers 6 to 9 follow the same lookup and mapping rules as timers 1 to 5.
                var timer6 = ProgramList.Single(x => x.Id == 6);
                cmd106.Timer6State = timer6.Source.State == "1"
                    ? XPortProtocolV2.Cmd1XX.BuilderCmd106Dto.TimerStateEnum.Set
                    : XPortProtocolV2.Cmd1XX.BuilderCmd106Dto.TimerStateEnum.Clr;
                cmd106.Timer6StartHour = timer6.Source.StartHours.AsByte();
                cmd106.Timer6StartMinutes = timer6.Source.StartMinutes.AsByte();
                cmd106.Timer6StopHour = timer6.Source.StopHours.AsByte();
                cmd106.Timer6StopMinutes = timer6.Source.StopMinutes.AsByte();
                cmd106.Timer6Day = timer6.Source.Day.AsByte();
                cmd106.Timer6Month = timer6.Source.Month.AsByte();
                cmd106.Timer6Year = timer6.Source.Year.AsInt();
                
                var timer7 = ProgramList.Single(x => x.Id == 7);
                cmd106.Timer7State = timer7.Source.State == "1"
                    ? XPortProtocolV2.Cmd1XX.BuilderCmd106Dto.TimerStateEnum.Set
                    : XPortProtocolV2.Cmd1XX.BuilderCmd106Dto.TimerStateEnum.Clr;
                cmd106.Timer7StartHour = timer7.Source.StartHours.AsByte();
                cmd106.Timer7StartMinutes = timer7.Source.StartMinutes.AsByte();
                cmd106.Timer7StopHour = timer7.Source.StopHours.AsByte();
                cmd106.Timer7StopMinutes = timer7.Source.StopMinutes.AsByte();
                cmd106.Timer7Day = timer7.Source.Day.AsByte();
                cmd106.Timer7Month = timer7.Source.Month.AsByte();
                cmd106.Timer7Year = timer7.Source.Year.AsInt();
                
                var timer8 = ProgramList.Single(x => x.Id == 8);
                cmd106.Timer8State = timer8.Source.State == "1"
                    ? XPortProtocolV2.Cmd1XX.BuilderCmd106Dto.TimerStateEnum.Set
                    : XPortProtocolV2.Cmd1XX.BuilderCmd106Dto.TimerStateEnum.Clr;
                cmd106.Timer8StartHour = timer8.Source.StartHours.AsByte();
                cmd106.Timer8StartMinutes = timer8.Source.StartMinutes.AsByte();
                cmd106.Timer8StopHour = timer8.Source.StopHours.AsByte();
                cmd106.Timer8StopMinutes = timer8.Source.StopMinutes.AsByte();
                cmd106.Timer8Day = timer8.Source.Day.AsByte();
                cmd106.Timer8Month = timer8.Source.Month.AsByte();
                cmd106.Timer8Year = timer8.Source.Year.AsInt();
                
                var timer9 = ProgramList.Single(x => x.Id == 9);
                cmd106.Timer9State = timer9.Source.State == "1"
                    ? XPortProtocolV2.Cmd1XX.BuilderCmd106Dto.TimerStateEnum.Set
                    : XPortProtocolV2.Cmd1XX.BuilderCmd106Dto.TimerStateEnum.Clr;
                cmd106.Timer9StartHour = timer9.Source.StartHours.AsByte();
                cmd106.Timer9StartMinutes = timer9.Source.StartMinutes.AsByte();
                cmd106.Timer9StopHour = timer9.Source.StopHours.AsByte();
                cmd106.Timer9StopMinutes = timer9.Source.StopMinutes.AsByte();
                cmd106.Timer9Day = timer9.Source.Day.AsByte();
                cmd106.Timer9Month = timer9.Source.Month.AsByte();
                cmd106.Timer9Year = timer9.Source.Year.AsInt();
            }
  
            // One call sends both DTOs; it is reached only when all nine lookups and conversions
            // succeed.
            _sharedComFunc.TimersWrite(cmd103, cmd106);
        }

        /// <summary>
        /// Parameters decide the branch: any parameter means a return from editing an item, and no
        /// parameters means a fresh load from the device.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Any() is true for any parameter at all, so every navigation that carries data into
            // this view is treated as an item update.
            if (navigationContext.Parameters.Any())
            {
                // Single throws if no item has the passed id, which happens when the list was
                // never filled, for example after a failed timer read.
                var item = ProgramList.Single(x => x.Id == navigationContext.Parameters["id"].AsInt());

                // Builds a replacement DTO from the incoming parameters while keeping the existing
                // item's Id; every listed key must be present, because each value is read with
                // ToString.
                var dto = new ProgramItemDto
                {
                    Id = item.Id,
                    StartHours = navigationContext.Parameters["startHours"].ToString(),
                    StartMinutes = navigationContext.Parameters["startMinutes"].ToString(),
                    StopHours = navigationContext.Parameters["stopHours"].ToString(),
                    StopMinutes = navigationContext.Parameters["stopMinutes"].ToString(),
                    Day = navigationContext.Parameters["startDateDay"].ToString(),
                    Month = navigationContext.Parameters["startDateMonth"].ToString(),
                    Year = navigationContext.Parameters["startDateYear"].ToString(),
                    State = navigationContext.Parameters["state"].ToString()
                    
                };

                // Changes the existing item in place instead of replacing it, so the list keeps
                // its order and its bindings.
                item.Update(dto);
            }
            else
            {
                // Clears before reading so a reload never appends a second set of nine items; if
                // the read fails below, the list stays empty.
                ProgramList.Clear();

                // Registers this instance for notification messages on each parameterless
                // navigation; both handled cases currently do nothing.
                Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage>(this, (message) =>
                {
                    switch (message.Notification)
                    {
                        case AppConfig.Connected:
                            break;

                        case AppConfig.Disconnected:
                            break;
                    }
                });

                // The same interface version is passed to both the configuration read and the
                // timers read.
                var interfaceVersion = _sessionService.GetInterfaceVersion();

                // Runs on the calling thread; only the property update below is marshalled to the
                // UI dispatcher.
                var resultConfigurationRead = _sharedComFunc.ConfigurationRead(interfaceVersion);
                // Invoke blocks until the UI thread has applied the value, so the calendar flag is
                // set before the timers are read.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The indexer expects the external calendar key in the result; an exact "no"
                    // lets the user change calendar dates, anything else locks them.
                    CalendarAllowUserChange = resultConfigurationRead[ProtocolPropertyNameEnum.ConfigurationUseExternalCalendar] == "no";
                });

                // The result is keyed by ProtocolPropertyNameEnum and checked below for
                // acknowledgement and error keys before any value is used.
                var resultTimersRead = _sharedComFunc.TimersRead(interfaceVersion);
                // Items load only when an ack/nak key is present and no frame error key is
                // present; otherwise the method returns and the list stays empty.
                if (!resultTimersRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameAckNak) ||
                    resultTimersRead.Any(x => x.Key == ProtocolPropertyNameEnum.ProtocolFrameError))
                {
                    return;
                }

                // Items are added on the UI dispatcher because ProgramList is bound to the view.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // A failed lookup or item construction stops the remaining adds; items already
                    // added stay, leaving a partial list that SaveTimers later cannot save.
                    try
                    {
                        // Items are added in Id order 1 to 9, each built from that timer's state,
                        // start, stop and date values as the raw strings from the read.
                        ProgramList.Add(new ProgramItem(new ProgramItemDto
                        {
                            Id = 1,
                            State = resultTimersRead[ProtocolPropertyNameEnum.Timer1State],
                            StartHours = resultTimersRead[ProtocolPropertyNameEnum.Timer1StartHour],
                            StartMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer1StartMinutes],
                            StopHours = resultTimersRead[ProtocolPropertyNameEnum.Timer1StopHour],
                            StopMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer1StopMinutes],
                            Day = resultTimersRead[ProtocolPropertyNameEnum.Timer1Day],
                            Month = resultTimersRead[ProtocolPropertyNameEnum.Timer1Month],
                            Year = resultTimersRead[ProtocolPropertyNameEnum.Timer1Year],
                        }));

                        ProgramList.Add(new ProgramItem(new ProgramItemDto
                        {
                            Id = 2,
                            State = resultTimersRead[ProtocolPropertyNameEnum.Timer2State],
                            StartHours = resultTimersRead[ProtocolPropertyNameEnum.Timer2StartHour],
                            StartMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer2StartMinutes],
                            StopHours = resultTimersRead[ProtocolPropertyNameEnum.Timer2StopHour],
                            StopMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer2StopMinutes],
                            Day = resultTimersRead[ProtocolPropertyNameEnum.Timer2Day],
                            Month = resultTimersRead[ProtocolPropertyNameEnum.Timer2Month],
                            Year = resultTimersRead[ProtocolPropertyNameEnum.Timer2Year],
                        }));
                        
                        ProgramList.Add(new ProgramItem(new ProgramItemDto
                        {
                            Id = 3,
                            State = resultTimersRead[ProtocolPropertyNameEnum.Timer3State],
                            StartHours = resultTimersRead[ProtocolPropertyNameEnum.Timer3StartHour],
                            StartMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer3StartMinutes],
                            StopHours = resultTimersRead[ProtocolPropertyNameEnum.Timer3StopHour],
                            StopMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer3StopMinutes],
                            Day = resultTimersRead[ProtocolPropertyNameEnum.Timer3Day],
                            Month = resultTimersRead[ProtocolPropertyNameEnum.Timer3Month],
                            Year = resultTimersRead[ProtocolPropertyNameEnum.Timer3Year],
                        }));

                        ProgramList.Add(new ProgramItem(new ProgramItemDto
                        {
                            Id = 4,
                            State = resultTimersRead[ProtocolPropertyNameEnum.Timer4State],
                            StartHours = resultTimersRead[ProtocolPropertyNameEnum.Timer4StartHour],
                            StartMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer4StartMinutes],
                            StopHours = resultTimersRead[ProtocolPropertyNameEnum.Timer4StopHour],
                            StopMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer4StopMinutes],
                            Day = resultTimersRead[ProtocolPropertyNameEnum.Timer4Day],
                            Month = resultTimersRead[ProtocolPropertyNameEnum.Timer4Month],
                            Year = resultTimersRead[ProtocolPropertyNameEnum.Timer4Year],
                        }));

                        ProgramList.Add(new ProgramItem(new ProgramItemDto
                        {
                            Id = 5,
                            State = resultTimersRead[ProtocolPropertyNameEnum.Timer5State],
                            StartHours = resultTimersRead[ProtocolPropertyNameEnum.Timer5StartHour],
                            StartMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer5StartMinutes],
                            StopHours = resultTimersRead[ProtocolPropertyNameEnum.Timer5StopHour],
                            StopMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer5StopMinutes],
                            Day = resultTimersRead[ProtocolPropertyNameEnum.Timer5Day],
                            Month = resultTimersRead[ProtocolPropertyNameEnum.Timer5Month],
                            Year = resultTimersRead[ProtocolPropertyNameEnum.Timer5Year],
                        }));

                        ProgramList.Add(new ProgramItem(new ProgramItemDto
                        {
                            Id = 6,
                            State = resultTimersRead[ProtocolPropertyNameEnum.Timer6State],
                            StartHours = resultTimersRead[ProtocolPropertyNameEnum.Timer6StartHour],
                            StartMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer6StartMinutes],
                            StopHours = resultTimersRead[ProtocolPropertyNameEnum.Timer6StopHour],
                            StopMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer6StopMinutes],
                            Day = resultTimersRead[ProtocolPropertyNameEnum.Timer6Day],
                            Month = resultTimersRead[ProtocolPropertyNameEnum.Timer6Month],
                            Year = resultTimersRead[ProtocolPropertyNameEnum.Timer6Year],
                        }));

                        ProgramList.Add(new ProgramItem(new ProgramItemDto
                        {
                            Id = 7,
                            State = resultTimersRead[ProtocolPropertyNameEnum.Timer7State],
                            StartHours = resultTimersRead[ProtocolPropertyNameEnum.Timer7StartHour],
                            StartMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer7StartMinutes],
                            StopHours = resultTimersRead[ProtocolPropertyNameEnum.Timer7StopHour],
                            StopMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer7StopMinutes],
                            Day = resultTimersRead[ProtocolPropertyNameEnum.Timer7Day],
                            Month = resultTimersRead[ProtocolPropertyNameEnum.Timer7Month],
                            Year = resultTimersRead[ProtocolPropertyNameEnum.Timer7Year],
                        }));

                        ProgramList.Add(new ProgramItem(new ProgramItemDto
                        {
                            Id = 8,
                            State = resultTimersRead[ProtocolPropertyNameEnum.Timer8State],
                            StartHours = resultTimersRead[ProtocolPropertyNameEnum.Timer8StartHour],
                            StartMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer8StartMinutes],
                            StopHours = resultTimersRead[ProtocolPropertyNameEnum.Timer8StopHour],
                            StopMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer8StopMinutes],
                            Day = resultTimersRead[ProtocolPropertyNameEnum.Timer8Day],
                            Month = resultTimersRead[ProtocolPropertyNameEnum.Timer8Month],
                            Year = resultTimersRead[ProtocolPropertyNameEnum.Timer8Year],
                        }));

                        // Timer 9 is the last one read and the last held in cmd106 on save.
                        ProgramList.Add(new ProgramItem(new ProgramItemDto
                        {
                            Id = 9,
                            State = resultTimersRead[ProtocolPropertyNameEnum.Timer9State],
                            StartHours = resultTimersRead[ProtocolPropertyNameEnum.Timer9StartHour],
                            StartMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer9StartMinutes],
                            StopHours = resultTimersRead[ProtocolPropertyNameEnum.Timer9StopHour],
                            StopMinutes = resultTimersRead[ProtocolPropertyNameEnum.Timer9StopMinutes],
                            Day = resultTimersRead[ProtocolPropertyNameEnum.Timer9Day],
                            Month = resultTimersRead[ProtocolPropertyNameEnum.Timer9Month],
                            Year = resultTimersRead[ProtocolPropertyNameEnum.Timer9Year],
                        }));
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Confirm If this object is valid, return true
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism navigate back to this existing instance rather than
            // create a new one, which is what lets OnNavigatedTo find and update items loaded
            // earlier.
            return true;
        }

        /// <summary>
        /// For navigation back
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
