/*
 * SQLite counterpart of the session item data access helpers: derived classes fill in SQL
 * statements and names, and these methods run them through SQLiteDataHelper, mapping each row to
 * an item through a caller-supplied factory. Multi-session reads bind ids inline for small lists
 * and stage them in a uniquely named temp table for large ones. It also finds or creates Attribute
 * rows by name, and hands binary payloads to a binary data access object resolved from
 * DataAccessFactory with the same connection context.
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
   abstract class SQLiteItemsDalBase : DataAccessBase
   {
      protected string DeleteBinaryProcedureName;
      protected string DeleteProcedureName;
      protected string GetBinaryProcedureName;
      /// <summary>
      /// The TempTable variants must contain the *SESSION_IDS_TEMP* marker, which GetItems replaces
      /// with the generated temp table name when more than 500 ids are passed.
      /// </summary>
      protected string GetBitItemsBySessionItemsStatement;
      protected string GetBitItemsBySessionItemsStatementTempTable;
      protected string GetBitItemsProcedureName;
      protected string GetDateTimeItemsBySessionItemsStatement;
      protected string GetDateTimeItemsBySessionItemsStatementTempTable;
      protected string GetDateTimeItemsProcedureName;
      protected string GetFloatItemsBySessionItemsStatement;
      protected string GetFloatItemsBySessionItemsStatementTempTable;
      protected string GetFloatItemsProcedureName;
      protected string GetItemsBinaryProcedureName;
      protected string GetLongItemsBySessionItemsStatement;
      protected string GetLongItemsBySessionItemsStatementTempTable;
      protected string GetLongItemsProcedureName;
      protected string GetStringItemsBySessionItemsStatement;
      protected string GetStringItemsBySessionItemsStatementTempTable;
      protected string GetStringItemsProcedureName;
      protected string InsertBinaryProcedureName;
      /// <summary>
      /// Maps a value's runtime type to its upsert statement; GetProcedureName reads it.
      /// </summary>
      protected Dictionary<Type, string> UpsertProcedureNames;

      /// <summary>
      /// Derived classes set the statement fields here; the base constructor does not call it.
      /// </summary>
      protected abstract void InitializeProcedureNames();

      protected SQLiteItemsDalBase(ConnectionContextBase connectionContext)
         : base(connectionContext.ConnectionString)
      {
         ConnectionContext = connectionContext;
      }

      protected ConnectionContextBase ConnectionContext { get; set; }

      public void DeleteBinaryData(SessionDataItem item)
      {
         if (item.BinaryDataGuid.HasValue)
         {
            var repo = GetBinaryDataDal();
            repo.DeleteItem(DeleteBinaryProcedureName, item.BinaryDataGuid.Value);
         }
      }

      public byte[] GetBinaryData(SessionDataItem item)
      {
         // Value throws InvalidOperationException when BinaryDataGuid is null, so only items
         // carrying binary data may be passed.
         return GetBinaryDataDal().ReadSessionDataItem(GetBinaryProcedureName, item.BinaryDataGuid.Value, 52428800, item.SessionId);
      }

      public virtual void Replace(int sesionId, List<SessionDataItem> removeItems, List<SessionDataItem> addItems)
      {
         // Without an override this always throws NotImplementedException.
         throw new NotImplementedException();
      }


      protected void DeleteBinaryItem(SessionDataItem item)
      {
         // No HasValue check here, unlike DeleteBinaryData; an item without a binary guid makes
         // Value throw.
         GetBinaryDataDal().DeleteItem(DeleteBinaryProcedureName, item.BinaryDataGuid.Value);
      }

      protected IBinaryDataItemsDal GetBinaryDataDal()
      {
         return DataAccessFactory.GetInstance<IBinaryDataItemsDal>(this.ConnectionContext);
      }

      protected void GetBinaryItems<T>(int sessionId, IList<T> dataItems, Func<IDataReader, int, T> createItem, bool requireAdditionalSelector)
      {
         foreach (var item in GetBinaryDataDal().ReadBinaryItemKeys(GetItemsBinaryProcedureName, sessionId, createItem, requireAdditionalSelector))
            dataItems.Add(item);
      }

      /// <summary>
      /// The statement receives pSessionId and pRequireAdditionalSelector as named parameters;
      /// createItem is called once per true return of ReadAndMoveToNextResult.
      /// </summary>
      protected IList<T> GetItems<T>(int sessionId, string selectStatement, Func<IDataReader, int, T> createItem, bool requireAdditionalSelector)
      {
         var dataItems = new List<T>();

         using (var helper = new SQLiteDataHelper(this.ConnectionString))
         {
            helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
            helper.AddParameter("pRequireAdditionalSelector", ParameterDirection.Input, DbType.Boolean , requireAdditionalSelector);

            using (var reader = helper.ExecuteDataReader(selectStatement))
               while (reader.ReadAndMoveToNextResult())
                  dataItems.Add(createItem(reader, sessionId));
         }
         return dataItems;
      }

      protected IList<T> GetItems<T>(List<int> sessionIds, string selectStatement, string selectStatementTempTable, Func<IDataReader,T> createItem, bool requireAdditionalSelector)
      {
         var dataItems = new List<T>();

         using (var helper = new SQLiteDataHelper(this.ConnectionString))
         {
            helper.AddParameter("pRequireAdditionalSelector", ParameterDirection.Input, DbType.Boolean, requireAdditionalSelector);

            // More than 500 ids switches to a temp table. For example, 501 ids are inserted one
            // row at a time, while exactly 500 go through AddArrayParameters and the plain select.
            if (sessionIds.Count > 500)
            {
               // A GUID with its hyphens removed gives each call a distinct table name that is
               // still a plain identifier.
               string uniqueString = Guid.NewGuid().ToString().Replace("-", "");
               string tempTableName = "SessionIds_" + uniqueString;
               string indexName = "temp.ItemsSessionId";
               helper.ExecuteNonQuery($@"
					 CREATE TEMP TABLE {tempTableName} (
						SessionId INTEGER
					 );
					 CREATE INDEX {indexName} ON {tempTableName}(SessionId);");

               foreach (var sessionId in sessionIds)
               {

                  helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                  helper.ExecuteNonQuery(@"
						INSERT INTO " + tempTableName + @" (SessionId)
						VALUES ( @pSessionId )
					");
               }
               // The temp table is created and filled before this select runs, and dropped only
               // after the reader has been read to the end and disposed.
               var statement = selectStatementTempTable.Replace("*SESSION_IDS_TEMP*", tempTableName);
               using (var reader = helper.ExecuteDataReader(statement))
                  while (reader.ReadAndMoveToNextResult())
                     dataItems.Add(createItem(reader));

               helper.ExecuteNonQuery($"DROP TABLE {tempTableName};");
            }
            else
            {
               // The ids are bound through AddArrayParameters under the SessionId name, and
               // selectStatement, not the temp table variant, is executed.
               helper.AddArrayParameters<int>(sessionIds, "SessionId");
               using (var reader = helper.ExecuteDataReader(selectStatement))
                  while (reader.ReadAndMoveToNextResult())
                     dataItems.Add(createItem(reader));
            }

         }
         return dataItems;
      }

      protected int FindAttributeId<T>(T item) where T : SessionDataItem
      {
         using (var helper = new SQLiteDataHelper(this.ConnectionString))
         {
            helper.AddParameter("pAttributeName", ParameterDirection.Input, DbType.String, item.Name);

            // The scalar is unboxed as long, matching SQLite's 64-bit integer results; a name that
            // already exists skips the insert.
            if ((long)helper.ExecuteScalar(@"
                     SELECT COUNT(*) FROM Attribute 
                     WHERE AttributeName = @pAttributeName") == 0)
            {
               // A new name is inserted and last_insert_rowid() returns its id; the boxed value is
               // unboxed to long before narrowing to int, because unboxing straight to int would
               // throw.
               return (int)(long)helper.ExecuteScalar(@"
                     INSERT INTO Attribute (AttributeName)
                     VALUES (@pAttributeName);
                     select last_insert_rowid();
                  ");
            }
            else
            {
               // For an existing name the stored AttributeId is returned; if several rows share
               // the name, ExecuteScalar yields the first row's value.
               return (int)(long)helper.ExecuteScalar(@"
                     SELECT AttributeId
                     FROM Attribute
                     WHERE AttributeName = @pAttributeName
                  ");
            }
         }
      }

      protected string GetProcedureName(object value)
      {
         // Lookup is by exact runtime type, so derived types are not matched and get the
         // ArgumentException.
         if (UpsertProcedureNames.ContainsKey(value.GetType()))
         {
            return UpsertProcedureNames[value.GetType()];
         }
         throw new ArgumentException("Item type not supported. Supported types are string, long, int, DateTime, bool and byte[].");
      }

      protected void Remove(SessionDataItem item, string procedureName, int? additionalSelector)
      {
         using (var helper = new SQLiteDataHelper(this.ConnectionString))
         {
            helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, item.SessionId);
            helper.AddParameter("pItemName", ParameterDirection.Input, DbType.String, item.Name);
            if (additionalSelector.HasValue)
            {
               helper.AddParameter("pAdditionalSelectorId", ParameterDirection.Input, DbType.Int32, additionalSelector);
            }
            else
            {
               // With no selector -1 is bound instead, so pAdditionalSelectorId is always present
               // for the statement.
               helper.AddParameter("pAdditionalSelectorId", ParameterDirection.Input, DbType.Int32, -1);
            }

            helper.ExecuteNonQuery(procedureName);
         }
      }
   }
}
