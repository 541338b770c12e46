/*
 * Exposes the waveform display view to UI Automation as a custom control with a read-only range
 * value. The constructor takes the view model from the owner's data context once. Minimum, Maximum
 * and Value read that view model on every query, so clients see its current numbers. SetValue does
 * nothing, IsReadOnly reports true and both step sizes are zero.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Views;

namespace ZenteRix.Plugins.WaveformDisplay.Automation
{
    internal sealed class WaveformAutomationPeer : FrameworkElementAutomationPeer, IRangeValueProvider
    {
        private readonly WaveformDisplayView waveformDisplayView;
        private readonly IWaveformDisplayViewModel waveformDisplayViewModel;

        public WaveformAutomationPeer([NotNull] FrameworkElement owner)
            : base(owner)
        {
            // The owner is expected to be a WaveformDisplayView whose DataContext is an
            // IWaveformDisplayViewModel. The view model is captured only here, in a readonly
            // field, so a later DataContext change is not seen by this peer.
            waveformDisplayView = owner as WaveformDisplayView;
            waveformDisplayViewModel = waveformDisplayView.DataContext as IWaveformDisplayViewModel;
        }

        bool IRangeValueProvider.IsReadOnly => true;

        double IRangeValueProvider.LargeChange => 0;

        double IRangeValueProvider.Maximum => waveformDisplayViewModel.MaxValue;

        double IRangeValueProvider.Minimum => waveformDisplayViewModel.MinValue;

        double IRangeValueProvider.SmallChange => 0;

        double IRangeValueProvider.Value => waveformDisplayViewModel.CurrentValue;

        void IRangeValueProvider.SetValue(double value)
        {
            //read-only, not available.
        }

        protected override string GetClassNameCore()
        {
            return "WaveformDisplayView";
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Window)
            {
                return this;
            }

            if (patternInterface == PatternInterface.RangeValue)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
