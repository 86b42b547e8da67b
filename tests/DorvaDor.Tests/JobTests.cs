/*
 * Drives each job of the program through its view model: the church list and editor on their own,
 * and the later screens against a TestController, whose Session, Socket and ComFunc the view
 * models share. Navigation goes to a RecordingRegionManager, so tests check the recorded region,
 * view name and parameters instead of shown views. Screens that read the controller in the
 * background are started with OnNavigatedTo, awaited with TestController.WaitFor on a property
 * their reply fills, and stopped with OnNavigatedFrom before the controller is disposed. Edits
 * follow one order: StartEditing, the property changes, SaveCommand, then a property is cleared so
 * the read-back can be seen. Settings.Default and Messenger.Default are static, so what one test
 * sets through them is seen by the others.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using DorvaDor.Properties;
using DorvaDor.Services.ApplicationState;
using DorvaDor.Services.BuildVersion;
using DorvaDor.Services.SavedChurch;
using DorvaDor.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Prism.Commands;
using Prism.Regions;
using Shared;
using XPortProtocolV2;
using XPortProtocolV2.Cmd1XX;
using Xunit;

namespace DorvaDor.Tests
{
    /// <summary>Each job of the program through its view model, with the real services and socket against the controller stand-in.</summary>
    public class JobTests
    {
        /// <summary>
        /// Empty navigation context for screens that take no parameters; the same instance is
        /// passed to both OnNavigatedTo and OnNavigatedFrom.
        /// </summary>
        private static readonly NavigationContext NoParameters = new NavigationContext(new NavigationParameters());

        // What the views' focus triggers send before the user edits: it pauses the screens' polling
        private static void StartEditing()
        {
            // Messenger.Default is static, so this reaches every recipient registered for
            // NotificationMessage, not only the screen under test.
            Messenger.Default.Send(new NotificationMessage(AppConfig.EditStart));
        }

        [Fact]
        public void TheChurchListConnectsToTheChosenChurchsHostAndPort()
        {
            // Set before SavedChurchService is built; the assertions below expect the four entries
            // Kirkenavn 1 to 4 with Addresse 1 to 4, which these tests get with this flag on.
            Settings.Default.ApplicationFirstRun = true;
            var savedChurchService = new SavedChurchService();
            var churches = savedChurchService.Get();
            // Index 1 gets a host and port, index 2 an empty location, and index 0 keeps "Addresse
            // 1", which has no colon: one location that can connect and two that cannot.
            churches[1].Location = "localhost:10001";
            churches[2].Location = "";
            savedChurchService.Set(churches);
            // The stored church name and location are what the list screen uses to choose its
            // SelectedItem when it opens.
            var applicationStateService = new ApplicationStateService();
            applicationStateService.SetSelectedChurchName("Kirkenavn 2");
            applicationStateService.SetSelectedChurchLocation("localhost:10001");
            var regionManager = new RecordingRegionManager();
            var viewModel = new ChooseChurchViewModel(regionManager, savedChurchService, applicationStateService);

            // The "in-use" cause becomes the busy message asserted below.
            viewModel.OnNavigatedTo(new NavigationContext(new NavigationParameters { { "cause", "in-use" } }));
            Assert.Equal(new[] { "Kirkenavn 1", "Kirkenavn 2", "Kirkenavn 3", "Kirkenavn 4" }, viewModel.Items.Select(x => x.Name));
            Assert.Equal("Kirkenavn 2", viewModel.SelectedItem.Name);
            Assert.Equal("Kontrollern er optaget. Prøv igen senere.", viewModel.Message);

            // "localhost:10001" is split at the colon into the location "localhost" and the port
            // "10001", sent as two separate navigation parameters to ConnectingView.
            viewModel.ConnectCommand.Execute(null);
            var request = Assert.Single(regionManager.Requests);
            Assert.Equal(("ContentRegion", "ConnectingView"), (request.Region, request.Source));
            Assert.Equal("localhost", request.Parameters["location"]);
            Assert.Equal("10001", request.Parameters["port"]);

            // Neither an empty location nor one with no port navigates, so the recorded requests
            // stay at the single one from above.
            viewModel.SelectedItem = viewModel.Items[2];
            viewModel.ConnectCommand.Execute(null);
            viewModel.SelectedItem = viewModel.Items[0]; // "Addresse 1": no port
            viewModel.ConnectCommand.Execute(null);
            Assert.Single(regionManager.Requests);
        }

        [Fact]
        public void EditingAChurchSavesItAndReturnsToTheList()
        {
            Settings.Default.ApplicationFirstRun = true;
            var savedChurchService = new SavedChurchService();
            var applicationStateService = new ApplicationStateService();
            var regionManager = new RecordingRegionManager();
            var viewModel = new EditChurchViewModel(regionManager, savedChurchService, applicationStateService);

            // The entry itself goes in as the "SavedChurchEntry" parameter; its fields fill Name
            // and Location.
            viewModel.OnNavigatedTo(new NavigationContext(new NavigationParameters { { "SavedChurchEntry", savedChurchService.Get()[2] } }));
            Assert.Equal(("Kirkenavn 3", "Addresse 3"), (viewModel.Name, viewModel.Location));
            viewModel.Name = "Sct. Peders";
            viewModel.Location = "localhost:10003";
            // DoneCommand writes the edits back into the same slot, index 2, keeping the order of
            // the others, records the new name as the selected church and returns to
            // ChooseChurchView.
            viewModel.DoneCommand.Execute(null);

            Assert.Equal(new[] { "Kirkenavn 1", "Kirkenavn 2", "Sct. Peders", "Kirkenavn 4" }, savedChurchService.Get().Select(x => x.Name));
            Assert.Equal("localhost:10003", savedChurchService.Get()[2].Location);
            Assert.Equal("Sct. Peders", applicationStateService.GetSelectedChurchName());
            Assert.Equal("ChooseChurchView", Assert.Single(regionManager.Requests).Source);
        }

        [Fact]
        public void ConnectingReadsTheInterfaceVersionWritesTheClientsAndReadsThePasswords()
        {
            // UserTypeEnum.None: nobody is logged in yet, as before the login screen.
            using (var controller = new TestController(UserTypeEnum.None))
            {
                // ConnectingViewModel's calls in its order; its navigation runs on the WPF dispatcher
                var comFunc = controller.ComFunc;
                // The controller reports interface version "20".
                Assert.Equal("20", comFunc.InterfaceVersionRead()[ProtocolPropertyNameEnum.InterfaceVersion]);
                // The client's own interface version from AppConfig is written to the controller;
                // the write must return true.
                Assert.True(comFunc.InterfaceVersionWrite(new BuilderCmd111Dto { InterfaceInfo = AppConfig.ClientInterfaceVersion }));
                // The four passwords come back in the order system administrator, administrator,
                // organist, guest, as the Passwords helper arranges them.
                Assert.Equal(new[] { "system", "admin", "organist", "gæst" }, Passwords(comFunc));
            }
            // Connect reports the failure by returning false rather than throwing, and needs no
            // controller for it.
            Assert.False(new OnDeviceSocketWindows().Connect("kirke.invalid", 10001)); // a name that doesn't resolve
        }

        /// <summary>
        /// Builds the login screen with the four passwords read from the controller as navigation
        /// parameters keyed "sysadmin", "admin", "organist" and "gæst", which differ from the user
        /// names the screen offers.
        /// </summary>
        private static EnterPasswordViewModel LoginScreen(TestController controller, RecordingRegionManager regionManager)
        {
            var passwords = controller.ComFunc.PasswordRead(20);
            var viewModel = new EnterPasswordViewModel(regionManager, controller.Session);
            viewModel.OnNavigatedTo(new NavigationContext(new NavigationParameters
            {
                { "sysadmin", passwords[ProtocolPropertyNameEnum.PasswordSysAdmin] },
                { "admin", passwords[ProtocolPropertyNameEnum.PasswordAdmin] },
                { "organist", passwords[ProtocolPropertyNameEnum.PasswordOrganist] },
                { "gæst", passwords[ProtocolPropertyNameEnum.PasswordGæst] },
            }));
            return viewModel;
        }

        [Theory]
        [InlineData("System Administrator", "system", UserTypeEnum.SysAdmin)]
        [InlineData("Administrator", "admin", UserTypeEnum.Admin)]
        [InlineData("Organist", "organist", UserTypeEnum.Organist)]
        [InlineData("Gæst", "gæst", UserTypeEnum.Guest)]
        public void LoggingInWithTheControllersPasswordOpensTheMainScreen(string user, string password, UserTypeEnum userType)
        {
            using (var controller = new TestController(UserTypeEnum.None))
            {
                var regionManager = new RecordingRegionManager();
                var viewModel = LoginScreen(controller, regionManager);

                // SelectedItem takes the displayed user name, such as "System Administrator", not
                // a parameter key.
                viewModel.SelectedItem = user;
                Messenger.Default.Send(new NotificationMessage("password:" + password)); // as EnterPasswordView sends it
                // The typed password reaches the view model only through the messenger
                // notification with the "password:" prefix; the command compares it with the
                // password of the selected user.
                viewModel.ValidatePasswordCommand.Execute(null);

                // On a match the session's user type is set from the chosen user, and one
                // navigation goes to MainView in ContentRegion.
                Assert.Equal(userType, controller.Session.GetUserType());
                Assert.Equal(("ContentRegion", "MainView"), (regionManager.Requests.Single().Region, regionManager.Requests.Single().Source));
            }
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            using (var controller = new TestController(UserTypeEnum.None))
            {
                var regionManager = new RecordingRegionManager();
                var viewModel = LoginScreen(controller, regionManager);

                viewModel.SelectedItem = "Administrator";
                // "organist" is a real controller password, but not Administrator's, so the check
                // is made per user, not against any of the four.
                Messenger.Default.Send(new NotificationMessage("password:organist"));
                viewModel.ValidatePasswordCommand.Execute(null);

                // A refusal only sets the message: the session stays at None and nothing is
                // navigated.
                Assert.Equal("Din adgangkode er forkert", viewModel.Message);
                Assert.Equal(UserTypeEnum.None, controller.Session.GetUserType());
                Assert.Empty(regionManager.Requests);
            }
        }

        [Theory]
        [InlineData(UserTypeEnum.Guest, "1", "Status,Temperaturer,Logout")]
        [InlineData(UserTypeEnum.Admin, "1", "Systemtid,Programmer,Adgangskoder,Log,Status,Temperaturer,Logout")]
        [InlineData(UserTypeEnum.Admin, "0", "Systemtid,Programmer,Adgangskoder,Status,Temperaturer,Logout")]
        [InlineData(UserTypeEnum.SysAdmin, "1", "Systemtid,Programmer,Log,Status,Temperaturer,Logout")]
        [InlineData(UserTypeEnum.God, "0", "Systemtid,Programmer,Konfiguration,Moduler,Adgangskoder,Log,Status,Temperaturer,Logout")]
        public void TheMenuFollowsTheUserAndTheControllersLogSetting(UserTypeEnum userType, string logEnable, string menu)
        {
            // The second argument sets the controller's LogEnable; in these cases Log appears for
            // Admin and SysAdmin at "1" and for God even at "0", Adgangskoder for Admin and God
            // only, and Konfiguration and Moduler for God only.
            using (var controller = new TestController(userType, "LogEnable=" + logEnable))
            {
                var regionManager = new RecordingRegionManager();
                // The constructor itself builds the menu, selects Status and navigates to
                // StatusView; no command runs before the assertions.
                var viewModel = new MainViewModel(regionManager, controller.Session, new BuildVersionService(), controller.Socket);

                Assert.Equal(menu, string.Join(",", viewModel.MenuList.Select(x => x.MenuText)));
                Assert.Equal("Status", viewModel.MenuSelectedItem.MenuText);
                // Last is read, so the check holds whatever else the constructor navigated to
                // before StatusView.
                Assert.Equal(("ContentMenuRegion", "StatusView"), (regionManager.Requests.Last().Region, regionManager.Requests.Last().Source));
            }
        }

        [Fact]
        public void AMenuItemOpensItsScreen()
        {
            using (var controller = new TestController(UserTypeEnum.God))
            {
                var regionManager = new RecordingRegionManager();
                var viewModel = new MainViewModel(regionManager, controller.Session, new BuildVersionService(), controller.Socket);

                // God is the only user in these cases whose menu has Moduler.
                viewModel.MenuSelectedItem = viewModel.MenuList.Single(x => x.MenuText == "Moduler");
                // The command sets Title to the item's text and shows the item's view in
                // ContentMenuRegion, not in ContentRegion.
                viewModel.MenuSelectedCommand.Execute(null);

                Assert.Equal("Moduler", viewModel.Title);
                Assert.Equal(("ContentMenuRegion", "ModuleView"), (regionManager.Requests.Last().Region, regionManager.Requests.Last().Source));
            }
        }

        [Fact]
        public void TheClockIsSavedAndReadBack()
        {
            using (var controller = new TestController())
            {
                var viewModel = new SystemTimeViewModel(controller.Socket, controller.Session);
                // OnNavigatedTo starts the background reads; the test must wait for the first
                // reply before asserting.
                viewModel.OnNavigatedTo(NoParameters);
                // The wait ends when SelectedMinutes holds one of the list's entries, which the
                // test takes as the first reply having been applied.
                TestController.WaitFor(() => viewModel.MinutesList.Contains(viewModel.SelectedMinutes));
                // The window of two minutes back to one ahead allows the minute to roll over
                // between the controller's reading and this check.
                Assert.InRange(DateTime.ParseExact(viewModel.FullDateTime, "HH:mm dd-MM-yyyy", CultureInfo.InvariantCulture),
                    DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1));

                // Without this, a read arriving between the assignments below could overwrite them
                // before SaveCommand sends them.
                StartEditing();
                viewModel.SelectedDate = new DateTime(2027, 3, 15);
                // HourList[8] and MinutesList[30] must be 8 and 30 for the assertion below, so
                // both lists start at 0 and go up by one.
                viewModel.SelectedHours = viewModel.HourList[8];
                viewModel.SelectedMinutes = viewModel.MinutesList[30];
                viewModel.SaveCommand.Execute(null);
                // Cleared so the wait below ends only when a read after the save fills it again,
                // which also shows reading resumes after saving.
                viewModel.FullDateTime = null;

                TestController.WaitFor(() => viewModel.FullDateTime != null);
                // The upper bound of 08:32 allows the controller's clock to run on between the
                // write and the read.
                Assert.InRange(DateTime.ParseExact(viewModel.FullDateTime, "HH:mm dd-MM-yyyy", CultureInfo.InvariantCulture),
                    new DateTime(2027, 3, 15, 8, 30, 0), new DateTime(2027, 3, 15, 8, 32, 0));
                // Stops the background reads before the controller is disposed.
                viewModel.OnNavigatedFrom(NoParameters);
            }
        }

        [Fact]
        public void TheStatusIsReadAndAChangeIsSavedToTheController()
        {
            // VentilationEnabled=0 gives a controller without ventilation, which the screen shows
            // by IsVentilationInstalled turning false.
            using (var controller = new TestController(UserTypeEnum.Admin, "VentilationEnabled=0"))
            {
                var viewModel = new StatusViewModel(controller.Socket, controller.Session);
                viewModel.OnNavigatedTo(NoParameters);
                TestController.WaitFor(() => !viewModel.IsVentilationInstalled);
                Assert.Equal("OFF", viewModel.SystemModeRequestStatusAnlæg.ItemDisplayText);
                Assert.Equal("OFF", viewModel.CurrentSystemMode);

                StartEditing();
                // Choices are taken from the screen's own lists by display text, because the
                // properties hold list items, not strings.
                viewModel.SystemModeRequestStatusAnlæg = viewModel.SystemModeRequestStatusAnlægList.Single(x => x.ItemDisplayText == "HØJ");
                viewModel.SystemModeRequestStatusOrgelvarme = viewModel.SystemModeRequestStatusOrgelvarmeList.Single(x => x.ItemDisplayText == "ON");
                viewModel.SaveCommand.Execute(null);

                // CurrentSystemMode comes from the controller's status reply, so "Varme Høj" shows
                // the request was saved and read back.
                TestController.WaitFor(() => viewModel.CurrentSystemMode == "Varme Høj");
                Assert.Equal("HØJ", viewModel.SystemModeRequestStatusAnlæg.ItemDisplayText);
                Assert.Equal("ON", viewModel.SystemModeRequestStatusOrgelvarme.ItemDisplayText);
                viewModel.OnNavigatedFrom(NoParameters);
            }
        }

        [Fact]
        public void TheTemperaturesAndLabelsAreReadAndAThermostatIsSaved()
        {
            // Six comma-separated labels; the fourth, "Tårnrum", is shown as LabelVåben.
            using (var controller = new TestController(UserTypeEnum.Admin, "Labels=Skib,Kor,Orgel,Tårnrum,Planovne,Ude"))
            {
                var viewModel = new TemperaturesViewModel(controller.Socket, controller.Session);
                viewModel.OnNavigatedTo(NoParameters);
                TestController.WaitFor(() => !viewModel.SensorPresentWindSpeed1);
                Assert.Equal("Tårnrum", viewModel.LabelVåben);
                // Temperatures are shown with a comma and one decimal, and the integer part has at
                // least two digits, as "08,0" and "03,5" below show.
                Assert.Equal(("18,5", "12,1"), (viewModel.TemperaturSkib, viewModel.TemperaturVåben));
                Assert.True(viewModel.SensorPresentVåben);
                Assert.False(viewModel.SensorPresentPlan);
                Assert.Equal(("21,5", "08,0"), (viewModel.TermostatSkib.ItemDisplayText, viewModel.TermostatGrundvarme.ItemDisplayText));
                Assert.Equal(("03,5", "Nej"), (viewModel.MeanWindSpeed1, viewModel.Raining1));

                StartEditing();
                // "22,5" must be an entry of TermostatSkibList, or Single throws.
                viewModel.TermostatSkib = viewModel.TermostatSkibList.Single(x => x.ItemDisplayText == "22,5");
                viewModel.SaveCommand.Execute(null);
                // Cleared so the wait below sees the value read back after saving, not the one
                // just set; the ?. is needed because it is null until then.
                viewModel.TermostatSkib = null;

                TestController.WaitFor(() => viewModel.TermostatSkib?.ItemDisplayText == "22,5");
                viewModel.OnNavigatedFrom(NoParameters);
            }
        }

        [Fact]
        public void TheConfigurationIsReadAndSaved()
        {
            using (var controller = new TestController(UserTypeEnum.God))
            {
                var viewModel = new ConfigurationViewModel(controller.Socket, controller.Session);
                viewModel.OnNavigatedTo(NoParameters);
                // LogInterval is null until the first read fills it.
                TestController.WaitFor(() => viewModel.LogInterval != null);
                Assert.Equal(("Testkirke", "120", "våbenhus"), (viewModel.KirkeNavn, viewModel.HeatingTime, viewModel.DisplayValg.ItemDisplayText));
                Assert.False(viewModel.UseExternalCalendarSwitchOnOffState);

                StartEditing();
                viewModel.KirkeNavn = "Sct. Nikolaj";
                viewModel.HeatingTime = "90";
                viewModel.DisplayValg = viewModel.DisplayValgList.Single(x => x.ItemDisplayText == "tårn");
                viewModel.UseExternalCalendarSwitchOnOffState = true;
                // One save carries the name, heating time, display choice and external calendar
                // switch together.
                viewModel.SaveCommand.Execute(null);
                // Cleared so the next read after the save is seen.
                viewModel.LogInterval = null;

                TestController.WaitFor(() => viewModel.LogInterval != null);
                Assert.Equal(("Sct. Nikolaj", "90", "tårn"), (viewModel.KirkeNavn, viewModel.HeatingTime, viewModel.DisplayValg.ItemDisplayText));
                Assert.True(viewModel.UseExternalCalendarSwitchOnOffState);
                // LogInterval was not edited and still reads "10" after the save.
                Assert.Equal("10", viewModel.LogInterval);
                viewModel.OnNavigatedFrom(NoParameters);
            }
        }

        [Fact]
        public void TheModuleVersionsAreShown()
        {
            using (var controller = new TestController(UserTypeEnum.God))
            {
                var viewModel = new ModuleViewModel(controller.Socket, controller.Session);
                // No wait: the values are asserted right after OnNavigatedTo, so this screen has
                // them filled when it returns.
                viewModel.OnNavigatedTo(NoParameters);

                // ControllerVersion "03.14" joins two numbers that ProtocolTests parses separately
                // as version "03" and revision "14".
                Assert.Equal(new[] { "1201", "03.14", "02", "01", "05", "20" }, new[]
                {
                    viewModel.ControllerType, viewModel.ControllerVersion, viewModel.ControllerServices, viewModel.ControllerBase,
                    viewModel.ControllerProtocolControllerDisplay, viewModel.ControllerProtocolControllerXport
                });
                Assert.Equal(new[] { "1302", "02.08", "01", "05" }, new[] { viewModel.DisplayType, viewModel.DisplayVersion, viewModel.DisplayServices, viewModel.DisplayProtocol });
                Assert.Equal(new[] { "1403", "01.03", "00" }, new[] { viewModel.SensorType, viewModel.SensorVersion, viewModel.SensorServices });
            }
        }

        [Theory]
        [InlineData(typeof(ConfigurationViewModel), false)]
        [InlineData(typeof(ModuleViewModel), false)]
        [InlineData(typeof(StatusViewModel), true)]
        [InlineData(typeof(SystemTimeViewModel), false)]
        [InlineData(typeof(TemperaturesViewModel), true)]
        public void AScreenAsksOnceATickForAReplyItCannotShowAndThenSavesNothing(Type screen, bool saves)
        {
            using (var controller = new TestController())
            {
                controller.Session.SetInterfaceVersion(17); // an older controller, whose replies the parsers don't read
                // The counting socket wraps the controller's socket and counts the requests sent
                // through it.
                var socket = new CountingSocket(controller.Socket);
                // Each listed screen has a constructor taking the socket and the session, so one
                // reflective call builds any of them, with the counting socket in place of the
                // plain one.
                var viewModel = (INavigationAware)Activator.CreateInstance(screen, socket, controller.Session);
                viewModel.OnNavigatedTo(NoParameters);
                TestController.WaitFor(() => socket.Requests > 0);
                Thread.Sleep(500);
                // After the first request the test waits 500 ms; a count still at 1 shows the
                // screen sends nothing more in that time while its reply cannot be read.
                Assert.Equal(1, socket.Requests);

                if (saves)
                {
                    // For the cases marked true SaveCommand runs after StartEditing, and the count
                    // staying at 1 shows it wrote nothing.
                    StartEditing();
                    ((DelegateCommand)screen.GetProperty("SaveCommand").GetValue(viewModel)).Execute(null);
                    Assert.Equal(1, socket.Requests);
                }
                viewModel.OnNavigatedFrom(NoParameters);
            }
        }

        /// <summary>
        /// Reads the four passwords and returns them in a fixed order: system administrator,
        /// administrator, organist, guest.
        /// </summary>
        private static string[] Passwords(SharedComFunc comFunc)
        {
            var values = comFunc.PasswordRead(20);
            return new[]
            {
                values[ProtocolPropertyNameEnum.PasswordSysAdmin], values[ProtocolPropertyNameEnum.PasswordAdmin],
                values[ProtocolPropertyNameEnum.PasswordOrganist], values[ProtocolPropertyNameEnum.PasswordGæst]
            };
        }

        [Fact]
        public void ThePasswordsAreReadAndAWrittenSetIsReadBack()
        {
            // PasswordsViewModel holds a WPF brush, so Mono can't load it: its read and write, as it makes them
            using (var controller = new TestController(UserTypeEnum.SysAdmin))
            {
                var comFunc = controller.ComFunc;
                Assert.Equal(new[] { "system", "admin", "organist", "gæst" }, Passwords(comFunc));

                // One BuilderCmd104Dto write carries all four passwords; each field is 12 bytes,
                // so these values, all shorter, come back unchanged.
                Assert.True(comFunc.PasswordWrite(new BuilderCmd104Dto
                {
                    PasswordSysAdmin = "system2", PasswordAdmin = "kirkeværge", PasswordOrganist = "orgel", PasswordGæst = "besøg"
                }));
                Assert.Equal(new[] { "system2", "kirkeværge", "orgel", "besøg" }, Passwords(comFunc));
            }
        }

        [Fact]
        public void TheTimerEditorHandsTheEditedTimerBack()
        {
            var regionManager = new RecordingRegionManager();
            // No controller is needed: ProgramsItemViewModel only edits values and navigates back.
            var viewModel = new ProgramsItemViewModel(regionManager);
            viewModel.OnNavigatedTo(new NavigationContext(new NavigationParameters
            {
                // as ProgramsViewModel.ItemClicked sends timer 1 from the controller's reply
                { "id", 1 }, { "isEnabled", true }, { "startDateYear", "2027" }, { "startDateMonth", "12" }, { "startDateDay", "24" },
                { "startHour", "10" }, { "startMinutes", "0" }, { "stopHour", "12" }, { "stopMinutes", "0" }, { "state", "1" }
            }));
            // The minute lists hold quarter hours only: 0, 15, 30 and 45.
            Assert.Equal((10, 12), (viewModel.SelectedStartHours.ItemValue, viewModel.SelectedStopHours.ItemValue));
            Assert.Equal(new[] { 0, 15, 30, 45 }, viewModel.StartMinutesList.Select(x => x.ItemValue));
            // The year, month and day strings are combined into SelectedStartDate.
            Assert.Equal(new DateTime(2027, 12, 24), viewModel.SelectedStartDate);

            // StopHourList is indexed by hour, index 13 being 13, and StopMinutesList by quarter,
            // index 2 being 30, as the parameters below show.
            viewModel.SelectedStopHours = viewModel.StopHourList[13];
            viewModel.SelectedStopMinutes = viewModel.StopMinutesList[2];
            // KeepChanges navigates back to ProgramsView with the edited timer; unedited fields
            // keep their values, hours and day come back as ints, and state stays the string "1".
            viewModel.KeepChangesCommand.Execute(null);

            var request = Assert.Single(regionManager.Requests);
            Assert.Equal(("ContentMenuRegion", "ProgramsView"), (request.Region, request.Source));
            Assert.Equal(new object[] { 1, 10, 13, 30, 24, "1" }, new[]
            {
                request.Parameters["id"], request.Parameters["startHours"], request.Parameters["stopHours"],
                request.Parameters["stopMinutes"], request.Parameters["startDateDay"], request.Parameters["state"]
            });
        }

        [Fact]
        public void TheTimersAreWrittenAndReadBack()
        {
            using (var controller = new TestController())
            {
                var viewModel = new ProgramsViewModel(new RecordingRegionManager(), controller.Socket, controller.Session);
                var notifications = new List<string>();
                // The list is both recipient and collector; it is unregistered right after, so
                // later messages from other tests don't reach it.
                Messenger.Default.Register<NotificationMessage>(notifications, x => notifications.Add(x.Notification));
                viewModel.SaveCommand.Execute(null); // before the list is filled: nothing to write, and the busy mark ends
                Messenger.Default.Unregister(notifications);
                // IsBusyEnd must be the last notification even when nothing is written.
                Assert.Equal(AppConfig.IsBusyEnd, notifications.Last());

                // ProgramsViewModel.OnNavigatedTo fills its list on the WPF dispatcher from this reply
                var timers = controller.ComFunc.TimersRead(20);
                // Builds the key from id and field name, such as Timer7StartHour; Enum.Parse
                // throws on a name the enum lacks. The lambda captures the variable timers, so
                // after it is reassigned below Value reads the new reply.
                string Value(int id, string name) => timers[(ProtocolPropertyNameEnum)Enum.Parse(typeof(ProtocolPropertyNameEnum), $"Timer{id}{name}")];
                // Nine timers, ids 1 to 9, each built from the reply above.
                for (var id = 1; id <= 9; id++)
                {
                    viewModel.ProgramList.Add(new ProgramItem(new ProgramItemDto
                    {
                        Id = id, State = Value(id, "State"), StartHours = Value(id, "StartHour"), StartMinutes = Value(id, "StartMinutes"),
                        StopHours = Value(id, "StopHour"), StopMinutes = Value(id, "StopMinutes"),
                        Day = Value(id, "Day"), Month = Value(id, "Month"), Year = Value(id, "Year")
                    }));
                }

                // Only timer 7, at index 6, is changed; the other eight keep the values read.
                viewModel.ProgramList[6].Update(new ProgramItemDto
                {
                    Id = 7, State = "1", StartHours = "6", StartMinutes = "15", StopHours = "7", StopMinutes = "45", Day = "2", Month = "2", Year = "2028"
                });
                // Writes the list to the controller; the read below checks the changed timer and
                // the unchanged ones.
                viewModel.SaveCommand.Execute(null);

                timers = controller.ComFunc.TimersRead(20);
                // State "1" reads back as Enabled "on".
                Assert.Equal(new[] { "on", "6", "15", "7", "45", "2", "2", "2028" },
                    new[] { "Enabled", "StartHour", "StartMinutes", "StopHour", "StopMinutes", "Day", "Month", "Year" }.Select(x => Value(7, x)));
                // Timer 1 was not touched and keeps its start hour, date and enabled state.
                Assert.Equal(new[] { "on", "10", "24", "12", "2027" }, new[] { "Enabled", "StartHour", "Day", "Month", "Year" }.Select(x => Value(1, x)));
                Assert.Equal("off", Value(9, "Enabled"));
            }
        }

        /// <summary>
        /// Downloads every log frame, joins their data into one array and parses it; frames is
        /// filled through ref and the progress callback is ignored.
        /// </summary>
        private static List<ControllerLogEntryV1> DownloadLog(SharedComFunc comFunc)
        {
            // ControllerLogViewModel.ExecuteDownload's download and parse; its busy notifications go through the WPF dispatcher
            var frames = new List<byte[]>();
            // DownloadLogData returns true only when the download completes.
            Assert.True(comFunc.DownloadLogData(ref frames, percent => { }));
            var parser = new LogParser();
            parser.SetData(frames.SelectMany(x => x).ToArray());
            return parser.Parse();
        }

        [Fact]
        public void TheLogIsDownloadedAndCleared()
        {
            using (var controller = new TestController(UserTypeEnum.SysAdmin))
            {
                var comFunc = controller.ComFunc;
                // Forty readings give forty log entries, more than one block of log data.
                for (var i = 0; i < 40; i++)
                {
                    comFunc.TemperatureRead(20); // each reading is logged: more than one block of 1024 bytes
                }

                var viewModel = new ControllerLogViewModel(controller.Socket, controller.Session);
                viewModel.OnNavigatedTo(NoParameters);
                // The clear button is visible to SysAdmin.
                Assert.True(viewModel.ClearLogVisible);

                var entries = DownloadLog(comFunc);
                // 41 = the power-up entry, boot number "1", plus the forty readings.
                Assert.Equal(41, entries.Count);
                Assert.Equal("1", Assert.IsType<PowerUpControllerLogEntryV1>(entries[0]).BootNumber);
                Assert.All(entries.Skip(1), x => Assert.Equal("18,5", Assert.IsType<Environment2ControllerLogEntryV1>(x).TemperaturSkib));

                // Clearing empties the log, power-up entry included, so one new reading leaves a
                // single entry.
                viewModel.ClearLogCommand.Execute(null);
                comFunc.TemperatureRead(20);
                Assert.IsType<Environment2ControllerLogEntryV1>(Assert.Single(DownloadLog(comFunc)));

                controller.Socket.Close(); // the link is lost
                var frames = new List<byte[]>();
                // With the socket closed the download reports failure by returning false.
                Assert.False(comFunc.DownloadLogData(ref frames, percent => { }));
            }
        }
    }
}
