/*
 * Contract for the renderer that draws display sets in a scene. Sets are added with a color bar
 * name and removed by Guid, the primary draw style can be limited to the selected set, and
 * autoscale can be reset against a parameter-set provider or run directly.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    public interface IScatterplotRenderer : IGraphicsItem, System.IDisposable
    {
        ScatterplotDrawStyle PrimaryDrawStyle { get; set; }

        bool ApplyPrimaryDrawToSelectedOnly { get; set; }

        double ReferenceCursorDataPoint { get; set; }

        void AddScatterplotDisplaySet(IScatterplotDisplaySet scatterplotDisplaySet, string colorBarName);

        void RemoveDisplaySet(System.Guid instanceIdentifier);

        void ResetAutoscale(IParameterSetProvider parameterSetProvider);

        void Autoscale();

        void SetCompositeSessionContainerController(ICompositeSessionContainerController compositeSessionContainerController);

        bool ReferenceCursorEnabled { get; set; }

        ICompositeSessionContainerController CompositeSessionContainerController { get; }
    }
}
