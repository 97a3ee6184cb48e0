/*
 * Holds a container of objects plus a reference to another TerrainObjectFile marked as the current
 * edit file. Only setting that reference calls UpdateRemote.
 */
using System;
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
	[Serializable]
	public class TerrainObjectFile : GenericPropertyHolder
	{
		public TerrainObjectFile()
		{
		}

		GenericPropertyContainer m_kObjects;
		[EditPropertyAttribute(RemoteName="Objects")]
		public GenericPropertyContainer Objects
		{
			get { return m_kObjects; }
			set { m_kObjects = value; }
		}

		TerrainObjectFile m_kCurrentEditFile;
		[EditPropertyAttribute(RemoteName="CurrentEditFile")]
		public TerrainObjectFile CurrentEditFile
		{
			get { return m_kCurrentEditFile; }
			set { m_kCurrentEditFile = value; UpdateRemote();}
		}
	}
}
