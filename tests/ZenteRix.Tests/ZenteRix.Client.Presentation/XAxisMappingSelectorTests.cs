using Autofac;
using Xunit;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Model;
using ZenteRix.Client.Presentation.AxisMapping;
using ZenteRix.Tests.ClientPlatform;

namespace ZenteRix.Tests.ClientPresentation
{
    public sealed class XAxisMappingSelectorTests
    {
        private sealed class MappedDisplay : IXAxisMappingConsumer
        {
            public IXAxisMappingAdapter XAxisMappingAdapter { get; private set; }

            public void SetXAxisMapping(IXAxisMappingAdapter xAxisMappingAdapter) => XAxisMappingAdapter = xAxisMappingAdapter;
        }

        [Fact]
        public void CycleForAPageMovesItsDisplaysToTheNextWorkbookMappingAndADisplayCycleWrapsAround()
        {
            // The page cycles and the display cycle below expect two workbook mappings: "Speed
            // axis", loaded here, and "Time", which the test does not load itself.
            using var container = SessionLoadingTests.BuildContainer();
            container.Resolve<IXAxisMappingRegister>().RegisterXAxisMappingType<SessionLoadingTests.ValueMapping>(SessionLoadingTests.ValueMapping.UniqueId, "Value");
            var model = new XAxisMapping();
            // This id must equal the one registered above, or the loaded mapping has no registered
            // type to resolve against.
            model.SetValue("RegistrationUniqueId", SessionLoadingTests.ValueMapping.UniqueId);
            model.SetValue("Name", "Speed axis");
            var controller = container.Resolve<IXAxisMappingsController>();
            controller.LoadMappingsFromModel(new[] { model });
            var selector = new XAxisMappingSelector(controller);
            MappedDisplay first = new MappedDisplay(), second = new MappedDisplay(), onAnotherPage = new MappedDisplay();
            // Displays are grouped by ParentIdentity; only the page argument of a page cycle
            // selects which displays move.
            selector.RegisterDisplay(new ScopeIdentity("first") { ParentIdentity = "page 1" }, first);
            selector.RegisterDisplay(new ScopeIdentity("second") { ParentIdentity = "page 1" }, second);
            selector.RegisterDisplay(new ScopeIdentity("other") { ParentIdentity = "page 2" }, onAnotherPage);

            // After two page cycles both "page 1" displays sit on "Speed axis". The display cycle
            // then moves only the first one, which wraps back to "Time".
            selector.CycleXAxisMappingForPage(new ScopeIdentity("first"), "page 1");
            selector.CycleXAxisMappingForPage(new ScopeIdentity("first"), "page 1");
            selector.CycleXAxisMappingForDisplay(new ScopeIdentity("first"));

            Assert.Equal("Time", first.XAxisMappingAdapter.Name);
            Assert.Equal("Speed axis", second.XAxisMappingAdapter.Name);
            // A page cycle never reaches a display on another page, so this one stays unset.
            Assert.Null(onAnotherPage.XAxisMappingAdapter);
        }
    }
}
