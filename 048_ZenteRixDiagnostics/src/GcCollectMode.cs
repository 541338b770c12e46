namespace ZenteRix.Diagnostics;

/// <summary>
/// The collection mode sent to the watched process; the values match System.GCCollectionMode, to
/// which the callback casts them.
/// </summary>
public enum GcCollectMode
{
    Default = 0,
    Forced = 1,
    Optimized = 2
}
