using CDSimClient.Interop.Pcu;

namespace CDSimClient.Interop.Interfaces;

/// <summary>
/// This provides a separation of concern between:
/// <list type="bullet">
/// <item><see cref="PcuDashInfo"/> and file system location.</item>
/// <item>The procedure for getting the PCU dash info from file system non-volatile storage
///       (serialization) and <see cref="PcuDashInfos"/></item>
/// </list>
/// Basically, the implementation must provide values for all the properties of <see cref="PcuDashInfos"/>, 
/// either from the serializer's contents (if the contents is valid and well-formed), or from embedded defaults
/// if it's not.
/// </summary>
public interface IPcuDashInfoSerializer
{
    /// <summary>
    /// Loads the <see cref="PcuDashInfos"/> object from whatever storage the serializer uses.
    /// </summary>
    /// <returns>This is the non-<see langword="null" /> <see cref="PcuDashInfos"/> object whatever happens,
    /// no matter the serialization medium's contents.  If the contents is invalid or malformed,
    /// defaults set in the implementation of this interface will be used.</returns>
    PcuDashInfos LoadPcuDashInfos();
}
