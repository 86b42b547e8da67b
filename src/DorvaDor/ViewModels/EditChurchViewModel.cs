/*
 * Edits the name and location of one saved church entry received through navigation, writes the
 * change back to the saved list, and makes the edited values the selected church. OnNavigatedTo
 * must run before Done, because Done matches stored entries against the snapshot that only
 * OnNavigatedTo sets. Done saves the whole list and then returns to the church chooser.
 */
using DorvaDor.Services.ApplicationState;
using DorvaDor.Services.SavedChurch;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace DorvaDor.ViewModels
{
    public class EditChurchViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Values of the entry as they were on arrival. They are kept apart from Name and Location
        /// so that Done can still find the stored entry after the user has edited those two
        /// properties.
        /// </summary>
        private SavedChurchEntry _original;
        private string _name;
        private string _location;
        private IRegionManager _regionManager;
        public DelegateCommand DoneCommand { get; set; }

        #region Velger Kirker
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Location
        {
            get { return _location; }
            set { SetProperty(ref _location, value); }
        }
        #endregion

        private readonly ISavedChurchService _savedChurchService;
        private readonly IApplicationStateService _applicationStateService;


        public EditChurchViewModel(IRegionManager regionManager, ISavedChurchService savedChurchService, IApplicationStateService applicationStateService)
        {
            _regionManager = regionManager;
            _savedChurchService = savedChurchService;
            _applicationStateService = applicationStateService;
            DoneCommand = new DelegateCommand(Done);
        }



        private void Done()
        {
            var items = _savedChurchService.Get();

            // Every entry whose name and location both equal the snapshot is renamed, so duplicate
            // pairs all change. If none match, the list is saved unchanged, but the selected
            // church still moves to the new values.
            foreach (var c in items)
            {
                if (c.Name == _original.Name && c.Location == _original.Location)
                {
                    c.Name = Name;
                    c.Location = Location;
                }
 
            }

            _savedChurchService.Set(items);
            // Selection is set from the edited values, so the selection follows the rename.
            _applicationStateService.SetSelectedChurchName(Name);
            _applicationStateService.SetSelectedChurchLocation(Location);

            _regionManager.RequestNavigate("ContentRegion", "ChooseChurchView");
        }



        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The cast throws if the value stored under "SavedChurchEntry" is of another type.
            var setting = (SavedChurchEntry)navigationContext.Parameters["SavedChurchEntry"]; 
            // A new object is built rather than keeping the reference. If the passed object is the
            // same instance that Get returns, renaming it in Done would otherwise also change the
            // values being matched against.
            _original = new SavedChurchEntry{Name = setting.Name, Location = setting.Location};

            Name = setting.Name; 
            Location = setting.Location;
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance, so each arrival overwrites the previous
        /// edit state.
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
