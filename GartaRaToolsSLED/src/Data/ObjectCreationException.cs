/*
 * Exception that records an object's name and the type name given for it. The constructor stores
 * both values, and two settable properties expose them to a handler.
 */
using System;

namespace GartaRa.Tools.SLED.Data
{
	public class ObjectCreationException : Exception
	{
		private string		m_sBadTypeName;
		private string		m_sObjectName;

		/// <summary>
		/// Constructor
		/// </summary>
		public ObjectCreationException(string sObjectName, string sBadTypeName)
		{
			m_sObjectName = sObjectName;
			m_sBadTypeName = sBadTypeName;
		}

		public string BadTypeName
		{
			get { return m_sBadTypeName; }
			set { m_sBadTypeName = value; }
		}

		public string ObjectName
		{
			get { return m_sObjectName; }
			set { m_sObjectName = value; }
		}

	}
}
