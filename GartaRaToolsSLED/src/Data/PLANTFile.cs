/*
 * Holds a container of plant objects and a reference to another file being edited. The constructor
 * sets neither field.
 */
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTFile : GenericPropertyHolder
	{
		#region Instance Members
		PLANTFile						m_kCurrentEditFile;
		GenericPropertyContainer		m_kObjects;
		#endregion

		#region Public Methods
		public PLANTFile()
		{
		}
		#endregion

		#region Properties

		[ EditProperty( RemoteName = "CurrentEditFile" ) ]
		public PLANTFile CurrentEditFile
		{
			get
			{
				return m_kCurrentEditFile;
			}
			set
			{
				m_kCurrentEditFile = value;
				UpdateRemote();
			}
		}

		[ EditProperty( RemoteName = "Objects" ) ]
		public GenericPropertyContainer Objects
		{
			get
			{
				return m_kObjects;
			}
			set
			{
				m_kObjects = value;
			}
		}
		#endregion

		#region Importing
		/// <summary>
		/// Returns the first PLANTPlant in container order, or null when there is none. Each child
		/// is cast to PLANTObject by the foreach, so any other type throws.
		/// </summary>
		public PLANTPlant ExtractPlant()
		{
			foreach( PLANTObject t in Objects.Children )
			{
				if( t is PLANTPlant )
				{
					return (PLANTPlant)t;
				}
			}
			return null;
		}
		#endregion
	}
}
