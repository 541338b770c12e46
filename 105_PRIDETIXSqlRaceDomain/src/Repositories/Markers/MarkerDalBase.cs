/*
 * Marker data access that keeps the context's connection string and deletes a marker through a
 * stored procedure.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Markers
{
    using System.Data;

    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

    internal class MarkerDalBase : DataAccessBase
    {
        public MarkerDalBase(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Opens and disposes its own DataHelper for each call; only marker.Id is sent.
        /// </summary>
        public void Delete(Marker marker)
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pMarkerId", ParameterDirection.Input, SqlDbType.Int, marker.Id);

                dataHelper.ExecuteNonQuery("prc_MarkerDelete");
            }
        }
    }
}
