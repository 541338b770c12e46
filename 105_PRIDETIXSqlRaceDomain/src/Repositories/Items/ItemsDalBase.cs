/*
 * Shared SQL Server data access for session data items: derived classes supply stored procedure
 * names, and these helpers run them. Reads create a SqlServerDataHelper, add session parameters,
 * execute a reader and turn each row into an item through a caller-supplied factory. Binary
 * payloads go through a separate binary data access object, resolved from DataAccessFactory with
 * the same connection context and addressed by the item's BinaryDataGuid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.BinaryData;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Items
{
   abstract class ItemsDalBase : DataAccessBase
   {
      /// <summary>
      /// Maps a value's runtime type to the stored procedure that inserts or updates items of that
      /// type; GetProcedureName reads it.
      /// </summary>
      protected Dictionary<Type, string> UpsertProcedureNames;
      protected string DeleteProcedureName;
      protected string GetItemsProcedureName;
      protected string GetItemsBySessionItemsProcedureName;
      protected string InsertBinaryProcedureName;
      protected string GetBinaryProcedureName;
      protected string DeleteBinaryProcedureName;
      protected string GetItemsBinaryProcedureName;

      /// <summary>
      /// Derived classes set the procedure name fields here; the base constructor does not call it,
      /// so the names stay null until a derived type does.
      /// </summary>
      protected abstract void InitializeProcedureNames();

      protected ItemsDalBase(ConnectionContextBase connectionContext)
         : base(connectionContext.ConnectionString)
      {
         ConnectionContext = connectionContext;
      }

      protected ConnectionContextBase ConnectionContext { get; set; }

      public byte[] GetBinaryData(SessionDataItem item)
      {
         // BinaryDataGuid.Value throws InvalidOperationException when the item has no binary guid,
         // so only items carrying binary data may be passed.
         return GetBinaryDataDal().ReadSessionDataItem(GetBinaryProcedureName, item.BinaryDataGuid.Value, 52428800, item.SessionId);
      }

      public void DeleteBinaryData(SessionDataItem item)
      {
         if (item.BinaryDataGuid.HasValue)
         {
            var repo = GetBinaryDataDal();
            repo.DeleteItem(DeleteBinaryProcedureName, item.BinaryDataGuid.Value);
         }
      }

      /// <summary>
      /// Without an override this always throws NotImplementedException.
      /// </summary>
      public virtual void Replace(int sessionId, List<SessionDataItem> removeItems, List<SessionDataItem> addItems)
      {
         throw new NotImplementedException();
      }

      protected IBinaryDataItemsDal GetBinaryDataDal()
      {
         return DataAccessFactory.GetInstance<IBinaryDataItemsDal>(this.ConnectionContext);
      }

      protected string GetProcedureName(object value)
      {
         // Lookup is by exact runtime type, so an instance of a type derived from a registered key
         // is not found and gets the ArgumentException.
         if (UpsertProcedureNames.ContainsKey(value.GetType()))
         {
            return UpsertProcedureNames[value.GetType()];
         }
         throw new ArgumentException("Item type not supported. Supported types are string, long, int, DateTime, bool and byte[].");
      }

      protected void GetBinaryItems<T>(int sessionId, IList<T> dataItems, Func<IDataReader, int, T> createItem, bool requireAdditionalSelector)
      {
         // Results are appended to the caller's list, keeping whatever it already holds.
         foreach (var item in GetBinaryDataDal().ReadBinaryItemKeys(GetItemsBinaryProcedureName, sessionId, createItem, requireAdditionalSelector))
            dataItems.Add(item);
      }

      protected IList<T> GetItems<T>(int sessionId, string procedureName, Func<IDataReader, int, T> createItem, bool requireAdditionalSelector)
      {
         var dataItems = new List<T>();

         using (var helper = new SqlServerDataHelper(this.ConnectionString))
         {
            helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
            helper.AddParameter("pRequireAdditionalSelector", ParameterDirection.Input, SqlDbType.Bit, requireAdditionalSelector);

            // createItem runs once for each true return of ReadAndMoveToNextResult and receives
            // the session id along with the reader.
            using (var reader = helper.ExecuteDataReader(procedureName))
               while (reader.ReadAndMoveToNextResult())
                  dataItems.Add(createItem(reader, sessionId));
         }
         return dataItems;
      }

      protected IList<T> GetItems<T>(List<int> sessionIds, string procedureName, Func<IDataReader, T> createItem, bool requireAdditionalSelector)
      {
         var dataItems = new List<T>();
         // The ids go into a one-column DataTable sent as a structured table-valued parameter, so
         // the whole list travels in one call; an empty list sends an empty table.
         using (var dataTable = new DataTable())
         {
            dataTable.Columns.Add("SessionId");

            foreach (var item in sessionIds)
               dataTable.Rows.Add(item);

            using (var helper = new SqlServerDataHelper(this.ConnectionString))
            {
               helper.AddParameter("pSessionIdList", ParameterDirection.Input, SqlDbType.Structured, dataTable);
               helper.AddParameter("pRequireAdditionalSelector", ParameterDirection.Input, SqlDbType.Bit, requireAdditionalSelector);

               using (var reader = helper.ExecuteDataReader(procedureName))
                  while (reader.ReadAndMoveToNextResult())
                     dataItems.Add(createItem(reader));
            }
         }
         return dataItems;
      }

      protected void Remove(SessionDataItem item, string procedureName, int? additionalSelector)
      {
         using (var helper = new SqlServerDataHelper(this.ConnectionString))
         {
            helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, item.SessionId);
            helper.AddParameter("pItemName", ParameterDirection.Input, SqlDbType.NVarChar, item.Name);
            // pAdditionalSelectorId is added only when a selector is given; otherwise the
            // procedure is called without that parameter.
            if (additionalSelector.HasValue)
               helper.AddParameter("pAdditionalSelectorId", ParameterDirection.Input, SqlDbType.Int, additionalSelector);

            helper.ExecuteNonQuery(procedureName);
         }
      }

      protected void DeleteBinaryItem(SessionDataItem item)
      {
         // Unlike DeleteBinaryData this has no HasValue check, so the item must carry a binary
         // guid or Value throws.
         GetBinaryDataDal().DeleteItem(DeleteBinaryProcedureName, item.BinaryDataGuid.Value);
      }
   }
}
