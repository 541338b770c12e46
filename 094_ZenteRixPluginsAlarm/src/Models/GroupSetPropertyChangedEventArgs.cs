/*
 * Carries which group and which of its sets raised a property change, plus the property name.
 * AlarmGroup passes it to its GroupSetPropertyChanged listeners; the class does not derive from
 * EventArgs.
 */
namespace ZenteRix.Plugins.Alarm.Models
{
    internal class GroupSetPropertyChangedEventArgs
    {
        public GroupSetPropertyChangedEventArgs(AlarmGroup group, GroupSet groupSet, string propertyName)
        {
            this.Group = group;
            this.GroupSet = groupSet;
            this.PropertyName = propertyName;
        }

        public AlarmGroup Group { get; }

        public GroupSet GroupSet { get; }

        public string PropertyName { get; }
    }
}
