/*
 * Holds an object identifier, an index, a count, merge info and a data payload. The constructor
 * gives each instance a new PacketIdentifier. Both identifiers are read-only through the
 * properties, while the other four values can be reassigned.
 */
using System;
using DataExchange.Interfaces;

namespace DataExchange.Types
{
	[Serializable]
	public class Packet : IPacket
	{
		#region Declarations

		protected Guid m_ObjectIdentifier;
		protected Guid m_PacketIdentifier;
		protected int m_Index;
		protected int m_Count;
		protected string m_MergeInfo;
		protected object m_Data;

		#endregion

		#region Constructors

		public Packet(Guid objectIdentifier, int index, int count, string mergeInfo, object data)
		{
			m_ObjectIdentifier = objectIdentifier;
			// A new Guid is made on every construction, so two packets built from identical
			// arguments still differ by PacketIdentifier.
			m_PacketIdentifier = Guid.NewGuid();
			m_Index = index;
			m_Count = count;
			m_MergeInfo = mergeInfo;
			m_Data = data;
		}		

		#endregion

		#region IPacket Members

		public virtual Guid ObjectIdentifier
		{
			get { return m_ObjectIdentifier; }
		}

		public virtual Guid PacketIdentifier
		{
			get { return m_PacketIdentifier; }
		}

		public virtual int Index
		{
			get { return m_Index; }
			set { m_Index = value; }
		}

		public virtual int Count
		{
			get { return m_Count; }
			set { m_Count = value; }
		}		

		public virtual string MergeInfo
		{
			get { return m_MergeInfo; }
			set { m_MergeInfo = value; }
		}

		public virtual object Data
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		#endregion
	}
}
