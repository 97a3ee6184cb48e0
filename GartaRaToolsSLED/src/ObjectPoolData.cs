/*
 * Holds one count per game-object category, for sizing object pools, and moves those counts to and
 * from XML. CalculateObjectPoolSizes replaces the initializer defaults with counts taken from the
 * active document's world. Serialize writes each count under its own label beneath a parent node,
 * and Unserialize reads them back the same way. All three paths share the public count fields, so
 * whatever was last computed or loaded is what gets written next.
 */
using System;

using System.Xml;


using GartaRa.Common.Collections;

using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// Summary description for ObjectPoolData.
	/// </summary>
	public class ObjectPoolData : ISLEDSerializable
	{	
		public ObjectPoolData()
		{
		}

		/// <summary>
		/// Resets every counter so a recount starts from zero rather than adding onto the defaults
		/// or onto a previous result.
		/// </summary>
		private void ZeroAll()
		{
			Planes = 0;
			GroundObjects = 0;
			Ships = 0;
			Skydomes = 0;
			StaticObjects = 0;
			Waypoints = 0;
			Trains = 0;
			LaunchableObjects = 0;
			MovableBuildings = 0;
		}

		public void CalculateObjectPoolSizes()
		{
			ZeroAll();

			// Objects whose category name matches none of the branches below are not counted
			// anywhere, and the else-if chain counts each object at most once. For example, two
			// planes, one ship and one external plane give Planes 2, Ships 1 and 0 for every other
			// count.
			foreach (SLED.Data.GameObject gameObject in MainForm.ActiveSLEDDoc.World)
			{
				if (!gameObject.External) // we dont care about external references
				{
					if (gameObject.Type.Category.Name.Equals("Plane"))
					{
						++Planes;
					}
					else if (gameObject.Type.Category.Name.Equals("GroundObject"))
					{
						++GroundObjects;
					}
					else if (gameObject.Type.Category.Name.Equals("Ship"))
					{
						++Ships;
					}
					else if (gameObject.Type.Category.Name.Equals("Skydome"))
					{
						++Skydomes;
					}
					else if (gameObject.Type.Category.Name.Equals("StaticObject"))
					{
						++StaticObjects;
					}
					else if (gameObject.Type.Category.Name.Equals("Waypoint"))
					{
						++Waypoints;
					}
					else if (gameObject.Type.Category.Name.Equals("Train"))
					{
						++Trains;
					}
					else if (gameObject.Type.Category.Name.Equals("LaunchedObject"))
					{
						// The category named LaunchedObject feeds the LaunchableObjects count.
						++LaunchableObjects;
					}
					else if (gameObject.Type.Category.Name.Equals("MovableBuilding"))
					{
						++MovableBuildings;
					}
				}
			}
		}

		#region ISLEDSerializable implementation

		public void Serialize(XmlNode kParent)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Planes, Planes);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.GroundObjects, GroundObjects);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Ships, Ships);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Skydomes, Skydomes);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.StaticObjects, StaticObjects);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Waypoints, Waypoints);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Trains, Trains);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.LaunchableObjects, LaunchableObjects);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.MovableBuildings, MovableBuildings);
		}

		/// <summary>
		/// Each field's current value is passed as the third argument, so on a new instance that is
		/// its initializer value, such as 64 for Planes. The depot parameter is not used.
		/// </summary>
		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			Planes = XmlHelper.GetIntValue(kParent, DataLabel.Planes, Planes);
			GroundObjects = XmlHelper.GetIntValue(kParent, DataLabel.GroundObjects, GroundObjects);
			Ships = XmlHelper.GetIntValue(kParent, DataLabel.Ships, Ships);
			Skydomes = XmlHelper.GetIntValue(kParent, DataLabel.Skydomes, Skydomes);
			StaticObjects = XmlHelper.GetIntValue(kParent, DataLabel.StaticObjects, StaticObjects);
			Waypoints = XmlHelper.GetIntValue(kParent, DataLabel.Waypoints, Waypoints);
			Trains = XmlHelper.GetIntValue(kParent, DataLabel.Trains, Trains);
			LaunchableObjects = XmlHelper.GetIntValue(kParent, DataLabel.LaunchableObjects, LaunchableObjects);
			MovableBuildings = XmlHelper.GetIntValue(kParent, DataLabel.MovableBuildings, MovableBuildings);
		}

		/// <summary>
		/// Only plain integers are held, so there are no object references to resolve after
		/// loading.
		/// </summary>
		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			// nothing to do
		}

		public string SuggestedName
		{
			get { return DataLabel.ObjectPools; }
		}

		#endregion
		
		#region class members
		/// <summary>
		/// These starting counts stay in place until CalculateObjectPoolSizes or Unserialize
		/// overwrites them.
		/// </summary>
		public int		Planes				= 64;
		public int		GroundObjects		= 64;
		public int		Ships				= 64;
		public int		Skydomes			= 1;
		public int		StaticObjects		= 256;
		public int		Waypoints			= 32;
		public int		Trains				= 4;
		public int		LaunchableObjects	= 0;
		public int		MovableBuildings	= 0;
		#endregion
	}
}
