/*
 * Holds per-player settings for a two-player mission and moves them to and from XML. MissionHeader
 * owns two PlayerPermissions and two PlayerRole objects, created in its constructor. It writes
 * them as two Player children under a PlayerPermissions element and two Role children under a
 * PlayerRoles element, index 0 first. Unserialize reads them back by position, so the first Player
 * or Role node fills index 0 and the second fills index 1. Each nested class writes its own values
 * into the element it is handed, and FixupRefs is passed on to both permission sets after loading.
 */
using System.Xml;
using System.Windows.Forms;

using GartaRa.Common.Collections;
using GartaRa.Common.Asset;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Schema;



namespace GartaRa.Tools.SLED
{
	public class MissionHeader : ISLEDSerializable
	{
		/// <summary>
		/// Which planes and which primary and alternate weapons a player may pick, and their
		/// defaults; planes are held as schema ObjectType references, weapons as plain strings.
		/// </summary>
		public class PlayerPermissions
		{
			/// <summary>
			/// Copies every setting from another instance. The three lists are cleared and refilled
			/// element by element rather than swapped, so this object keeps its own collection
			/// instances while the ObjectType entries are shared with the source.
			/// </summary>
			public void AssignFrom(PlayerPermissions that)
			{
				AllowAllPlanes = that.AllowAllPlanes;
				AllowAllWeapons = that.AllowAllWeapons;
				AllowAllAlternateWeapons = that.AllowAllAlternateWeapons;
				AllowedPlanes.Clear();
				AllowedWeapons.Clear();
				AlternateAllowedWeapons.Clear();
				foreach (ObjectType p in that.AllowedPlanes) 
				{
					AllowedPlanes.Add(p);

				}
				foreach (string s1 in that.AllowedWeapons)
				{
					AllowedWeapons.Add(s1);

				}
				foreach (string s2 in that.AlternateAllowedWeapons)
				{
					AlternateAllowedWeapons.Add(s2);
				}
				DefaultPlane = that.DefaultPlane;
				DefaultWeapon = that.DefaultWeapon;
				DefaultAlternateWeapon = that.DefaultAlternateWeapon;
				AllowNoWeapon = that.AllowNoWeapon;
				AllowNoAlternateWeapon = that.AllowNoAlternateWeapon;
			}


			/// <summary>
			/// Fields start permissive: every Allow flag is true, there is no default plane, and
			/// both default weapons are empty strings.
			/// </summary>
			private bool m_bAllowAllPlanes = true;
			private ObjectTypeCollection m_AllowedPlanes = new ObjectTypeCollection();
			private GartaRa.Common.Collections.StringCollection m_AllowedWeapons = new GartaRa.Common.Collections.StringCollection();
			private GartaRa.Common.Collections.StringCollection m_AlternateAllowedWeapons = new GartaRa.Common.Collections.StringCollection();
			private bool m_bAllowAllWeapons = true;
			private bool m_bAllowAllAlternateWeapons = true;
			private ObjectType m_kDefaultPlane = null;
			private string m_sDefaultWeapon = string.Empty; 
			private string m_sDefaultAlternateWeapon = string.Empty; 
			private bool m_bAllowNoWeapon = true;
			private bool m_bAllowNoAlternateWeapon = true;

			public bool AllowAllPlanes { get { return m_bAllowAllPlanes; } 
									   set { m_bAllowAllPlanes = value; } }
			/// <summary>
			/// The list properties have no setter, so callers change the collection they get back;
			/// this is why AssignFrom clears and refills instead of replacing.
			/// </summary>
			public ObjectTypeCollection AllowedPlanes { get { return m_AllowedPlanes; } }
			public ObjectType DefaultPlane { get { return m_kDefaultPlane; } 
									   set { m_kDefaultPlane = value; }}
			public GartaRa.Common.Collections.StringCollection AllowedWeapons { get { return m_AllowedWeapons; } }
			public GartaRa.Common.Collections.StringCollection AlternateAllowedWeapons { get { return m_AlternateAllowedWeapons; } }
			public  bool AllowAllWeapons { get { return m_bAllowAllWeapons; } set { m_bAllowAllWeapons = value; } }
			public bool AllowAllAlternateWeapons { get { return m_bAllowAllAlternateWeapons; } set { m_bAllowAllAlternateWeapons = value; } }
			public string DefaultWeapon { get { return m_sDefaultWeapon; } set { m_sDefaultWeapon = value; } }
			public string DefaultAlternateWeapon { get { return m_sDefaultAlternateWeapon; } set { m_sDefaultAlternateWeapon = value; } }
			public bool AllowNoWeapon { get { return m_bAllowNoWeapon; } 
				                        set { m_bAllowNoWeapon = value; } }
			public bool AllowNoAlternateWeapon { get { return m_bAllowNoAlternateWeapon; }
					                             set { m_bAllowNoAlternateWeapon = value; } }
					   
			/// <summary>
			/// Writes the settings as child values of kParent. Each list element is found or
			/// created, then emptied with RemoveAll so entries from an earlier save don't remain
			/// before the current ones are appended; RemoveAll also drops that element's
			/// attributes. Planes are written by Name, and both weapon lists use Weapon as their
			/// child name.
			/// </summary>
			public void Serialize(XmlNode kParent)
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.AllowAllPlanes, AllowAllPlanes);
				XmlHelper.SafeReplaceValue(kParent, DataLabel.AllowAllWeapons, AllowAllWeapons);
				XmlHelper.SafeReplaceValue(kParent, DataLabel.AllowAllAlternateWeapons, AllowAllAlternateWeapons);

				XmlElement kElement = XmlHelper.SafeCreateElement(kParent, DataLabel.AllowedPlanes);
				kElement.RemoveAll();
				foreach(ObjectType kType in AllowedPlanes)
				{
					XmlHelper.AppendElementWithText(kElement, DataLabel.Plane, kType.Name);
				}
				kElement = XmlHelper.SafeCreateElement(kParent, DataLabel.AllowedWeapons);
				kElement.RemoveAll();
				foreach (string kPath in AllowedWeapons)
				{
					XmlHelper.AppendElementWithText(kElement, DataLabel.Weapon, kPath);
				}

				kElement = XmlHelper.SafeCreateElement(kParent, DataLabel.AllowedAlternateWeapons);
				kElement.RemoveAll();
				foreach (string kPath in AlternateAllowedWeapons)
				{
					XmlHelper.AppendElementWithText(kElement, DataLabel.Weapon, kPath);
				}


				// A null default is written as an empty string, so the element is still written.
				XmlHelper.SafeReplaceValue(kParent, DataLabel.DefaultPlane, DefaultPlane != null ? DefaultPlane.Name : string.Empty);
				XmlHelper.SafeReplaceValue(kParent, DataLabel.DefaultWeapon, DefaultWeapon != null ? DefaultWeapon : string.Empty);
				XmlHelper.SafeReplaceValue(kParent, DataLabel.DefaultAlternateWeapon, DefaultAlternateWeapon != null ? DefaultAlternateWeapon : string.Empty);

				XmlHelper.SafeReplaceValue(kParent, DataLabel.AllowNoWeapon, AllowNoWeapon);
				XmlHelper.SafeReplaceValue(kParent, DataLabel.AllowNoAlternateWeapon, AllowNoAlternateWeapon);
			
			}

			/// <summary>
			/// Reads settings from kParent. The three AllowAll flags fall back to their current
			/// values when absent, while AllowNoWeapon and AllowNoAlternateWeapon fall back to
			/// true. List entries are added to what the lists already hold; nothing here clears
			/// them first.
			/// </summary>
			public void Unserialize(XmlNode kParent, ObjectDepot depot)
			{
				AllowAllPlanes = XmlHelper.GetBoolValue(kParent, DataLabel.AllowAllPlanes, AllowAllPlanes);
				AllowAllWeapons = XmlHelper.GetBoolValue(kParent, DataLabel.AllowAllWeapons, AllowAllWeapons);
				AllowAllAlternateWeapons = XmlHelper.GetBoolValue(kParent, DataLabel.AllowAllAlternateWeapons, AllowAllAlternateWeapons);

				XmlNodeList kNodeList = kParent.SelectNodes(DataLabel.AllowedPlanes+"/"+DataLabel.Plane);
				foreach(XmlElement e in kNodeList)
				{
					// Planes are resolved by name through the game schema; a name for which the
					// schema returns null is dropped, so the loaded list can be shorter than the
					// file's.
					ObjectType type = App.GameSchema.GetObjectTypeByName(e.FirstChild.Value);
					if (type != null)
					{
						AllowedPlanes.Add(type);
					}
				}

				kNodeList = kParent.SelectNodes(DataLabel.AllowedWeapons+"/"+DataLabel.Weapon);
				foreach (XmlElement e in kNodeList)
				{
					// A Weapon element with no text is skipped, as in MissionProperties' file lists.
					if (e.FirstChild != null)
						AllowedWeapons.Add(e.FirstChild.Value);
				}

				kNodeList = kParent.SelectNodes(DataLabel.AllowedAlternateWeapons+"/"+DataLabel.Weapon);
				foreach (XmlElement e in kNodeList)
				{
					if (e.FirstChild != null)
						AlternateAllowedWeapons.Add(e.FirstChild.Value);
				}



				
				// The default plane is also looked up by name in the schema; string.Empty is the
				// fallback given for a missing element, and that is what gets looked up then.
				string sType = XmlHelper.GetTextValue(kParent, DataLabel.DefaultPlane, string.Empty);
				if(sType != null)
				{
					DefaultPlane = App.GameSchema.GetObjectTypeByName(sType);
				}
				else
				{
					DefaultPlane = null;
				}
			
				// Default weapons are plain strings and need no lookup.
				DefaultWeapon = XmlHelper.GetTextValue(kParent, DataLabel.DefaultWeapon, string.Empty);
				DefaultAlternateWeapon = XmlHelper.GetTextValue(kParent, DataLabel.DefaultAlternateWeapon, string.Empty);

				AllowNoWeapon = XmlHelper.GetBoolValue(kParent, DataLabel.AllowNoWeapon, true);
				AllowNoAlternateWeapon = XmlHelper.GetBoolValue(kParent, DataLabel.AllowNoAlternateWeapon, true);


			}

			public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
			{

			}
		}


		/// <summary>
		/// Name and description text for one player slot; both start as empty strings and fall back
		/// to them on load.
		/// </summary>
		public class PlayerRole
		{
			private string m_sName;
			private string m_sDescription;

			public PlayerRole()
			{
				m_sName = "";
				m_sDescription = "";
			}

			public string Name { get { return m_sName; } set { m_sName = value; } }
			public string Description { get { return m_sDescription; } set { m_sDescription = value; } }

			/// <summary>
			/// Writes Name and Description as child values of the Role element it is given.
			/// </summary>
			public void Serialize(XmlNode kParent)
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, Name);
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Description, Description);

			}

			public void Unserialize(XmlNode kParent, ObjectDepot depot)
			{
				Name = XmlHelper.GetTextValue(kParent, DataLabel.Name, "");
				Description = XmlHelper.GetTextValue(kParent, DataLabel.Description, "");
			}
		}


		/// <summary>
		/// Index 0 is the first player and index 1 the second; Serialize and Unserialize both rely
		/// on this fixed order.
		/// </summary>
		private PlayerPermissions[] m_PlayerPermissions = new PlayerPermissions[2];

		private PlayerRole[] m_PlayerRoles = new PlayerRole[2];
		
		/// <summary>
		/// Fills both slots so Permissions[i] and Roles[i] can be used at once.
		/// </summary>
		public MissionHeader()
		{
			m_PlayerPermissions[0] = new PlayerPermissions();
			m_PlayerPermissions[1] = new PlayerPermissions();

			m_PlayerRoles[0] = new PlayerRole();
			m_PlayerRoles[1] = new PlayerRole();
		}

		/// <summary>
		/// These return the arrays themselves, so callers can read or replace entries in place.
		/// </summary>
		public PlayerPermissions[] Permissions { get { return m_PlayerPermissions; } }
		public PlayerRole[] Roles { get { return m_PlayerRoles; } }


		#region ISLEDSerializable Methods


		

		/// <summary>
		/// The PlayerPermissions and PlayerRoles elements are found or created and cleared, then
		/// two fresh children are appended to each, so every save writes exactly two Player and two
		/// Role children.
		/// </summary>
		public void Serialize(XmlNode kParent)
		{
			XmlElement kElement = XmlHelper.SafeCreateElement(kParent, DataLabel.PlayerPermissions);
			kElement.RemoveAll();
			
			XmlElement kPlayerElement = XmlHelper.AppendElement(kElement, DataLabel.Player);
			Permissions[0].Serialize(kPlayerElement);


			kPlayerElement = XmlHelper.AppendElement(kElement, DataLabel.Player);
			Permissions[1].Serialize(kPlayerElement);

			kElement = XmlHelper.SafeCreateElement(kParent, DataLabel.PlayerRoles);
			kElement.RemoveAll();

			XmlElement kRoleElement = XmlHelper.AppendElement(kElement, DataLabel.Role);
			Roles[0].Serialize(kRoleElement);

			kRoleElement = XmlHelper.AppendElement(kElement, DataLabel.Role);
			Roles[1].Serialize(kRoleElement);
		}

		/// <summary>
		/// Permissions are filled from the first two Player nodes under PlayerPermissions.
		/// </summary>
		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			XmlElement kElement = XmlHelper.SafeSelectElement(kParent, DataLabel.PlayerPermissions);

			XmlNodeList kPlayerNodes = kElement.SelectNodes(DataLabel.Player);

			XmlNode kPlayerNode = kPlayerNodes[0];
			Permissions[0].Unserialize(kPlayerNode, depot);

			kPlayerNode = kPlayerNodes[1];
			Permissions[1].Unserialize(kPlayerNode, depot);

			// Roles are optional: an ElementNotFoundException from this block is swallowed, so a
			// file without role data leaves Roles at their current values; if it is raised after
			// Roles[0] is read, only Roles[1] keeps its old value.
			try
			{
				kElement = XmlHelper.SafeSelectElement(kParent, DataLabel.PlayerRoles);
				XmlNodeList kRoleNodes = kElement.SelectNodes(DataLabel.Role);

				XmlNode kRoleNode = kRoleNodes[0];
				Roles[0].Unserialize(kRoleNode, depot);

				kRoleNode = kRoleNodes[1];
				Roles[1].Unserialize(kRoleNode, depot);
			}
			catch(ElementNotFoundException)
			{
			}
		}


		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			Permissions[0].FixupRefs(doc, depot);
			Permissions[1].FixupRefs(doc, depot);
		}


		/// <summary>
		/// Element name under which this header is stored.
		/// </summary>
		public string SuggestedName
		{
			get { return DataLabel.MissionHeader;}
		}



		#endregion
	}
}
