using System.Windows.Controls;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Platform.Presentation.Wpf.PrintOptions
{
    /// <summary>
    /// The session details section of a display's print options; its data context is a <see cref="SessionDetailsPrintOptionViewModel"/>.
    /// </summary>
    public partial class SessionDetailsPrintOptionView : UserControl, IView
    {
        public SessionDetailsPrintOptionView()
        {
            InitializeComponent();
        }
    }
}
