using System.ComponentModel;

namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// Base of every bindable model: raises PropertyChanged for the named property.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
