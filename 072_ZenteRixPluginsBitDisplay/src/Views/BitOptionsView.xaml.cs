namespace ZenteRix.Plugins.BitDisplay.Views
{
    /// <summary>
    /// The bit options window of one parameter: its bits' captions, labels, colours and linked pages.
    /// </summary>
    internal partial class BitOptionsView
    {
        public BitOptionsView()
        {
            this.InitializeComponent();
        }
    }
}
