/*
 * Contract for getting and setting the selected church's name and location as strings.
 */
namespace DorvaDor.Services.ApplicationState
{
    public interface IApplicationStateService
    {
        void SetSelectedChurchName(string selectedChurchName);

        string GetSelectedChurchName();

        void SetSelectedChurchLocation(string selectedChurchName);

        string GetSelectedChurchLocation();
    }
}
