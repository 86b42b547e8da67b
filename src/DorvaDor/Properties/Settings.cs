/*
 * Keeps per-user application settings through ApplicationSettingsBase: a selected church and four
 * saved church slots, each stored as a name string and a location string, plus a first-run flag.
 * Each property reads and writes the base indexer under its own name through nameof, so renaming a
 * property also changes the key it is stored under. Default hands the whole program one
 * synchronized instance.
 */
using System.Configuration;

namespace DorvaDor.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so its settings can be reached from several threads;
        /// changed values stay in memory until Save is called on this instance.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        public string SelectedChurchName
        {
            get { return (string)this[nameof(SelectedChurchName)]; }
            set { this[nameof(SelectedChurchName)] = value; }
        }

        [UserScopedSetting]
        public string SelectedChurchLocation
        {
            get { return (string)this[nameof(SelectedChurchLocation)]; }
            set { this[nameof(SelectedChurchLocation)] = value; }
        }

        [UserScopedSetting]
        public string SavedChurch1Name
        {
            get { return (string)this[nameof(SavedChurch1Name)]; }
            set { this[nameof(SavedChurch1Name)] = value; }
        }

        [UserScopedSetting]
        public string SavedChurch1Location
        {
            get { return (string)this[nameof(SavedChurch1Location)]; }
            set { this[nameof(SavedChurch1Location)] = value; }
        }

        [UserScopedSetting]
        public string SavedChurch2Name
        {
            get { return (string)this[nameof(SavedChurch2Name)]; }
            set { this[nameof(SavedChurch2Name)] = value; }
        }

        [UserScopedSetting]
        public string SavedChurch2Location
        {
            get { return (string)this[nameof(SavedChurch2Location)]; }
            set { this[nameof(SavedChurch2Location)] = value; }
        }

        [UserScopedSetting]
        public string SavedChurch3Name
        {
            get { return (string)this[nameof(SavedChurch3Name)]; }
            set { this[nameof(SavedChurch3Name)] = value; }
        }

        [UserScopedSetting]
        public string SavedChurch3Location
        {
            get { return (string)this[nameof(SavedChurch3Location)]; }
            set { this[nameof(SavedChurch3Location)] = value; }
        }

        [UserScopedSetting]
        public string SavedChurch4Name
        {
            get { return (string)this[nameof(SavedChurch4Name)]; }
            set { this[nameof(SavedChurch4Name)] = value; }
        }

        [UserScopedSetting]
        public string SavedChurch4Location
        {
            get { return (string)this[nameof(SavedChurch4Location)]; }
            set { this[nameof(SavedChurch4Location)] = value; }
        }

        /// <summary>
        /// Reads true until another value is stored for the user, because the "True" default is
        /// converted to bool.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ApplicationFirstRun
        {
            get { return (bool)this[nameof(ApplicationFirstRun)]; }
            set { this[nameof(ApplicationFirstRun)] = value; }
        }
    }
}
