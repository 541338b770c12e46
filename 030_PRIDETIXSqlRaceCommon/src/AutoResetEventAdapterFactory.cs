using PRIDETIX.SqlRace.Common.Adapters;

namespace PRIDETIX.SqlRace.Common
{
    /// <summary>
    /// Builds auto-reset events backed by <see cref="System.Threading.AutoResetEvent"/>.
    /// </summary>
    internal class AutoResetEventAdapterFactory : IAutoResetEventAdapterFactory
    {
        public IAutoResetEventAdapter Create(bool initialState)
        {
            return new AutoResetEventAdapter(initialState);
        }
    }
}
