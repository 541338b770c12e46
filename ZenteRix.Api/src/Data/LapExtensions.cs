namespace ZenteRix.Api.Data
{
    public static class LapExtensions
    {
        /// <summary>
        /// The lap's name as the lists show it: marked as fastest when it is.
        /// </summary>
        public static string GetLapName(this ILap lap, bool isFastest)
        {
            return isFastest ? $"{lap.Name} (fastest)" : lap.Name;
        }
    }
}
