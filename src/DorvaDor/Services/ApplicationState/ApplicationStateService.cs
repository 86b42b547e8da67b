/*
 * Reads and stores the selected church name and location in the application's Settings.Default.
 * Each setter saves the settings immediately, so a value survives a restart without a separate
 * save call.
 */
using DorvaDor.Properties;

namespace DorvaDor.Services.ApplicationState
{
    public class ApplicationStateService : IApplicationStateService
    {
        public string GetSelectedChurchName()
        {
            return Settings.Default.SelectedChurchName;
        }

        public void SetSelectedChurchName(string selected)
        {
            Settings.Default.SelectedChurchName = selected;
            Settings.Default.Save();
        }

        public void SetSelectedChurchLocation(string selectedChurchLocation)
        {
            Settings.Default.SelectedChurchLocation = selectedChurchLocation;
            Settings.Default.Save();
        }

        public string GetSelectedChurchLocation()
        {
            return Settings.Default.SelectedChurchLocation;
        }
    }
}
