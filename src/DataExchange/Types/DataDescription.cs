/*
 * Carries one exchange package made of seven DataSet sections, a properties table, an information
 * string, an identifier and a creation time, and controls how the package is written and read by
 * runtime serialization. The format comes from a serialization type shared by the whole process.
 * System.Data's Binary and Xml values make each DataSet serialize itself. Type 2 writes all
 * sections through an XML writer and then compresses them. Any other value goes through a stream
 * writer and compression. Encryption is optional in the last two formats, and the length of the
 * string written or received is kept as a "Traffic" setting in DataInfo, which GetSize can report.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DataExchange.Interfaces;

namespace DataExchange.Types
{
    /// <summary>
    /// DataDescription class.
    /// This is an implementation of IDataDescription interface.
    /// </summary>
    [Serializable]
    public class DataDescription : IDataDescription, ISerializable
    {
        /// <summary>
        /// Type value for the XML writer path. It is distinct from System.Data's
        /// SerializationFormat.Xml (0) and Binary (1), which use the DataSet path instead.
        /// </summary>
        private const int CustomSerializationType = 2;

        /// <summary>
        /// Static, so the value read from the app setting or assigned through any instance applies
        /// to every package in the process. -100 means the setting has not been read yet.
        /// </summary>
        private static volatile int m_serializationType = -100;
        /// <summary>
        /// Set per instance; -1 means the app setting has not been read yet.
        /// </summary>
        private int m_encryptionMode = -1;

        /// <summary>
        /// Creates base initialization package.
        /// </summary>
        /// <returns>base initialization package</returns>
        public static IDataDescription CreateInitializationPackage()
        {
            DataDescription result = new DataDescription();
            // IsInitializationPackage tests for exactly this "1" in ExchangeInfo.
            SettingsParser.SetSetting(result.ExchangeInfo, "InitializationPackage", "1");
            return result;
        }


        protected Guid m_identifier = Guid.Empty;
        protected DataSet m_taskInfo;
        protected DataSet m_dataInfo;
        protected DataSet m_transformationInfo;
        protected DataSet m_exchangeInfo;
        protected DataSet m_providerInfo;
        protected DataSet m_additionalInfo;
        protected DataSet m_data;
        /// <summary>
        /// Copies made by the copy constructor get a new table, but its values are shared with the
        /// source.
        /// </summary>
        protected Hashtable m_properties = new Hashtable();
        protected string m_information = string.Empty;
        /// <summary>
        /// Field initializers also run before the deserialization constructor, and no creation time
        /// is written, so a deserialized package gets the time it was read.
        /// </summary>
        protected DateTime m_creationTime = DateTime.UtcNow;

        /// <summary>
        /// Constructs an empty dataExchange initialization package.
        /// </summary>
        public DataDescription() :
            this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Constructs an empty dataExchange initialization package.
        /// </summary>
        public DataDescription(Guid identifier)
        {
            // Every section starts as an empty DataSet, so the section getters never return null
            // for packages built here.
            m_identifier = identifier;
            m_taskInfo = new DataSet();
            m_dataInfo = new DataSet();
            m_transformationInfo = new DataSet();
            m_exchangeInfo = new DataSet();
            m_providerInfo = new DataSet();
            m_additionalInfo = new DataSet();
            m_data = new DataSet();
        }

        /// <summary>
        /// Constructs an dataExchange initialization package based on another DataDescription object.
        /// </summary>
        /// <param name="etalon">Etalon object for cloning</param>
        public DataDescription(IDataDescription etalon)
        {
            // A copy always gets a new identifier but keeps the source's creation time.
            // DataSet.Copy duplicates both schema and rows, so later edits to the copy do not
            // affect the source.
            m_identifier = Guid.NewGuid();
            m_taskInfo = etalon.TaskInfo.Copy();
            m_dataInfo = etalon.DataInfo.Copy();
            m_transformationInfo = etalon.TransformationInfo.Copy();
            m_exchangeInfo = etalon.ExchangeInfo.Copy();
            m_providerInfo = etalon.ProviderInfo.Copy();
            m_additionalInfo = etalon.AdditionalInfo.Copy();
            m_data = etalon.Data.Copy();
            m_properties = new Hashtable(etalon.Properties);
            m_information = etalon.Information;
            m_creationTime = etalon.CreationTime;
        }

        #region IDataDescription Members

        /// <summary>
        /// Gets a package identifier.
        /// Syncronization system sets this value by random GUID,
        /// and it cannot be changed.
        /// </summary>
        public virtual Guid Identifier
        {
            get { return m_identifier; }
        }

        /// <summary>
        /// Gets a "Task info" section.
        /// This section allows to transfer some info
        /// required by controllers.
        /// </summary>
        public virtual DataSet TaskInfo
        {
            get { return m_taskInfo; }
        }

        /// <summary>
        /// Gets a "Data info" section.
        /// This section allows to transfer some info
        /// required by providers.
        /// </summary>
        public virtual DataSet DataInfo
        {
            get { return m_dataInfo; }
        }


        /// <summary>
        /// Gets a "Transformation info" section.
        /// This section allows to transfer some info
        /// required by transformations.
        /// </summary>
        public virtual DataSet TransformationInfo
        {
            get { return m_transformationInfo; }
        }

        /// <summary>
        /// Gets a "Exchange info" section.
        /// This section allows to transfer some info
        /// required by transports.
        /// </summary>
        public virtual DataSet ExchangeInfo
        {
            get { return m_exchangeInfo; }
        }

        /// <summary>
        /// Get a "Provider info" section.
        /// This section allows to transfer some info
        /// required by underlying data-provider.
        /// </summary>
        public virtual DataSet ProviderInfo
        {
            get { return m_providerInfo; }
        }

        /// <summary>
        /// Get a "Additional info" section.
        /// This section allows to transfer some info
        /// required by underlying data-provider.
        /// </summary>
        public virtual DataSet AdditionalInfo
        {
            get { return m_additionalInfo; }
        }

        /// <summary>
        /// Gets an exchanged data.
        /// This section contains exchanged data.
        /// </summary>
        public virtual DataSet Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Gets a hashtable for providing some application-depended 
        /// properties in runtime.
        /// </summary>
        public virtual IDictionary Properties
        {
            get { return m_properties; }
        }

        /// <summary>
        /// Gets or sets a human-acceptable info about content of this exchange package.
        /// </summary>
        public virtual string Information
        {
            get { return m_information; }
            set { m_information = value; }
        }

        /// <summary>
        /// Get a creation time of this initialization package.
        /// It is set to UTC time at initialization of this instance.
        /// </summary>
        public virtual DateTime CreationTime
        {
            get { return m_creationTime; }
        }

        /// <summary>
        /// Creates a copy of the dataExchange initialization package.
        /// Kind of initialization package will be the same as original's one.
        /// </summary>
        /// <returns>copy of original object</returns>
        public virtual IDataDescription Copy()
        {
            // Always builds a plain DataSecription through the copy constructor, so the result has
            // a new Identifier.
            IDataDescription result = new DataDescription(this);
            return result;
        }


        #endregion

        #region ISerializable Members

        /// <summary>
        /// Reads back what GetObjectData wrote. The SerializationType stored in the stream, not the
        /// process setting, decides which branch runs.
        /// </summary>
        protected DataDescription(SerializationInfo info, StreamingContext context)
        {
            m_identifier = (Guid)info.GetValue("identifier", typeof(Guid));

            // A stream without this entry is read the same way as the Binary and Xml formats.
            bool isContained = SerializationHelper.ContainsSetting(info, "SerializationType");
            int serializationType = -1;
            if (isContained)
                serializationType = (int)info.GetValue("SerializationType", typeof(int));

            if ((serializationType == (int)SerializationFormat.Binary) ||
                (serializationType == (int)SerializationFormat.Xml) ||
                (!isContained))
            {
                // GetObjectData writes null for sections with no tables, and each null becomes a
                // fresh empty DataSet here.
                m_taskInfo = (DataSet)(info.GetValue("taskInfo", typeof(DataSet))) ?? new DataSet();
                m_dataInfo = (DataSet)(info.GetValue("dataInfo", typeof(DataSet))) ?? new DataSet();
                m_transformationInfo = (DataSet)(info.GetValue("transformationInfo", typeof(DataSet))) ?? new DataSet();
                m_exchangeInfo = (DataSet)(info.GetValue("exchangeInfo", typeof(DataSet))) ?? new DataSet();
                m_providerInfo = (DataSet)(info.GetValue("providerInfo", typeof(DataSet))) ?? new DataSet();
                m_additionalInfo = (DataSet)(info.GetValue("additionalInfo", typeof(DataSet))) ?? new DataSet();
                m_data = (DataSet)(info.GetValue("data", typeof(DataSet))) ?? new DataSet();
            }
            else
            {
                // Without a stored mode, the reader falls back to its own app setting.
                // m_encryptionMode is still -1 at this point, so this getter loads that setting.
                int encryptedMode = EncryptionMode;
                if (SerializationHelper.ContainsSetting(info, "EncryptionMode"))
                    encryptedMode = (int)info.GetValue("EncryptionMode", typeof(int));

                if (serializationType == CustomSerializationType)
                {
                    string serializedData = (string)info.GetValue("Data", typeof(string));

                    string finalSerializedData = serializedData;

                    // Steps run in the reverse of the write order: decrypt first, then decompress,
                    // then parse.
                    if (encryptedMode == (int)EncryptionModeType.Enabled)
                        finalSerializedData = EncryptionHelper.Instance.Decrypt(
                            finalSerializedData, EncryptionHelper.Instance.GetCryptoKey());

                    string compressedData = SerializationHelper.FromCompressStringXml(finalSerializedData);
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(compressedData);
                    List<object> dataObjects = SerializationHelper.ReadFromXml(xmlDoc.DocumentElement);
                    if (dataObjects != null)
                    {
                        // Sections are matched by the DataSetName that GetObjectData assigned
                        // before writing. A name that is not found yields an empty DataSet.
                        m_taskInfo = GetObjectDataSet(dataObjects, "taskInfo");
                        m_dataInfo = GetObjectDataSet(dataObjects, "dataInfo");
                        m_transformationInfo = GetObjectDataSet(dataObjects, "transformationInfo");
                        m_exchangeInfo = GetObjectDataSet(dataObjects, "exchangeInfo");
                        m_providerInfo = GetObjectDataSet(dataObjects, "providerInfo");
                        m_additionalInfo = GetObjectDataSet(dataObjects, "additionalInfo");
                        m_data = GetObjectDataSet(dataObjects, "data");
                    }

                    // Records the length of the string as received, before decryption and
                    // decompression. For example, a 5000-character payload stores "5000". GetSize
                    // reads this value back.
                    SettingsParser.SetSetting(DataInfo, "Traffic", serializedData.Length.ToString());
                }
                else
                {
                    // Reached for any type other than 0, 1, 2 or a missing entry. It mirrors the
                    // stream-writer branch of GetObjectData.
                    string serializedData = (string)info.GetValue("Data", typeof(string));

                    string finalSerializedData = serializedData;

                    if (encryptedMode == (int)EncryptionModeType.Enabled)
                        finalSerializedData = EncryptionHelper.Instance.Decrypt(
                            finalSerializedData, EncryptionHelper.Instance.GetCryptoKey());

                    string compressedData = SerializationHelper.FromCompressString(finalSerializedData);
                    List<object> dataObjects = SerializationHelper.ReadFromStream(compressedData);
                    if (dataObjects != null)
                    {
                        m_taskInfo = GetObjectDataSet(dataObjects, "taskInfo");
                        m_dataInfo = GetObjectDataSet(dataObjects, "dataInfo");
                        m_transformationInfo = GetObjectDataSet(dataObjects, "transformationInfo");
                        m_exchangeInfo = GetObjectDataSet(dataObjects, "exchangeInfo");
                        m_providerInfo = GetObjectDataSet(dataObjects, "providerInfo");
                        m_additionalInfo = GetObjectDataSet(dataObjects, "additionalInfo");
                        m_data = GetObjectDataSet(dataObjects, "data");
                    }
                    SettingsParser.SetSetting(DataInfo, "Traffic", serializedData.Length.ToString());
                }
            }
            // Properties and information are stored outside the section payload in every format.
            m_properties = (Hashtable)info.GetValue("properties", typeof(Hashtable));
            m_information = (string)info.GetValue("information", typeof(string));
        }

        /// <summary>
        /// Returns the first DataSet in the list whose DataSetName equals name and skips entries
        /// that are not DataSets. With no match it returns a new empty DataSet, so callers never
        /// get null.
        /// </summary>
        private DataSet GetObjectDataSet(List<object> dataObjects, string name)
        {
            DataSet result = null;
            object obj = dataObjects.Find(
                new Predicate<object>(
                    delegate(object value)
                    {
                        bool tmp = false;
                        DataSet item = value as DataSet;
                        if (item != null)
                        {
                            tmp = (item.DataSetName == name);
                        }
                        return tmp;
                    }));

            if (obj != null)
                result = obj as DataSet;
            else
                result = new DataSet();

            return result;
        }

        /// <summary>
        /// Returns a size for traffic monitoring, chosen by DETrafficMonitoringMode. Modes other
        /// than Enabled and DataSerializationRequired return 0. Under Enabled, a DataDescription
        /// reports its stored Traffic length, or 0 if none is stored. Under
        /// DataSerializationRequired, a DataDescription is measured by serializing it when the type
        /// is Binary or Xml or when no Traffic is stored. Any other object is measured by
        /// serializing it in both modes.
        /// </summary>
        public static long GetSize(object o)
        {
            long size = 0;
            bool handledManually = false;
            int mode = SettingsParser.GetAppSetting<int>("DETrafficMonitoringMode", (int)TrafficMonitoringType.Enabled);
            if ((mode == (int)TrafficMonitoringType.Enabled) ||
                (mode == (int)TrafficMonitoringType.DataSerializationRequired))
            {
                if (o is DataDescription)
                {
                    DataDescription dd = o as DataDescription;
                    if (mode == (int)TrafficMonitoringType.DataSerializationRequired)
                    {
                        // SerializationType reads the process-wide value, not the format this
                        // package arrived in.
                        if ((dd.SerializationType == (int)SerializationFormat.Binary) ||
                            (dd.SerializationType == (int)SerializationFormat.Xml))
                        {
                            handledManually = true;
                        }
                    }

                    if (!handledManually)
                    {
                        string str = SettingsParser.GetSetting(dd.DataInfo, "Traffic");
                        if (String.IsNullOrEmpty(str) && (mode == (int)TrafficMonitoringType.DataSerializationRequired))
                            handledManually = true;
                        else
                            size = String.IsNullOrEmpty(str) ? 0 : Convert.ToInt64(str);
                    }
                }
                else
                    handledManually = true;

                if (handledManually)
                {
                    // If serialization fails, the exception is swallowed and the size stays 0.
                    // Serializing a DataDescription runs GetObjectData, which also updates its
                    // Traffic setting in the type 2 and stream formats.
                    try
                    {
                        using (Stream stream = new MemoryStream())
                        {
                            BinaryFormatter bf = new BinaryFormatter();
                            bf.Serialize(stream, o);
                            size = stream.Length;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return size;
        }


        /// <summary>
        /// An instance property over the static field, so setting it on one package changes the
        /// format for all of them. When no value is set, it is loaded lazily from
        /// DEDataSerializationType with Xml (0) as the default.
        /// </summary>
        public int SerializationType
        {
            get
            {
                if (m_serializationType == -100)
                    m_serializationType = SettingsParser.GetAppSetting<int>("DEDataSerializationType", (int)SerializationFormat.Xml);
                return m_serializationType;
            }
            set { m_serializationType = value; }
        }

        /// <summary>
        /// Loaded on first use from DECustomDataSerializationEncryptionMode with Disabled as the
        /// default. It has no setter, so only the setting or the stream decides it.
        /// </summary>
        public int EncryptionMode
        {
            get
            {
                if (m_encryptionMode == -1)
                    m_encryptionMode = SettingsParser.GetAppSetting<int>("DECustomDataSerializationEncryptionMode",
                        (int)EncryptionModeType.Disabled);
                return m_encryptionMode;
            }
        }

        /// <summary>
        /// Writes the identifier, then the sections in the format chosen by SerializationType. It
        /// then writes properties, information, and the type and encryption mode used, which the
        /// deserialization constructor needs to choose the matching read path.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("identifier", m_identifier);
            if ((SerializationType == (int)SerializationFormat.Binary) ||
                (SerializationType == (int)SerializationFormat.Xml))
            {
                // Inside this branch the type is always Binary or Xml, so every DataSet is given
                // that RemotingFormat and serializes itself in that form.
                m_taskInfo.RemotingFormat = m_dataInfo.RemotingFormat = m_transformationInfo.RemotingFormat =
                    m_exchangeInfo.RemotingFormat = m_providerInfo.RemotingFormat =
                    m_additionalInfo.RemotingFormat = m_data.RemotingFormat =
                    (Enum.IsDefined(typeof(SerializationFormat), SerializationType))
                    ? (SerializationFormat)SerializationType : SerializationFormat.Xml;

                // A section with no tables is written as null. The reader turns it back into an
                // empty DataSet, so anything on a table-less DataSet is not preserved.
                info.AddValue("taskInfo", m_taskInfo.Tables.Count > 0 ? m_taskInfo : null);
                info.AddValue("dataInfo", m_dataInfo.Tables.Count > 0 ? m_dataInfo : null);
                info.AddValue("transformationInfo", m_transformationInfo.Tables.Count > 0 ? m_transformationInfo : null);
                info.AddValue("exchangeInfo", m_exchangeInfo.Tables.Count > 0 ? m_exchangeInfo : null);
                info.AddValue("providerInfo", m_providerInfo.Tables.Count > 0 ? m_providerInfo : null);
                info.AddValue("additionalInfo", m_additionalInfo.Tables.Count > 0 ? m_additionalInfo : null);
                info.AddValue("data", m_data.Tables.Count > 0 ? m_data : null);
            }
            else if (SerializationType == CustomSerializationType)
            {
                // This renames the live sections, which changes the DataSetName this instance
                // shows afterwards. The reader relies on these exact names to find each section.
                m_taskInfo.DataSetName = "taskInfo";
                m_dataInfo.DataSetName = "dataInfo";
                m_transformationInfo.DataSetName = "transformationInfo";
                m_exchangeInfo.DataSetName = "exchangeInfo";
                m_providerInfo.DataSetName = "providerInfo";
                m_additionalInfo.DataSetName = "additionalInfo";
                m_data.DataSetName = "data";

                List<object> dataObjects = new List<object>(
                    new object[] { m_taskInfo, m_dataInfo, m_transformationInfo,
                        m_exchangeInfo, m_providerInfo, m_additionalInfo, m_data });

                string serializedXml = SerializationHelper.WriteToXml(dataObjects);
                string compressedSerializedXml = SerializationHelper.ToCompressStringXml(serializedXml);
                string finalSerializedData = compressedSerializedXml;

                // Encryption runs after compression, and the reader decrypts before it
                // decompresses.
                if (EncryptionMode == (int)EncryptionModeType.Enabled)
                    finalSerializedData = EncryptionHelper.Instance.Encrypt(
                        finalSerializedData, EncryptionHelper.Instance.GetCryptoKey());

                info.AddValue("Data", finalSerializedData);

                // Set after the sections have been written, so the payload carries the earlier
                // DataInfo. The receiver records its own Traffic from the string length.
                SettingsParser.SetSetting(DataInfo, "Traffic", finalSerializedData.Length.ToString());
            }
            else
            {
                // Same naming and steps as the type 2 branch, but it uses the stream writer and
                // plain compression instead of the XML variants.
                m_taskInfo.DataSetName = "taskInfo";
                m_dataInfo.DataSetName = "dataInfo";
                m_transformationInfo.DataSetName = "transformationInfo";
                m_exchangeInfo.DataSetName = "exchangeInfo";
                m_providerInfo.DataSetName = "providerInfo";
                m_additionalInfo.DataSetName = "additionalInfo";
                m_data.DataSetName = "data";

                List<object> dataObjects = new List<object>(
                    new object[] { m_taskInfo, m_dataInfo, m_transformationInfo,
                    m_exchangeInfo, m_providerInfo, m_additionalInfo, m_data });

                string serializedXml = SerializationHelper.WriteToStream(dataObjects);
                string compressedSerializedXml = SerializationHelper.ToCompressString(serializedXml);
                string finalSerializedData = compressedSerializedXml;

                if (EncryptionMode == (int)EncryptionModeType.Enabled)
                    finalSerializedData = EncryptionHelper.Instance.Encrypt(
                        finalSerializedData, EncryptionHelper.Instance.GetCryptoKey());

                info.AddValue("Data", finalSerializedData);

                SettingsParser.SetSetting(DataInfo, "Traffic", finalSerializedData.Length.ToString());
            }
            info.AddValue("properties", m_properties);
            info.AddValue("information", m_information);
            info.AddValue("SerializationType", SerializationType);
            info.AddValue("EncryptionMode", EncryptionMode);
        }

        /// <summary>
        /// Tell if specified description is a description of an initialization
        /// package.
        /// </summary>
        /// <param name="description">description to test</param>
        /// <returns>true if description is an initialization package,
        /// false otherwise</returns>
        public static bool IsInitializationPackage(IDataDescription description)
        {
            // A null description and any flag other than exactly "1" both give false.
            string isInitFlag = null;
            if (description != null)
            {
                isInitFlag = SettingsParser.GetSetting(description.ExchangeInfo, "InitializationPackage");
            }
            return (isInitFlag == "1");
        }

        /// <summary>
        /// Tell if the specified description points to the first full synchro
        /// between sites
        /// </summary>
        /// <param name="description">description to test</param>
        /// <returns>true if description is a package describing first
        /// time full synchro</returns>
        public static bool IsFullSynchroPackage(IDataDescription description)
        {
            // The flag is read from DataInfo, not from ExchangeInfo as IsInitializationPackage
            // does.
            string isFullSynchroFlag = null;
            if (description != null)
            {
                isFullSynchroFlag = SettingsParser.GetSetting(description.DataInfo, "FullSynchroFirstTime");
            }
            return (isFullSynchroFlag == "1");
        }
        #endregion
    }
}
