/*
 * Converts lists that hold DataSet, DataTable, IDictionary and string objects to text and back, in
 * two formats: an XML fragment built with XmlDocument, and a base64 string over a BinaryWriter
 * stream. Each public Write method walks the list and passes every item to a writer for its kind.
 * Those writers recurse into tables, dictionaries, lists and scalar values. The matching Read
 * method walks the same layout in the same order and rebuilds the objects, so dictionaries always
 * come back as Hashtable and lists as ArrayList. The XML form marks nodes with type-name
 * attributes and stores scalars as text, while the binary form marks values with one-byte ids from
 * a pair of lookup tables that both sides share. Separate helpers pass strings through
 * SevenZip.LzmaAlone with base64 wrapping, and one helper looks up a name in a SerializationInfo.
 */
using System;
using System.Runtime.Serialization;
using System.Data;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;

namespace DataExchange.Types 
{
	/// <summary>
	/// Holds only constants and static methods, so each call works only on its arguments and on the
	/// XmlDocument or stream it builds.
	/// </summary>
	public class SerializationHelper
	{
		/// <summary>
		/// Attribute names that the XML writer and reader share. IsNull marks a null or DBNull
		/// value, and Type names the node's kind and drives the reader's dispatch. TypeActual
		/// records the concrete collection type and is never read back. State carries a row's
		/// DataRowState as an integer.
		/// </summary>
		private const string AttrNameIsNull = "IsNull";
		private const string AttrNameType = "Type";
		private const string AttrNameTypeActual = "TypeActual";
		private const string AttrNameState = "State";		
		
		#region 将对象序列化到XML

		/// <summary>
		/// Returns an empty string for a null list. Items of any other kind, and null items, are
		/// skipped. A top-level StringDictionary is skipped too, because it does not implement
		/// IDictionary.
		/// </summary>
		public static string WriteToXml(ICollection<object> dataList)
		{
			string xml = string.Empty;

			if (dataList != null)
			{
				XmlDocument xd = new XmlDocument();
				xd.AppendChild(xd.CreateElement("Root"));
				XmlElement xeRoot = xd.DocumentElement;

				XmlNode nodeData = xd.CreateNode(XmlNodeType.Element,  "Data", xeRoot.NamespaceURI);
				xeRoot.AppendChild(nodeData);

				foreach (object oneData in dataList)
				{
					if (oneData is DataSet)
					{
						DataSet ds = oneData as DataSet;
						// A DataSet whose DataSetName is empty is not written at all, because
						// WriteToXmlDataSet requires a node name.
						WriteToXmlDataSet(ds, ds.DataSetName, nodeData);
					}
					else if (oneData is DataTable)
					{
						DataTable table = oneData as DataTable;
						// An unnamed table is written under the element name Table, and the reader
						// gives it that name.
						WriteToXmlDataTable(table, table.TableName, nodeData);
					}
					else if (oneData is IDictionary)
					{
						IDictionary dict = oneData as IDictionary;
						// Every top-level dictionary uses the element name Dictionary; the reader
						// tells kinds apart by the Type attribute, not by element names.
						WriteToXmlIDictionary(dict,"Dictionary", nodeData);
					}
					else if (oneData is string)
					{
						// Strings get the element name String and a System.String Type attribute,
						// which is what ReadFromXml matches on.
						XmlNode nodeValue = xd.CreateNode(XmlNodeType.Element, "String", xeRoot.NamespaceURI);
						XmlAttribute attrType = xd.CreateAttribute(AttrNameType);
						attrType.Value = typeof(string).ToString();
						nodeValue.Attributes.Append(attrType);
						nodeData.AppendChild(nodeValue);
						WriteToXmlValue(nodeValue, oneData, typeof(string));
					}
				}

				// Root's InnerXml is the Data element, for example <Data><String
				// Type="System.String">abc</String></Data>, so Root never reaches the caller and
				// ReadFromXml must be given that Data element.
				xml = xeRoot.InnerXml;
			}
			return xml; 
		}
		/// <summary>
		/// write to xml node
		/// </summary>
		private static void WriteToXmlValue(XmlNode nodeValue, object value, Type type)
		{
			string strNodeText = string.Empty;
			bool bIsNull = false;
			// Both null and DBNull become IsNull="True" with no text, so the reader cannot tell
			// them apart. The DBNull comparison by reference works because DBNull has a single
			// instance.
			if (value == null || value == DBNull.Value)
			{
				bIsNull = true;
			}
			else if (type == typeof(byte[]))
			{
				strNodeText = GetByteArrayString(value);
			}
			else if (type == typeof(DateTime))
			{
				strNodeText = Convert.ToString(Convert.ToDateTime(value).Ticks);
			}
			else
			{
				strNodeText = Convert.ToString(value);
			}
			if (bIsNull)
			{
				XmlAttribute attrIsNull = nodeValue.OwnerDocument.CreateAttribute(AttrNameIsNull);
				attrIsNull.Value = bool.TrueString;
				nodeValue.Attributes.Append(attrIsNull);
			}
			else
			{
				// The text is assigned as InnerText, so markup characters are escaped.
				nodeValue.InnerText = strNodeText; 
			}
		}

		/// <summary>
		/// Writes each entry as an Entry element with an EntryKey and an EntryValue. Keys are
		/// converted to string, so they come back as strings.
		/// </summary>
		private static void WriteToXmlIDictionary(IDictionary dict, string nodeName, XmlNode parentNode)
		{
			if (!string.IsNullOrEmpty(nodeName) && dict != null && parentNode != null)
			{
				XmlDocument xd = parentNode.OwnerDocument;
				XmlNode nodeDictionary = xd.CreateNode(XmlNodeType.Element, nodeName, parentNode.NamespaceURI);
				XmlAttribute attrType = xd.CreateAttribute(AttrNameType);
				attrType.Value = typeof(IDictionary).ToString();
				nodeDictionary.Attributes.Append(attrType);

				XmlAttribute attrTypeActual = xd.CreateAttribute(AttrNameTypeActual);
				// TypeActual holds the concrete type, for example System.Collections.Hashtable,
				// but the XML reader ignores it.
				attrTypeActual.Value = dict.GetType().ToString();
				nodeDictionary.Attributes.Append(attrTypeActual);

				parentNode.AppendChild(nodeDictionary);
				foreach (DictionaryEntry de in dict)
				{
					XmlNode nodeEntry = xd.CreateNode(XmlNodeType.Element, "Entry", parentNode.NamespaceURI); 						   
					XmlNode nodeEntryKey = xd.CreateNode(XmlNodeType.Element, "EntryKey", parentNode.NamespaceURI); 
					// Keys that differ but print the same, such as the int 1 and the string "1",
					// give two equal EntryKey texts, and the Hashtable.Add in
					// ReadFromXmlIDictionary then throws ArgumentException.
					nodeEntryKey.InnerText = Convert.ToString(de.Key);
					nodeEntry.AppendChild(nodeEntryKey); 
					XmlNode nodeEntryValue = xd.CreateNode(XmlNodeType.Element,  "EntryValue", parentNode.NamespaceURI);
					nodeEntry.AppendChild(nodeEntryValue); 

					if (de.Value == null)
					{
						XmlAttribute attrIsNull = xd.CreateAttribute(AttrNameIsNull);
						attrIsNull.Value = bool.TrueString;
						nodeEntryValue.Attributes.Append(attrIsNull);
					}
					else if (de.Value is IList && !(de.Value is byte[]))
					{
						// Any IList other than byte[] becomes a List element inside EntryValue.
						// byte[] also implements IList, but it is kept as a scalar so that it
						// keeps the '|' text form.
						IList lst = de.Value as IList;
						WriteToXmlIList(lst, "List", nodeEntryValue);
					}
					else 
					{
						Type type = de.Value.GetType();
						// The switch compares full type names, so only exact DataTable, DataSet
						// and StringDictionary values are nested; a subclass falls to the default
						// branch and is written as text.
						switch(type.ToString())
						{
							case "System.Data.DataTable":
								DataTable table = de.Value as DataTable;
								WriteToXmlDataTable(table, table.TableName, nodeEntryValue);
								break;
							case "System.Data.DataSet":
								DataSet ds = de.Value as DataSet;
								WriteToXmlDataSet(ds, ds.DataSetName, nodeEntryValue);
								break;
							case "System.Collections.Specialized.StringDictionary":
								StringDictionary stringDict = de.Value as StringDictionary;
								WriteToXmlStringDictionary(stringDict, "Dictionary",  nodeEntryValue); 
								break;
							default:
								// This is the only branch that puts a Type attribute on EntryValue
								// itself. Nested kinds put it on their own child element.
								XmlAttribute attrType2 = xd.CreateAttribute(AttrNameType);
								attrType2.Value = type.ToString();
								nodeEntryValue.Attributes.Append(attrType2);
								WriteToXmlValue(nodeEntryValue, de.Value, type);
								break;
						}
					}
					nodeDictionary.AppendChild(nodeEntry); 
				}
			}
		}
		/// <summary>
		/// Keys come from StringDictionary.Keys, which holds them in lower case, so a key added as
		/// "Name" is written as "name". An empty value gives an empty EntryValue and reads back as
		/// "".
		/// </summary>
		private static void WriteToXmlStringDictionary(StringDictionary dict, string nodeName, XmlNode parentNode)
		{
			if (!string.IsNullOrEmpty(nodeName) && dict != null && parentNode != null)
			{
				XmlDocument xd = parentNode.OwnerDocument;
				XmlNode nodeDictionary = xd.CreateNode(XmlNodeType.Element,  nodeName, parentNode.NamespaceURI);
				XmlAttribute attrType = xd.CreateAttribute(AttrNameType);
				attrType.Value = typeof(StringDictionary).ToString();
				nodeDictionary.Attributes.Append(attrType);

				parentNode.AppendChild(nodeDictionary);
				foreach (string key in dict.Keys)
				{
					XmlNode nodeEntry = xd.CreateNode(XmlNodeType.Element, "Entry", parentNode.NamespaceURI); 
					nodeDictionary.AppendChild(nodeEntry);
					XmlNode nodeEntryKey = xd.CreateNode(XmlNodeType.Element,  "EntryKey", parentNode.NamespaceURI);
					nodeEntryKey.InnerText = key;
					nodeEntry.AppendChild(nodeEntryKey); 
					XmlNode nodeEntryValue = xd.CreateNode(XmlNodeType.Element,  "EntryValue", parentNode.NamespaceURI);
					nodeEntry.AppendChild(nodeEntryValue);
					if (dict[key] == null)
					{
						XmlAttribute attrIsNull = xd.CreateAttribute(AttrNameIsNull);
						attrIsNull.Value = bool.TrueString;
						nodeEntryValue.Attributes.Append(attrIsNull);
					}
					else
					{
						nodeEntryValue.InnerText = dict[key];
					}
				}
			}
		}

		/// <summary>
		/// Each element becomes an EntryValue with its own runtime type name, so a mixed list such
		/// as {1, "a"} keeps Int32 and String. Elements are not checked for being collections; each
		/// goes through WriteToXmlValue as text.
		/// </summary>
		private static void WriteToXmlIList(IList list, string nodeName, XmlNode parentNode)
		{
			if (!string.IsNullOrEmpty(nodeName) && list != null && parentNode != null)
			{
				XmlDocument xd = parentNode.OwnerDocument;

				XmlNode nodeList = xd.CreateNode(XmlNodeType.Element,  nodeName, parentNode.NamespaceURI);
				XmlAttribute attrType = xd.CreateAttribute(AttrNameType);
				attrType.Value = typeof(IList).ToString();
				nodeList.Attributes.Append(attrType);

				XmlAttribute attrTypeActual = xd.CreateAttribute(AttrNameTypeActual);
				attrTypeActual.Value = list.GetType().ToString();
				nodeList.Attributes.Append(attrTypeActual);

				parentNode.AppendChild(nodeList);
				foreach (object value in list)
				{
					XmlNode nodeEntryValue = xd.CreateNode(XmlNodeType.Element,  "EntryValue", parentNode.NamespaceURI);

					XmlAttribute attrType2 = xd.CreateAttribute(AttrNameType);
					attrType2.Value = value.GetType().ToString();
					nodeEntryValue.Attributes.Append(attrType2);
					nodeList.AppendChild(nodeEntryValue);

					WriteToXmlValue(nodeEntryValue, value, value.GetType());

				}
			}
		}

		/// <summary>
		/// Layout: a Columns element holding "name|type;name|type", for example
		/// "Id|System.Int32;Name|System.String". Then a Rows element where each Row holds C0, C1
		/// and so on, in column order. The row's state is stored as the integer value of
		/// DataRowState. A table without a name is written as an element named Table.
		/// </summary>
		private static void WriteToXmlDataTable(DataTable table, string nodeName, XmlNode parentNode)
		{
			if (table != null && parentNode != null)
			{
				XmlDocument xd = parentNode.OwnerDocument;
				XmlNode nodeTable = xd.CreateNode(XmlNodeType.Element,  string.IsNullOrEmpty(nodeName) ? "Table" : nodeName, parentNode.NamespaceURI);
				XmlAttribute attrType = xd.CreateAttribute(AttrNameType);
				attrType.Value = typeof(DataTable).ToString();
				nodeTable.Attributes.Append(attrType);
				parentNode.AppendChild(nodeTable);

				XmlNode nodeColumns = xd.CreateNode(XmlNodeType.Element,  "Columns", parentNode.NamespaceURI);
				nodeTable.AppendChild(nodeColumns);
				string strColumns = string.Empty;
				// Adding ';' only when text already exists puts it between entries only. A single
				// column Id of type Int32 gives "Id|System.Int32" with no trailing separator.
				foreach (DataColumn col in table.Columns)
				{
					if (!string.IsNullOrEmpty(strColumns))
					{
						strColumns += ";";
					}
					strColumns += col.ColumnName + "|" + col.DataType.ToString();
				}
				nodeColumns.InnerText = strColumns;

				XmlNode nodeRows = xd.CreateNode(XmlNodeType.Element,  "Rows", parentNode.NamespaceURI);
				nodeTable.AppendChild(nodeRows);
				foreach (DataRow row in table.Rows)
				{
					// Deleted rows are skipped because reading a deleted row's current values
					// through the indexer throws DeletedRowInaccessibleException.
					if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
					{
						XmlNode nodeRow = xd.CreateNode(XmlNodeType.Element,  "Row", parentNode.NamespaceURI);
						XmlAttribute attrState = xd.CreateAttribute(AttrNameState);
						// The stored state is the enum's integer, for example 4 for Added or 16
						// for Modified; the reader acts only on 16.
						attrState.Value = Convert.ToString((int)row.RowState);
						nodeRow.Attributes.Append(attrState);
						nodeRows.AppendChild(nodeRow);
						for (int i = 0; i < table.Columns.Count; i++)
						{
							DataColumn col = table.Columns[i];
							// Cell elements are named by ordinal (C0, C1 and so on), but the
							// reader takes them by their position among the row's children, not by
							// name.
							XmlNode nodeColumn = xd.CreateNode(XmlNodeType.Element,  "C" + Convert.ToString(i), parentNode.NamespaceURI);
							// An empty cell reads as DBNull here, and WriteToXmlValue turns that
							// into IsNull.
							WriteToXmlValue(nodeColumn, row[col], col.DataType);
							nodeRow.AppendChild(nodeColumn);
						}
					}
				}
			}
		}
		/// <summary>
		/// Only tables and their contents are written. Relations, constraints and other DataSet
		/// settings are not carried.
		/// </summary>
		private static void WriteToXmlDataSet(DataSet dataSet, string nodeName, XmlNode parentNode)
		{
			if (!string.IsNullOrEmpty(nodeName) && dataSet != null && parentNode != null)
			{
				XmlDocument xd = parentNode.OwnerDocument;
				XmlNode nodeDataSet = xd.CreateNode(XmlNodeType.Element,  nodeName, parentNode.NamespaceURI);
				XmlAttribute attrType = xd.CreateAttribute(AttrNameType);
				attrType.Value = typeof(DataSet).ToString();
				nodeDataSet.Attributes.Append(attrType);
				parentNode.AppendChild(nodeDataSet);

				foreach (DataTable table in dataSet.Tables)
				{
					WriteToXmlDataTable(table, table.TableName, nodeDataSet);
				}
			}
		}

		/// <summary>
		/// An empty array gives an empty string. The separator check can test the text built so
		/// far, because every byte prints at least one digit, so the text is never empty after the
		/// first byte.
		/// </summary>
		private static string GetByteArrayString(object valueArray)
		{
			string bytesString = string.Empty;
			byte[] bytes = (byte[])valueArray;

			foreach (byte b in bytes)
			{
				if (!string.IsNullOrEmpty(bytesString))
				{
					bytesString += "|";
				}
				bytesString += Convert.ToString(b);
			} 
			return bytesString;
		}

		#endregion

	
		/// <summary>
		/// Each child of the given node must carry a Type attribute; a child whose Type is none of
		/// the four handled names is skipped. A null node gives an empty list.
		/// </summary>
		public static List<object> ReadFromXml(XmlNode nodeDataEntire)
		{
			List<object> dataList = new List<object>();

			if (nodeDataEntire != null)
			{
				foreach (XmlNode nodeData in nodeDataEntire.ChildNodes)
				{
					string strType = nodeData.Attributes[AttrNameType].Value;
					if (strType == typeof(DataTable).ToString())
					{
						DataTable table = ReadFromXmlDataTable(nodeData);
						if (table != null)
						{
							dataList.Add(table); 
						}
					}
					else if (strType == typeof(DataSet).ToString())
					{
						DataSet dataSet = ReadFromXmlDataSet(nodeData);
						if (dataSet != null)
						{
							dataList.Add(dataSet); 
						}
					}
					else if (strType == typeof(IDictionary).ToString())
					{
						IDictionary dict = ReadFromXmlIDictionary(nodeData);
						if (dict != null)
						{
							dataList.Add(dict); 
						}
					}
					else if (strType == typeof(string).ToString())
					{
						// InnerText undoes the escaping of the writer's InnerText assignment.
						dataList.Add(nodeData.InnerText);
					}
				}
			}
			return dataList;
		}
		/// <summary>
		/// Always builds a Hashtable with string keys, whatever TypeActual says, so an ordered
		/// dictionary comes back with its entries in no set order.
		/// </summary>
		private static IDictionary ReadFromXmlIDictionary(XmlNode nodeData)
		{
			IDictionary dict = new Hashtable();

			foreach (XmlNode nodeEntry in nodeData.ChildNodes)
			{
				XmlNode nodeKey = nodeEntry.SelectSingleNode("EntryKey");
				string strKey =  nodeKey.InnerText;
				XmlNode nodeValue = nodeEntry.SelectSingleNode("EntryValue");
				object value = null;
				// Only the presence of IsNull is checked here, not its value.
				if (nodeValue.Attributes[AttrNameIsNull] != null)
				{
					dict.Add(strKey, null);
					continue;
				}
				// Plain values carry their type on EntryValue; a nested value is EntryValue's
				// child element, which carries its own.
				XmlNode nodeNested = nodeValue.Attributes[AttrNameType] == null ? nodeValue.FirstChild : nodeValue;
				string strType = nodeNested.Attributes[AttrNameType].Value; 
				switch (strType)
				{
					case "System.Data.DataTable":
						value = ReadFromXmlDataTable(nodeNested);
						break;
					case "System.Data.DataSet":
						value = ReadFromXmlDataSet(nodeNested);
						break;
					case "System.Collections.IList":
						value = ReadFromXmlIList(nodeNested);
						break;
					case "System.Collections.Specialized.StringDictionary":
						value = ReadFromXmlStringDictionary(nodeNested);
						break;
					default:
						// Scalars go back from their text form as the writer stored them, so
						// only those and IConvertible types can be read.
						value = ReadFromXmlValue(nodeValue, strType);
						break;
				}
				dict.Add(strKey, value); 
			}
			return dict;
		}

		private static object ReadFromXmlValue(XmlNode nodeEntry, string typeStr)
		{
			object value = null;
			string valueStr = nodeEntry.InnerText; 
			// For a name that ResolveTypeName cannot resolve, a null type reaches
			// Convert.ChangeType, which throws ArgumentNullException.
			Type type = ResolveTypeName(typeStr);

			//以字符串的形式还原对象。解决二进制无法反序列化问题，也避免反序列化时要用到的类名空间引用问题。
			value = GetValueFromString(valueStr, type);					
			return value; 
		}

		/// <summary>
		/// Reverses WriteToXmlValue: byte[] from its '|' joined form, DateTime from ticks (the
		/// result has DateTimeKind.Unspecified), Guid from its text, other types through
		/// Convert.ChangeType.
		/// </summary>
		private static object GetValueFromString(string valueStr, Type type)
		{
			if (type == typeof(byte[]))
				return GetByteArrayfromString(valueStr);
			if (type == typeof(DateTime))
				return new DateTime(Convert.ToInt64(valueStr));
			// Guid needs its own branch because Convert.ChangeType cannot convert a string to a
			// Guid.
			if (type == typeof(Guid))
				return new Guid(valueStr);
			// Convert.ChangeType parses with the current culture, turning "True" into a bool and
			// "42" into an Int32; for a string type it returns the text unchanged.
			return Convert.ChangeType(valueStr, type);
		}

		/// <summary>
		/// resolve a type name as written by the writer (no assembly qualifier),
		/// so lookup stays within mscorlib and this assembly
		/// </summary>
		private static Type ResolveTypeName(string typeName)
		{
			// Names that contain a comma return null. These include assembly-qualified names and
			// generic names with two or more type arguments, such as
			// Dictionary`2[System.String,System.Int32].
			if (string.IsNullOrEmpty(typeName) || typeName.IndexOf(',') >= 0)
			{
				return null;
			}
			// With throwOnError set to false, an unknown name gives null instead of throwing.
			return Type.GetType(typeName, false);
		}

		/// <summary>
		/// A value is null only when IsNull is exactly "True"; any other IsNull value falls through
		/// to the text. StringDictionary compares keys without regard to case, so when two entries
		/// share a key, the first one is kept.
		/// </summary>
		private static StringDictionary ReadFromXmlStringDictionary(XmlNode node)
		{
			StringDictionary dic = new StringDictionary();

			if (node != null)
			{
				foreach (XmlNode nodeEntry in node.ChildNodes)
				{
					string key = nodeEntry.SelectSingleNode("EntryKey").InnerText;
					string value = string.Empty;
					bool bFind = false;
					XmlNode nodeValue = nodeEntry.SelectSingleNode("EntryValue");
					foreach (XmlAttribute attr in nodeValue.Attributes)
					{
						if (attr.Name == AttrNameIsNull && attr.Value == bool.TrueString)
						{
							value = null;
							bFind = true;
							break;
						}
					}

					if (!bFind)
					{
						value = nodeValue.InnerText; 
					}

					if (!dic.ContainsKey(key))
					{
						dic.Add(key, value); 
					}
				}
			}
			return dic;
		}
		/// <summary>
		/// Elements whose type name does not resolve, or that convert to null, are dropped. The
		/// list can then come back shorter than it was written, and later indexes shift.
		/// </summary>
		private static IList ReadFromXmlIList(XmlNode node)
		{
			IList list = new ArrayList();
			if (node != null)
			{
				foreach (XmlNode nodeEntryValue in node.ChildNodes)
				{
					Type type = ResolveTypeName(nodeEntryValue.Attributes[AttrNameType].Value);
					if (type != null)
					{
						object valueResult = GetValueFromString(nodeEntryValue.InnerText, type);
						if (valueResult != null)
						{
							list.Add(valueResult); 
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Each child element becomes a table named after that element, so an unnamed table comes
		/// back as Table. A null node gives an empty DataSet, never null.
		/// </summary>
		private static DataSet ReadFromXmlDataSet(XmlNode nodeData)
		{
			DataSet dataSet = null; 
			if (nodeData != null)
			{
				dataSet = new DataSet(nodeData.Name); 
				foreach (XmlNode nodeTable in nodeData.ChildNodes)
				{
					DataTable table = ReadFromXmlDataTable(nodeTable);
					dataSet.Tables.Add(table); 
				}
			}
			else
			{
				dataSet = new DataSet();
			}
			return dataSet;
		}

		/// <summary>
		/// Builds the columns from the Columns text, then one row per Row element, then resets row
		/// states. A column part that does not split into exactly a name and a type, or whose type
		/// does not resolve, adds no column.
		/// </summary>
		private static DataTable ReadFromXmlDataTable(XmlNode nodeData)
		{
			DataTable table = null;
			if (nodeData != null)
			{
				table = new DataTable(nodeData.Name); 
				XmlNode nodeColumns = nodeData.SelectSingleNode("Columns"); 
				if (nodeColumns != null) 
				{
					// Empty parts are dropped, so an empty Columns text gives no columns, and in
					// that case no rows are read.
					string[] arrColumn = nodeColumns.InnerText.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

					if (arrColumn != null && arrColumn.Length > 0)
					{
						foreach (string column in arrColumn)
						{
							string[] arrColumnInfo = column.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
							if (arrColumnInfo != null && arrColumnInfo.Length == 2)
							{
								Type type = ResolveTypeName(arrColumnInfo[1]);
								if (type != null)
								{
									table.Columns.Add(new DataColumn(arrColumnInfo[0], type)); 
								}
							}
						}

						XmlNode nodeRows = nodeData.SelectSingleNode("Rows"); 
						List<DataRow> modifyRows = new List<DataRow>();
						if (nodeRows != null)
						{
							foreach (XmlNode nodeRow in nodeRows.ChildNodes)
							{
								// Adding the new row's ItemArray stores a row of column defaults
								// and returns it, so its cells can be set in place. The defaults
								// are DBNull, because the columns built here have no DefaultValue.
								DataRow rowNew = table.Rows.Add(table.NewRow().ItemArray);
								for (int i = 0; i < table.Columns.Count; i++)
								{
									// Cell i is taken by position among the Row's children, which
									// matches the C0, C1 order the writer uses.
									if (nodeRow.ChildNodes[i].Attributes[AttrNameIsNull] != null)
									{
										if (nodeRow.ChildNodes[i].Attributes[AttrNameIsNull].Value == bool.TrueString)
										{
											rowNew[i] = DBNull.Value;
										}
									}
									else
									{
										// Empty text is converted only for string columns; any
										// other column keeps DBNull. An empty byte[], written as
										// "", therefore comes back as DBNull.
										if (!string.IsNullOrEmpty(nodeRow.ChildNodes[i].InnerText) || table.Columns[i].DataType == typeof(string))
										{
											rowNew[i] = GetValueFromString(nodeRow.ChildNodes[i].InnerText, table.Columns[i].DataType);
										}
									}
								}
								// 16 is DataRowState.Modified; rows stored as Added (4) or
								// Unchanged (2) take the other path.
								if (Convert.ToInt32(nodeRow.Attributes[AttrNameState].Value) == (int)DataRowState.Modified)									
								{
									modifyRows.Add(rowNew); 
								}
							}
						}
						// AcceptChanges first makes every row Unchanged, because SetModified and
						// SetAdded throw InvalidOperationException on a row in any other state.
						// After the loop, rows stored as Modified are Modified and every other row
						// is Added, including rows stored as Unchanged.
						table.AcceptChanges(); 
						foreach (DataRow rowModify in table.Rows)
						{
							if (modifyRows.Contains(rowModify))
							{
								rowModify.SetModified();
							}
							else
							{
								rowModify.SetAdded();
							}
						}
					}
				}
			}
			return table;
		}

		/// <summary>
		/// Convert.ToByte throws on a part that is not a number or lies outside 0 to 255. An empty
		/// string gives an empty array.
		/// </summary>
		private static byte[] GetByteArrayfromString(string byteString)
		{
			List<byte> byteList = new List<byte>();  
			string[] byteArray = byteString.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);

			if (byteArray != null && byteArray.Length > 0)
			{
				foreach (string byteOne in byteArray)
				{
					byteList.Add(Convert.ToByte(byteOne)); 
				}
			}
			return byteList.ToArray(); 
		}

		#region compress xml string by 7zip

		/// <summary>
		/// Steps: UTF-8 bytes, then LZMA compression, then base64. ASCII text gives the same bytes
		/// as ASCII encoding did.
		/// </summary>
		public static string ToCompressStringXml(string str)
		{
			string resultString = str;

			// encode by utf-8
			MemoryStream stringStream = new MemoryStream();
			byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(str);
			stringStream.Write(strBytes, 0, strBytes.Length);
			// Write leaves the position at the end, and stream reads start at the current
			// position, so the stream is rewound before it is passed on.
			stringStream.Position = 0;

			// compress
			MemoryStream cStringStream = new MemoryStream();
			SevenZip.LzmaAlone.Encode(stringStream, cStringStream);

			// encode by base64string
			cStringStream.Position = 0;
			strBytes = new byte[cStringStream.Length];
			// The output stream was rewound, so reading its full Length from position 0 copies
			// every compressed byte out of the MemoryStream.
			cStringStream.Read(strBytes, 0, (int)cStringStream.Length); 
			resultString = System.Convert.ToBase64String(strBytes);
			return resultString;
		}


		/// <summary>
		/// Undoes ToCompressStringXml step by step: base64 decoding, LzmaAlone.Decode, then UTF-8.
		/// Text that is not valid base64 makes FromBase64String throw FormatException.
		/// </summary>
		public static string FromCompressStringXml(string str)
		{
			string resultString = str;

			// decode by base64string
			MemoryStream stringStream = new MemoryStream();
			byte[] cstrBytes = System.Convert.FromBase64String(str);
			stringStream.Write(cstrBytes, 0, cstrBytes.Length);
			stringStream.Position = 0;

			
			// uncompress
			MemoryStream cStringStream = new MemoryStream();
			SevenZip.LzmaAlone.Decode(stringStream, cStringStream);

			// decode by utf-8
			cStringStream.Position = 0; 
			cstrBytes = new byte[cStringStream.Length]; 
			cStringStream.Read(cstrBytes, 0, (int)cStringStream.Length); 
			resultString = System.Text.Encoding.UTF8.GetString(cstrBytes);	
			return resultString;
		}

		/// <summary>
		/// Takes base64 text, the form WriteToStream returns, instead of plain text. It decodes the
		/// text to bytes, compresses those bytes and returns the compressed bytes as base64.
		/// </summary>
		public static string ToCompressString(string str)
		{
			string resultString = str;

			// decode by base64string
			MemoryStream stringStream = new MemoryStream();
			byte[] cstrBytes = System.Convert.FromBase64String(str);
			stringStream.Write(cstrBytes, 0, cstrBytes.Length);
			stringStream.Position = 0;

			// compress
			MemoryStream cStringStream = new MemoryStream();
			SevenZip.LzmaAlone.Encode(stringStream, cStringStream);

			// encode by base64string
			cStringStream.Position = 0;
			cstrBytes = new byte[cStringStream.Length];
			cStringStream.Read(cstrBytes, 0, (int)cStringStream.Length); 
			resultString = System.Convert.ToBase64String(cstrBytes);
			return resultString;
		}

		/// <summary>
		/// Undoes ToCompressString and returns the restored bytes as base64, which is the form
		/// ReadFromStream takes.
		/// </summary>
		public static string FromCompressString(string str)
		{
			string resultString = str;

			// decode by base64string
			MemoryStream stringStream = new MemoryStream();
			byte[] cstrBytes = System.Convert.FromBase64String(str);
			stringStream.Write(cstrBytes, 0, cstrBytes.Length);
			stringStream.Position = 0;

			// uncompress
			MemoryStream cStringStream = new MemoryStream();
			SevenZip.LzmaAlone.Decode(stringStream, cStringStream);

			// encode by base64string
			cStringStream.Position = 0; 
			cstrBytes = new byte[cStringStream.Length]; 
			cStringStream.Read(cstrBytes, 0, (int)cStringStream.Length); 
			resultString = System.Convert.ToBase64String(cstrBytes);
			return resultString;
		}

		#endregion
		
		#region 使用二进制流方式序列化对象

		/// <summary>
		/// 将对象序列化到二进制流，各个DataTable根据RowState序列化操作方式
		/// </summary>
		public static string WriteToStream(ICollection<object> dataList)
		{
			string strStreamResult = string.Empty;
			if (dataList != null)
			{
				// Stream layout: an Int32 count, then each item starting with its one-byte type
				// id.
				MemoryStream memStream = new MemoryStream();
				BinaryWriter binaryWriter = new BinaryWriter(memStream);
				// Only the four handled kinds are written, so only they are counted.
				int count = 0;
				foreach (object obj in dataList)
				{
					if (obj is DataSet || obj is DataTable || obj is IDictionary || obj is string)
					{
						count++;
					}
				}
				// ReadFromStream reads exactly this many items, so this count must equal the
				// number of items written below.
				binaryWriter.Write(count);
				foreach (object obj in dataList)
				{
					if (obj is DataSet)
					{
						DataSet ds = obj as DataSet;
						WriteToStreamDataSet(binaryWriter, ds);
					}
					else if (obj is DataTable)
					{
						DataTable table = obj as DataTable;
						WriteToStreamDataTable(binaryWriter, table);
					}
					else if (obj is IDictionary)
					{
						IDictionary dict = obj as IDictionary;
						if (dict != null)
						{
							WriteToStreamIDictionary(binaryWriter, dict);
						}
					}
					else if (obj is string)
					{
						// The id for string is 5. BinaryWriter.Write(string) adds a length prefix,
						// so an empty string costs one byte after the id.
						binaryWriter.Write(GetTypeID(typeof(string)));
						binaryWriter.Write(obj as string);
					}
				}
				// The bytes are copied out before the writer is closed, because closing a
				// BinaryWriter also closes memStream.
				memStream.Position = 0;

				byte[] bytes = new byte[memStream.Length];
				memStream.Read(bytes, 0, (int)memStream.Length);
				strStreamResult = Convert.ToBase64String(bytes);
				binaryWriter.Close();
				memStream.Close();
			}
			return strStreamResult; 
		}

		/// <summary>
		/// Layout: id 14, the concrete type's id, then the entry count. The concrete id is 0 for
		/// types not in the table, such as Dictionary&lt;string, object&gt;. Each entry then holds
		/// a key string, a null flag and, if the value is not null, the value's own id-led
		/// encoding.
		/// </summary>
		private static void WriteToStreamIDictionary(BinaryWriter binaryWriter, System.Collections.IDictionary dict)
		{
			if (dict != null && binaryWriter != null)
			{
				binaryWriter.Write(GetTypeID(typeof(IDictionary)));
				binaryWriter.Write(GetTypeID(dict.GetType()));
				binaryWriter.Write(dict.Count);
				foreach (DictionaryEntry de in dict)
				{
					// Any key type is accepted here because the key is converted to string, as in
					// the XML writer.
					binaryWriter.Write(Convert.ToString(de.Key));
					// The flag is a one-byte bool; true means no value follows for this key.
					if (de.Value == null)
					{
						binaryWriter.Write(true);
					}
					else if (de.Value is IList && !(de.Value is byte[]))
					{
						// A list is matched by its interface, since a runtime type name is never
						// an interface's; byte[] stays a plain value.
						binaryWriter.Write(false);
						WriteToStreamIList(binaryWriter, de.Value as IList);
					}
					else
					{
						binaryWriter.Write(false);
						Type type = de.Value.GetType(); 
						// As in the XML writer, only exact DataTable, DataSet and StringDictionary
						// values are nested. Their writers put their own id first, so no id is
						// written here for them.
						switch (type.ToString())
						{
							case "System.Data.DataTable":
								WriteToStreamDataTable(binaryWriter, de.Value as DataTable);
								break;
							case "System.Data.DataSet":
								WriteToStreamDataSet(binaryWriter, de.Value as DataSet); 
								break;
							case "System.Collections.Specialized.StringDictionary":
								WriteToStreamStringDictionary(binaryWriter, de.Value as StringDictionary);
								break;
							default:
								// A scalar gets its id here and then its raw value, so an Int32 of
								// 42 becomes byte 3 followed by four little-endian bytes.
								binaryWriter.Write(GetTypeID(type));
								WriteToStreamValue(binaryWriter, de.Value, type);
								break;
						}
					}
				}
			}
		}
		/// <summary>
		/// After id 17 come the count and then, for each key, the lower-cased key, a null flag and,
		/// if the flag is false, the value string.
		/// </summary>
		private static void WriteToStreamStringDictionary(BinaryWriter binaryWriter, StringDictionary dict)
		{
			if (binaryWriter != null && dict != null)
			{
				binaryWriter.Write(GetTypeID(typeof(StringDictionary))); 
				binaryWriter.Write(dict.Count);
				foreach (string key in dict.Keys)
				{
					binaryWriter.Write(key);
					if (dict[key] == null)
					{
						binaryWriter.Write(true);
					}
					else
					{
						binaryWriter.Write(false);
						binaryWriter.Write(dict[key]);
					}
				}
			}
		}

		/// <summary>
		/// Writes id 13, the concrete list type's id (15 for ArrayList) and the element count, then
		/// each element as its own id followed by its value.
		/// </summary>
		private static void WriteToStreamIList(BinaryWriter binaryWriter, IList list)
		{
			if (binaryWriter != null && list != null)
			{
				binaryWriter.Write(GetTypeID(typeof(IList)));
				binaryWriter.Write(GetTypeID(list.GetType()));
				binaryWriter.Write(list.Count);
				foreach (object obj in list)
				{
					binaryWriter.Write(GetTypeID(obj.GetType()));
					WriteToStreamValue(binaryWriter, obj, obj.GetType());
				}
			}
		}
		/// <summary>
		/// Writes id 12, the DataSetName and the table count, then each table through
		/// WriteToStreamDataTable, which starts with its own id 11.
		/// </summary>
		private static void WriteToStreamDataSet(BinaryWriter binaryWriter, DataSet dataSet)
		{
			if (binaryWriter != null && dataSet != null)
			{
				binaryWriter.Write(GetTypeID(typeof(DataSet)));
				binaryWriter.Write(dataSet.DataSetName);
				binaryWriter.Write(dataSet.Tables.Count);
				foreach (DataTable table in dataSet.Tables)
				{
					WriteToStreamDataTable(binaryWriter, table); 
				}
			}
		}

		/// <summary>
		/// Writes the DataTable id, the name, the column count, then each column's name and type
		/// id, then the row count. Each row is a state byte, a null bitmap and then the values of
		/// the non-null columns only, in column order. A column of a type with no id is written as
		/// a string column holding its values' text.
		/// </summary>
		private static void WriteToStreamDataTable(BinaryWriter binaryWriter, DataTable table)
		{
			if (binaryWriter != null && table != null)
			{
				binaryWriter.Write(GetTypeID(typeof(DataTable))); 
				binaryWriter.Write(table.TableName);
				binaryWriter.Write(table.Columns.Count);
				// The type each column is written as, by ordinal.
				Type[] types = new Type[table.Columns.Count];
				foreach (DataColumn col in table.Columns)
				{
					// A column whose type has id 0, such as Guid, is declared as a string column
					// (id 5), and its values go through Convert.ToString below, so it reads back
					// as String.
					types[col.Ordinal] = GetTypeID(col.DataType) == 0 ? typeof(string) : col.DataType;
					binaryWriter.Write(col.ColumnName);
					binaryWriter.Write(GetTypeID(types[col.Ordinal]));
				}

				// Deleted and detached rows are left out, as in the XML form; the count is of the rows written.
				List<DataRow> rows = new List<DataRow>();
				foreach (DataRow row in table.Rows)
				{
					if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
					{
						rows.Add(row);
					}
				}
				binaryWriter.Write(rows.Count);
				foreach (DataRow row in rows)
				{
					// The state byte is the DataRowState value, for example 4 for Added and 16 for
					// Modified; every value of the enum fits in a byte.
					byte state = (byte)row.RowState;
					binaryWriter.Write(state);

					// write null flag
					byte[] nullFlags = new byte[table.Columns.Count / 8 + (table.Columns.Count % 8 == 0 ? 0 : 1)];
					for (int i = 0; i < table.Columns.Count; i++)
					{
						DataColumn col = table.Columns[i];
						if (row[col.ColumnName] == null || row[col.ColumnName] == DBNull.Value)
						{
							int j = i / 8;
							int k = i % 8;
							nullFlags[j] = (byte)(nullFlags[j] | (1 << k)); 
						}
					}
					// Write(byte[]) writes no length; the reader works the length out again from
					// the column count.
					binaryWriter.Write(nullFlags);

					// Values follow in column order for non-null columns only, which is the order
					// ReadFromStreamDataTable reads them back.
					foreach (DataColumn col in table.Columns)
					{
						if (row[col.ColumnName] != null && row[col.ColumnName] != DBNull.Value)
						{
							Type type = types[col.Ordinal];
							WriteToStreamValue(binaryWriter, type == col.DataType ? row[col.ColumnName] : Convert.ToString(row[col.ColumnName]), type);
						}
					}
				}
			}
		}

		/// <summary>
		/// Each case casts the boxed value to exactly that type, so the value's runtime type must
		/// match type. DateTime is written as its Int64 ticks and byte[] as an Int32 length
		/// followed by the bytes. A type with no case writes nothing.
		/// </summary>
		private static void WriteToStreamValue(BinaryWriter binaryWriter, object value, Type type)
		{
			switch (type.ToString())
			{
				case "System.Byte":
					binaryWriter.Write((byte)value);
					break;
				case "System.Int16":
					binaryWriter.Write((Int16)value);
					break;
				case "System.Int32":
					binaryWriter.Write((Int32)value);
					break;
				case "System.Int64":
					binaryWriter.Write((Int64)value);
					break;
				case "System.String":
					binaryWriter.Write((string)value);
					break;
				case "System.Double":
					binaryWriter.Write((double)value);
					break;
				case "System.Decimal":
					binaryWriter.Write((decimal)value);
					break;
				case "System.Boolean":
					binaryWriter.Write((bool)value);
					break;
				case "System.DateTime":
					binaryWriter.Write(((DateTime)value).Ticks);
					break;
				case "System.Byte[]":
					byte[] bytes = (byte[])value;
					binaryWriter.Write(bytes.Length);
					binaryWriter.Write(bytes);
					break;
			}
		}

		/// <summary>
		/// Maps a one-byte id back to a type. For ids 1 to 17 it must stay the inverse of
		/// GetTypeID, because these numbers are written into the streams. Any other id gives null.
		/// </summary>
		private static Type GetType(byte typeID)
		{
			Type type = null; 
			switch (typeID)
			{
					// primit type
				case 1:
					type = typeof(Byte);
					break;
				case 2:
					type = typeof(Int16);
					break;
				case 3:
					type = typeof(Int32);
					break;
				case 4:
					type = typeof(Int64);
					break;
				case 5:
					type = typeof(string);
					break;
				case 6:
					type = typeof(Double);
					break;
				case 7:
					type = typeof(decimal);
					break;
				case 8:
					type = typeof(bool);
					break;
				case 9:
					type = typeof(DateTime);
					break;
				case 10:
					type = typeof(byte[]);
					break;
					// Custom Type Basic
				case 11:
					type = typeof(System.Data.DataTable);
					break;
				case 12:
					type = typeof(System.Data.DataSet);
					break;
				case 13:
					type = typeof(System.Collections.IList);
					break;
				case 14:
					type = typeof(System.Collections.IDictionary);
					break;
				case 15:
					type = typeof(System.Collections.ArrayList);
					break;
				case 16:
					type = typeof(System.Collections.Hashtable);
					break;
				case 17:
					type = typeof(System.Collections.Specialized.StringDictionary);
					break;
				default:
					type = null;
					break;
			}
			return type;
		}

		/// <summary>
		/// Matches on the type's full name, so only these exact types get an id and every other
		/// type gives 0. Ids 13 and 14 are reached only through typeof(IList) and
		/// typeof(IDictionary).
		/// </summary>
		private static byte GetTypeID(Type type)
		{
			byte typeID = 0;
			switch (type.ToString())
			{
				// primit type
				case "System.Byte":
					typeID = 1;
					break;
				case "System.Int16":
					typeID = 2;
					break;
				case "System.Int32":
					typeID = 3;
					break;
				case "System.Int64":
					typeID = 4;
					break;
				case "System.String":
					typeID = 5;
					break;
				case "System.Double":
					typeID = 6;
					break;
				case "System.Decimal":
					typeID = 7;
					break;
				case "System.Boolean":
					typeID = 8;
					break;
				case "System.DateTime":
					typeID = 9;
					break;
				case "System.Byte[]":
					typeID = 10;
					break;
					// Custom Type Basic
				case "System.Data.DataTable":
					typeID = 11;
					break;
				case "System.Data.DataSet":
					typeID = 12;
					break;
				case "System.Collections.IList":
					typeID = 13;
					break;
				case "System.Collections.IDictionary":
					typeID = 14;
					break;
					// .net framework implement type
				case "System.Collections.ArrayList":
					typeID = 15;
					break;
				case "System.Collections.Hashtable":
					typeID = 16;
					break;
				case "System.Collections.Specialized.StringDictionary":
					typeID = 17;
					break;
				default:
					typeID = 0;
					break;
			}
			return typeID;
		}

		/// <summary>
		///  从二进制数据流中还原DataSet
		/// </summary>
		public static List<object> ReadFromStream(string stringStream)
		{
			List<object> dataList = new List<object>(); 
			MemoryStream memStream = new MemoryStream();
			// Text that is not base64 makes this throw FormatException.
			Byte[] bytes = System.Convert.FromBase64String(stringStream); 
			memStream.Write(bytes, 0, bytes.Length);
			memStream.Position = 0;
			BinaryReader binaryReader = new BinaryReader(memStream);

			// The leading Int32 is the item count WriteToStream wrote; each item's first byte then
			// picks which reader takes over.
			int count = binaryReader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				byte typeID = binaryReader.ReadByte();
				if (typeID == GetTypeID(typeof(System.Data.DataSet)))
				{
					DataSet dataSet = ReadFromStreamDataSet(binaryReader);
					if (dataSet != null)
					{
						dataList.Add(dataSet);
					}
				}
				else if (typeID == GetTypeID(typeof(System.Data.DataTable)))
				{
					DataTable dataTable = ReadFromStreamDataTable(binaryReader);
					if (dataTable != null)
					{
						dataList.Add(dataTable);
					}
				}
				else if (typeID == GetTypeID(typeof(System.Collections.IDictionary)))
				{
					IDictionary dict = ReadFromStreamIDictionary(binaryReader);
					if (dict != null)
					{
						dataList.Add(dict);
					}
				}
				else if (typeID == GetTypeID(typeof(string)))
				{
					string strResult = (string)ReadFromStreamValue(binaryReader, typeof(string));
					// An empty string is read but not added, so a list that held "" comes back one
					// item shorter.
					if (!string.IsNullOrEmpty(strResult))
					{
						dataList.Add(strResult);
					}
				}
			}
			return dataList;
		}

		/// <summary>
		/// Called after id 14 has been read. The concrete type id goes into typeIDDict only to move
		/// past it, and the result is always a Hashtable. Assigning through the indexer lets a
		/// later entry with the same key text replace an earlier one instead of throwing.
		/// </summary>
		private static IDictionary ReadFromStreamIDictionary(BinaryReader binaryReader)
		{
			IDictionary dict = new Hashtable();
			byte typeIDDict = binaryReader.ReadByte();
			int count = binaryReader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string key = binaryReader.ReadString();
				bool bIsNull = binaryReader.ReadBoolean(); 
				object value = null;
				if (!bIsNull)
				{
					// For nested kinds, this is the id their writer put first, so each nested
					// reader starts right after it.
					Type type = GetType(binaryReader.ReadByte());
					switch (type.ToString())
					{
						case "System.Data.DataTable":
							value = ReadFromStreamDataTable(binaryReader);
							break;
						case "System.Data.DataSet":
							value = ReadFromStreamDataSet(binaryReader); 
							break;
						case "System.Collections.IList":
							value = ReadFromStreamIList(binaryReader);
							break;
						case "System.Collections.Specialized.StringDictionary":
							value = ReadFromStreamStringDictionary(binaryReader);
							break;
						default:
							value = ReadFromStreamValue(binaryReader, type);
							break;
					}
				}
				dict[key] = value;
			}
			return dict;
		}
		/// <summary>
		/// Called after id 13 has been read. Consumes the concrete list id, then reads count
		/// elements, each led by its id. Elements that read as null are not added, so the result
		/// can be shorter than count.
		/// </summary>
		private static IList ReadFromStreamIList(BinaryReader binaryReader)
		{
			IList list = new ArrayList();
			byte typeIDList = binaryReader.ReadByte();
			int count = binaryReader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				Type type = GetType(binaryReader.ReadByte());
				object value = ReadFromStreamValue(binaryReader, type);
				if (value != null)
				{
					list.Add(value);
				}
			}
			return list;
		}

		/// <summary>
		/// Called after id 12 has been read. Each table is preceded by the id 11 that
		/// WriteToStreamDataTable writes, and that id is read and dropped before the table is read.
		/// </summary>
		private static DataSet ReadFromStreamDataSet(BinaryReader binaryReader)
		{
			DataSet dataSet = new DataSet();
			if (binaryReader != null)
			{
				dataSet.DataSetName = binaryReader.ReadString();
				int countTable = binaryReader.ReadInt32();
				for (int i = 0; i < countTable; i++)
				{
					byte typeIDTable = binaryReader.ReadByte(); 
					DataTable table = ReadFromStreamDataTable(binaryReader);
					if (table != null)
					{
						dataSet.Tables.Add(table); 
					}
				}
			}
			return dataSet; 
		}

		/// <summary>
		/// Called after id 11 has been read, and reads fields in the exact order
		/// WriteToStreamDataTable wrote them. States are restored as in the XML reader: Modified
		/// rows stay Modified and all other rows become Added.
		/// </summary>
		private static DataTable ReadFromStreamDataTable(BinaryReader binaryReader)
		{
			DataTable table = new DataTable();
			if (binaryReader != null)
			{
				table.TableName = binaryReader.ReadString();
				int countCol = binaryReader.ReadInt32();
				for (int i = 0; i < countCol; i++)
				{
					// must read in queue
					string colName = binaryReader.ReadString();
					Type type = GetType(binaryReader.ReadByte());
					// The writer never emits id 0 for a column, since such columns are declared as
					// string, so GetType returns a real type here.
					table.Columns.Add(new DataColumn(colName, type)); 
				}

				int countRow = binaryReader.ReadInt32(); 
				List<DataRow> modifyRows = new List<DataRow>(); 
				for(int i = 0; i < countRow; i++)
				{
					byte state = binaryReader.ReadByte(); 					 
					DataRow row = table.Rows.Add(table.NewRow().ItemArray);

					// read null flag
					byte[] nullFlags = binaryReader.ReadBytes(countCol / 8 + (countCol %8 == 0 ? 0 : 1)); 
					for (int j = 0; j < countCol; j++)
					{
						int n =  j / 8;
						int m = j % 8;
						// If bit j % 8 of byte j / 8 is set, the cell is null and the stream holds
						// no value for it.
						bool bIsNull = (nullFlags[n] & (1 << m)) > 0;
						if (bIsNull)
						{
							row[table.Columns[j]] = DBNull.Value; 
						}
						else
						{
							// The value is read with the column's declared type, which is the type
							// the writer used for that column.
							row[table.Columns[j]] = ReadFromStreamValue(binaryReader, table.Columns[j].DataType);
						}
					}
					if (state == (int)DataRowState.Modified)
					{
						modifyRows.Add(row); 
					}
				}
				// AcceptChanges must come first, because SetModified and SetAdded only work on
				// Unchanged rows.
				table.AcceptChanges();
				foreach (DataRow rowModify in table.Rows)
				{
					if (modifyRows.Contains(rowModify))
					{
						rowModify.SetModified();
					}
					else
					{
						rowModify.SetAdded();
					}
				}
			}
			return table;
		}

		/// <summary>
		/// Mirrors WriteToStreamValue case by case. A null type, or a type with no case, reads
		/// nothing and returns null. DateTime values built from ticks have
		/// DateTimeKind.Unspecified.
		/// </summary>
		private static object ReadFromStreamValue(BinaryReader binaryReader, Type type)
		{
			object value = null; 
			if (type != null && binaryReader != null)
			{
				switch (type.ToString())
				{
					case "System.Byte":
						value = binaryReader.ReadByte();
						break;
					case "System.Int16":
						value = binaryReader.ReadInt16();
						break;
					case "System.Int32":
						value = binaryReader.ReadInt32();
						break;
					case "System.Int64":
						value = binaryReader.ReadInt64();
						break;
					case "System.String":
						value = binaryReader.ReadString();
						break;
					case "System.Double":
						value = binaryReader.ReadDouble();
						break;
					case "System.Decimal":
						value = binaryReader.ReadDecimal();
						break;
					case "System.Boolean":
						value = binaryReader.ReadBoolean();
						break;
					case "System.DateTime":
						value = new DateTime(binaryReader.ReadInt64());
						break;
					case "System.Byte[]":
						int count = binaryReader.ReadInt32();
						// A length that is negative or larger than the bytes left in the stream is
						// refused with EndOfStreamException before ReadBytes is called.
						if (count < 0 || count > binaryReader.BaseStream.Length - binaryReader.BaseStream.Position)
						{
							throw new EndOfStreamException();
						}
						value = binaryReader.ReadBytes(count);
						break;
				}
			}
			return value; 
		}

		/// <summary>
		/// Called after id 17 has been read. For a repeated key, compared without case, the first
		/// value is kept, and null values are restored from the flag.
		/// </summary>
		private static StringDictionary ReadFromStreamStringDictionary(BinaryReader binaryReader)
		{
			StringDictionary dict = new StringDictionary();
			if (binaryReader != null)
			{
				int count = binaryReader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string key = binaryReader.ReadString();
					bool bIsNull = binaryReader.ReadBoolean(); 
					string value = string.Empty;
					if (bIsNull)
					{
						value = null;
					}
					else
					{
						value = binaryReader.ReadString(); 
					}
					if (!dict.ContainsKey(key))
					{
						dict.Add(key, value); 
					}
				}
			}
			return dict;
		}

		#endregion
		#region other

		/// <summary>
		/// Checks every entry of info, comparing names with the case-sensitive ==, and stops at the
		/// first match. This lets a caller test for an optional entry before calling a getter such
		/// as GetValue, which throws SerializationException when the name is missing.
		/// </summary>
		public static bool ContainsSetting(SerializationInfo info, string settingName)
		{
			bool bContained = false;
			SerializationInfoEnumerator enumerator = info.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.Name == settingName)
				{
					bContained = true;
					break;
				}
			}
			return bContained;
		}
		#endregion


	}
}
