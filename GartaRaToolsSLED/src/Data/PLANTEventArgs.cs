/*
 * Event data carrying the one PLANTObject an event concerns, fixed at construction.
 */
namespace GartaRa.Tools.SLED.Data
{
	public class PLANTEventArgs
	{
		PLANTObject		m_kPLANTObject;

		public PLANTEventArgs(PLANTObject kObj)
		{
			m_kPLANTObject = kObj;
		}

		public PLANTObject PLANTObject
		{
			get
			{
				return m_kPLANTObject;
			}
		}
	}
}
