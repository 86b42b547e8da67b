/*
 * Keeps exactly four saved churches in fixed name and location slots of Settings.Default, so the
 * array Get returns always has four entries. On the first run, Get seeds the slots with four
 * placeholder entries and then reads them back. Set overwrites all four slots, clears the
 * first-run flag and saves.
 */
using System.Collections.Generic;

namespace DorvaDor.Services.SavedChurch
{
    public class SavedChurchService : ISavedChurchService
    {
        public SavedChurchEntry[] Get()
        {
            List<SavedChurchEntry> entries = new List<SavedChurchEntry>();

            // Set clears the first-run flag, so this seeding happens only until the first Set,
            // whether that call comes from here or from a caller.
            if (Properties.Settings.Default.ApplicationFirstRun)
            {
                List<SavedChurchEntry> defaultEntries = new List<SavedChurchEntry> { new SavedChurchEntry { Name = "Kirkenavn 1", Location = "Addresse 1" }, new SavedChurchEntry { Name = "Kirkenavn 2", Location = "Addresse 2" }, new SavedChurchEntry { Name = "Kirkenavn 3", Location = "Addresse 3" }, new SavedChurchEntry { Name = "Kirkenavn 4", Location = "Addresse 4" } };
                Set(defaultEntries.ToArray());
            }

            entries.Add(new SavedChurchEntry { Name = Properties.Settings.Default.SavedChurch1Name, Location = Properties.Settings.Default.SavedChurch1Location});
            entries.Add(new SavedChurchEntry { Name = Properties.Settings.Default.SavedChurch2Name, Location = Properties.Settings.Default.SavedChurch2Location });
            entries.Add(new SavedChurchEntry { Name = Properties.Settings.Default.SavedChurch3Name, Location = Properties.Settings.Default.SavedChurch3Location });
            entries.Add(new SavedChurchEntry { Name = Properties.Settings.Default.SavedChurch4Name, Location = Properties.Settings.Default.SavedChurch4Location });

            return entries.ToArray();
        }

        /// <summary>
        /// Requires at least four non-null entries, and entries after the fourth are ignored. With
        /// fewer entries, indexing throws partway through, after the earlier slots have changed in
        /// memory but before Save runs.
        /// </summary>
        public void Set(SavedChurchEntry[] data)
        {
            Properties.Settings.Default.SavedChurch1Name = data[0].Name;
            Properties.Settings.Default.SavedChurch1Location = data[0].Location;
            Properties.Settings.Default.SavedChurch2Name = data[1].Name;
            Properties.Settings.Default.SavedChurch2Location = data[1].Location;
            Properties.Settings.Default.SavedChurch3Name = data[2].Name;
            Properties.Settings.Default.SavedChurch3Location = data[2].Location;
            Properties.Settings.Default.SavedChurch4Name = data[3].Name;
            Properties.Settings.Default.SavedChurch4Location = data[3].Location;
            Properties.Settings.Default.ApplicationFirstRun = false;
            Properties.Settings.Default.Save();
        }
    }
}
