/*
 * A Freezable that carries one bindable object in its Data dependency property, which defaults to
 * null.
 */
using System.Windows;
namespace ZenteRix.Plugins.ExportData.Validation
{
    internal class CustomTimeProxy : Freezable
    {
        /// <summary>
        /// Freezable copies and clones start from this new, empty instance of the same type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CustomTimeProxy();
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof (object), typeof (CustomTimeProxy), new PropertyMetadata(null));

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
