/*
 * Event arguments that carry a list of objects, which starts out empty.
 */
using System;
using System.Collections;

namespace GartaRa.Tools.SLED.Data
{
	public class ObjectEventArgs : EventArgs
	{
		/// <summary>
		/// The field is public, so senders fill it and handlers read it directly.
		/// </summary>
		public ArrayList m_kObjects;
		public ObjectEventArgs()
		{
			m_kObjects = new ArrayList();
		}
	}
}
