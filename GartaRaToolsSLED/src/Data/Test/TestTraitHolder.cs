/*
 * ITraitHolder used by tests. Traits is a public list, and "IsObject" is always reported both by
 * GetTraits and by HasTrait. Setting Name raises NameChanged with the old name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using GartaRa.Common;

namespace GartaRa.Tools.SLED.Data.Test
{
	public class TestTraitHolder : ITraitHolder
	{
		public ArrayList Traits = new ArrayList();

		private string m_sName;

		public TestTraitHolder( string name )
		{
			m_sName = name;
		}

		#region ITraitHolder Members
		public IEnumerable GetTraits()
		{
			// Appends to a clone so Traits itself never gains "IsObject"; if Traits already holds
			// it, the result lists it twice.
			ArrayList traitList = ( ArrayList )Traits.Clone();
			traitList.Add( "IsObject" );
			return traitList;
		}
		#endregion

		#region ITraitHolder Members


		public bool HasTrait( string TraitName )
		{
			if ( TraitName == "IsObject" )
			{
				return true;
			}
			return Traits.Contains( TraitName );
		}

		#endregion

		#region INameable Members

		public event NameChangeEventHandler NameChanged;

		public string Name
		{
			get
			{
				return m_sName;
			}
			set
			{
				// NameChanged fires on every set, even when the new name equals the old one.
				string oldName = m_sName;
				m_sName = value;
				if( NameChanged != null )
				{
					NameChanged( this, new NameChangeEventArgs( this, oldName ) );
				}
			}
		}

		#endregion

		
	}
}
