/*
 * Keeps an airfield's name, bound game object, waypoint list and four team flags, all stored under
 * one XML element. References to other objects are saved by name. Unserialize parks the bound
 * object name and the waypoint names in the object depot, and FixupRefs resolves them afterwards
 * through the document's world. A rename raises NameChanged with the old name.
 */
using System.Collections;
using System.Xml;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for Airfield.
	/// </summary>
	public class Airfield : INameable
	{

		private string m_sName;

		public event NameChangeEventHandler NameChanged;

		private GameObject m_BoundObject;

		/// <summary>
		/// Filled by FixupRefs with LinkableGameObject entries only; Serialize casts each entry to
		/// that type.
		/// </summary>
		private TraitHolderCollection m_Waypoints = new TraitHolderCollection();

		private bool m_bTeam1 = false;
		private bool m_bTeam2 = false;
		private bool m_bTeam3 = false;
		private bool m_bTeam4 = false;

		public Airfield()
		{
		}

		#region INameable Members

		public string Name
		{
			get
			{
				return m_sName;
			}
			set
			{
				// The old name is captured before assignment so the event can report it; the event
				// fires even when the value is unchanged.
				string old = m_sName;
				m_sName = value;

				if (NameChanged != null)
				{
					NameChanged(this, new NameChangeEventArgs(this, old));
				}
			}
		}
		#endregion

		public TraitHolderCollection Waypoints
		{
			get
			{
				return m_Waypoints;
			}
		}

		public GameObject BoundObject
		{
			get
			{
				return m_BoundObject;
			}
			set
			{
				m_BoundObject = value;
			}
		}

		public bool Team1
		{
			get
			{
				return m_bTeam1;
			}
			set
			{
				m_bTeam1 = value;
			}
		}

		public bool Team2
		{
			get
			{
				return m_bTeam2;
			}
			set
			{
				m_bTeam2 = value;
			}
		}

		public bool Team3
		{
			get
			{
				return m_bTeam3;
			}
			set
			{
				m_bTeam3 = value;
			}
		}

		public bool Team4
		{
			get
			{
				return m_bTeam4;
			}
			set
			{
				m_bTeam4 = value;
			}
		}

		public override string ToString()
		{
			return Name;
		}

		#region ISLEDSerializable Members

		public void Serialize(XmlNode kParent)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, this.Name);
			if (this.BoundObject != null)
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.BoundObject, this.BoundObject.Name);
			}
			else
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.BoundObject, "");
			}

			XmlHelper.SafeReplaceValue(kParent, DataLabel.Team1, this.Team1);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Team2, this.Team2);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Team3, this.Team3);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Team4, this.Team4);

			XmlElement waypoints = XmlHelper.SafeCreateElement(kParent, DataLabel.Waypoints);
			// Clears earlier waypoint entries so the written list matches the current collection
			// exactly, in order.
			waypoints.RemoveAll();
			foreach (LinkableGameObject waypoint in this.Waypoints)
			{
				XmlHelper.AppendElementWithText(waypoints, DataLabel.Waypoint, waypoint.Name);
			}
		}

		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			// Each reference is stored in this frame by name and resolved in FixupRefs, once all
			// world objects exist.
			ObjectDepot myDepot = depot.PushWrite();

			this.Name 	= XmlHelper.GetTextValue(kParent, DataLabel.Name);

			string boundObjectString			= XmlHelper.GetTextValue(kParent, DataLabel.BoundObject);
			myDepot[DataLabel.BoundObject]	= boundObjectString;

			this.Team1	= XmlHelper.GetBoolValue(kParent, DataLabel.Team1);
			this.Team2	= XmlHelper.GetBoolValue(kParent, DataLabel.Team2);
			this.Team3	= XmlHelper.GetBoolValue(kParent, DataLabel.Team3);
			this.Team4	= XmlHelper.GetBoolValue(kParent, DataLabel.Team4);

			ArrayList waypoints = new ArrayList();
			XmlElement waypointsNode = XmlHelper.SafeSelectElement(kParent, DataLabel.Waypoints);

			XmlNodeList waypointList = waypointsNode.SelectNodes(DataLabel.Waypoint);
			foreach (XmlNode node in waypointList)
			{
				// The text of each Waypoint element is taken as a name.
				waypoints.Add(node.FirstChild.Value);
			}
			myDepot[DataLabel.Waypoints] = waypoints;
		}

		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			ObjectDepot myDepot = depot.PushRead();

			string boundObject			= (string)myDepot[DataLabel.BoundObject];
			// A null or empty name means no bound object.
			if (boundObject != null && boundObject != "")
			{
				this.BoundObject 	= doc.World.GetObject(boundObject);
			}
			else
			{
				this.BoundObject = null;
			}

			ArrayList waypoints			= (ArrayList)myDepot[DataLabel.Waypoints];
			// Names that don't resolve to a LinkableGameObject are dropped; found ones are
			// appended to Waypoints in saved order.
			foreach (string aWaypoint in waypoints)
			{
				GameObject go = doc.World.GetObject(aWaypoint);
				if (go != null && (go is LinkableGameObject))
				{
					this.Waypoints.Add(go);
				}
			}
		}
		#endregion
	}
}
