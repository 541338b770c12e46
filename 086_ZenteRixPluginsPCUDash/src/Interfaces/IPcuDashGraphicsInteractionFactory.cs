/*
 * Factory contract that creates graphics interactions able to raise context menu request events.
 */
namespace ZenteRix.Plugins.PCUDash.Interfaces
{
    internal interface IPcuDashGraphicsInteractionFactory
    {
        IPcuDashGraphicsInteraction Create();
    }
}
