/*
 * A bindable data server entry: ServerName identifies it, while DisplayName is what the view shows
 * and changes with the offline flag. Setting IsOffline to true turns a name with exactly one
 * colon, such as "abc:123", into "abc" plus the resource suffix, and setting it back restores the
 * full name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenteRix.Plugins.Recorders.Properties;

namespace ZenteRix.Plugins.Recorders.DSTRecorder
{
    public class DSTServer : INotifyPropertyChanged, IDSTServer
    {
        private string displayName;
        private bool isOffline;

        public DSTServer(string serverName, bool isOffline = false)
        {
            ServerName = serverName;
            this.displayName = serverName;
            // Assigns the field directly, so a server created offline keeps its full name as its
            // display name until IsOffline changes.
            this.isOffline = isOffline;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName
        {
            get => displayName;

            set
            {
                if (displayName == value)
                {
                    return;
                }

                displayName = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsOffline
        {
            get => isOffline;

            set
            {
                if (isOffline == value)
                {
                    return;
                }

                isOffline = value;
                if (isOffline)
                {
                    var components = this.ServerName.Split(':');
                    
                    // Names without a colon, or with more than one, keep their current display
                    // name while offline.
                    if (components.Length == 2)
                    {
                        this.DisplayName = components[0] + Resources.OfflineDstServerSuffix;
                    }
                }
                else
                {
                    this.DisplayName = this.ServerName;
                }
                
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Changing ServerName does not update DisplayName or raise PropertyChanged.
        /// </summary>
        public string ServerName { get; set; } 

        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
