// Stand-in for LibYuvSharp's FilterMode (scaling filter choice); only the member 077 uses.
namespace Lennox.LibYuvSharp
{
    public enum FilterMode
    {
        /// <summary>Each destination pixel is the average of the source pixels its box covers.</summary>
        Box = 3
    }
}
