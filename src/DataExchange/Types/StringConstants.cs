/*
 * Holds a single class of public string constants that fix the literal names of configuration
 * setting keys, database tables and columns, data provider identifiers, task parameters and a few
 * file and folder names, so other code refers to a member instead of repeating the text. Every
 * member is a const, so the C# compiler copies each value into any assembly that references it,
 * and an edited value reaches those assemblies only after they are rebuilt. Several members share
 * the same string value, so code keyed on those strings cannot tell them apart. Nothing here holds
 * state or needs a call order.
 */
using System;

namespace DataExchange.Types
{
    /// <summary>
    /// Every member is a public const string; the class declares no methods, constructors or
    /// instance fields.
    /// </summary>
    public class StringConstants
    {
        /// <summary>
        /// Renaming a member is harmless, but editing a value changes which stored setting, table
        /// or column the text matches, because the literal text is what gets compared.
        /// </summary>
        public const string strDEConfigurationSetting = "Configuration_DE";
        public const string strDEHostIDSetting = "DEHostID";
        public const string strDefaultConnectionName = "Connection_Default";
        /// <summary>
        /// The four cross-reference table names share the "DECrossRef" prefix: a singular base name
        /// and the Active, Archive and Permanent variants, which differ only in suffix.
        /// </summary>
        public const string strCrossRefTableName = "DECrossRefTable";
        public const string strCrossRefsActiveTableName = "DECrossRefsActive";
        public const string strCrossRefsArchiveTableName = "DECrossRefsArchive";
        public const string strCrossRefsPermanentTableName = "DECrossRefsPermanent";
        public const string strDETablesName = "DETables";
        public const string strChangeTrackingModeColumnName = "ChangeTrackingMode";
        public const string strHistoryStampColumnName = "HistoryStamp";
        public const string strHistoryMaxIDColumnName = "HistoryMaxID";
        public const string strHistorySiteIDColumnName = "HistorySiteID";
        public const string strDirtyDataTableName = "DEDirtyData";
        public const string strSynchroTableName = "DESynchro";
        public const string strDEChangesHistoryTableName = "DEChangesHistory";
        /// <summary>
        /// Built by compile-time concatenation: "DEChangesHistory" + "_sec" gives
        /// "DEChangesHistory_sec", so editing the primary history table value also changes this
        /// one.
        /// </summary>
        public const string strSecondaryDEChangesHistoryTableName = strDEChangesHistoryTableName + "_sec";
        /// <summary>
        /// Cross-reference columns come in Local/Remote pairs for table name, table ID and ID; only
        /// the remote side has a site ID column.
        /// </summary>
        public const string strCrossRefColLocalTableName = "LocalTableName";
        public const string strCrossRefColLocalTableID = "LocalTableID";
        public const string strCrossRefColLocalID = "LocalID";
        public const string strCrossRefColRemoteTableName = "RemoteTableName";
        public const string strCrossRefColRemoteTableID = "RemoteTableID";
        public const string strCrossRefColRemoteID = "RemoteID";
        public const string strCrossRefColRemoteSiteID = "RemoteSiteID";
        /// <summary>
        /// Same text, "ExpirationTime", as strExpirationTimeColumnName further down; changing only
        /// one of the two values would make them name different columns.
        /// </summary>
        public const string strCrossRefColExpirationTime = "ExpirationTime";
        /// <summary>
        /// Each corrected name is the plain name plus "Corrected": MaxIDCorrected/MaxID,
        /// MaxStampCorrected/MaxStamp, SynchroTimeCorrected/SynchroTime.
        /// </summary>
        public const string strMaxIDCorrectedColumnName = "MaxIDCorrected";
        public const string strMaxIDColumnName = "MaxID";
        public const string strMaxStampCorrectedColumnName = "MaxStampCorrected";
        public const string strMaxStampColumnName = "MaxStamp";
        public const string strSynchroTimeCorrectedColumnName = "SynchroTimeCorrected";
        public const string strSynchroTimeColumnName = "SynchroTime";
        public const string strRemoteHistoryIDColumnName = "RemoteHistoryID";
        public const string strRemoteStampColumnName = "RemoteStamp";
        public const string strVersionStampColumnName = "VersionStamp";
        public const string strSiteIDColumnName = "SiteID";
        public const string strExpirationTimeColumnName = "ExpirationTime";
        /// <summary>
        /// Most provider IDs end in "DataProvider", but this one is "InitializationProvider", so
        /// deriving IDs from that pattern would not produce it; the scripts execution provider ID
        /// is declared separately near the end of the class.
        /// </summary>
        public const string strInitializationDataProviderID = "InitializationProvider";
        public const string strCustomChangesDataProviderID = "CustomChangesDataProvider";
        public const string strIDEADataProviderID = "IDEADataProvider";
        public const string strXMLDataProviderID = "XMLDataProvider";
        public const string strFileDataProviderID = "FileDataProvider";
        public const string strExportDataProviderID = "ExportDataProvider";
        

        // Самостоятельная таблица с настройками
        public const string strDECrossRefTableLoadQueryLimitSetting = "DECrossRefTableLoadQueryLimit";
        /// <summary>
        /// The three logger keys (buffer size, enabled flag, detail level) share the "DELogger"
        /// prefix.
        /// </summary>
        public const string strDELoggerMaxBufferSizeSetting = "DELoggerMaxBufferSize";
        public const string strDELoggerEnabledSetting = "DELoggerEnabled";
        public const string strDELoggerDetailLevelSetting = "DELoggerDetailLevel";
        public const string strDEAutoUpgradeSetting = "DEAutoUpgrade";
        /// <summary>
        /// Several keys from here name timeouts (operation, site reinitialization, abort, process
        /// admissions, load data portion, waiting, SQL command); the values state no unit, so the
        /// unit depends on whatever code reads them.
        /// </summary>
        public const string strDEOperationTimeoutSetting = "DEOperationTimeout";
        public const string strDERemotingReconnectAttemptsCountSetting = "DERemotingReconnectAttemptsCount";
        public const string strDEActiveCrossRefsLifetimeSetting = "DEActiveCrossRefsLifetime";
        public const string strDEActiveCrossRefsProtectionModeSetting = "DEActiveCrossRefsProtectionMode";
        public const string strDEMissingCrossRefsProcessingModeSetting = "DEMissingCrossRefsProcessingMode";
        public const string strDECrossRefsCleanupSchedulerPeriodSetting = "DECrossRefsCleanupSchedulerPeriod";
        public const string strDEChangeTrackingModeSetting = "DEChangeTrackingMode";
        public const string strDESiteReinitializationTimeoutSetting = "DESiteReinitializationTimeout";
        public const string strDEAbortTimeoutSetting = "DEAbortTimeout";
        public const string strDEProcessAdmissionsTimeoutSetting = "DEProcessAdmissionsTimeout";
        public const string strDELoadDataPortionTimeoutSetting = "DELoadDataPortionTimeout";
        public const string strDEWaitingTimeoutSetting = "DEWaitingTimeout";
        /// <summary>
        /// The value is exactly "DEShedulerInterval", unlike the "Schedule" spelling in the
        /// DETaskSchedule keys; any entry stored under this text stops matching if the value is
        /// edited.
        /// </summary>
        public const string strDEShedulerIntervalSetting = "DEShedulerInterval";
        public const string strDEPacketsIntervalSetting = "DEPacketsInterval";
        public const string strDESQLCommandTimeoutSetting = "DESQLCommandTimeout";
        /// <summary>
        /// These four members lack the "Setting" suffix in their names, yet their values keep the
        /// same "DE"-prefixed key form as the settings around them.
        /// </summary>
        public const string strDEActivityMarkPeriod = "DEActivityMarkPeriod";
        public const string strDESynchroDataLifetime = "DESynchroDataLifetime";
        public const string strDEOfflineSessionLifetime = "DEOfflineSessionLifetime";
        public const string strDEOfflinePollingInterval = "DEOfflinePollingInterval";
        /// <summary>
        /// Row limits: rows per packet, full-synchro maximum, and a separate minimum and maximum
        /// for history synchro, stored as two independent keys.
        /// </summary>
        public const string strDEMaxRowsPerPacketSetting = "DEMaxRowsPerPacket";
        public const string strDEPacketsLifetimeSetting = "DEPacketsLifetime";
        public const string strDEFullSynchroMaxRowsSetting = "DEFullSynchroMaxRows";
        public const string strDEHistorySynchroMaxRowsSetting = "DEHistorySynchroMaxRows";
        public const string strDEHistorySynchroMinRowsSetting = "DEHistorySynchroMinRows";
        public const string strDEMaxTransportingPortionsCountSetting = "DEMaxTransportingPortionsCount";
        /// <summary>
        /// Task scheduling has three bounds under the "DETaskSchedule" prefix: minimum sleep,
        /// maximum sleep and maximum waiting time.
        /// </summary>
        public const string strDETaskScheduleMinSleepTimeSetting = "DETaskScheduleMinSleepTime";
        public const string strDETaskScheduleMaxSleepTimeSetting = "DETaskScheduleMaxSleepTime";
        public const string strDETaskScheduleMaxWaitingTimeSetting = "DETaskScheduleMaxWaitingTime";
        /// <summary>
        /// Job-count limits are split into client, client force and server keys.
        /// </summary>
        public const string strDEMaxClientJobsCountSetting = "DEMaxClientJobsCount";
        public const string strDEMaxClientForceJobsCountSetting = "DEMaxClientForceJobsCount";
        public const string strDEMaxServerJobsCountSetting = "DEMaxServerJobsCount";
        public const string strDEAdmissionQueueModeSetting = "DEAdmissionQueueMode";
        /// <summary>
        /// From here the admission keys come in Max/Min/Period triples for six kinds: client and
        /// server transporting jobs, database reader and writer data providers, and client and
        /// server transport access. That gives eighteen keys, each built as "DE" + Max, Min or
        /// Period + kind + "Admissions".
        /// </summary>
        public const string strDEMaxClientTransportingJobAdmissionsSetting = "DEMaxClientTransportingJobAdmissions";
        public const string strDEMinClientTransportingJobAdmissionsSetting = "DEMinClientTransportingJobAdmissions";
        public const string strDEPeriodClientTransportingJobAdmissionsSetting = "DEPeriodClientTransportingJobAdmissions";
        public const string strDEMaxServerTransportingJobAdmissionsSetting = "DEMaxServerTransportingJobAdmissions";
        public const string strDEMinServerTransportingJobAdmissionsSetting = "DEMinServerTransportingJobAdmissions";
        public const string strDEPeriodServerTransportingJobAdmissionsSetting = "DEPeriodServerTransportingJobAdmissions";
        public const string strDEMaxDBReaderDataProviderAdmissionsSetting = "DEMaxDBReaderDataProviderAdmissions";
        public const string strDEMinDBReaderDataProviderAdmissionsSetting = "DEMinDBReaderDataProviderAdmissions";
        public const string strDEPeriodDBReaderDataProviderAdmissionsSetting = "DEPeriodDBReaderDataProviderAdmissions";
        public const string strDEMaxDBWriterDataProviderAdmissionsSetting = "DEMaxDBWriterDataProviderAdmissions";
        public const string strDEMinDBWriterDataProviderAdmissionsSetting = "DEMinDBWriterDataProviderAdmissions";
        public const string strDEPeriodDBWriterDataProviderAdmissionsSetting = "DEPeriodDBWriterDataProviderAdmissions";
        public const string strDEMaxClientTransportAccessAdmissionsSetting = "DEMaxClientTransportAccessAdmissions";
        public const string strDEMinClientTransportAccessAdmissionsSetting = "DEMinClientTransportAccessAdmissions";
        public const string strDEPeriodClientTransportAccessAdmissionsSetting = "DEPeriodClientTransportAccessAdmissions";
        public const string strDEMaxServerTransportAccessAdmissionsSetting = "DEMaxServerTransportAccessAdmissions";
        public const string strDEMinServerTransportAccessAdmissionsSetting = "DEMinServerTransportAccessAdmissions";
        public const string strDEPeriodServerTransportAccessAdmissionsSetting = "DEPeriodServerTransportAccessAdmissions";
        /// <summary>
        /// Mode keys for task initialization, dirty data processing and data apply each end in
        /// "Mode" and carry the "DE" prefix.
        /// </summary>
        public const string strDETaskInitializationModeSetting = "DETaskInitializationMode";
        public const string strDEDirtyDataProcessingModeSetting = "DEDirtyDataProcessingMode";
        public const string strDEApplyDataModeSetting = "DEApplyDataMode";
        public const string strDEMaxVersionPackageSizeSetting = "DEMaxVersionPackageSize";
        public const string strDETransactionIsolationLevelSetting = "DETransactionIsolationLevel";
        public const string strDETaskScheduleResultLifetimeSetting = "DETaskScheduleResultLifetime";

        // Настройки без таблицы
        public const string strSourceDataProviderIDSetting = "SourceDataProviderID";
        /// <summary>
        /// The source and target provider ID keys carry no "DE" prefix, unlike most setting keys
        /// above.
        /// </summary>
        public const string strTargetDataProviderIDSetting = "TargetDataProviderID";

        public const string strObjectIDSetting = "ObjectID";
        public const string strCustomDataSetting = "CustomData";
        /// <summary>
        /// The member name says OnDelete, but the value is "ChangeType", identical to
        /// strChangeTypeColumnName below, so both resolve to one key.
        /// </summary>
        public const string strOnDeleteSetting = "ChangeType";

        public const string strChangeTypeColumnName = "ChangeType";

        /// <summary>
        /// Per-task keys for availability, initialization package, source and target connection
        /// names and provider types follow, all as plain PascalCase text.
        /// </summary>
        public const string strDataAvailableSetting = "DataAvailable";
        public const string strInitializationPackageSetting = "InitializationPackage";
        public const string strConnectionNameSourceSetting = "ConnectionNameSource";
        public const string strConnectionNameTargetSetting = "ConnectionNameTarget";
        public const string strSourceProviderTypeSetting = "SourceProviderType";
        public const string strDestinationProviderTypeSetting = "DestinationProviderType";
        public const string strCleanBeforeFillSetting = "CleanBeforeFill";
        public const string strCommandCleanBeforeFillSetting = "CommandCleanBeforeFill";
        public const string strStoredProcSetting = "StoredProc";
        public const string strTransformSchemaSetting = "TransformSchema";
        public const string strTransformDataLoadingTimeSetting = "TransformDataLoadingTime";
        /// <summary>
        /// "Server" and "Port" are short generic keys with no prefix, unlike most keys in this
        /// class.
        /// </summary>
        public const string strRemoteServerSetting = "Server";
        public const string strRemotePortSetting = "Port";
        public const string strChannelTypeSetting = "ChannelType";
        /// <summary>
        /// The member name ends in TransportType while the value ends in "ID": "TransportTypeID".
        /// </summary>
        public const string strTransportTypeSetting = "TransportTypeID";
        public const string strSiteCodeSetting = "SiteCode";
        public const string strOrderIndexSetting = "OrderIndex";
        public const string strDestinationFolderSetting = "DestinationFolder";
        public const string strIncomingFolderSetting = "IncomingFolder";
        /// <summary>
        /// Spelled "Id" in the value; strTargetSiteIDMacro and strSourceSiteIDMacro further down
        /// hold exactly these two strings, so the setting key and the macro name share text.
        /// </summary>
        public const string strTargetSiteIdSetting = "TargetSiteId"; 
        public const string strSourceSiteIdSetting = "SourceSiteId"; 
        public const string strTaskCodeSetting = "TaskCode";
        public const string strTaskIDSetting = "TaskID";
        public const string strTaskSessionIDSetting = "TaskSessionID";
        public const string strSynchroTypeSetting = "SynchroType";
        public const string strFullSynchroFirstTimeSetting = "FullSynchroFirstTime";

        public const string strEventTableSetting = "EventTable";
        /// <summary>
        /// Same value as strEventKeysColumnName, "EventKeys".
        /// </summary>
        public const string strEventKeysSetting = "EventKeys";
        public const string strStartMonitoringTimeSetting = "StartMonitoringTime";
        public const string strEndMonitoringTimeSetting = "EndMonitoringTime";
        public const string strTrafficSetting = "Traffic";

        public const string strErrorsProcessingModeSetting = "ErrorsProcessingMode";
        public const string strDETrafficMonitoringModeSetting = "DETrafficMonitoringMode";
        public const string strDEEmailErrorCountSetting = "DEEmailErrorCount";
        public const string strEmailListSetting = "EmailList";

        // таблицы "схемы преобразований"
        public const string strTransformationTableName = "TransformationTable";
        /// <summary>
        /// Schema table names end in "Table"; strTransformationClassesTableName is "ClassesTable",
        /// and the relations and scripts entries likewise drop "Transformation" from their values.
        /// </summary>
        public const string strTransformationColumnsTableName = "TransformationColumnsTable";
        public const string strFilesTableName = "FilesTable";
        public const string strMetadataTableName = "MetadataTable";
        public const string strMacrosTableName = "MacrosTable"; 
        public const string strTransformationClassesTableName = "ClassesTable";
        public const string strTransformationRelationsTableName = "RelationsTable";
        public const string strTransformationScriptsTableName = "ScriptsTable";
        public const string strTransformationDataRelationTableName = "DataRelationTable"; 
        public const string strRelatedPairTableName = "RelatedPairTable"; 
 
        // колонки "transformation_table"
        public const string strFilterColumnName = "TableFilter";
        /// <summary>
        /// The delete filter column name is the plain filter name with "Delete" inserted:
        /// "TableFilter" versus "TableDeleteFilter".
        /// </summary>
        public const string strDeleteFilterColumnName = "TableDeleteFilter";
		/// <summary>
		/// "TableName" is also the value of strClassTableColumnName in the classes section, so a
		/// lookup by this string alone cannot say which section's column is meant.
		/// </summary>
		public const string strTableColumnName = "TableName";
		public const string strSourceTableColumnName = "SourceTable";
    public const string strSynchroTableNameColumnName = "SynchroTableName";
      public const string strTargetTableColumnName = "TargetTable";
        public const string strSourceConnectionColumnName = "SourceConnection"; //находится в одной таблице с именем соединения и флагом очистки таблицы-источника
        public const string strTargetTableToMergeColumnName = "TargetTableToMerge";
        public const string strSourceQueryColumnName = "SourceQuery";
        public const string strTargetQueryColumnName = "TargetQuery";
        public const string strLoadOrderColumnName = "LoadOrder";
        public const string strGroupNumberColumnName = "GroupNumber";
        public const string strOriginalSourceTableColumnName = "OriginalSourceTable";
        public const string strBaseTableColumnName = "BaseTable";
        public const string strIsAbstractColumnName = "IsAbstract";
        public const string strSynchronizationTypeColumnName = "SynchronizationType";
        /// <summary>
        /// Same text as strCleanBeforeFillSetting, "CleanBeforeFill", so the setting key and this
        /// column name are interchangeable as strings.
        /// </summary>
        public const string strCleanBeforeFillColumnName = "CleanBeforeFill";
        public const string strCrossRefsTargetTypeColumnName = "CrossRefsTargetType";
        public const string strCrossRefsSourceTypeColumnName = "CrossRefsSourceType";
        public const string strCrossRefsExpirationTypeColumnName = "CrossRefsExpirationType";
        public const string strCrossRefsExpirationColumnColumnName = "CrossRefsExpirationColumn";
        /// <summary>
        /// Named as a setting but declared among transformation table columns; its value adds
        /// "Current" to the GroupNumber column name.
        /// </summary>
        public const string strCurrentGroupNumberSetting = "CurrentGroupNumber";

        // колонки "transformation_columns"
        public const string strTargetColumnColumnName = "TargetColumn";
        /// <summary>
        /// Source and target columns are paired for both name and type: SourceColumn/TargetColumn
        /// and SourceColumnType/TargetColumnType.
        /// </summary>
        public const string strSourceColumnColumnName = "SourceColumn";
        public const string strTargetColumnTypeColumnName = "TargetColumnType";
        public const string strSourceColumnTypeColumnName = "SourceColumnType";
        /// <summary>
        /// The flag columns from here (Disable, Updatable, Insertable, Deletable, Hidden) are
        /// single words with no suffix, while their member names add "ColumnName".
        /// </summary>
        public const string strDisableColumnName = "Disable";
        public const string strReferenceColumnName = "Reference";
        public const string strSelfReferenceColumnName = "SelfReference";
		/// <summary>
		/// Reference handling needs three columns here: the mode for a missing reference, a minimum
		/// reference value, and the separate self-reference column above.
		/// </summary>
		public const string strMissingReferenceModeColumnName = "MissingReferenceMode";
		public const string strReferenceMinValueColumnName = "ReferenceMinValue";
        public const string strDefaultColumnName = "Default";
        public const string strUpdatableColumnName = "Updatable";
        public const string strInsertableColumnName = "Insertable";
        public const string strDeletableColumnName = "Deletable";
        public const string strHiddenColumnName = "Hidden";
        public const string strAllowLoadTableColumnName = "AllowLoad";
    public const string strAllowApplyTableColumnName = "AllowApply";
        public const string strCategoryTableColumnName = "Category";
        /// <summary>
        /// "Identity" is a column in the transformation columns table and differs from
        /// strIdentityColumnName, whose value is lower-case "id".
        /// </summary>
        public const string strIdentityTableColumnName = "Identity";
        public const string strSourceIdentityTableColumnName = "SourceIdentity";
        public const string strFillParametersColumnName = "FillParameters";
        public const string strEventKeysColumnName = "EventKeys";
        public const string strEventFilterColumnName = "EventFilter";
        public const string strCheckDifferenceColumnName = "CheckDifference";
        public const string strExpressionColumnName = "Expression";
        public const string strIsKeyColumnName = "IsKey";
        public const string strAllowDBNullColumnName = "AllowDBNull";
        /// <summary>
        /// Precision and Scale are plain single-word values with no prefix.
        /// </summary>
        public const string strPrecisionColumnName = "Precision";
        public const string strScaleColumnName = "Scale";  

     // колонки "classes"

        public const string strClassNameColumnName = "ClassName";
        /// <summary>
        /// Duplicates the "TableName" value of strTableColumnName.
        /// </summary>
        public const string strClassTableColumnName = "TableName";
        public const string strSourceClassColumnName = "SourceClassName";
        public const string strTargetClassColumnName = "TargetClassName";

        // колонки "relations" 
 
        public const string strRelationNameColumnName = "RelationName";
        /// <summary>
        /// Relation entries name a parent and a child table, and separate source and target
        /// relation names.
        /// </summary>
        public const string strParentTableColumnName = "ParentTableName";
        public const string strChildTableColumnName = "ChildTableName";
        public const string strSourceRelationColumnName = "SourceRelationName";
        public const string strTargetRelationColumnName = "TargetRelationName";
        /// <summary>
        /// The macro name and body columns are declared with the relations columns, though the
        /// macros table itself is listed with the schema tables; their values use "Macros" as
        /// written.
        /// </summary>
        public const string strMacrosNameColumnName = "MacrosName"; 
        public const string strMacrosBodyColumnName = "MacrosBody";

        //колонки barceled-файлов

     public const string strFileNameColumnName = "FileName";
        /// <summary>
        /// Source files can be matched through two separate columns, a file mask and a regex.
        /// </summary>
        public const string strSourceFileMaskColumnName = "SourceFileMask";
        public const string strSourceFileRegexColumnName = "SourceFileRegex";
        public const string strTargetFilePathColumnName = "TargetFilePath";
     public const string strSynchroTagsColumnName = "SynchroTags";
     /// <summary>
     /// The tags and their separator are kept in two separate columns.
     /// </summary>
     public const string strSynchroTagsSeparatorColumnName = "SynchroTagsSeparator";
     public const string strFilePortionSizeColumnName = "FilePortionSize";
     public const string strCreateFolderColumnName = "CreateFolder";
     public const string strSearchSubFoldersColumnName = "SearchSubFolders";

     // колонки скриптов

     public const string strScriptNameColumnName = "ScriptName";
     /// <summary>
     /// Script name and body sit as a pair, like the macro name and body pair above.
     /// </summary>
     public const string strScriptBodyColumnName = "ScriptBody";
    
        // колонки синхронизации метаданных

     public const string strSetSiteIDForChangesColumnName = "SetSiteIDForChanges";
     /// <summary>
     /// Both metadata synchronization columns are flags named around the site ID, one for changes
     /// and one for load.
     /// </summary>
     public const string strIgnoreSiteIDForLoadColumnName = "IgnoreSiteIDForLoad";

     // колонки связей данных
     
     public const string strDataRelationNameColumnName = "DataRelationName";
        /// <summary>
        /// The numbered pairs TableName1/TableName2 and ColumnName1/ColumnName2 go together; the
        /// member names of the column pair add "Related", which the values do not contain.
        /// </summary>
        public const string strNestedColumnName = "Nested";
        public const string strTableName1ColumnName = "TableName1";
        public const string strTableName2ColumnName = "TableName2";	  
        public const string strRelatedColumnName1ColumnName = "ColumnName1";
        public const string strRelatedColumnName2ColumnName = "ColumnName2";
        public const string strRelationTypeColumnName = "RelationType";
        /// <summary>
        /// "DelData" is a table name declared at the end of the data relation group.
        /// </summary>
        public const string strDeletedTableName = "DelData";
        	   
        /// <summary>
        /// Lower-case "id", unlike the PascalCase values elsewhere; a case-sensitive comparison
        /// treats "ID" or "Id" as a different name.
        /// </summary>
        public const string strIdentityColumnName = "id";
        /// <summary>
        /// The member name says HistoryID, while the value is "RowID".
        /// </summary>
        public const string strHistoryIDColumnName = "RowID";
		
        // Таблица почтовых рассылок
        public const string strEmailNotificationsEnabledColumnName = "EmailNotificationsEnabled";
        /// <summary>
        /// The member and the value both keep the spelling "Recepient"; any stored column with this
        /// text must match it exactly.
        /// </summary>
        public const string strEmailRecepientTypeColumnName = "EmailRecepientType";
        public const string strMonitoringEnabledColumnName = "MonitoringEnabled";

        /// <summary>
        /// These two macro names repeat the values of strTargetSiteIdSetting and
        /// strSourceSiteIdSetting, differing only in the casing of the member names.
        /// </summary>
        public const string strTargetSiteIDMacro = "TargetSiteId";
        public const string strSourceSiteIDMacro = "SourceSiteId";

        /// <summary>
        /// These three values are lower-case, underscore-separated and share the "service_field_"
        /// prefix, a form used by no other column name in this class.
        /// </summary>
        public const string strChangesOrderColumnName = "service_field_changes_order_id";
        public const string strChangesTypeColumnName = "service_field_changes_order_type";
        public const string strSourceSiteIDColumnName = "service_field_source_site_id";

        // параметры для обработки данных
        public const string strDELogMessageForScript = "DELogMessageForScript";
        /// <summary>
        /// Both processing parameters carry the "DE" prefix, like the setting keys, though they are
        /// grouped apart from them.
        /// </summary>
        public const string strDECanRepeatGroupApplying = "DECanRepeatGroupApplying";
		
        //параметры для частичной синхронизации
        public const string strNewSynchroTimeSetting = "NewSynchroTime";
        /// <summary>
        /// "CustomSynchroData" is the second partial synchronization parameter and has no "Setting"
        /// suffix, unlike NewSynchroTime's member.
        /// </summary>
        public const string strCustomSynchroData = "CustomSynchroData";
		
	    //параметры задачи выгрузки
		public const string strTableSettings = "TableSettings";
        /// <summary>
        /// The sequence number key sits with the export task parameters.
        /// </summary>
        public const string strSequenceNumberSetting = "SequenceNumber";

        //настройки для дополнительных пользовательских параметров
        public const string strAdditionalTaskParametersTable = "AdditionalTaskParametersTable";

        // параметры для синхронизации схем
        public const string strTransformSchemasSynchroFile = "SchemaFilesSynchroData.xml";
        /// <summary>
        /// The value includes the word "Setting" ("SchemasFolderPathSetting"), unlike most keys,
        /// whose member names add that suffix but whose values do not.
        /// </summary>
        public const string strSchemasFolderPathSetting = "SchemasFolderPathSetting";
        /// <summary>
        /// A folder name, "DistributedStorage", rather than a setting key.
        /// </summary>
        public const string strSchemasFolderName = "DistributedStorage";
        public const string strTransformationInfoCustomizedSetting = "TransformationInfoCustomized";
        
        /// <summary>
        /// A full archive file name with its ".zip" extension.
        /// </summary>
        public const string strSchemasArchiveFileName = "DataExchange.Schemas.zip";
        public const string strSynchroFilePathSetting = "SynchroFilePath";
        /// <summary>
        /// The value keeps the spelling "Syncro" and the suffix "Setting", unlike
        /// strSynchroFilePathSetting beside it; the exact text must match wherever it is stored.
        /// </summary>
        public const string strUseFileSyncroSetting = "UseFileSyncroSetting";
        /// <summary>
        /// "Version" is a short generic key with no prefix.
        /// </summary>
        public const string strSchemasSynchroVersion = "Version";
        
        //параметры для возврата исключений при выполнении TransportingJob
        public const string strTransportingJobExceptionParam = "TransportingJobExceptionParam";
        
        //настройки восстановления полной синхронизации в случае ошибки
        public const string strBaseFullSynchroLastIdPropertyName = "DataProvider:FullSynchroLastId";
        /// <summary>
        /// These four values carry a component prefix and a colon, "DataProvider:" or
        /// "TaskManager:", which keeps them apart from unprefixed keys; the two DataProvider
        /// entries name the last id and the last table reached in a full synchro.
        /// </summary>
        public const string strBaseFullSynchroLastTablePropertyName = "DataProvider:FullSynchroLastTable";
        public const string strRestoreFullSynchroParam = "TaskManager:RestoreFullSynchro";
        public const string strLastFullSynchroPackageTime = "TaskManager:LastFullSynchroPackageTime";     

        // параметры для версионирования данных
        public const string strTargetRootVersion = "TargetRootVersion";
        /// <summary>
        /// The target and source root version keys are a pair that differ only in their first word.
        /// </summary>
        public const string strSourceRootVersion = "SourceRootVersion";

        // параметры сериализации данных
        public const string strDEDataSerializationType = "DEDataSerializationType";
        /// <summary>
        /// Serialization type and custom encryption mode are two separate "DE" keys.
        /// </summary>
        public const string strDECustomDataSerializationEncryptionMode = "DECustomDataSerializationEncryptionMode";

        // параметры clean up
        public const string strDEHouseKeepingInterval = "DEHouseKeepingInterval";
        /// <summary>
        /// The housekeeping interval and housekeeper type share the "DEHouseKeep" stem.
        /// </summary>
        public const string strDEHouseKeeperType = "DEHouseKeeperType";

        // column with target table name over a columns in transformation table
        public const string strTempTargetTableColumnName = "TempTargetTableColumnName";

        // Maximum dead lock repeat count
        public const string strDEMaxDeadLockRepeatSetting = "DEMaxDeadLockRepeat";

        // Config setting for external script execution
        public const string strExternalCustomScriptParameter = "DEExternalCustomScriptParameter";
        /// <summary>
        /// This provider ID is declared apart from the other provider IDs near the top, but it
        /// follows their "DataProvider" suffix pattern.
        /// </summary>
        public const string strScriptsExecutionDataProviderID = "ScriptsExecutionDataProvider";

        // paramters for merge-based data apply
        public const string strDELoadDataPortionsDelaySetting = "DELoadDataPortionsDelay";
        /// <summary>
        /// The load delay and cache size keys carry the "DE" prefix, and the cache size has
        /// separate minimum and maximum keys.
        /// </summary>
        public const string strDEDataLoadLabelsDelaySetting = "DEDataLoadLabelsDelay";
        public const string strDEMinDataLoadCacheSizeSetting = "DEMinDataLoadCacheSize";
        public const string strDEMaxDataLoadCacheSizeSetting = "DEMaxDataLoadCacheSize";
        /// <summary>
        /// These two are column names, not setting keys, though they are declared in the
        /// merge-apply group.
        /// </summary>
        public const string strCacheOnLoadColumnName = "CacheOnLoad";
        public const string strCheckChangesFilterColumnName = "CheckChangesFilter";
    }
}
