namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// ITokenTransformer
    /// </summary>
    public interface ITokenTransformer
    {
        /// <summary>
        /// Processes the specified token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        string Process(string token);
    }
}
