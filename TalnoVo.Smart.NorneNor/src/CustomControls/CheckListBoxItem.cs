/*
 * Represents one check-list entry: a name plus an on/off flag whose setter notifies listeners
 * through the base view model.
 */
using TalnoVo.Controls;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.CustomControls
{
    public class CheckListBoxItem : BaseViewModel
    {
        private bool _isOn;
        public string Name { get; set; }
        public bool IsOn
        {
            get
            {
                return _isOn;
            }
            set
            {
                _isOn = value;
                // Fires on every assignment, even when the value is unchanged.
                base.OnPropertyChanged("IsOn");
            }
        }
    }
}
