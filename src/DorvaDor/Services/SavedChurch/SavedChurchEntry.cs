/*
 * Holds a bindable name and location pair. Each setter raises a change notification through
 * Prism's SetProperty, which does so only when the new value differs from the stored one.
 */
using Prism.Mvvm;

namespace DorvaDor.Services.SavedChurch
{
    public class SavedChurchEntry : BindableBase
    {
        private string _name;
        private string _location;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                SetProperty(ref _location, value);
            }
        }

        /// <summary>
        /// Returns Name, so a control that shows items through ToString displays the name. It
        /// returns null while Name is unset.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
