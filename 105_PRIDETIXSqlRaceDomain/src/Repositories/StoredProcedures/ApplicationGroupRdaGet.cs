/*
 * Execute calls the protected Body method, whose body here is empty.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.StoredProcedures
{
    internal class ApplicationGroupRdaGet
    {
        protected void Body()
        {
        }

        public void Execute()
        {
            Body();
        }
    }
}
