/*
 * Carries no data; one shared Empty instance separates markers of different sessions.
 */
namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;

public class GotoSeparatorMarkerItemViewModel: IGotoMarkerItemViewModelBase
{
   public static readonly GotoSeparatorMarkerItemViewModel Empty = new();
}
