/*
 * Base for scatterplot graphics items. It turns GraphicsItemBase's parameterless reset and update
 * hooks into overloads that receive the item's IGraphicsConversions, set from outside through an
 * explicitly implemented interface property.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Graphics;

public abstract class ScatterplotGraphicsItemBase : GraphicsItemBase, IGraphicsItemConversions
{
    protected ScatterplotGraphicsItemBase(ILogger logger, IScatterplotScene scene)
        : base(logger, scene)
    {
        Scene = scene;
    }

    protected IScatterplotScene Scene { get; }
    /// <summary>
    /// Explicit implementation: this property can only be reached by casting to
    /// IGraphicsItemConversions, which is how the base reads it too.
    /// </summary>
    IGraphicsConversions? IGraphicsItemConversions.Conversions { get; set; }

    /// <summary>
    /// Sealed, so subclasses override the conversions overload instead. The reset is skipped
    /// entirely while Conversions has not been assigned.
    /// </summary>
    protected sealed override void OnReset()
    {
        var conversions = ((IGraphicsItemConversions)this).Conversions;
        if (conversions is null)
        {
            return;
        }

        OnReset(conversions);
    }

    protected virtual void OnReset(IGraphicsConversions conversions)
    {
    }

    /// <summary>
    /// Unlike OnReset, the update is forwarded even when Conversions is null, so overrides receive
    /// it as nullable.
    /// </summary>
    protected sealed override RenderType OnUpdate(IGraphics graphics)
    {
        var conversions = ((IGraphicsItemConversions)this).Conversions;
        return OnUpdate(graphics, conversions);
    }

    protected abstract RenderType OnUpdate(IGraphics graphics, IGraphicsConversions? conversions);
}
