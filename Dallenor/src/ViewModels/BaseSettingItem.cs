/*
 * Base view model for a setting row that is either editable or shows a hint, never both at once;
 * subclasses raise notifications through the overridable onPropertyChanged.
 */
using Dallenor.Utils;
using System.ComponentModel;

namespace Dallenor.ViewModels
{
    class BaseSettingItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool inputEnabled;
        public bool IsInputEnabled
        {
            get
            {
                return inputEnabled;
            }
            set
            {
                // Both names are raised on every set, even an unchanged one, because IsHintEnabled
                // is derived from this field.
                inputEnabled = value;
                onPropertyChanged("IsInputEnabled");
                onPropertyChanged("IsHintEnabled");
            }
        }

        public bool IsHintEnabled
        {
            get
            {
                return !IsInputEnabled;
            }
        }

        protected virtual void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
