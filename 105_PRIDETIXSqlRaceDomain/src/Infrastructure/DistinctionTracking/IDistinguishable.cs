namespace PRIDETIX.SqlRace.Domain.Infrastructure.DistinctionTracking;

/// <summary>
/// An item that may be globally distinguished by its <see cref="DistinctionCode"/> property.
/// </summary>
/// <remarks>
/// Ideally the <see cref="DistinctionCode"/> property should return an obviously unique code.  However we can't 
/// rely on any specific mechanism.  Instead this code should just make a best effort, which if nothing else does
/// a good job of excluding common changes.  For example a version number is good but not required
/// </remarks>
public interface IDistinguishable
{
    /// <summary>
    /// Settable so that it can be restored after deserializing.
    /// </summary>
    int DistinctionCode { get; set; }
}
