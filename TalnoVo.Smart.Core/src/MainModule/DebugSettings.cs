/*
 * Holds debug options, four of which raise PropertyChanged so bound views can refresh. ServerType,
 * ProjectTemplateIndex, ShowOriginalException and PacketCode are plain auto-properties whose
 * changes notify no one. Each notifying setter stores the value and raises the event only when the
 * new value differs from the stored one, so repeated assignments of the same value are silent.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalnoVo.Smart.Core.MainModule
{
    public class DebugSettings : INotifyPropertyChanged
    {
        private bool _showServerVersion;
        private string _serverPublicationRelease;
        private bool _showTemplate;
        private bool _showFooterData;

        public string ServerType { get; set; }

        public int ProjectTemplateIndex { get; set; }

        public bool ShowOriginalException { get; set; }

        public int PacketCode { get; set; }

        public bool ShowServerVersion
        {
            get => _showServerVersion;
            set
            {
                if (_showServerVersion != value)
                {
                    _showServerVersion = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ServerPublicationRelease
        {
            get => _serverPublicationRelease;
            set
            {
                // String inequality compares contents, so assigning an equal string held in a
                // different instance raises no event.
                if (_serverPublicationRelease != value)
                {
                    _serverPublicationRelease = value;
                    OnPropertyChanged();
                }
            }
        }
        
        public bool ShowTemplate
        {
            get => _showTemplate;
            set
            {
                if (_showTemplate != value)
                {
                    _showTemplate = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool ShowFooterData
        {
            get => _showFooterData;
            set
            {
                if (_showFooterData != value)
                {
                    _showFooterData = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the name of the calling property, so the setters pass no
        /// argument. The null-conditional invoke does nothing when no handler is attached. The
        /// method is public, so outside code can raise the event with an explicit name, or with
        /// null, which by the INotifyPropertyChanged convention means all properties changed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
