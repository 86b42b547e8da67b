/*
 * Lists saved church entries so the user can pick one, then opens either an edit view or a
 * connecting view in "ContentRegion". Each time the view is navigated to, the list is reloaded
 * from the saved-church service, and the entry the user last chose is restored from the
 * application state service. Both commands write the chosen entry to that state service before
 * they navigate. A "cause" navigation parameter, when present, becomes a Danish status message.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DorvaDor.Services.ApplicationState;
using DorvaDor.Services.SavedChurch;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace DorvaDor.ViewModels
{
    public class ChooseChurchViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Navigates inside "ContentRegion"; both commands use it.
        /// </summary>
        private readonly IRegionManager _regionManager;
        private ISavedChurchService _savedChurchService;
        private IApplicationStateService _applicationStateService;
        private SavedChurchEntry _selectedItem;
        /// <summary>
        /// Kept as one collection instance that Load clears and refills in place, so bindings to
        /// Items see changes without the reference being replaced.
        /// </summary>
        private ObservableCollection<SavedChurchEntry> _items;
        private string _message;

        public DelegateCommand EditCommand { get; set; }
        public DelegateCommand ConnectCommand { get; set; }

        public SavedChurchEntry SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public ObservableCollection<SavedChurchEntry> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public ChooseChurchViewModel(IRegionManager regionManager, ISavedChurchService savedChurchService, IApplicationStateService applicationStateService)
        {
            _regionManager = regionManager;
            _savedChurchService = savedChurchService;
            _applicationStateService = applicationStateService;

            EditCommand = new DelegateCommand(EditClicked);
            ConnectCommand = new DelegateCommand(ConnectClicked);

            Items = new ObservableCollection<SavedChurchEntry>();
        }

        /// <summary>
        /// Does nothing without a selection. It records the entry's name and location as the
        /// current choice so Load can select it again on return, then hands the whole entry to
        /// EditChurchView under the key "SavedChurchEntry".
        /// </summary>
        private void EditClicked()
        {
            if (SelectedItem == null)
            {
                return;
            }

            _applicationStateService.SetSelectedChurchName(SelectedItem.Name);
            _applicationStateService.SetSelectedChurchLocation(SelectedItem.Location);

            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("SavedChurchEntry", SelectedItem);

            _regionManager.RequestNavigate("ContentRegion", "EditChurchView", navigationParameters);
        }

        /// <summary>
        /// Stops quietly when there is no selection or when the name or location is null or empty.
        /// Nothing signals these early returns to the user.
        /// </summary>
        private void ConnectClicked()
        {
            if (SelectedItem == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(SelectedItem.Name))
            {
                return;
            }

            if (String.IsNullOrEmpty(SelectedItem.Location))
            {
                return;
            }

            // The choice is stored before the location is parsed, so an entry without a colon is
            // still remembered even though no navigation follows.
            _applicationStateService.SetSelectedChurchName(SelectedItem.Name);
            _applicationStateService.SetSelectedChurchLocation(SelectedItem.Location);

            // Splits host and port on ':'. For example, "host:5000" sends location "host" and port
            // "5000". Parts after the second are dropped, so "a:b:c" sends "a" and "b".
            string[] locationPort = SelectedItem.Location.Split(':');
            if (locationPort.Length < 2)
            {
                return;
            }

            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("location", locationPort[0]);
            navigationParameters.Add("port", locationPort[1]);

            _regionManager.RequestNavigate("ContentRegion", "ConnectingView", navigationParameters);
        }

        /// <summary>
        /// Rebuilds Items from the saved-church service, then tries to select the entry named in
        /// application state.
        /// </summary>
        private void Load()
        {
            Items.Clear();

            var list = _savedChurchService.Get();

            foreach (var savedChurchModels in list)
            {
                Items.Add(savedChurchModels);
            }
            // Both a stored name and a stored location must be non-null; if either is null, the
            // method returns and SelectedItem keeps its previous value.
            var selectedName = _applicationStateService.GetSelectedChurchName();
            if (selectedName == null)
            {
                return;
            }

            var selectedLocation = _applicationStateService.GetSelectedChurchLocation();
            if (selectedLocation == null)
            {
                return;
            }

            // SingleOrDefault throws if two entries share both name and location. If no entry
            // matches, the first entry is selected, or null when the list is empty.
            SelectedItem = _items.SingleOrDefault(x => x.Name == selectedName && x.Location == selectedLocation);
            if (SelectedItem == null)
            {
                SelectedItem = _items.FirstOrDefault();
            }
        }

        /// <summary>
        /// Load runs first, then Message is cleared so an earlier failure text does not linger.
        /// Only the "in-use" and "unreachable-ip" causes set a message; any other cause leaves it
        /// empty.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Load();

            Message = "";

            var navigationParameters = navigationContext.Parameters;
            if (navigationParameters.Any())
            {
                var cause = navigationParameters.SingleOrDefault(x => x.Key == "cause");
                if (!cause.IsDefault())
                {
                    if ((string)cause.Value == "in-use")
                    {
                        Message = "Kontrollern er optaget. Prøv igen senere.";
                    }

                    if ((string)cause.Value == "unreachable-ip")
                    {
                        Message = "Kontrollern du vil forbinde til svarer ikke.";
                    }
                }
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance on every navigation to the view, so
        /// OnNavigatedTo must reset all shown state.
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
