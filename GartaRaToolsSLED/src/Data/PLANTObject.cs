/*
 * Base for plant data: a name whose changes raise NameChanged before calling UpdateRemote, a
 * parent link and the owning plant. Fixup copies the owner from the parent. An object therefore
 * gets its plant only when it is fixed up after its parent already has one.
 */
using System;
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTObject : GenericPropertyContained
	{
		public event EventHandler NameChanged;

		string m_sName;
        PLANTPlant m_kOwner;
        PLANTObject m_kParent;
		
		public PLANTObject()
		{
			m_sName = "";
		}

		[EditProperty( RemoteName="Name" )]
		public string Name
		{
			get
			{
				return m_sName;
			}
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

		public PLANTPlant Owner
		{
			get
			{
				return m_kOwner;
			}
			set
			{
				m_kOwner = value;
			}
		}

        public PLANTObject Parent
        {
            get
            {
                return m_kParent;
            }
            set
            {
                m_kParent = value;
            }
        }

		public virtual void Fixup()
		{
			if( Parent != null )
			{
				Owner = Parent.Owner;
			}
		}

		/// <summary>
		/// The base test is identity only; PLANTNode extends it to search its components.
		/// </summary>
		public virtual bool Contains( PLANTObject o )
		{
			bool bContained = false;

			if( o == this )
			{
				bContained =  true;
			}
		
			return bContained;
		}
	}
}
