/*
 * Extends Packet with custom serialization that writes the identifiers, index, count and merge
 * info as named entries, and stores the payload in a format chosen by a process-wide setting. The
 * standard Xml and Binary formats hand the payload to the formatter unchanged, after setting
 * RemotingFormat on any DataSets and DataTables it contains. Type 2 and any other value write an
 * ICollection<object> payload as compressed, optionally encrypted text. GetObjectData records the
 * format and encryption mode next to the data, so the deserialization constructor decodes by what
 * the stream says rather than by the reader's own settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml;
using DataExchange.Interfaces;

namespace DataExchange.Types
{
    [Serializable]
    public class SerializablePacket : Packet, ISerializable
    {
        /// <summary>
        /// Static and volatile, so one value serves every packet in the process and the setter
        /// changes it for all of them; -100 means the setting has not been read yet.
        /// </summary>
        private static volatile int m_serializationType = -100;
        /// <summary>
        /// Per instance, with -1 meaning not yet read; there is no setter, so each packet's mode
        /// comes from configuration on first use.
        /// </summary>
        private int m_encryptionMode = -1;

        public SerializablePacket(Guid objectIdentifier, int index, int count, string mergeInfo, object data) : base(objectIdentifier, index, count, mergeInfo, data)
        {
        }

        public int SerializationType
        {
            get
            {
                if (m_serializationType == -100)
                {
                    m_serializationType = SettingsParser.GetAppSetting("DEDataSerializationType", (int)SerializationFormat.Xml);
                }
                return m_serializationType;
            }
            set { m_serializationType = value; }
        }

        public int EncryptionMode
        {
            get
            {
                if (m_encryptionMode == -1)
                {
                    m_encryptionMode = SettingsParser.GetAppSetting("DECustomDataSerializationEncryptionMode", (int)EncryptionModeType.Disabled);
                }
                return m_encryptionMode;
            }
        }

        /// <summary>
        /// Chaining to the public constructor creates a throwaway PacketIdentifier, which the
        /// stored one then replaces; entries are read by the same names GetObjectData writes.
        /// </summary>
        protected SerializablePacket(SerializationInfo info, StreamingContext context) : this(Guid.Empty, -1,
                                                                                              -1, null, null)
        {
            m_ObjectIdentifier = (Guid) info.GetValue("ObjectIdentifier", typeof (Guid));
            m_PacketIdentifier = (Guid) info.GetValue("PacketIdentifier", typeof (Guid));
            m_Index = (int) info.GetValue("Index", typeof (int));
            m_Count = (int) info.GetValue("Count", typeof (int));
            m_MergeInfo = (string) info.GetValue("MergeInfo", typeof (string));
            m_Data = GetData(info);
        }        

        /// <summary>
        /// Reads Data in the format named by the stream, not the current setting. Streams without
        /// SerializationType are read as type 0. Types 2 and other values come back as an object
        /// array built from a list, or as null when SetData wrote no Data entry.
        /// </summary>
        private object GetData(SerializationInfo info)
        {
            object data = null;

            bool contains = SerializationHelper.ContainsSetting(info, "SerializationType");
            int serializationType = -1;
            if (contains)
            {
                serializationType = (int) info.GetValue("SerializationType", typeof (int));
            }
            if (serializationType == (int)SerializationFormat.Xml || serializationType == (int)SerializationFormat.Binary || !contains) // standard XML data serialization and binary XML data serialization OR older format
            {
                data = info.GetValue("Data", typeof (object));
            }
            else if (SerializationHelper.ContainsSetting(info, "Data"))
            {
                // A stream without EncryptionMode leaves -1, and the text is decrypted only when
                // the stored value equals Enabled.
                bool containsEncMode = SerializationHelper.ContainsSetting(info, "EncryptionMode");
                    // OnByDefault; just foolproofing here, should always be present anyway
                int encryptionMode = -1;
                if (containsEncMode)
                {
                    encryptionMode = (int) info.GetValue("EncryptionMode", typeof (int));
                }
                // Decoding reverses SetData's steps: decrypt if needed, decompress, parse the XML
                // and read the values back, and the result is an object[] whatever collection type
                // was written.
                if (serializationType == 2) // custom object serialization (with XML)
                {
                    string stringData = (string) info.GetValue("Data", typeof (string));
                    string encodedString = stringData;
                    if (encryptionMode == (int) EncryptionModeType.Enabled)
                    {
                        encodedString = EncryptionHelper.Instance.Decrypt(encodedString, EncryptionHelper.Instance.GetCryptoKey());
                    }
                    string xmlStr = SerializationHelper.FromCompressStringXml(encodedString);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlStr);
                    List<object> list = SerializationHelper.ReadFromXml(doc.DocumentElement);
                    data = list.ToArray();
                }
                else // custom object serialization (without XML)
                {
                    string stringData = (string) info.GetValue("Data", typeof (string));
                    string encodedString = stringData;
                    if (encryptionMode == (int)EncryptionModeType.Enabled)
                    {
                        encodedString = EncryptionHelper.Instance.Decrypt(encodedString, EncryptionHelper.Instance.GetCryptoKey());
                    }
                    // The same sequence without the XML layer: the decompressed string is read
                    // directly into a list.
                    string binStr = SerializationHelper.FromCompressString(encodedString);
                    List<object> list = SerializationHelper.ReadFromStream(binStr);
                    data = list.ToArray();
                }
            }
            return data;
        }

        #region ISerializable Members

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ObjectIdentifier", m_ObjectIdentifier);
            info.AddValue("PacketIdentifier", m_PacketIdentifier);
            info.AddValue("Index", m_Index);
            info.AddValue("Count", m_Count);
            info.AddValue("MergeInfo", m_MergeInfo);
            info.AddValue("SerializationType", SerializationType);
            info.AddValue("EncryptionMode", EncryptionMode);
            SetData(info);
        }

        private void SetData(SerializationInfo info)
        {
            if (SerializationType == (int)SerializationFormat.Xml || SerializationType == (int)SerializationFormat.Binary)
            {
                if (m_Data != null)
                {
                    // For enumerable payloads, each DataSet or DataTable element gets a
                    // RemotingFormat matching the chosen format, so the formatter writes it in XML
                    // or binary form; other elements and non-enumerable payloads are stored
                    // unchanged.
                    if (m_Data is IEnumerable)
                    {
                        SerializationFormat serFormat;
                        if (Enum.IsDefined(typeof (SerializationFormat), SerializationType))
                        {
                            serFormat = (SerializationFormat) SerializationType;
                        }
                        else
                        {
                            serFormat = SerializationFormat.Xml;
                        }

                        IEnumerable data = (IEnumerable) m_Data;
                        foreach (object obj in data)
                        {
                            if (obj is DataSet)
                            {
                                ((DataSet) obj).RemotingFormat = serFormat;
                            }
                            else if (obj is DataTable)
                            {
                                ((DataTable) obj).RemotingFormat = serFormat;
                            }
                        }
                    }
                }
                // Data is added even when null, so in these formats GetData reads null back.
                info.AddValue("Data", m_Data);
            } // standard XML data serialization and binary XML data serialization
            else if (SerializationType == 2)
            {
                // Only an ICollection<object> payload is written, such as a List<object> or an
                // object[]; a null payload or another type leaves the Data entry out.
                ICollection<object> list = m_Data as ICollection<object>;
                if (list != null)
                {
                    string finalStr = SerializationHelper.WriteToXml(list);
                    // Encoding goes from XML text to compression, then to encryption with
                    // EncryptionHelper's key when EncryptionMode equals Enabled.
                    string encodedString = SerializationHelper.ToCompressStringXml(finalStr);
                    string storageString = encodedString;
                    if (EncryptionMode == (int) EncryptionModeType.Enabled)
                    {
                        storageString = EncryptionHelper.Instance.Encrypt(storageString, EncryptionHelper.Instance.GetCryptoKey());
                    }
                    info.AddValue("Data", storageString);
                } // custom store serialization (with XML)
            }
            else
            {
                // Any value other than Xml, Binary or 2 lands here and uses the stream writer
                // instead of XML, followed by the same compression and encryption steps.
                ICollection<object> list = m_Data as ICollection<object>;
                if (list != null)
                {
                    string finalStr = SerializationHelper.WriteToStream(list);
                    string encodedString = SerializationHelper.ToCompressString(finalStr);
                    string storageString = encodedString;
                    if (EncryptionMode == (int)EncryptionModeType.Enabled)
                    {
                        storageString = EncryptionHelper.Instance.Encrypt(storageString, EncryptionHelper.Instance.GetCryptoKey());
                    }
                    info.AddValue("Data", storageString);
                } // custom store serialization (without XML)
            }
        }

        #endregion
    }
}
