/*
 * Base for named habitat objects. ToString shows the name, and every Name assignment raises
 * NameChanged, even when the value is unchanged. Name and IsSaved push to the remote whenever they
 * are set. Fixup is an empty hook that subclasses override.
 */
using System;
using GartaRa.Common.Controls;


using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public abstract class HabitatObject : SLEDPropertyHolder
	{
		public event EventHandler NameChanged;

		private string m_sName;
		[EditProperty(RemoteName="Name" )]
		public string Name
		{
			get { return m_sName; }
			set 
			{
				m_sName = value;

				if( NameChanged != null )
				{
					NameChanged( this, new EventArgs() );
				}

				UpdateRemote();
			}
		}

		private bool m_bIsSaved = true;
		[EditProperty(RemoteName="IsSaved" )]
		public bool IsSaved
		{
			get { return m_bIsSaved; }
			set { m_bIsSaved = value; UpdateRemote(); }
		}

		public HabitatObject() : base() 
		{
			m_sName = String.Empty;
		}

		public override string ToString()
		{
			return m_sName;
		}

		public virtual void Fixup()
		{
		}
	}
}
