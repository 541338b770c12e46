using System;
using System.Data.SQLite;
using System.Reflection;
using SimpleMigrations;
using SimpleMigrations.DatabaseProvider;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Database
{
    /// <summary>
    /// Concrete implementation of IDatabaseDal for SQLite databases.
    /// </summary>
    class SqliteDatabaseDal : DataAccessBase, IDatabaseDal
    {
        //This is the script to build a DB from scratch
        private const string DbCreationScript = @"
BEGIN TRANSACTION;
CREATE TABLE [Statistics] (
	[SessionId]	integer NOT NULL,
	[QualifiedParameterIdentifier]	blob(50) NOT NULL,
	[StartTime]	integer NOT NULL,
	[EndTime]	integer NOT NULL,
	[MinimumValue]	float NOT NULL,
	[MaximumValue]	float NOT NULL,
	[MeanValue]	float NOT NULL,
	[StandardDeviation]	float NOT NULL,
	[MinimumTime]	integer NOT NULL,
	[MaximumTime]	integer NOT NULL,
	[MinimumStatus]	smallint NOT NULL,
	[MaximumStatus]	smallint NOT NULL,
	[NumberOfSamples]	integer NOT NULL,
	[SumOfSampleValues]	float NOT NULL,
	[SumOfSquaredSampleValues]	float NOT NULL,
	[CreateDateTime]	datetime NOT NULL,
    PRIMARY KEY ([SessionId], [QualifiedParameterIdentifier], [StartTime], [EndTime])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [SessionUnlockList] (
	[SessionId]	integer NOT NULL,
	[ApplicationGroupId]	integer NOT NULL,
	[Checksum]	nvarchar NOT NULL,
	[CreateDateTime]	datetime NOT NULL,
	[UnlockList]	blob,
    PRIMARY KEY ([SessionId], [ApplicationGroupId])

);
CREATE TABLE [SessionDataItem] (
	[DataItemGUID]	guid NOT NULL,
	[SessionId]	integer NOT NULL,
	[AdditionalSelectorId]	integer,
	[AttributeName]	nvarchar(150) NOT NULL,
	[AttributeValue]	blob,
    PRIMARY KEY ([DataItemGUID])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [SessionConfigurationSet] (
	[SessionId]	integer NOT NULL,
	[ConfigurationSetId]	integer NOT NULL,
	[ChannelOffset]	integer NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
    PRIMARY KEY ([SessionId], [ConfigurationSetId])
,
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [SessionAttributeNVarcharValue] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer NOT NULL,
	[AttributeValue]	nvarchar NOT NULL,
    PRIMARY KEY ([SessionId], [AttributeId], [AdditionalSelectorId])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [SessionAttributeFloatValue] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer NOT NULL,
	[AttributeValue]	float NOT NULL,
    PRIMARY KEY ([SessionId], [AttributeId], [AdditionalSelectorId])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [SessionAttributeDatetime2Value] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer NOT NULL,
	[AttributeValue]	datetime NOT NULL,
    PRIMARY KEY ([SessionId], [AttributeId], [AdditionalSelectorId])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [SessionAttributeBitValue] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer NOT NULL,
	[AttributeValue]	bit NOT NULL,
    PRIMARY KEY ([SessionId], [AttributeId], [AdditionalSelectorId])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [SessionAttributeBigintValue] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer NOT NULL,
	[AttributeValue]	integer NOT NULL,
    PRIMARY KEY ([SessionId], [AttributeId], [AdditionalSelectorId])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [SessionAssociate] (
	[SessionAssociateId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ParentSessionKey]	guid NOT NULL,
	[ChildSessionKey]	guid NOT NULL,
	[AssociateName]	nvarchar(255),
	[AssociateGroup]	nvarchar(255),
	[VersionNumber]	integer,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([ParentSessionKey])
        REFERENCES [Session]([SessionGUID])
);
CREATE TABLE [Session] (
	[SessionId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[SessionGUID]	guid NOT NULL,
	[SessionStartDateTime]	datetime NOT NULL,
	[SessionIdentifier]	nvarchar NOT NULL,
	[SessionStartTS]	integer NOT NULL,
	[SessionEndTS]	integer NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
	[VersionUsedToRecord]	nvarchar(80) NOT NULL,
	[MinimumVersionToRead]	nvarchar(80) NOT NULL,
	[SessionType]	smallint NOT NULL,
	[SessionTypeString]	nvarchar(32),
	[TeamId]	nvarchar(32),
	[Deleted]	bit,
	[ServerIPAddress]	nvarchar(45),
	[ServerPort]	smallint,
	[State]	smallint,
	[TimeZone]	smallint,
	[TimeZoneId]	nvarchar(80),
	[RootPathGuid]	guid,
	[FileSessionPath]	nvarchar(300),
    [EpochDate] [date] NULL
);
CREATE TABLE [ScalarDataDefinition] (
	[ScalarDataDefinitionId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[SessionId]	integer NOT NULL,
	[DefinitionValue]	blob NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [RowDataDefinition] (
	[RowDataDefinitionId]	integer NOT NULL,
	[SessionId]	integer NOT NULL,
	[DefinitionValue]	blob NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT(CURRENT_TIMESTAMP),
    PRIMARY KEY(RowDataDefinitionId, SessionId),
    FOREIGN KEY(`SessionId`) 
    REFERENCES `Session`(`SessionId`)
);
CREATE TABLE [Marker] (
	[MarkerId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[SessionId]	integer NOT NULL,
	[Text]	nvarchar NOT NULL,
	[Timestamp]	integer NOT NULL,
	[MarkerType]	nvarchar(32) DEFAULT '',
	[StatusText]	nvarchar DEFAULT '',
	[CreateDateTime]	datetime NOT NULL
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [MapType] (
	[MapTypeId]	smallint NOT NULL,
	[MapTypeName]	nvarchar(150) NOT NULL,
    PRIMARY KEY ([MapTypeId])

);
CREATE TABLE [Map] (
	[MapId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[SessionId]	integer NOT NULL,
	[MapTypeId]	smallint NOT NULL,
	[AdditionalSelectorId]	integer,
	[MapName]	nvarchar(150) NOT NULL,
	[MapDescription]	nvarchar NOT NULL,
	[Units]	nvarchar(50) NOT NULL,
	[Format]	nvarchar(50) NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([MapTypeId])
        REFERENCES [MapType]([MapTypeId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [LinearMap] (
	[MapId]	integer NOT NULL,
	[ConversionXFunctionName]	nvarchar(150) NOT NULL,
	[ConversionValueFunctionName]	nvarchar(150) NOT NULL,
	[BreakPoints]	blob NOT NULL,
	[Values]	blob NOT NULL,
	[CreateDateTime]	datetime NOT NULL,
    PRIMARY KEY ([MapId])
,
    FOREIGN KEY ([MapId])
        REFERENCES [Map]([MapId])
);
CREATE TABLE [Licence] (
	[LicenceId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ActiveTeam]	nvarchar NOT NULL,
	[LicenceData]	blob NOT NULL,
	[CreateDateTime]	datetime NOT NULL

);
CREATE TABLE [LapTriggerSource] (
	[LapTriggerSourceId]	smallint NOT NULL,
	[LapTriggerSourceDescription]	nvarchar(150) NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
    PRIMARY KEY ([LapTriggerSourceId])

);
CREATE TABLE [Lap] (
	[LapId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[SessionId]	integer NOT NULL,
	[LapNumber]	smallint NOT NULL,
	[LapName]	nvarchar(150) NOT NULL,
	[LapStartTS]	integer NOT NULL,
	[LapTriggerSource]	smallint NOT NULL,
	[CountForFastestLap]	bit NOT NULL,
	[LapFinishTS]	integer,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [DataType] (
	[DataTypeId]	smallint NOT NULL,
	[DataTypeName]	nvarchar(80) NOT NULL,
	[NumberOfBits]	smallint NOT NULL,
	[NumberOfBytes]	smallint NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
    PRIMARY KEY ([DataTypeId])

);
CREATE TABLE [DataStream] (
	[DataStreamGUID]	guid NOT NULL,
	[SessionId]	integer NOT NULL,
	[DataType]	integer NOT NULL,
	[SlotDataLength]	integer,
	[IndexData]	blob NOT NULL,
	[DeltasIndex]	blob NOT NULL,
	[Version]	nvarchar(80),
	[CreateDateTime]	datetime DEFAULT (CURRENT_TIMESTAMP),
    PRIMARY KEY ([DataStreamGUID])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE DataBlobs (  DataBlobGUID GUID NOT NULL PRIMARY KEY,   Data BLOB NOT NULL,   FOREIGN KEY (DataBlobGUID) REFERENCES DataStream (DataStreamGUID));
CREATE TABLE [DBM_DBVersion] (
	[id]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[version]	nvarchar(23) NOT NULL,
	[deploy_timestamp]	datetime DEFAULT (CURRENT_TIMESTAMP)

);
CREATE TABLE [ConstantDataItem] (
	[DataItemGUID]	guid NOT NULL,
	[SessionId]	integer NOT NULL,
	[AdditionalSelectorId]	integer,
	[AttributeName]	nvarchar(150) NOT NULL,
	[AttributeValue]	blob,
	[Description]	nvarchar,
	[Units]	nvarchar(50),
	[Format]	nvarchar(50),
    PRIMARY KEY ([DataItemGUID])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId]),
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [ConstantAttributeNVarcharValue] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer,
	[AttributeValue]	nvarchar NOT NULL,
	[Description]	nvarchar,
	[Units]	nvarchar(50),
	[Format]	nvarchar(50)
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [ConstantAttributeFloatValue] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer,
	[AttributeValue]	float NOT NULL,
	[Description]	nvarchar,
	[Units]	nvarchar(50),
	[Format]	nvarchar(50)
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [ConstantAttributeDatetime2Value] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer,
	[AttributeValue]	datetime NOT NULL,
	[Description]	nvarchar,
	[Units]	nvarchar(50),
	[Format]	nvarchar(50)
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [ConstantAttributeBitValue] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer,
	[AttributeValue]	bit NOT NULL,
	[Description]	nvarchar,
	[Units]	nvarchar(50),
	[Format]	nvarchar(50)
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [ConstantAttributeBigintValue] (
	[SessionId]	integer NOT NULL,
	[AttributeId]	integer NOT NULL,
	[AdditionalSelectorId]	integer,
	[AttributeValue]	integer NOT NULL,
	[Description]	nvarchar,
	[Units]	nvarchar(50),
	[Format]	nvarchar(50)
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [ConfigurationSetTextConversion] (
	[ConversionId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ConfigurationSetId]	integer NOT NULL,
	[ConversionName]	nvarchar(150) NOT NULL,
	[DefinitionValue]	blob NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId])
);
CREATE TABLE [ConfigurationSetTableConversion] (
	[ConversionId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ConfigurationSetId]	integer NOT NULL,
	[ConversionName]	nvarchar(150) NOT NULL,
	[DefinitionValue]	blob NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId])
);
CREATE TABLE [ConfigurationSetSessionChannel] (
	[SessionId]	integer NOT NULL,
	[ChannelId]	integer NOT NULL,
	[FirstTS]	integer,
	[LastTS]	integer,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
	[SampleCount]	integer,
    PRIMARY KEY ([SessionId], [ChannelId])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [ConfigurationSetRationalConversion] (
	[ConversionId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ConfigurationSetId]	integer NOT NULL,
	[ConversionName]	nvarchar(150) NOT NULL,
	[Units]	nvarchar(50) NOT NULL,
	[Format]	nvarchar(50) NOT NULL,
	[Coefficient1]	float NOT NULL DEFAULT 0,
	[Coefficient2]	float NOT NULL DEFAULT 0,
	[Coefficient3]	float NOT NULL DEFAULT 0,
	[Coefficient4]	float NOT NULL DEFAULT 0,
	[Coefficient5]	float NOT NULL DEFAULT 0,
	[Coefficient6]	float NOT NULL DEFAULT 0,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId])
);
CREATE TABLE [ConfigurationSetParameterGroupParameter] (
	[ParameterId]	integer NOT NULL,
	[ParameterGroupId]	integer NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
    PRIMARY KEY ([ParameterGroupId], [ParameterId])
,
    FOREIGN KEY ([ParameterId])
        REFERENCES [ConfigurationSetParameter]([ParameterId]),
    FOREIGN KEY ([ParameterGroupId])
        REFERENCES [ConfigurationSetParameterGroup]([ParameterGroupId])
);
CREATE TABLE [ConfigurationSetParameterGroup] (
	[ParameterGroupId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ApplicationGroupId]	integer NOT NULL,
	[ParameterGroupName]	nvarchar(150) NOT NULL,
	[ParameterGroupDescription]	nvarchar,
	[ParentParameterGroupId]	integer DEFAULT 0,
	[Depth]	integer NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
	[ParentParameterGroupName]	nvarchar(150)
,
    FOREIGN KEY ([ApplicationGroupId])
        REFERENCES [ConfigurationSetApplicationGroup]([ApplicationGroupId])
);
CREATE TABLE [ConfigurationSetParameter] (
	[ParameterId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ConfigurationSetId]	integer NOT NULL,
	[ParameterIdentifier]	nvarchar(350) NOT NULL,
	[ParameterName]	nvarchar(350) DEFAULT '',
	[ParameterDescription]	nvarchar DEFAULT '',
	[LowerLimit]	float NOT NULL,
	[UpperLimit]	float NOT NULL,
	[OffsetValue]	float NOT NULL,
	[BitMask]	integer NOT NULL,
	[ErrorMask]	integer NOT NULL,
	[LowerWarningLimit]	float NOT NULL,
	[UpperWarningLimit]	float NOT NULL,
	[ConversionName]	nvarchar(150),
	[LanguageType]	smallint,
	[FunctionCode]	nvarchar,
	[Discriminator]	smallint,
	[CreateDateTime]	datetime DEFAULT (CURRENT_TIMESTAMP),
	[ApplicationName]	nvarchar(150) NOT NULL DEFAULT '',
	[ByteOrder]	smallint,
	[BitShift]	smallint,
	[FormatOverride]	nvarchar(50),
    [Units] nvarchar(50),
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId])
);
CREATE TABLE [ConfigurationSetFormulaConversion] (
	[ConversionId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ConfigurationSetId]	integer NOT NULL,
	[ConversionName]	nvarchar(150) NOT NULL,
	[Units]	nvarchar(50) NOT NULL,
	[Format]	nvarchar(50) NOT NULL,
	[Formula]	nvarchar NOT NULL DEFAULT '',
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId])
);
CREATE TABLE [ConfigurationSetEventDefinitionConversion] (
	[EventDefinitionId]	integer NOT NULL,
	[ConversionName]	nvarchar(150) NOT NULL,
	[Index]	integer NOT NULL,
    PRIMARY KEY ([EventDefinitionId], [ConversionName], [Index])
,
    FOREIGN KEY ([EventDefinitionId])
        REFERENCES [ConfigurationSetEventDefinition]([EventDefinitionId])
);
CREATE TABLE [ConfigurationSetEventDefinition] (
	[EventDefinitionId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[EventDefinitionKey]	integer NOT NULL,
	[ConfigurationSetId]	integer NOT NULL,
	[Description]	nvarchar,
	[Priority]	smallint NOT NULL,
	[GroupName]	nvarchar(150),
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId])
);
CREATE TABLE [ConfigurationSetErrorDefinition] (
	[ErrorDefinitionId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ConfigurationSetId]	integer NOT NULL,
	[ErrorDefinitionName]	nvarchar(350),
	[Group]	nvarchar(150) NOT NULL,
	[CurrentErrorIdentifier]	nvarchar(350),
	[LoggedErrorIdentifier]	nvarchar(350),
	[Text]	nvarchar,
	[Bit]	smallint NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP)
,
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId])
);
CREATE TABLE [ConfigurationSetChannelParameter] (
	[ConfigurationSetId]	integer NOT NULL,
	[ChannelId]	integer NOT NULL,
	[ParameterId]	integer NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
    PRIMARY KEY ([ChannelId], [ParameterId])
,
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSetChannel]([ChannelId]),
    FOREIGN KEY ([ChannelId])
        REFERENCES [ConfigurationSetChannel]([ChannelId]),
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSetChannel]([ConfigurationSetId]),
    FOREIGN KEY ([ChannelId])
        REFERENCES [ConfigurationSetChannel]([ConfigurationSetId]),
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSetParameter]([ParameterId]),
    FOREIGN KEY ([ParameterId])
        REFERENCES [ConfigurationSetParameter]([ParameterId])
);
CREATE TABLE [ConfigurationSetChannel] (
	[ConfigurationSetId]	integer NOT NULL,
	[ChannelId]	integer NOT NULL,
	[ChannelName]	nvarchar(150) NOT NULL DEFAULT '',
	[DataTypeId]	smallint NOT NULL,
	[ChannelSourceId]	smallint NOT NULL,
	[Interval]	integer NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
    PRIMARY KEY ([ConfigurationSetId], [ChannelId])
,
    FOREIGN KEY ([ChannelSourceId])
        REFERENCES [ChannelSource]([ChannelSourceId]),
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId]),
    FOREIGN KEY ([DataTypeId])
        REFERENCES [DataType]([DataTypeId])
);
CREATE TABLE [ConfigurationSetApplicationGroup] (
	[ApplicationGroupId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ConfigurationSetId]	integer NOT NULL,
	[ApplicationGroupName]	nvarchar(150) NOT NULL,
	[ApplicationGroupDescription]	nvarchar,
	[ApplicationId]	integer,
	[SupportsRda]	bit,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
	[SupportsRda2]	nvarchar,
	[ParentOwnerId]	integer
,
    FOREIGN KEY ([ConfigurationSetId])
        REFERENCES [ConfigurationSet]([ConfigurationSetId])
);
CREATE TABLE [ConfigurationSet] (
	[ConfigurationSetId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[ConfigurationSetIdentifier]	nvarchar(150) NOT NULL,
	[ConfigurationSetDescription]	nvarchar(150),
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
	[AppVersionUsedToCreate]	nvarchar(80) NOT NULL,
	[MinimumDBVersionToRead]	nvarchar(80) NOT NULL,
	[IsValid]	bit,
	[OwnerId]	integer

);
CREATE TABLE [ChannelSource] (
	[ChannelSourceId]	smallint NOT NULL,
	[ChannelSourceDescription]	nvarchar(150) NOT NULL,
    PRIMARY KEY ([ChannelSourceId])

);
CREATE TABLE [BinaryDataStoreStream] (
	[DataStreamGUID]	guid NOT NULL,
	[BinaryDataStoreIdentifier]	nvarchar(150) NOT NULL,
	[BinaryDataStoreDescription]	nvarchar(150),
	[ConfigurationSetIdentifier]	nvarchar(150),
	[ValueData]	blob NOT NULL,
	[CreateDateTime]	datetime NOT NULL DEFAULT (CURRENT_TIMESTAMP),
    PRIMARY KEY ([DataStreamGUID])

);
CREATE TABLE [BilinearMap] (
	[MapId]	integer NOT NULL,
	[ConversionXFunctionName]	nvarchar(150) NOT NULL,
	[ConversionYFunctionName]	nvarchar(150) NOT NULL,
	[ConversionValueFunctionName]	nvarchar(150) NOT NULL,
	[BreakXPoints]	blob NOT NULL,
	[BreakYPoints]	blob NOT NULL,
	[Values]	blob NOT NULL,
	[CreateDateTime]	datetime NOT NULL,
    PRIMARY KEY ([MapId])
,
    FOREIGN KEY ([MapId])
        REFERENCES [Map]([MapId])
);
CREATE TABLE [Audit] (
	[AuditId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[SessionKey]	guid NOT NULL,
	[AuditType]	integer NOT NULL,
	[UserName]	nvarchar(150) NOT NULL,
	[MachineName]	nvarchar(150) NOT NULL,
	[AuditDetails]	nvarchar NOT NULL,
	[CreateDateTime]	datetime NOT NULL

);
CREATE TABLE [Attribute] (
	[AttributeId]	integer PRIMARY KEY AUTOINCREMENT NOT NULL,
	[AttributeName]	nvarchar(150) NOT NULL

);
CREATE TABLE [ApplicationGroupRda] (
	[SessionId]	integer NOT NULL,
	[ApplicationGroupName]	nvarchar(150) NOT NULL,
	[RdaSettings]	nvarchar NOT NULL,
	[CreateDateTime]	datetime NOT NULL,
    PRIMARY KEY ([SessionId], [ApplicationGroupName])
,
    FOREIGN KEY ([SessionId])
        REFERENCES [Session]([SessionId])
);
CREATE TABLE [System](
	[SettingGUID] guid NOT NULL,
	[SettingName] nvarchar(150) NOT NULL,
	[SettingValue] nvarchar(150) NOT NULL,
 PRIMARY KEY ([SettingGUID]));
CREATE UNIQUE INDEX [Session_Session_SessionGUID_UQ]
ON [Session]
([SessionGUID] DESC);
CREATE UNIQUE INDEX [System_System_SettingName_UQ]
ON [System]
([SettingName] DESC);
CREATE INDEX [Session_Session_Deleted_IX]
ON [Session]
([Deleted] DESC);
CREATE UNIQUE INDEX [SessionAssociate_SessionAssociate_SessionID_SessionAssociateRelationship_UQ]
ON [SessionAssociate]
([ParentSessionKey] DESC, [ChildSessionKey] DESC);
CREATE INDEX [ScalarDataDefinition_ScalarDataDefinition_SessionId_IX]
ON [ScalarDataDefinition]
([SessionId] DESC);
CREATE INDEX [RowDataDefinition_RowDataDefinition_SessionId_IX]
ON [RowDataDefinition]
([SessionId] DESC);
CREATE UNIQUE INDEX [MapType_MapType_MapTypeName_UQ]
ON [MapType]
([MapTypeName] DESC);
CREATE UNIQUE INDEX [Lap_Lap_SessionId_LapNumber_UQ]
ON [Lap]
([SessionId] DESC, [LapNumber] DESC, [LapStartTS] DESC, [LapTriggerSource] DESC);
CREATE UNIQUE INDEX [LapTriggerSource_LapTriggerSource_LapTriggerSourceDesc_UQ]
ON [LapTriggerSource]
([LapTriggerSourceDescription] DESC);
CREATE UNIQUE INDEX [DataType_ParameterEncodingType_ParameterEncodingTypeName_IX]
ON [DataType]
([DataTypeName] DESC);
CREATE UNIQUE INDEX [ConstantAttributeNVarcharValue_ConstantAttributeNVarcharValue.Attribute_LapNumber_UQ]
ON [ConstantAttributeNVarcharValue]
([SessionId] DESC, [AttributeId] DESC, [AdditionalSelectorId] DESC);
CREATE UNIQUE INDEX [ConstantAttributeFloatValue_ConstantAttributeFloatValue.Attribute_LapNumber_UQ]
ON [ConstantAttributeFloatValue]
([SessionId] DESC, [AttributeId] DESC, [AdditionalSelectorId] DESC);
CREATE UNIQUE INDEX [ConstantAttributeDatetime2Value_ConstantAttributeDatetimeValue.Attribute_LapNumber_UQ]
ON [ConstantAttributeDatetime2Value]
([SessionId] DESC, [AttributeId] DESC, [AdditionalSelectorId] DESC);
CREATE UNIQUE INDEX [ConstantAttributeBitValue_ConstantAttributeBitValue.Attribute_LapNumber_UQ]
ON [ConstantAttributeBitValue]
([SessionId] DESC, [AttributeId] DESC, [AdditionalSelectorId] DESC);
CREATE UNIQUE INDEX [ConstantAttributeBigintValue_ConstantAttributeBigintValue.Attribute_LapNumber_UQ]
ON [ConstantAttributeBigintValue]
([SessionId] DESC, [AttributeId] DESC, [AdditionalSelectorId] DESC);
CREATE UNIQUE INDEX [ConfigurationSet_ConfigSet_ConfigSetIdentifier_UQ]
ON [ConfigurationSet]
([ConfigurationSetIdentifier] DESC);
CREATE UNIQUE INDEX [ConfigurationSetTextConversion_ConfigSetTextConversion_ConfigSetId_ConversionName_UQ]
ON [ConfigurationSetTextConversion]
([ConfigurationSetId] DESC, [ConversionName] DESC);
CREATE UNIQUE INDEX [ConfigurationSetTableConversion_ConfigSetTableConversion_ConfigSetId_ConversionName_UQ]
ON [ConfigurationSetTableConversion]
([ConfigurationSetId] DESC, [ConversionName] DESC);
CREATE UNIQUE INDEX [ConfigurationSetRationalConversion_ConfigSetRationalConversion_ConfigSetId_ConversionName_UQ]
ON [ConfigurationSetRationalConversion]
([ConfigurationSetId] DESC, [ConversionName] DESC);
CREATE INDEX [ConfigurationSetParameter_ConfigurationSetParameter_ConfigurationSetId_IX]
ON [ConfigurationSetParameter]
([ConfigurationSetId] DESC);
CREATE UNIQUE INDEX [ConfigurationSetParameter_ConfigSetParameter_ParameterIdentifier_UQ]
ON [ConfigurationSetParameter]
([ConfigurationSetId] DESC, [ParameterIdentifier] DESC);
CREATE UNIQUE INDEX [ConfigurationSetParameter_ConfigSetParameter_ParameterId_UQ]
ON [ConfigurationSetParameter]
([ConfigurationSetId] DESC, [ParameterId] DESC);
CREATE INDEX [ConfigurationSetParameterGroup_ConfigurationSetParameterGroup_ParameterGroupName_IX]
ON [ConfigurationSetParameterGroup]
([ParameterGroupName] DESC);
CREATE INDEX [ConfigurationSetParameterGroup_ConfigurationSetParameterGroup_ApplicationGroupId_IX]
ON [ConfigurationSetParameterGroup]
([ApplicationGroupId] DESC);
CREATE INDEX [ConfigurationSetParameterGroupParameter_ConfigurationSetParameterGroupParameter_ParameterId_IX]
ON [ConfigurationSetParameterGroupParameter]
([ParameterId] DESC);
CREATE UNIQUE INDEX [ConfigurationSetFormulaConversion_ConfigSetFormulaConversion_ConfigSetId_ConversionName_UQ]
ON [ConfigurationSetFormulaConversion]
([ConfigurationSetId] DESC, [ConversionName] DESC);
CREATE UNIQUE INDEX [ConfigurationSetEventDefinition_ConfigSetEventDefinition_ConfigSetId_EventDefinitionKey_UQ]
ON [ConfigurationSetEventDefinition]
([ConfigurationSetId] DESC, [EventDefinitionKey] DESC, [GroupName] DESC);
CREATE INDEX [ConfigurationSetErrorDefinition_ConfigurationSetErrorDefinition_ConfigurationSetId_ErrorDefinitionId_IX]
ON [ConfigurationSetErrorDefinition]
([ConfigurationSetId] DESC, [ErrorDefinitionId] DESC);
CREATE INDEX [ConfigurationSetChannelParameter_ConfigurationSetChannelParameter_ParameterId_IX]
ON [ConfigurationSetChannelParameter]
([ParameterId] DESC);
CREATE INDEX [ConfigurationSetChannelParameter_ConfigurationSetChannelParameter_ConfigurationSetId_IX]
ON [ConfigurationSetChannelParameter]
([ConfigurationSetId] DESC);
CREATE UNIQUE INDEX [ConfigurationSetApplicationGroup_ConfigSetAppGroup_AppGroupName_UQ]
ON [ConfigurationSetApplicationGroup]
([ApplicationGroupName] DESC, [ConfigurationSetId] DESC);
CREATE UNIQUE INDEX [ChannelSource_ChannelSource_ChannelSourceDescription_UQ]
ON [ChannelSource]
([ChannelSourceDescription] DESC);
CREATE INDEX [Audit_Audit_SessionKey_IX]
ON [Audit]
([SessionKey] DESC);
CREATE UNIQUE INDEX [Attribute_Attribute_AttributeName_UQ]
ON [Attribute]
([AttributeName] DESC);
CREATE INDEX [ConfigurationSetErrorDefinition_ConfigurationSetErrorDefinition_ErrorDefinitionName_Group_ConfigurationSetId_IX]
ON [ConfigurationSetErrorDefinition]
([ErrorDefinitionName], [Group], [ConfigurationSetId]);
CREATE INDEX [ConfigurationSetEventDefinition_ConfigurationSetEventDefinition_EventDefinitionKey_GroupName_ConfigurationSetId_IX]
ON [ConfigurationSetEventDefinition]
([EventDefinitionKey], [GroupName], [ConfigurationSetId]);
CREATE INDEX [ApplicationGroupRda_ApplicationGroupRda_SessionId_ApplicationGroupName_IX]
ON [ApplicationGroupRda]
([SessionId], [ApplicationGroupName]);
CREATE UNIQUE INDEX [DataBlobs_DataBlobs_DataBlobGUID_IX]
ON [DataBlobs]
([DataBlobGUID]);
COMMIT;
";

        /// <summary>
        /// Nothing is stored here. The connection string goes to DataAccessBase, and every method
        /// below reads it back through the inherited ConnectionString property. Creating the object
        /// opens nothing and touches no file.
        /// </summary>
        public SqliteDatabaseDal(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// The file argument is used only by CreateFile. CreateSchema and ApplyMigrations both
        /// connect through ConnectionString, so the path and the connection string must name the
        /// same database for the schema to land in the new file. On a database that already has
        /// these tables, the script's CREATE TABLE statements carry no IF NOT EXISTS. SQLite then
        /// raises an error in CreateSchema, and the migrations are never reached.
        /// </summary>
        public void CreateDatabase(string file)
        {
            // This runs before any connection is opened, so the later steps find the database at
            // the path.
            SQLiteDataHelper.CreateFile(file);
            // The schema must exist before the migrations run, because the migrations work on
            // tables this script creates. The baseline DBM_DBVersion row is also written here.
            CreateSchema();
            // This step is reached only if CreateFile and CreateSchema both returned without
            // throwing. An exception from either one propagates out of CreateDatabase, and no
            // migration runs.
            ApplyMigrations();
        }

        private void ApplyMigrations()
        {
            // Migration classes are found only in the assembly that contains this class. A
            // migration placed in any other assembly is not discovered and never runs.
            Assembly migrationAssemblies = typeof(SqliteDatabaseDal).Assembly;
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                // The SQLite provider keeps its own record of applied migration versions in the
                // database. That record is what makes a second call skip migrations that have
                // already run.
                // The migrations rename a table and re-create it; this SQLite would otherwise also
                // rename the references other tables hold to it. Each migration runs in a
                // transaction, where their own foreign_keys pragmas have no effect.
                connection.Open();
                using (var pragma = new SQLiteCommand("PRAGMA foreign_keys=OFF; PRAGMA legacy_alter_table=ON;", connection)) pragma.ExecuteNonQuery();
                var dbProvider = new SqliteDatabaseProvider(connection);
                // A null logger is passed, so the migrator produces no log output. Failures still
                // come back as exceptions from Load or MigrateToLatest.
                var migrator = new SimpleMigrator(migrationAssemblies, dbProvider, null);
                // Load collects the migration classes from the assembly and reads the version
                // recorded in the database. SimpleMigrator needs Load to be called before
                // MigrateToLatest.
                migrator.Load();
                // Every migration numbered above the recorded version is applied, in ascending
                // order. For example, with version 3 recorded and migrations 1 to 5 in the
                // assembly, only 4 and 5 run. With nothing pending, the call changes nothing.
                migrator.MigrateToLatest();
            }
        }

        /// <summary>
        /// Builds the full table-and-index layout on a fresh database, then records the baseline
        /// version. The connection is built from a parsed copy of the connection string, so
        /// individual settings can be overridden without editing the string the rest of the class
        /// uses.
        /// </summary>
        private void CreateSchema()
        {
            // The raw string passes through SQLiteDataHelper.CleanConnectionString before it is
            // parsed. The overrides below are then applied on top of whatever the cleaned string
            // sets.
            var builder = new SQLiteConnectionStringBuilder(SQLiteDataHelper.CleanConnectionString(ConnectionString));
            // This sets how long the SQLite core waits on a locked database before it reports it
            // as busy. It applies only to the schema-creation connection.
            builder.BusyTimeout = 60;
            // With BinaryGUID off, System.Data.SQLite reads and writes Guid values on this
            // connection as text rather than 16-byte blobs. This affects only Guid parameters
            // bound through this connection.
            builder.BinaryGUID = false;
            
            if(ConnectionString.IndexOf("PRAGMA journal_mode=WAL", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                builder.JournalMode = SQLiteJournalModeEnum.Wal;
                // Pooling is switched off only in the WAL case. Otherwise the pooling setting
                // stays whatever the cleaned string carries.
                builder.Pooling = false;
            }
            // The builder is turned back into a string, so this connection gets the busy timeout,
            // the GUID format and, in the WAL case, the journal and pooling overrides. The using
            // block disposes the connection even if the script throws.
            using (var connection = new SQLiteConnection(builder.ToString()))
            {
                // The database must be open before the command is created, because both statements
                // run on this single connection.
                connection.Open();
                // One command object is reused for both statements. Only its CommandText changes
                // between them.
                using (var command = connection.CreateCommand())
                {
                    // CommandTimeout is in seconds, as for any ADO.NET command. It bounds each
                    // ExecuteNonQuery call below.
                    command.CommandTimeout = 60;
                    // The whole script goes through as one command text, and System.Data.SQLite
                    // runs its statements one after another. The script is wrapped in BEGIN
                    // TRANSACTION and COMMIT, so all tables and indexes are committed together.
                    // Some tables declare foreign keys to tables created later in the script, for
                    // example Statistics to Session. SQLite accepts this because it checks foreign
                    // keys only when rows are changed, not when tables are created.
                    command.CommandText = DbCreationScript;
                    // The affected-row count is not used here, since the script is almost entirely
                    // DDL.
                    command.ExecuteNonQuery();

                    // The table name is written in a different case from the script's
                    // DBM_DBVersion. SQLite identifiers are case-insensitive, so it resolves to
                    // the same table. The id column fills from AUTOINCREMENT and deploy_timestamp
                    // from its CURRENT_TIMESTAMP default. This insert runs after the script's
                    // COMMIT, so it is a separate autocommit statement.
                    command.CommandText = "INSERT INTO DBM_DBVERSION(version) VALUES('1.57')";
                    // If this insert throws, the schema from the script is already committed. The
                    // exception then stops CreateDatabase before the migrations run.
                    command.ExecuteNonQuery();
                }
                // The connection is closed here on success. The enclosing using still disposes it
                // on every path, including exceptions.
                connection.Close();
            }
        }

        /// <summary>
        /// Each call returns a new helper built from this object's connection string. Nothing is
        /// cached, so two calls give two separate helper instances.
        /// </summary>
        public IDataHelper GetDataHelper()
        {
            // The false argument is passed through unchanged to the SQLiteDataHelper constructor.
            return new SQLiteDataHelper(ConnectionString, false);
        }
    }
}
