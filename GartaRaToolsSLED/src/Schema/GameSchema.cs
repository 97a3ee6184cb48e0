/*
 * Loads the game schema from GameSchema.xml with XmlSerializer and then finishes it in a fixed
 * order. First, categories and type infos inherit from their named bases. Next, enumerations fill
 * their options, and Types.xml is read into ObjectType entries that point at the categories and
 * type infos already loaded. Finally, the pairing of local classes with remote type names is
 * written into the static RemoteTypeRegistry. Every lookup method is a linear scan of one list.
 * AddCustomProperties builds editable property entries for a GameObject from its type's custom
 * property names, reading the templates through App.GameSchema.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace GartaRa.Tools.SLED.Schema
{
	public class GameSchema
	{
        /// <summary>
        /// Public fields are read from GameSchema.xml as elements; if an element is absent, the
        /// field keeps the initializer value shown here.
        /// </summary>
        public int NumGlobalVariables = 0;
        public string TGLFile = string.Empty;

		/// <summary>
		/// XmlArrayItem tells the serializer which class to create for each child element of the
		/// collection.
		/// </summary>
		[XmlArrayItem(Type=typeof(GameSpecificType))]
		public GameSpecificTypeCollection GameSpecificTypes = new GameSpecificTypeCollection();

		[XmlArrayItem(Type=typeof(CustomPropertyTemplate))]
		public CustomPropertyTemplateCollection CustomPropertyTemplates = new CustomPropertyTemplateCollection();

		/// <summary>
		/// ArrayList is untyped, so this attribute is the only thing that tells the serializer to
		/// create ObjectCategory items; the lookups below cast every item back to ObjectCategory.
		/// </summary>
		[XmlArrayItem(Type=typeof(ObjectCategory))]
		public ArrayList ObjectCategories = new ArrayList();

		[XmlArrayItem(Type=typeof(ExtraTypeInfo))]
		public ArrayList TypeInfos = new ArrayList();

		/// <summary>
		/// Two item types share one list, and the serializer tells them apart by element name.
		/// PopulateEnumerations and GetEnumerationTemplateByName read every entry as an
		/// EnumerationTemplate.
		/// </summary>
		[XmlArrayItem(Type=typeof(ExternalXMLEnumeration))]
		[XmlArrayItem(Type=typeof(FixedEnumeration))]
		public ArrayList Enumerations = new ArrayList();

		[XmlArrayItem(Type=typeof(StatementTemplate))]
		public StatementTemplateCollection Actions = new StatementTemplateCollection();

		[XmlArrayItem(Type=typeof(ConditionTemplate))]
		public ConditionTemplateCollection Conditions = new ConditionTemplateCollection();

		/// <summary>
		/// This list is not part of GameSchema.xml; it is filled only by ReadTypesXMLFile, from
		/// Types.xml.
		/// </summary>
		[XmlIgnore()]
		public ArrayList ObjectTypes = new ArrayList();
		
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create the instance before it
		/// sets the fields.
		/// </summary>
		public GameSchema()
		{
		}

		/// <summary>
		/// basedir must hold both GameSchema.xml and Types.xml. Errors while opening or
		/// deserializing either file are not caught here and reach the caller. The post-processing
		/// steps run in a set order, because the later steps look up objects prepared by the
		/// earlier ones.
		/// </summary>
		public static GameSchema LoadGameSchema(string basedir)
		{
			XmlSerializer ser = new XmlSerializer(typeof(GameSchema));
			FileStream fs = new FileStream(Path.Combine(basedir,"GameSchema.xml"),FileMode.Open,FileAccess.Read);
			GameSchema schema = (GameSchema)ser.Deserialize(fs);
			fs.Close();
			
			// The cascades run before ReadTypesXMLFile, so the category and type info objects
			// attached to each new ObjectType already hold their inherited values when that type
			// is built.
			schema.CascadeObjectCategoryTraits();
			schema.CascadeExtraTypeInfo();
			schema.PopulateEnumerations();		
			schema.ReadTypesXMLFile(basedir);

			// This step writes to the static RemoteTypeRegistry, not to this schema instance, so
			// its effect is shared by the whole process.
			schema.InitializeRemoteTypesTable();

			return schema;
		}

		/// <summary>
		/// Runs as a single pass in list order, with each category copying from its base as that
		/// base stands at that moment. In a chain, the base's own inheritance has been applied only
		/// if the base comes earlier in the list. A null BaseCategoryName makes the lookup throw.
		/// </summary>
		private void CascadeObjectCategoryTraits()
		{
			foreach (ObjectCategory c in ObjectCategories)
			{
				if (GetObjectCategoryByName(c.BaseCategoryName) != null)
				{
					c.InheritTraits(GetObjectCategoryByName(c.BaseCategoryName));
				}
			}
		}

		/// <summary>
		/// Uses the same single pass in list order as the category cascade, matching BaseTypeName
		/// against each entry's TypeName; a null BaseTypeName makes the lookup throw.
		/// </summary>
		private void CascadeExtraTypeInfo()
		{
			foreach (ExtraTypeInfo ti in TypeInfos)
			{
				if (GetExtraTypeInfoByName(ti.BaseTypeName) != null)
				{
					ti.InheritFrom(GetExtraTypeInfoByName(ti.BaseTypeName));
				}
			}
		}

		/// <summary>
		/// Fills every enumeration's options once, at load time, so templates returned later by
		/// GetEnumerationTemplateByName already have them.
		/// </summary>
		private void PopulateEnumerations()
		{
			foreach(EnumerationTemplate template in Enumerations)
			{
				template.PopulateOptions();
			}
		}

		private void ReadTypesXMLFile(string basedir)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs or entities named in Types.xml are not fetched while
			// the document loads.
			doc.XmlResolver = null;
			doc.Load(Path.Combine(basedir,"Types.xml"));
			// Get an XML nodelist containing all the type nodes
			XmlNodeList typeNodeList = doc.SelectNodes("/types/type");
			// Iterate over all the type nodes
			foreach(XmlNode node in typeNodeList)
			{
				try
				{
					// Each type node is built on its own. If any call in this block throws
					// ElementNotFoundException, the partly built type is dropped and the loop
					// moves on to the next node.
					ObjectType type = new ObjectType();
					type.Namespace = GartaRa.Common.Utils.XmlHelper.GetTextValue(node,"namespace");
					type.Name = GartaRa.Common.Utils.XmlHelper.GetTextValue(node,"name");
					type.SDXFile = GartaRa.Common.Utils.XmlHelper.GetTextValue(node,"info");
					string genus = GartaRa.Common.Utils.XmlHelper.GetTextValue(node,"genus");
					// An unmatched genus yields ObjectCategory.None rather than null. Extra type
					// info is looked up by the type's own name, not by genus, and is null when no
					// TypeName matches.
					type.Category = GetObjectCategoryByName(genus);
					type.ExtraTypeInfo = GetExtraTypeInfoByName(type.Name);

					// The relative XPath collects the name element of every texture set under this
					// type node. The first child of each name, its text node, is added in document
					// order.
					XmlNodeList textureNodeList = node.SelectNodes("texturesets/textureset/name");
					foreach(XmlElement textureNode in textureNodeList)
					{
						// FirstChild.Value is the element's text, so "<name>Grass</name>" adds the
						// string "Grass".
						type.TextureSets.Add(textureNode.FirstChild.Value);
					}

					// Runs after every field and texture set is filled. The type is added to
					// ObjectTypes only if nothing above threw.
					type.PostUnserializeProcessing();
				
					ObjectTypes.Add(type);
				}
				catch(GartaRa.Common.Utils.ElementNotFoundException e)
				{
					// The modal dialog shows the missing element name and the raw inner XML of the
					// failing node, and loading waits until the user closes it. Only
					// ElementNotFoundException is caught here; other exceptions end the whole
					// load.
					System.Windows.Forms.MessageBox.Show("Unable to locate '"+e.ElementName+"' while unserializing type.  XML:\n"+node.InnerXml,"Error loading type");
				}
			}				
		}

		/// <summary>
		/// Registers the local-to-remote table and then the remote-to-local table. After that,
		/// three extra pairs are added through AddMapping, and none of these three types appears in
		/// either table.
		/// </summary>
		private void InitializeRemoteTypesTable()
		{
			InitializeLocalToRemoteTable();
			InitializeRemoteToLocalTable();

			// Add extra remote-to-local mappings here
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddMapping(typeof(GartaRa.Tools.SLED.Data.PLANTDetailModel),"TerrainPlant::DetailModel");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddMapping(typeof(GartaRa.Tools.SLED.Data.TerrainVegetationBrush),"TerrainVegetationBrush");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddMapping(typeof(GartaRa.Tools.SLED.Data.HabitatMipRaster),"TerrainMipRaster");
		}

		/// <summary>
		/// Maps each local editor class to the remote type name string used for it. Most entries
		/// are mirrored in InitializeRemoteToLocalTable, so adding or renaming a pair means
		/// changing both methods.
		/// </summary>
		private void InitializeLocalToRemoteTable()
		{
			// Add local-to-remote type mappings here
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.GameObject), "Object");
			// Local and remote names do not always match, for example SLEDCamera is "Camera" and
			// GameWorld is "Region".
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.SLEDCamera), "Camera");
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.GameWorld), "Region");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.GameLine),"PrimitiveLine");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.GameLineGroup),"PrimitiveLineGroup");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatTemplate),"TerrainHabitatEditorTemplateLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatTexture),"TerrainHabitatTextureLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatSpecularTexture),"TerrainHabitatSpecularTextureLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatAnimatedTexture),"TerrainHabitatAnimatedTextureLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatSpecularAnimatedTexture),"TerrainHabitatSpecularAnimatedTextureLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatFlipRasterTexture),"TerrainHabitatFlipTextureLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatSpecularFlipRasterTexture),"TerrainHabitatSpecularFlipTextureLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatAnimatedFlipRasterTexture),"TerrainHabitatAnimatedFlipTextureLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatAnimatedSpecularFlipRasterTexture),"TerrainHabitatAnimatedSpecularFlipTextureLayer");
            // A "::" name such as "TerrainHabitatFlipTextureLayer::Frame" is paired here with the
            // nested Frame class, in the same form used for the plant and road sub-types.
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatFlipRasterTexture.Frame),"TerrainHabitatFlipTextureLayer::Frame");
            // HabitatReflectiveTexture is paired with "TerrainHabitatAlphaLayer", a name that does
            // not follow its class name; the reverse entry uses the same string.
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatReflectiveTexture),"TerrainHabitatAlphaLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatShadow),"TerrainHabitatShadowLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatTextureMask),"TerrainHabitatTextureMask");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatBinaryMask),"TerrainHabitatBinaryMask");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatGroup),"TerrainHabitatStackLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.Road),"TerrainHabitatRoadLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatBrush),"TerrainHabitatBrush");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.RoadSegment),"TerrainHabitatRoadLayer::RoadSegment");
            // RoadCurve is paired with the general name "Bezier2d", so the reverse table turns
            // every remote "Bezier2d" into a RoadCurve.
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.RoadCurve),"Bezier2d");
			// LinkableGameObject also sends out "Object", but in the reverse table "Object" maps
			// only to GameObject. An incoming "Object" therefore resolves to GameObject.
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.LinkableGameObject),"Object");

			// PLANT
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTBranch),"TerrainPlant::Branch");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTBranchLOD),"TerrainPlant::Branch::LOD");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTSamplePoint),"TerrainPlant::Branch::Sample");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTLeaf),"TerrainPlant::Leaf");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTLeafLOD),"TerrainPlant::Leaf::LeafLOD");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTLeafSamplePoint),"TerrainPlant::Leaf::LeafSample");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTFoliage),"TerrainPlant::Foliage");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTBranchNode),"TerrainPlant::BranchingNode");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTSimpleNode),"TerrainPlant::SimpleNode");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTNodeComponent),"TerrainPlant::NodeComponent");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTInstancedGraph),"TerrainPlant::InstancedGraphComponent");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTPlant),"TerrainPlant");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.PLANTFile),"TerrainPlantFile");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.HabitatVegetationLayer),"TerrainEditorPlacedPlantLayer");
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.TerrainVegetationFile),"TerrainVegetationFile");

			// Terrain
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.Terrain), "Terrain");
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.TerrainWaterPlane), "TerrainWaterPlane");
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.TerrainRiverMesh), "TerrainRiverMesh");
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.TerrainRiverAnchor), "TerrainRiverAnchor");
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.TerrainShoreEffect), "TerrainShoreWaveEffect");
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.ShoreEffectCurveAnchor), "TerrainShoreWaveEffectCurveAnchor");
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddLocalToRemoteMapping(typeof(GartaRa.Tools.SLED.Data.TerrainHeightBrush), "TerrainHeightBrush");
			// PlantSeedWrapper is registered with AddMapping rather than AddLocalToRemoteMapping
			// and has no entry in InitializeRemoteToLocalTable.
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddMapping(typeof(GartaRa.Tools.SLED.Data.PLANTPlant.PlantSeedWrapper), "TerrainPlant::PlantSeedWrapper");
		}

		/// <summary>
		/// Maps remote type name strings back to local classes. The entries mirror the
		/// local-to-remote table except LinkableGameObject, which has no remote-to-local entry of
		/// its own.
		/// </summary>
		private void InitializeRemoteToLocalTable()
		{
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("Object",typeof(GartaRa.Tools.SLED.Data.GameObject));
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("Camera",typeof(GartaRa.Tools.SLED.Data.SLEDCamera));
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("Region",typeof(GartaRa.Tools.SLED.Data.GameWorld));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("PrimitiveLine",typeof(GartaRa.Tools.SLED.Data.GameLine));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("PrimitiveLineGroup",typeof(GartaRa.Tools.SLED.Data.GameLineGroup));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatEditorTemplateLayer",typeof(GartaRa.Tools.SLED.Data.HabitatTemplate));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatTextureLayer",typeof(GartaRa.Tools.SLED.Data.HabitatTexture));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatSpecularTextureLayer",typeof(GartaRa.Tools.SLED.Data.HabitatSpecularTexture));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatAnimatedTextureLayer",typeof(GartaRa.Tools.SLED.Data.HabitatAnimatedTexture));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatSpecularAnimatedTextureLayer",typeof(GartaRa.Tools.SLED.Data.HabitatSpecularAnimatedTexture));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatFlipTextureLayer",typeof(GartaRa.Tools.SLED.Data.HabitatFlipRasterTexture));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatSpecularFlipTextureLayer",typeof(GartaRa.Tools.SLED.Data.HabitatSpecularFlipRasterTexture));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatAnimatedFlipTextureLayer",typeof(GartaRa.Tools.SLED.Data.HabitatAnimatedFlipRasterTexture));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatAnimatedSpecularFlipTextureLayer",typeof(GartaRa.Tools.SLED.Data.HabitatAnimatedSpecularFlipRasterTexture));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatFlipTextureLayer::Frame",typeof(GartaRa.Tools.SLED.Data.HabitatFlipRasterTexture.Frame));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatAlphaLayer",typeof(GartaRa.Tools.SLED.Data.HabitatReflectiveTexture));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatShadowLayer",typeof(GartaRa.Tools.SLED.Data.HabitatShadow));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatTextureMask",typeof(GartaRa.Tools.SLED.Data.HabitatTextureMask));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatBinaryMask",typeof(GartaRa.Tools.SLED.Data.HabitatBinaryMask));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatStackLayer",typeof(GartaRa.Tools.SLED.Data.HabitatGroup));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatBrush",typeof(GartaRa.Tools.SLED.Data.HabitatBrush));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatRoadLayer",typeof(GartaRa.Tools.SLED.Data.Road));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHabitatRoadLayer::RoadSegment",typeof(GartaRa.Tools.SLED.Data.RoadSegment));
            // "Bezier2d" comes back only as RoadCurve, matching the outgoing entry for RoadCurve.
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("Bezier2d",typeof(GartaRa.Tools.SLED.Data.RoadCurve));

			// PLANT
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::Branch",typeof(GartaRa.Tools.SLED.Data.PLANTBranch));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::Branch::LOD",typeof(GartaRa.Tools.SLED.Data.PLANTBranchLOD));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::Branch::Sample",typeof(GartaRa.Tools.SLED.Data.PLANTSamplePoint));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::Leaf",typeof(GartaRa.Tools.SLED.Data.PLANTLeaf));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::Leaf::LeafLOD",typeof(GartaRa.Tools.SLED.Data.PLANTLeafLOD));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::Leaf::LeafSample",typeof(GartaRa.Tools.SLED.Data.PLANTLeafSamplePoint));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::Foliage",typeof(GartaRa.Tools.SLED.Data.PLANTFoliage));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::BranchingNode",typeof(GartaRa.Tools.SLED.Data.PLANTBranchNode));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::SimpleNode",typeof(GartaRa.Tools.SLED.Data.PLANTSimpleNode));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::NodeComponent",typeof(GartaRa.Tools.SLED.Data.PLANTNodeComponent));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant::InstancedGraphComponent",typeof(GartaRa.Tools.SLED.Data.PLANTInstancedGraph));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlant",typeof(GartaRa.Tools.SLED.Data.PLANTPlant));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainPlantFile",typeof(GartaRa.Tools.SLED.Data.PLANTFile));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainEditorPlacedPlantLayer",typeof(GartaRa.Tools.SLED.Data.HabitatVegetationLayer));
            GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainVegetationFile",typeof(GartaRa.Tools.SLED.Data.TerrainVegetationFile));

			// Terrain
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("Terrain", typeof(GartaRa.Tools.SLED.Data.Terrain));
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainWaterPlane", typeof(GartaRa.Tools.SLED.Data.TerrainWaterPlane));
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainRiverMesh", typeof(GartaRa.Tools.SLED.Data.TerrainRiverMesh));
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainRiverAnchor", typeof(GartaRa.Tools.SLED.Data.TerrainRiverAnchor));
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainShoreWaveEffect", typeof(GartaRa.Tools.SLED.Data.TerrainShoreEffect));
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainShoreWaveEffectCurveAnchor", typeof(GartaRa.Tools.SLED.Data.ShoreEffectCurveAnchor));
			GartaRa.Common.Controls.ViewPanel.RemoteTypeRegistry.AddRemoteToLocalMapping("TerrainHeightBrush", typeof(GartaRa.Tools.SLED.Data.TerrainHeightBrush));
		}

		/// <summary>
		/// The first enumeration whose Name matches exactly, with case counting, is returned; null
		/// means no match. A null sName throws, because Equals is called on it.
		/// </summary>
		public EnumerationTemplate GetEnumerationTemplateByName(string sName)
		{
			foreach(EnumerationTemplate temp in Enumerations)
			{
				if (sName.Equals(temp.Name))
				{
					return temp;
				}
			}

			return null;
		}

		/// <summary>
		/// On a miss this returns ObjectCategory.None, not null, so callers such as
		/// ReadTypesXMLFile get that value for an unknown genus. Matching is exact and
		/// case-sensitive, and a null sName throws.
		/// </summary>
		public ObjectCategory GetObjectCategoryByName(string sName)
		{
			foreach(ObjectCategory cat in ObjectCategories)
			{
				if (sName.Equals(cat.Name))
				{
					return cat;
				}
			}

			return ObjectCategory.None;

		}

		/// <summary>
		/// Counts positions in collection order and returns the position of the first template
		/// whose Name equals sName, so a match at the third entry returns 2. It returns -1 when
		/// nothing matches. Equals is called on the template's Name, so a null sName returns -1
		/// instead of throwing.
		/// </summary>
		public int GetCustomPropertyTemplateIndexByName(string sName)
		{
			int index = 0;
			foreach(CustomPropertyTemplate cpt in CustomPropertyTemplates)
			{
				if (cpt.Name.Equals(sName))
				{
					return index;
				}
				index++;
			}
		
			return -1;
		}

		/// <summary>
		/// Matches on TypeName, exactly and with case counting, returning the first match or null;
		/// this is the lookup behind both CascadeExtraTypeInfo and the per-type info in
		/// ReadTypesXMLFile.
		/// </summary>
		public ExtraTypeInfo GetExtraTypeInfoByName(string sName)
		{
			foreach(ExtraTypeInfo et in TypeInfos)
			{
				if (sName.Equals(et.TypeName))
				{
					return et;
				}
			}

			return null;
		}

		/// <summary>
		/// Both sides are upper-cased before comparing, so "tree" matches a type named "Tree".
		/// ToUpper uses the current culture. ObjectTypes is empty until ReadTypesXMLFile has run.
		/// </summary>
		public ObjectType GetObjectTypeByName(string sName)
		{
			foreach(ObjectType type in ObjectTypes)
			{
				if (sName.ToUpper().Equals(type.Name.ToUpper()))
				{
					return type;
				}			
			}

			return null;
		}

		/// <summary>
		/// Only GameObject holders get properties; any other IPropertyHolder passes through with
		/// nothing added. Each call appends one AddedProperty per custom property name on the
		/// object's type.
		/// </summary>
		public void AddCustomProperties(GartaRa.Common.Controls.IPropertyHolder holder)
		{
			if (holder is GartaRa.Tools.SLED.Data.GameObject)
			{
				Data.GameObject obj = (Data.GameObject)holder;

				// An object with no type cannot list custom properties, so this throws
				// ArgumentException naming the holder parameter.
				if (obj.Type == null)
				{
					throw new ArgumentException("Object is missing a type","holder");
				}

				foreach(string custpropName in obj.Type.CustomProperties)
				{
					// Templates are read from the app-wide App.GameSchema instance by name, not
					// from this instance's own CustomPropertyTemplates.
					CustomPropertyTemplate template = App.GameSchema.CustomPropertyTemplates[custpropName];
					GartaRa.Common.Controls.AddedProperty prop = new GartaRa.Common.Controls.AddedProperty(template.Name);
					// Type.GetType returns null for a name it cannot resolve, which is usually any
					// type outside the calling assembly or mscorlib that is not
					// assembly-qualified.
					prop.Type = Type.GetType(template.TypeName);
					// The editor type is set only when the template names one; otherwise
					// prop.Editor keeps whatever AddedProperty starts with.
					if (template.EditorTypeName != null)
					{
						prop.Editor = Type.GetType(template.EditorTypeName);
					}
					if (template.EditorArgs!=null)
					{
						// Copies the template's editor arguments into a plain object array in the
						// same order; two stored arguments give a two-element array. A count of
						// zero gives an empty array, and a null EditorArgs leaves prop.EditorArgs
						// unset.
						object[] args = new object[template.EditorArgs.Count];
						for(int i=0;i<template.EditorArgs.Count;i++)
						{
							args[i] = template.EditorArgs[i];
						}
						prop.EditorArgs = args;
					}
					// The property is tied to this object before it is added to the object's own
					// PropertySet.
					prop.DataSource = obj;
					obj.PropertySet.Add(prop);	
				}
			}
		}
	}
}
