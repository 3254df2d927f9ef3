using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ralnomex.Pdf.View
{
    /// <summary>
    /// Base for view models whose property changes QML listens to.
    /// </summary>
    public abstract class PropertyChangedObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
