// Stand-in for the Tesla preview renderer, Tesla_pt.exe: it keeps what the editor sends and draws
// nothing. This file holds its object store, its commands and its files.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

namespace TeslaStandIn
{
	/// <summary>
	/// One object of the store.
	/// </summary>
	public class RemoteObject
	{
		public int Id;
		public string Type;

		/// <summary>
		/// Property name to value, kept as the bytes that went over the wire.
		/// </summary>
		public Hashtable Values = new Hashtable();

		/// <summary>
		/// Child ids, in order, of a container.
		/// </summary>
		public ArrayList Children = new ArrayList();

		/// <summary>
		/// Set while the client has not seen the object: made by the stand-in (a sub-object, a
		/// loaded file, a shadow), so its next query answers every value it holds.
		/// </summary>
		public bool Fresh = true;

		/// <summary>
		/// A camera's window, from its creation info.
		/// </summary>
		public int Window;

		/// <summary>
		/// A world's terrain file, from its environment file.
		/// </summary>
		public string TerrainFile;

		/// <summary>
		/// A vegetation layer's trees, each an x and z on the ground (float[2]).
		/// </summary>
		public ArrayList Trees = new ArrayList();

		/// <summary>
		/// A terrain's height brush strokes, each an x, z, width, depth, height and apply mode.
		/// </summary>
		public ArrayList Strokes = new ArrayList();

		public RemoteObject(int iId, string sType)
		{
			Id = iId;
			Type = sType;
		}

		/// <summary>
		/// The id that a reference property holds, or -1.
		/// </summary>
		public int Ref(string sName)
		{
			byte[] kValue = (byte[])Values[sName];
			return kValue != null ? BitConverter.ToInt32(kValue, 0) : -1;
		}
	}

	/// <summary>
	/// Runs the commands. Ids start at 1 and are never reused, not even after CLEANUP.
	/// </summary>
	public class Engine
	{
		/// <summary>
		/// Types that belong to the open document rather than to a terrain or plant, and so are
		/// never written to those files.
		/// </summary>
		const string WORLD_TYPES = " Camera Region Object PrimitiveLine PrimitiveLineGroup ";

		/// <summary>
		/// The plant parts that a plant file lists beside the plant (the client's PLANTComponent
		/// classes).
		/// </summary>
		const string PLANT_COMPONENTS = " TerrainPlant::Branch TerrainPlant::Leaf TerrainPlant::Foliage TerrainPlant::DetailModel TerrainPlant::InstancedGraphComponent ";

		Hashtable m_kObjects = new Hashtable();
		int m_iNextId = 1;
		string m_sBaseDir;

		public Engine(string sBaseDir)
		{
			m_sBaseDir = sBaseDir;
		}

		RemoteObject Find(int iId)
		{
			return (RemoteObject)m_kObjects[iId];
		}

		/// <summary>
		/// A new object; with bParts, also the sub-objects that the engine owns for its type.
		/// </summary>
		RemoteObject Create(string sType, bool bParts)
		{
			RemoteObject o = new RemoteObject(m_iNextId++, sType);
			m_kObjects[o.Id] = o;
			// A new terrain's height range, by which the height brushes scale their strength.
			if (sType == "Terrain")
				o.Values["VerticalSize"] = BitConverter.GetBytes(1000.0f);
			foreach (Prop p in TypeTable.Props(sType))
			{
				if (bParts && p.Owned)
					o.Values[p.Name] = BitConverter.GetBytes(Create(p.Type.TrimEnd('*'), true).Id);
			}
			return o;
		}

		/// <summary>
		/// Deletes an object, and with it every mention of its id in a container or reference, so
		/// that no later query brings it back.
		/// </summary>
		void Delete(int iId)
		{
			m_kObjects.Remove(iId);
			foreach (RemoteObject o in m_kObjects.Values)
			{
				o.Children.Remove(iId);
				foreach (Prop p in TypeTable.Props(o.Type))
				{
					if (p.IsRef && o.Ref(p.Name) == iId)
						o.Values[p.Name] = BitConverter.GetBytes(-1);
				}
			}
		}

		/// <summary>
		/// A path the editor sent, relative to the stand-in's folder, which is the editor's.
		/// </summary>
		string Resolve(string sPath)
		{
			return Path.Combine(m_sBaseDir, sPath.Replace('\\', '/'));
		}

		public void Execute(int iCommand, BinaryReader r, BinaryWriter w)
		{
			switch (iCommand)
			{
			case 0: // REQUEST_TYPE_TABLE
				TypeTable.Write(w);
				break;
			case 1: // REQUEST_OBJECT_TABLE
				w.Write(m_kObjects.Count);
				foreach (RemoteObject o in m_kObjects.Values)
				{
					w.Write(o.Id);
					Server.WriteString(w, o.Type);
				}
				break;
			case 2: // CREATE_OBJECT: type, then creation info (a camera's is world and window)
			{
				string sType = Server.ReadString(r);
				RemoteObject o = Create(sType, true);
				o.Fresh = false;
				if (sType == "Camera" && r.ReadInt32() == 8)
				{
					r.ReadInt32();
					o.Window = r.ReadInt32();
				}
				w.Write(o.Id);
				break;
			}
			case 3: // UPDATE_OBJECT
				Update(r);
				break;
			case 4: // QUERY_OBJECT
				Query(Find(r.ReadInt32()), w);
				break;
			case Server.DELETE_OBJECT:
				Delete(r.ReadInt32());
				break;
			case 7: // CAMERARAY
			{
				Vec kStart, kDir;
				Geometry.CameraRay(Find(r.ReadInt32()), r.ReadInt32(), r.ReadInt32(), out kStart, out kDir);
				kStart.Write(w);
				kDir.Write(w);
				break;
			}
			case 8: // QUERY_GROUND_HEIGHT: world, point
			{
				RemoteObject kWorld = Find(r.ReadInt32());
				Vec kPoint = Vec.Read(r);
				w.Write(Height(kWorld, kPoint.x, kPoint.z));
				break;
			}
			case 9: // PICK_OBJECT
			{
				Vec kStart, kDir;
				Geometry.CameraRay(Find(r.ReadInt32()), r.ReadInt32(), r.ReadInt32(), out kStart, out kDir);
				w.Write(Pick(kStart, kDir));
				break;
			}
			case 10: // PICK_GROUND: world, ray
			{
				Vec kPoint;
				RemoteObject kWorld = Find(r.ReadInt32());
				Vec kStart = Vec.Read(r);
				w.Write(Geometry.Ground(kStart, Vec.Read(r), out kPoint));
				kPoint.y = Height(kWorld, kPoint.x, kPoint.z);
				kPoint.Write(w);
				break;
			}
			case 11: // PICK_HABITAT: world, ray
				PickHabitats(Find(r.ReadInt32()), Vec.Read(r), Vec.Read(r), w);
				break;
			case 12: // SAVE_HABITAT, which the editor sends as SAVE_TERRAIN
			case 21: // SAVE_TERRAIN_FILE; the two payloads differ in length
				if (r.BaseStream.Length == 4 + 2 * Server.NAME_SIZE)
				{
					// The editor's SaveTerrain: world, terrain file name, texture dictionary.
					RemoteObject kWorld = Find(r.ReadInt32());
					string sName = Server.ReadString(r);
					Save(kWorld.Ref("Terrain"), kWorld.TerrainFile != null ? kWorld.TerrainFile : Resolve(sName));
				}
				else
				{
					int iId = r.ReadInt32();
					r.ReadBoolean();
					Save(iId, Resolve(Server.ReadString(r)));
				}
				break;
			case 15: // ADD_CHILD: container, child, index
			{
				RemoteObject kContainer = Find(r.ReadInt32());
				int iChild = r.ReadInt32();
				if (!kContainer.Children.Contains(iChild))
					kContainer.Children.Insert(Math.Min(r.ReadInt32(), kContainer.Children.Count), iChild);
				break;
			}
			case 16: // REMOVE_CHILD
				Find(r.ReadInt32()).Children.Remove(r.ReadInt32());
				break;
			case 20: // LOAD_TERRAIN_FILE: the root's id and type, or -1
			{
				RemoteObject o = Load(Resolve(Server.ReadString(r)));
				w.Write(o != null ? o.Id : -1);
				Server.WriteString(w, o != null ? o.Type : "");
				break;
			}
			case 22: // SAVE_PLANT_FILE
			{
				int iId = r.ReadInt32();
				r.ReadBoolean();
				SavePlant(Find(iId), Resolve(Server.ReadString(r)));
				break;
			}
			case 25: // GET_OBJECT_TYPE
			{
				RemoteObject o = Find(r.ReadInt32());
				Server.WriteString(w, o != null ? o.Type : "");
				break;
			}
			case 30: // ADD_TREES: layer, brush, x, z; one tree at the point
			{
				RemoteObject kLayer = Find(r.ReadInt32());
				r.ReadInt32();
				kLayer.Trees.Add(new float[] { r.ReadSingle(), r.ReadSingle() });
				break;
			}
			case 31: // REMOVE_TREES: layer, then a brush and its centre, or a rectangle's top left
			{        // corner (largest x and z, as a top-down view shows it) and its size
				RemoteObject kLayer = Find(r.ReadInt32());
				float x, z, fW, fH;
				if (r.ReadBoolean())
				{
					RemoteObject kBrush = Find(r.ReadInt32());
					fW = Value(kBrush, "WorldSizeX");
					fH = Value(kBrush, "WorldSizeZ");
					x = r.ReadSingle() + fW / 2;
					z = r.ReadSingle() + fH / 2;
				}
				else
				{
					x = r.ReadSingle();
					z = r.ReadSingle();
					fW = r.ReadSingle();
					fH = r.ReadSingle();
				}
				foreach (float[] t in kLayer.Trees.ToArray())
				{
					if (t[0] <= x && t[0] >= x - fW && t[1] <= z && t[1] >= z - fH)
						kLayer.Trees.Remove(t);
				}
				break;
			}
			case 60: // APPLY_HEIGHT_BRUSH: terrain, brush, x, z; a stroke of the brush's size
			{
				RemoteObject kTerrain = Find(r.ReadInt32());
				RemoteObject kBrush = Find(r.ReadInt32());
				byte[] kMode = (byte[])kBrush.Values["ApplyMode"];
				kTerrain.Strokes.Add(new float[] { r.ReadSingle(), r.ReadSingle(), Value(kBrush, "WorldSizeX"), Value(kBrush, "WorldSizeZ"),
					Value(kBrush, "Strength") * Value(kTerrain, "VerticalSize"), kMode != null ? BitConverter.ToInt32(kMode, 0) : 0 });
				break;
			}
			case 50: // GENERATE_SHADOW: world, texture name, size, alpha, objects
			{
				r.ReadInt32();
				RemoteObject kShadow = Create("TerrainHabitatShadowLayer", true);
				kShadow.Values["TextureName"] = r.ReadBytes(Server.NAME_SIZE);
				r.ReadInt32();
				r.ReadInt32();
				RemoteObject kObjects = Find(kShadow.Ref("AssociatedObjects"));
				for (int i = r.ReadInt32(); i > 0; i--)
					kObjects.Children.Add(r.ReadInt32());
				w.Write(kShadow.Id);
				break;
			}
			case 99: // CLEANUP
				m_kObjects.Clear();
				break;
			}
			// Every other command (render, time, masks, imports, effects, UI frames) changes
			// nothing that the stand-in keeps; the acked ones get an empty reply.
		}

		/// <summary>
		/// Keeps the values sent, each read by the size its type has in the table; the values of an
		/// unknown id, or after a name the table lacks, cannot be read and are dropped. A new
		/// environment for a world brings in the terrain that its file names.
		/// </summary>
		void Update(BinaryReader r)
		{
			RemoteObject o = Find(r.ReadInt32());
			for (int i = r.ReadInt32(); i > 0 && o != null; i--)
			{
				string sName = Server.ReadString(r);
				Prop p = TypeTable.Find(o.Type, sName);
				if (p == null)
					return;
				byte[] kValue = r.ReadBytes(p.Size);
				// A sub-object that the engine owns is kept when the client sends one that it has
				// not created remotely (-1), as a plant part does before it queries its containers.
				if (p.Owned && BitConverter.ToInt32(kValue, 0) == -1)
					continue;
				if (o.Type == "Region" && sName == "Environment" && Server.Text(kValue) != Text(o, sName))
					LoadEnvironment(o, Server.Text(kValue));
				o.Values[sName] = kValue;
			}
		}

		static float Value(RemoteObject o, string sName)
		{
			byte[] kValue = (byte[])o.Values[sName];
			return kValue != null ? Geometry.Float(kValue, 0) : 0;
		}

		/// <summary>
		/// The ground's height under x and z in the world's terrain: 0, raised by the relative
		/// strokes over the point and set by the absolute ones, in the order made (level and
		/// smooth change nothing).
		/// </summary>
		float Height(RemoteObject kWorld, float x, float z)
		{
			float fHeight = 0;
			RemoteObject kTerrain = kWorld != null ? Find(kWorld.Ref("Terrain")) : null;
			foreach (float[] s in kTerrain != null ? kTerrain.Strokes : new ArrayList())
			{
				if (Math.Abs(x - s[0]) <= s[2] / 2 && Math.Abs(z - s[1]) <= s[3] / 2)
					fHeight = s[5] == 0 ? fHeight + s[4] : (s[5] == 1 ? s[4] : fHeight);
			}
			return fHeight;
		}

		static string Text(RemoteObject o, string sName)
		{
			byte[] kValue = (byte[])o.Values[sName];
			return kValue != null ? Server.Text(kValue) : "";
		}

		/// <summary>
		/// The reply to a query: a container's child ids, then the values the client cannot know:
		/// all of them for an object it has not seen, else the owned sub-objects, a camera's view
		/// matrix and an object's radius. An unknown id gets 0 children and 0 values.
		/// </summary>
		void Query(RemoteObject o, BinaryWriter w)
		{
			if (o == null)
			{
				w.Write(0);
				w.Write(0);
				return;
			}
			if (o.Type == "TGPropertyContainer")
			{
				w.Write(o.Children.Count);
				foreach (int iChild in o.Children)
					w.Write(iChild);
			}
			ArrayList kNames = new ArrayList();
			ArrayList kValues = new ArrayList();
			foreach (Prop p in TypeTable.Props(o.Type))
			{
				byte[] kValue = (o.Fresh || p.Owned) ? (byte[])o.Values[p.Name] : null;
				if (o.Type == "Camera" && p.Name == "ViewMatrix")
					kValue = Geometry.ViewMatrix(o);
				else if (o.Type == "Object" && p.Name == "Radius")
					kValue = BitConverter.GetBytes(Radius(o));
				if (kValue != null)
				{
					kNames.Add(p.Name);
					kValues.Add(kValue);
				}
			}
			w.Write(kNames.Count);
			for (int i = 0; i < kNames.Count; i++)
			{
				Server.WriteString(w, (string)kNames[i]);
				w.Write((byte[])kValues[i]);
			}
			o.Fresh = false;
		}

		static float Radius(RemoteObject o)
		{
			float fRadius = Value(o, "Radius");
			return fRadius > 0 ? fRadius : Geometry.DEFAULT_RADIUS;
		}

		/// <summary>
		/// The shown placed object nearest along the ray whose radius the ray passes through, or -1.
		/// </summary>
		int Pick(Vec kStart, Vec kDir)
		{
			int iPicked = -1;
			float fNearest = float.MaxValue;
			foreach (RemoteObject o in m_kObjects.Values)
			{
				byte[] kPos = (byte[])o.Values["Position"];
				byte[] kHidden = (byte[])o.Values["Hidden"];
				if (o.Type != "Object" || kPos == null || (kHidden != null && kHidden[0] != 0))
					continue;
				float t = Geometry.Hit(kStart, kDir, new Vec(kPos, 0), Radius(o));
				if (t >= 0 && t < fNearest)
				{
					fNearest = t;
					iPicked = o.Id;
				}
			}
			return iPicked;
		}

		/// <summary>
		/// The habitat layers of the world's terrain whose rectangle holds the point where the ray
		/// meets the ground. A layer's rectangle is its texture mask's if it has one, else its own.
		/// </summary>
		void PickHabitats(RemoteObject kWorld, Vec kStart, Vec kDir, BinaryWriter w)
		{
			ArrayList kHits = new ArrayList();
			Vec kPoint;
			RemoteObject kTerrain = Find(kWorld.Ref("Terrain"));
			RemoteObject kLayers = kTerrain != null ? Find(kTerrain.Ref("HabitatLayers")) : null;
			if (kLayers != null && Geometry.Ground(kStart, kDir, out kPoint))
			{
				foreach (int iLayer in kLayers.Children)
				{
					RemoteObject kLayer = Find(iLayer);
					RemoteObject kMask = Find(kLayer.Ref("Mask"));
					RemoteObject kShape = (kMask != null && kMask.Values["Size"] != null) ? kMask : kLayer;
					if (kShape.Values["Size"] != null && kShape.Values["Center"] != null
						&& Geometry.InRectangle(kPoint, (byte[])kShape.Values["Center"], (byte[])kShape.Values["Size"], (byte[])kShape.Values["Angle"]))
						kHits.Add(iLayer);
				}
			}
			w.Write(kHits.Count);
			foreach (int iLayer in kHits)
				w.Write(iLayer);
		}

		/// <summary>
		/// A world's new environment file names its terrain file; the terrain is read from that
		/// file when it exists, else it starts empty.
		/// </summary>
		void LoadEnvironment(RemoteObject kWorld, string sEnvironment)
		{
			kWorld.TerrainFile = null;
			if (sEnvironment.Length > 0 && File.Exists(Resolve(sEnvironment)))
			{
				XmlDocument kDoc = new XmlDocument();
				kDoc.Load(Resolve(sEnvironment));
				XmlNode kTerrain = kDoc.DocumentElement.SelectSingleNode("Terrain");
				if (kTerrain != null && kTerrain.InnerText.Length > 0)
					kWorld.TerrainFile = Resolve(kTerrain.InnerText);
			}
			RemoteObject o = kWorld.TerrainFile != null ? Load(kWorld.TerrainFile) : null;
			if (o == null)
				o = Create("Terrain", true);
			kWorld.Values["Terrain"] = BitConverter.GetBytes(o.Id);
		}

		#region Files
		// A file holds an object and everything it reaches through references and containers,
		// except the document's own objects:
		// <TeslaFile root="7"><Object id="7" type="Terrain"><Value name="Name">x</Value>
		// <Child>8</Child><Child object="Tank 1"/></Object>...</TeslaFile>
		// A child that is a placed object is kept by its name.

		/// <summary>
		/// The root's id and every id it reaches, in the order found.
		/// </summary>
		ArrayList Reach(int iRoot)
		{
			ArrayList kIds = new ArrayList();
			if (Find(iRoot) != null)
				kIds.Add(iRoot);
			for (int i = 0; i < kIds.Count; i++)
			{
				RemoteObject o = Find((int)kIds[i]);
				ArrayList kLinks = new ArrayList(o.Children);
				foreach (Prop p in TypeTable.Props(o.Type))
				{
					if (p.IsRef)
						kLinks.Add(o.Ref(p.Name));
				}
				foreach (int iLink in kLinks)
				{
					if (Find(iLink) != null && !kIds.Contains(iLink) && WORLD_TYPES.IndexOf(" " + Find(iLink).Type + " ") < 0)
						kIds.Add(iLink);
				}
			}
			return kIds;
		}

		void Save(int iRoot, string sPath)
		{
			ArrayList kIds = Reach(iRoot);
			XmlDocument kDoc = new XmlDocument();
			XmlElement kFile = kDoc.CreateElement("TeslaFile");
			kFile.SetAttribute("root", iRoot.ToString());
			kDoc.AppendChild(kFile);
			foreach (int iId in kIds)
			{
				RemoteObject o = Find(iId);
				XmlElement kObject = kDoc.CreateElement("Object");
				kObject.SetAttribute("id", iId.ToString());
				kObject.SetAttribute("type", o.Type);
				kFile.AppendChild(kObject);
				foreach (Prop p in TypeTable.Props(o.Type))
				{
					byte[] kValue = (byte[])o.Values[p.Name];
					if (kValue == null || (p.IsRef && !kIds.Contains(o.Ref(p.Name))))
						continue;
					XmlElement kElement = kDoc.CreateElement("Value");
					kElement.SetAttribute("name", p.Name);
					kElement.InnerText = ToText(p, kValue);
					kObject.AppendChild(kElement);
				}
				foreach (int iChild in o.Children)
				{
					XmlElement kElement = kDoc.CreateElement("Child");
					if (kIds.Contains(iChild))
						kElement.InnerText = iChild.ToString();
					else if (Find(iChild) != null && Find(iChild).Type == "Object")
						kElement.SetAttribute("object", Text(Find(iChild), "Name"));
					else
						continue;
					kObject.AppendChild(kElement);
				}
				foreach (float[] t in o.Trees)
					kObject.AppendChild(kDoc.CreateElement("Tree")).InnerText = Floats(t);
				foreach (float[] t in o.Strokes)
					kObject.AppendChild(kDoc.CreateElement("Stroke")).InnerText = Floats(t);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(sPath));
			kDoc.Save(sPath);
		}

		/// <summary>
		/// A plant is written inside a plant file whose Objects hold the plant and its parts, as
		/// the editor expects when it loads one back.
		/// </summary>
		void SavePlant(RemoteObject kPlant, string sPath)
		{
			if (kPlant.Type == "TerrainPlantFile")
			{
				Save(kPlant.Id, sPath);
				return;
			}
			RemoteObject kFile = Create("TerrainPlantFile", true);
			RemoteObject kObjects = Find(kFile.Ref("Objects"));
			kObjects.Children.Add(kPlant.Id);
			foreach (int iId in Reach(kPlant.Id))
			{
				if (PLANT_COMPONENTS.IndexOf(" " + Find(iId).Type + " ") >= 0)
					kObjects.Children.Add(iId);
			}
			Save(kFile.Id, sPath);
			Delete(kObjects.Id);
			Delete(kFile.Id);
		}

		/// <summary>
		/// Reads a file back as new objects, all unseen by the client, and returns its root; null
		/// when there is no such file or it is not one that the stand-in wrote.
		/// </summary>
		RemoteObject Load(string sPath)
		{
			if (!File.Exists(sPath))
				return null;
			XmlDocument kDoc = new XmlDocument();
			try
			{
				kDoc.Load(sPath);
			}
			catch (XmlException)
			{
				return null;
			}
			Hashtable kMap = new Hashtable();
			XmlNodeList kObjects = kDoc.DocumentElement.SelectNodes("Object");
			foreach (XmlElement kObject in kObjects)
				kMap[kObject.GetAttribute("id")] = Create(kObject.GetAttribute("type"), false);
			foreach (XmlElement kObject in kObjects)
			{
				RemoteObject o = (RemoteObject)kMap[kObject.GetAttribute("id")];
				foreach (XmlElement kValue in kObject.SelectNodes("Value"))
				{
					Prop p = TypeTable.Find(o.Type, kValue.GetAttribute("name"));
					if (p == null)
						continue;
					RemoteObject kTarget = p.IsRef ? (RemoteObject)kMap[kValue.InnerText] : null;
					o.Values[p.Name] = p.IsRef ? BitConverter.GetBytes(kTarget != null ? kTarget.Id : -1) : FromText(p, kValue.InnerText);
				}
				foreach (XmlElement kChild in kObject.SelectNodes("Child"))
				{
					RemoteObject kTarget = kChild.HasAttribute("object") ? Placed(kChild.GetAttribute("object")) : (RemoteObject)kMap[kChild.InnerText];
					if (kTarget != null)
						o.Children.Add(kTarget.Id);
				}
				foreach (XmlElement kTree in kObject.SelectNodes("Tree"))
					o.Trees.Add(Floats(kTree.InnerText));
				foreach (XmlElement kStroke in kObject.SelectNodes("Stroke"))
					o.Strokes.Add(Floats(kStroke.InnerText));
			}
			return (RemoteObject)kMap[kDoc.DocumentElement.GetAttribute("root")];
		}

		/// <summary>
		/// The placed object of that name, or null.
		/// </summary>
		RemoteObject Placed(string sName)
		{
			foreach (RemoteObject o in m_kObjects.Values)
			{
				if (o.Type == "Object" && Text(o, "Name") == sName)
					return o;
			}
			return null;
		}

		/// <summary>
		/// A value as text: a name, or its numbers (floats, colour bytes, an int or an id) separated
		/// by spaces.
		/// </summary>
		static string ToText(Prop p, byte[] kValue)
		{
			if (p.Type == "char*")
				return Server.Text(kValue);
			if (p.Type == "bool" || p.Type == "RwRGBA")
				return String.Join(" ", Array.ConvertAll(kValue, delegate(byte b) { return b.ToString(); }));
			if (p.Type == "int" || p.IsRef)
				return BitConverter.ToInt32(kValue, 0).ToString();
			string[] kFloats = new string[kValue.Length / 4];
			for (int i = 0; i < kFloats.Length; i++)
				kFloats[i] = Geometry.Float(kValue, i).ToString("R", CultureInfo.InvariantCulture);
			return String.Join(" ", kFloats);
		}

		static string Floats(float[] kFloats)
		{
			return String.Join(" ", Array.ConvertAll(kFloats, delegate(float f) { return f.ToString("R", CultureInfo.InvariantCulture); }));
		}

		static float[] Floats(string sText)
		{
			return Array.ConvertAll(sText.Split(' '), delegate(string v) { return float.Parse(v, CultureInfo.InvariantCulture); });
		}

		static byte[] FromText(Prop p, string sText)
		{
			MemoryStream kStream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(kStream);
			if (p.Type == "char*")
				Server.WriteString(w, sText);
			else if (p.Type == "int")
				w.Write(int.Parse(sText));
			else
			{
				foreach (string sPart in sText.Split(' '))
				{
					if (p.Type == "bool" || p.Type == "RwRGBA")
						w.Write(byte.Parse(sPart));
					else
						w.Write(float.Parse(sPart, CultureInfo.InvariantCulture));
				}
			}
			return kStream.ToArray();
		}
		#endregion
	}
}
