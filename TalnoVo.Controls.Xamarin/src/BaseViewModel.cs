using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalnoVo.Controls
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged. OnPropertyChanged is public because
    /// view models also raise it on the view models they own.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string aPropertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(aPropertyName));
        }
    }
}
