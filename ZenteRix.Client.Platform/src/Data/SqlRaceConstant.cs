using ZenteRix.Api.Data.Constants;

namespace ZenteRix.Client.Platform.Data
{
    /// <summary>
    /// <see cref="IConstant"/> over a constant of a loaded SQL Race session.
    /// </summary>
    public sealed class SqlRaceConstant : IConstant
    {
        private readonly PRIDETIX.SqlRace.Domain.Constant constant;

        public SqlRaceConstant(PRIDETIX.SqlRace.Domain.Constant constant)
        {
            this.constant = constant;
        }

        public string Name => constant.Name;

        public object Value => constant.Value;
    }
}
