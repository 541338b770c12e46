/*
 * Names the four sample kinds, one for each typed list in SampleList.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    public enum SampleType
    {
        Double,
        Int32,
        Bool,
        String
    }
}
