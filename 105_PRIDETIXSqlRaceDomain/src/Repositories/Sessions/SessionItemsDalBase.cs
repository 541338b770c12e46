/*
 * Supplies the stored procedure names shared by session and lap data item access: one upsert
 * procedure per value type, plus delete and get procedures for plain items and for binary items.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// This base class is used for <see cref="SessionDataItem"/> and <see cref="LapDataItem"/> which share the same database interface with different procedures.
    /// </summary>
    internal class SessionItemsDalBase : ItemsDalBase
    {
        public SessionItemsDalBase(ConnectionContextBase connectionContext) : base(connectionContext)
        { }

        /// <summary>
        /// Sealed, so derived classes such as SqlServerLapItemsDal keep these names and lap items
        /// go through the same session attribute procedures.
        /// </summary>
        protected sealed override void InitializeProcedureNames()
        {
            // Float and double share the float procedure, and int and long share the bigint
            // procedure; a value of any other type has no upsert entry here.
            UpsertProcedureNames = new Dictionary<System.Type, string>
                                       {
                                           {typeof (string), "prc_SessionAttributeNVarcharValueUpsert"},
                                           {typeof (bool), "prc_SessionAttributeBitValueUpsert"},
                                           {typeof (float), "prc_SessionAttributeFloatValueUpsert"},
                                           {typeof (double), "prc_SessionAttributeFloatValueUpsert"},
                                           {typeof (int), "prc_SessionAttributeBigintValueUpsert"},
                                           {typeof (long), "prc_SessionAttributeBigintValueUpsert"},
                                           {typeof (System.DateTime), "prc_SessionAttributeDatetimeValueUpsert"}
                                       };
            DeleteProcedureName = "prc_SessionItemDelete";
            GetItemsProcedureName = "prc_SessionAttributesBySessionGet";
            GetItemsBySessionItemsProcedureName = "prc_SessionAttributesBySessionsGet";

            // Binary items use their own set of procedures, named with the dbo schema.
            InsertBinaryProcedureName = "dbo.prc_SessionDataItemInsert";
            GetBinaryProcedureName = "dbo.prc_SessionDataItemInfoGet";
            DeleteBinaryProcedureName = "dbo.prc_SessionDataItemDelete";
            GetItemsBinaryProcedureName = "dbo.prc_SessionDataItemsBySessionGet";
        }
    }
}
