namespace ZenteRix.Api.Core
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Exchanges the two values.
        /// </summary>
        public static void Swap<T>(ref T first, ref T second)
        {
            (first, second) = (second, first);
        }
    }
}
