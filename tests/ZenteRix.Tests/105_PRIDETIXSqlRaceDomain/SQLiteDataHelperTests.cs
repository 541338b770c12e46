using System.Data.SQLite;
using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class SQLiteDataHelperTests
    {
        [Fact]
        public void ArrayParametersAreWrittenIntoScalarAndNonQueryStatements()
        {
            var folder = Directory.CreateTempSubdirectory("p105-").FullName;
            try
            {
                using var helper = new SQLiteDataHelper($"DbEngine=SQLite;Data Source={Path.Combine(folder, "array.ssndb")};Pooling=False");
                helper.ExecuteNonQuery("CREATE TABLE Item (Id INTEGER); INSERT INTO Item VALUES (1), (2), (3);");

                helper.AddArrayParameters(new[] { 1, 3 }, "Id");
                Assert.Equal(2L, helper.ExecuteScalar("SELECT COUNT(*) FROM Item WHERE Id IN ({Id})"));

                helper.Reset();
                helper.AddArrayParameters(new[] { 2 }, "Id");
                Assert.Equal(1, helper.ExecuteNonQuery("DELETE FROM Item WHERE Id IN ({Id})"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void QueryRetryPassesTheLastErrorToTheCaller()
        {
            var folder = Directory.CreateTempSubdirectory("p105-").FullName;
            try
            {
                using var helper = new SQLiteDataHelper($"DbEngine=SQLite;Data Source={Path.Combine(folder, "retry.ssndb")};Pooling=False");

                Assert.Throws<SQLiteException>(() => SQLiteDataHelper.QueryRetry<object>(() => helper.ExecuteScalar("SELECT FROM"), 2, 0));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
