/*
 * Holds one name/value pair for an editable property list. Each settable property raises change
 * notification through SetProperty. The parameterless constructor makes both the name and the
 * value editable. The other constructor fixes the name and lets the caller choose whether the
 * value can be edited.
 */
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    public class PropertyViewModel : BindableBase
    {
        private const double ExtraNotesHeight = 120;
        /// <summary>
        /// In WPF, NaN as a height lets layout size the element to its content rather than to a
        /// fixed value.
        /// </summary>
        private const double DefaultHeight = double.NaN;

        public PropertyViewModel()
        {
            // The name and value fields start null here, so the caller fills in both.
            this.isNameEditable = true;
            this.isValueEditable = true;
        }

        /// <summary>
        /// Sets isNameEditable to false, so only the value may change, and only when
        /// isValueEditable is true.
        /// </summary>
        public PropertyViewModel(string name, object value, bool isValueEditable)
        {
            this.name = name;
            this.value = value;
            this.isNameEditable = false;
            this.isValueEditable = isValueEditable;
        }

        public bool AcceptReturn => false;
        
        /// <summary>
        /// Always returns DefaultHeight. The value does not depend on the name or the value.
        /// </summary>
        public double Height => DefaultHeight;

        private bool isEditing;

        public bool IsEditing
        {
            get
            {
                return this.isEditing;
            }
            set
            {
                this.SetProperty(ref this.isEditing, value, "IsEditing");
            }
        }

        private bool isNameEditable;

        public bool IsNameEditable
        {
            get
            {
                return this.isNameEditable;
            }
            set
            {
                this.SetProperty(ref this.isNameEditable, value, "IsNameEditable");
            }
        }

        private bool isValueEditable;

        public bool IsValueEditable
        {
            get
            {
                return this.isValueEditable;
            }
            set
            {
                this.SetProperty(ref this.isValueEditable, value, "IsValueEditable");
            }
        }

        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.SetProperty(ref this.name, value, "Name");
            }
        }

        private object value;
        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.SetProperty(ref this.value, value, "Value");
            }
        }
    }
}
