using DorvaDor.Properties;

namespace DorvaDor.Services.ApplicationState
{
    public class ApplicationStateService : IApplicationStateService
    {
        public string GetSelectedChurchName()
        {
            return ApplicationStateData.Default.SelectedChurchName;
        }

        public void SetSelectedChurchName(string selected)
        {
            ApplicationStateData.Default.SelectedChurchName = selected;
            ApplicationStateData.Default.Save();
        }

        public void SetSelectedChurchLocation(string selectedChurchLocation)
        {
            ApplicationStateData.Default.SelectedChurchLocation = selectedChurchLocation;
            ApplicationStateData.Default.Save();
        }

        public string GetSelectedChurchLocation()
        {
            return ApplicationStateData.Default.SelectedChurchLocation;
        }
    }
}
