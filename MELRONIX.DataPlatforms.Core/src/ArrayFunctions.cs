namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Checks on arrays of one element type.
    /// </summary>
    public class ArrayFunctions<T>
    {
        public bool IsNullOrEmpty(T[] array)
        {
            return array == null || array.Length == 0;
        }
    }
}
