/*
 * Contract for reading and replacing the saved church entries as an array.
 */
namespace DorvaDor.Services.SavedChurch
{
    public interface ISavedChurchService
    {
        SavedChurchEntry[] Get();
        void Set(SavedChurchEntry[] data);
    }
}
