/*
 * Requests CAN data for a session over a connection string, and passes the session key to the
 * base. Each constructor stamps RequestedDataType with a fixed code and sets only the fields that
 * form of query uses. The remaining fields keep their defaults, so RequestedDataType is what shows
 * which fields hold real values. All properties are get-only, and the reply timeout is overridden
 * to 2000.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
   /// <summary>
   /// Message to get CAN data
   /// </summary>
   internal class GetCanDataMessage : MessageBase
   {
      #region ctor
      public GetCanDataMessage(SessionKey sessionKey, string connectionString, long startTime, long endTime) : 
         base(MessageEntityType.GetCanData, sessionKey)
      {
         ConnectionString = connectionString;

         // Code 1 sets only the start and end times; BusId, CanId and NumberOfSamples stay 0.
         RequestedDataType = 1;

         StartTime = startTime;

         EndTime = endTime;
      }

      public GetCanDataMessage(SessionKey sessionKey, string connectionString, ushort busId, uint canId, long startTime, long endTime) :
         base(MessageEntityType.GetCanData, sessionKey)
      {
         ConnectionString = connectionString;

         // Code 2 sets the bus, the CAN id and the time range.
         RequestedDataType = 2;

         BusId = busId;

         CanId = canId;

         StartTime = startTime;

         EndTime = endTime;
      }

      public GetCanDataMessage(SessionKey sessionKey, string connectionString, ushort busId, long startTime, long endTime) :
         base(MessageEntityType.GetCanData, sessionKey)
      {
         ConnectionString = connectionString;

         // Code 3 sets the bus and the time range, and CanId stays 0.
         RequestedDataType = 3;

         BusId = busId;

         StartTime = startTime;

         EndTime = endTime;
      }

      public GetCanDataMessage(SessionKey sessionKey, string connectionString, ushort busId, long startTime, int numberOfSamples, StepDirection direction) :
         base(MessageEntityType.GetCanData, sessionKey)
      {
         ConnectionString = connectionString;

         // Code 4 counts samples from StartTime in the given direction instead of using a range,
         // so EndTime and CanId both stay 0.
         RequestedDataType = 4;

         BusId = busId;

         NumberOfSamples = numberOfSamples;

         Direction = direction;

         StartTime = startTime;
      }

      public GetCanDataMessage(SessionKey sessionKey, string connectionString, byte requestedDataType, ushort busId, uint canId, int numberOfSamples, StepDirection direction, long startTime, long endTime) :
         base(MessageEntityType.GetCanData, sessionKey)
      {
         ConnectionString = connectionString;

         // This overload takes the code from the caller and sets every field, so nothing here ties
         // the code to the values passed in.
         RequestedDataType = requestedDataType;

         BusId = busId;

         CanId = canId;

         NumberOfSamples = numberOfSamples;

         Direction = direction;

         StartTime = startTime;

         EndTime = endTime;
      }
      #endregion

      #region props
      public ushort BusId { get; }

      public uint CanId { get; }

      public StepDirection Direction { get; }

      public long EndTime { get; }

      public string ConnectionString { get; }

      public byte RequestedDataType { get; }

      public int NumberOfSamples { get; }

      /// <summary>
      /// Gets the response timeout.
      /// </summary>
      internal override ushort ResponseTimeout
      {
         get
         {
            return 2000; // (2 seconds) 
         }
      }

      public long StartTime { get; }
      #endregion
   }
}
