using Xunit;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Tests.ApiPresentation
{
    public class DisplayViewModelBaseTests
    {
        /// <summary>
        /// Text properties written as the displays write them: (current value, value), as 049, 057, 079 and 008 do,
        /// and (value, name), as 040 and 084 do.
        /// </summary>
        private sealed class TextDisplayViewModel : DisplayViewModelBase
        {
            public TextDisplayViewModel()
                : base(null, new SignalBus(), null, null, null, null, null, null, null, null, null, null, null, null, null)
            {
            }

            public string SelectedColorBarName
            {
                // "Rainbow" is the value returned before anything has been set.
                get => GetPropertyValue("Rainbow");
                // This is the (current value, value) form. The test checks that the value is
                // stored under the property's name, not under the old or new value.
                set => SetPropertyValue(SelectedColorBarName, value);
            }

            public string DisplayText
            {
                get => GetPropertyValue(string.Empty, nameof(DisplayText));
                // This is the (value, name) form.
                set => SetPropertyValue(value, nameof(DisplayText));
            }
        }

        [Fact]
        public void TextPropertySetThroughSetPropertyValueIsStoredUnderItsOwnName()
        {
            var viewModel = new TextDisplayViewModel();
            var display = new Display();
            viewModel.SetModel(display);

            viewModel.SelectedColorBarName = "Thermal";
            viewModel.DisplayText = "Notes";

            Assert.Equal("Thermal", display.GetValue<string>(nameof(TextDisplayViewModel.SelectedColorBarName)));
            // No property is created under the value's own text.
            Assert.Null(display.GetProperty("Thermal"));
            Assert.Equal("Notes", viewModel.DisplayText);
        }
    }
}
