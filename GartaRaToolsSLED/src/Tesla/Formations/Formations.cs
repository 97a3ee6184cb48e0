/*
 * Loads formation definitions once from an XML file in the Tesla directory and keeps them as a
 * cached list. Each formation has a description and a list of 3D positions read from its Position
 * children. FormationEditor offers the descriptions as choices in a property editor, and other
 * code refers to a formation by its index in this same list.
 */
using System;
using System.Xml;
using Belief.Math3D;

using GartaRa.Common.Utils;
using GartaRa.Common.TypeEditors;

namespace GartaRa.Tools.SLED.Tesla.Formations
{
	#region Formation class

	/// <summary>
	/// Summary description for Formations.
	/// </summary>
	public class Formation
	{
		private string m_sDescription;
		private Vector3DCollection m_Positions = new Vector3DCollection();

		public Formation()
		{}

		public string Description
		{
			get {return(m_sDescription);}
			set {m_sDescription = value;}
		}

		public Vector3DCollection Positions
		{
			get {return(m_Positions);}
		}

		public void Unserialize(XmlNode kParent)
		{
			// Reads the Description child text, then adds one vector per Position child in
			// document order.
			Description = XmlHelper.GetTextValue(kParent, "Description");

			XmlNodeList nodeList = kParent.SelectNodes("Position");
			foreach (XmlNode node in nodeList)
			{
				Vector3D v = Vector3D.CreateVector3D(0,0,0);
				v.Unserialize(node);
				this.Positions.Add(v); 
			}

		}
	}

	#endregion

	#region FormationCollection class

	public class FormationCollection : System.Collections.CollectionBase
	{

		public Formation this[int index]
		{
			get{return ((Formation)this.List[index]);}
			set{this.List[index]=value;}
		}

		/// <summary>
		/// Returns the first formation whose description matches exactly, or null. As a result,
		/// IndexOf(string) gives -1 for an unknown name.
		/// </summary>
		public Formation this[string name]
		{
			get{
				foreach (Formation f in this.List)
					if (f.Description.Equals(name))
						return f;

				return null;
			}

		}

		public int IndexOf(Formation f)
		{
			return this.List.IndexOf(f);
		}
		public int IndexOf(string name)
		{
			return IndexOf(this[name]);
		}

		public int Add(Formation value)
		{
			return(this.List.Add(value));
		}

	}
	#endregion

	#region FormationEditor class

	public class FormationEditor: EnumEditorBase, ITypeEditor 
	{
		public FormationEditor()
		{}

		protected override void PopulateEnumOptions()
		{
			FormationCollection formations = FormationUtils.GetAvailableFormations();

			foreach (Formation f in formations)
				this.EditControl.Items.Add(f.Description);
		}

		protected override void PopulateControlValues()
		{
			// The property value is the description string, matching the items listed above.
			EditControl.SelectedItem = EditProperty.Value;
		}

		protected override void ExtractControlValues()
		{
			EditProperty.Value = EditControl.SelectedItem;
		}
	}

	#endregion

	/// <summary>
	/// Utility functions for managing formations.
	/// </summary>
	public class FormationUtils
	{
		private static string m_sFormationFilename = "Formations.xml";
		public static string FormationFilename 
		{
			get {return(m_sFormationFilename);}
		}

		private static FormationCollection m_AvailableFormations = null;

		private FormationUtils()
		{}

		/// <summary>
		/// Parses the file on the first call and returns the same collection on every later call,
		/// so edits to the file are not picked up within the same process.
		/// </summary>
		public static FormationCollection GetAvailableFormations()
		{
			if (m_AvailableFormations == null)
			{
				m_AvailableFormations = new FormationCollection();

				XmlDocument file = new XmlDocument();
				// With no resolver, the loader does not fetch external resources such as DTDs.
				file.XmlResolver = null;
				// The path is built by plain concatenation, so TeslaDir must end with a path
				// separator.
				file.Load(App.TeslaDir + FormationFilename);
				XmlNode kParent = file.DocumentElement;

				XmlNodeList nodeList = kParent.SelectNodes("Formation");
				foreach (XmlNode node in nodeList)
				{
					Formation f = new Formation();
					f.Unserialize(node);
					m_AvailableFormations.Add(f); 
				}

			}

			return m_AvailableFormations;
		}

	}
}
