// Stand-in for the Tesla preview renderer, Tesla_pt.exe: it keeps what the editor sends and draws
// nothing. This file holds the type table that it hands out at connect time.
using System;
using System.Collections;
using System.IO;

namespace TeslaStandIn
{
	/// <summary>
	/// One remote property: its name, its type string and, from the type, its size on the wire.
	/// </summary>
	public class Prop
	{
		public string Name;
		public string Type;

		/// <summary>
		/// Set for the sub-objects that the engine makes along with their owner, such as a
		/// terrain's containers or a texture layer's mip raster. The editor only ever gets them
		/// from a query.
		/// </summary>
		public bool Owned;

		public int Size
		{
			get
			{
				switch (Type)
				{
				case "bool": return 1;
				case "char*": return Server.NAME_SIZE;
				case "RwMatrix3": return 48;
				case "RwV3d": return 12;
				case "RwV2d": return 8;
				case "RwRGBAReal": return 16;
				default: return 4;
				}
			}
		}

		/// <summary>
		/// Every type that is not a plain value names an object, sent as its id.
		/// </summary>
		public bool IsRef
		{
			get { return Size == 4 && Type != "int" && Type != "float" && Type != "RwRGBA"; }
		}
	}

	/// <summary>
	/// The remote types that the editor registers, each with the properties that its local classes
	/// carry with a RemoteName, inherited ones included. A type string that ends in '+' marks an
	/// owned sub-object. Texture layers never list Parent: the local HabitatTexture hides the base
	/// Parent with a new one, and the client's reflection then throws on every update.
	/// </summary>
	public class TypeTable
	{
		const string OBJ = "Name:char* IsSaved:bool";
		const string LAYER = OBJ + " Mask:HabitatMask* Layer:int";
		const string PLACED = " Size:RwV2d Center:RwV2d Angle:float MipRaster:TerrainMipRaster+ BlendMode:int UVAddressing:int Color:RwRGBA";
		const string TEXTURE = LAYER + " TextureName:char*" + PLACED;
		const string FLIP = LAYER + PLACED + " FlipSpeed:float FrameContainer:TGPropertyContainer+";
		const string SPECULAR = " TextureMaskName:char* TextureMaskSize:RwV2d";
		const string ANIMATED = " AnimationSpeed:RwV2d";
		const string OWNER = OBJ + " HabitatLayers:TGPropertyContainer+";
		const string ANCHOR = "Location:RwV2d NextControl:RwV2d PreviousControl:RwV2d";
		const string BRUSH = "ImagePath:char* WorldSizeX:float WorldSizeZ:float";
		const string NODE = "Name:char* Components:TGPropertyContainer+ LODCullValue:float";
		const string COMPONENT = "Name:char* TextureName:char* U:float V:float UW:float VH:float Color:RwRGBA UseRandomColor:bool RandomColor:RwRGBA";
		const string LOD = " RenderStyle:int LODSwitchPixelSize:float";

		static readonly string[] s_kTable =
		{
			"unknown", "",
			"TGPropertyContainer", "",
			"RangeFloat", "Max:float Min:float Clamp:RangeFloat*",
			"RangeInt", "Max:int Min:int Clamp:RangeInt*",
			"Camera", "ParallelProjection:bool NearClipDistance:float FarClipDistance:float ViewWindow:RwV2d ViewMatrix:RwMatrix3 BgColor:RwRGBA Position:RwV3d Rotation:RwMatrix3",
			"Region", "Environment:char* RenderSkydome:bool Terrain:Terrain+ SunColor:RwRGBAReal AmbientColor:RwRGBAReal CloudLayerStart:float CloudLayerEnd:float CloudThickness:float",
			"Object", "Radius:float LastHPIdx:int HPTranslate:RwV3d HPRotation:RwMatrix3 LODDistance0:float LODDistance1:float LODDistance2:float LODDistance3:float LODDistance4:float ModelFileName:char* Name:char* Type:char* Rotation:RwMatrix3 Position:RwV3d SnapToGround:bool Hidden:bool",
			"PrimitiveLine", "Start:RwV3d End:RwV3d StartColor:RwRGBA EndColor:RwRGBA",
			"PrimitiveLineGroup", "Rotation:RwMatrix3 Position:RwV3d",
			"Terrain", OWNER + " Vegetation:TGPropertyContainer+ RenderVegetation:bool VerticalSize:float MinLandScreenPixelToTexelRatio:float MaxLandGeomErrorSize:float LandCoverageStrengthFactor:float LandCoverageSideBias:float WaterScreenPixelToTexelRatio:float WaterCoverageStrengthFactor:float SkyColor:RwRGBA SunColor:RwRGBA SunVector:RwV3d EffectSunVector:RwV3d SunAngularSize:float HabitatTemplates:TGPropertyContainer+ WaterPlanes:TGPropertyContainer+ RiverMeshes:TGPropertyContainer+ ShoreEffects:TGPropertyContainer+",
			"TerrainWaterPlane", OWNER + " Height:float Color:RwRGBA ImagePath:char*",
			"TerrainRiverMesh", OWNER + " Anchors:TGPropertyContainer+ DefaultWidth:float DefaultColor:RwRGBA",
			"TerrainRiverAnchor", ANCHOR + " Color:RwRGBA Height:float LeftWidth:float PreviousControlLeftWidth:float NextControlLeftWidth:float RightWidth:float PreviousControlRightWidth:float NextControlRightWidth:float",
			"TerrainShoreWaveEffect", OBJ + " CurveAnchors:TGPropertyContainer+ TravelHeight:float ExpandHeight:float TravelTime:float ExpandTime:float RecessTime:float RestTime:float MovementSpeed:float SegmentWidth:float ContractedSize:float ExpandedSize:float RecessedSize:float TravelColor:RwRGBA ExpandColor:RwRGBA RecessColor:RwRGBA NumGenerations:int TextureName:char*",
			"TerrainShoreWaveEffectCurveAnchor", ANCHOR,
			"TerrainHabitatEditorTemplateLayer", OBJ + " Template:HabitatLayer* Instances:TGPropertyContainer+",
			"TerrainHabitatStackLayer", LAYER + " Layers:TGPropertyContainer+",
			"TerrainHabitatTextureLayer", TEXTURE,
			"TerrainHabitatSpecularTextureLayer", TEXTURE + SPECULAR,
			"TerrainHabitatAnimatedTextureLayer", TEXTURE + ANIMATED,
			"TerrainHabitatSpecularAnimatedTextureLayer", TEXTURE + ANIMATED + SPECULAR,
			"TerrainHabitatFlipTextureLayer", FLIP,
			"TerrainHabitatSpecularFlipTextureLayer", FLIP + SPECULAR,
			"TerrainHabitatAnimatedFlipTextureLayer", FLIP + ANIMATED,
			"TerrainHabitatAnimatedSpecularFlipTextureLayer", FLIP + ANIMATED + SPECULAR,
			"TerrainHabitatFlipTextureLayer::Frame", "TextureName:char*",
			"TerrainHabitatAlphaLayer", LAYER + " TextureName:char* MipRaster:TerrainMipRaster+",
			"TerrainHabitatShadowLayer", TEXTURE + " AssociatedObjects:TGPropertyContainer+",
			"TerrainHabitatTextureMask", OBJ + " Size:RwV2d Center:RwV2d Angle:float TextureName:char* UVAddressing:int",
			"TerrainHabitatBinaryMask", OBJ + " TransitionBankName:char* MaskID:int",
			"TerrainHabitatRoadLayer", LAYER + " EditMode:bool TextureName:char* DetailTextureName:char* Width:float TextureSize:float DetailFadeIn:float DetailFadeInDelta:float DetailAlpha:float DetailTextureSize:RwV2d Segments:TGPropertyContainer+",
			"TerrainHabitatRoadLayer::RoadSegment", "Curve:Bezier2d+",
			"Bezier2d", "Start:RwV2d StartControl:RwV2d End:RwV2d EndControl:RwV2d",
			"TerrainHabitatBrush", BRUSH,
			"TerrainHeightBrush", BRUSH + " Strength:float Bias:float DetailLevel:int ApplyMode:int",
			"TerrainVegetationBrush", BRUSH + " Density:float",
			"TerrainMipRaster", "AutoLODCull:bool MaxLOD:int MinLOD:int FadeinDeltaLOD:int",
			"TerrainEditorPlacedPlantLayer", "Name:char* Plant:TerrainPlant EditorPlant:TerrainPlant",
			"TerrainVegetationFile", "Objects:TGPropertyContainer+ CurrentEditFile:TerrainObjectFile*",
			"TerrainPlantFile", "CurrentEditFile:TerrainPlantFile Objects:TGPropertyContainer+",
			"TerrainPlant", "Name:char* Root:PLANTNode* MasterTextureName:char* VIFSize:int FarCullDistance:float MaxHeight:float SeedContainer:TGPropertyContainer RandomSeed:int",
			"TerrainPlant::PlantSeedWrapper", "Seed:int",
			"TerrainPlant::SimpleNode", NODE + " RenderType:int ComponentProbability:float",
			"TerrainPlant::BranchingNode", NODE + " ParentComponent:TerrainPlant::Branch ChildAngle:RangeFloat*+ ChildPosition:RangeFloat*+ ChildCount:RangeInt*+ ApplyScale:bool ScaleFactor:float",
			// Nodes before Component: a query answers in this order, and the client's Component
			// setter walks the nodes.
			"TerrainPlant::NodeComponent", "Name:char* Nodes:TGPropertyContainer+ Component:PLANTGraphObject* Scale:float Rotation:RwMatrix3 RandomUpRotation:bool RandomScaleRange:RangeFloat*+ Translation:RwV3d FadeInBegin:float FadeInFull:float FadeOutBegin:float FadeOutFull:float",
			"TerrainPlant::InstancedGraphComponent", "Name:char* Root:TerrainPlant::NodeComponent",
			"TerrainPlant::Branch", COMPONENT + " LODS:TGPropertyContainer+",
			"TerrainPlant::Branch::LOD", "Samples:TGPropertyContainer+" + LOD,
			"TerrainPlant::Branch::Sample", "Position:RwV3d Radius:float",
			"TerrainPlant::Leaf", COMPONENT + " LODS:TGPropertyContainer+ Width:float Dip:float",
			"TerrainPlant::Leaf::LeafLOD", "LeafSamples:TGPropertyContainer+" + LOD,
			"TerrainPlant::Leaf::LeafSample", "Position:RwV3d",
			"TerrainPlant::Foliage", COMPONENT + " Size:RwV2d Offset:RwV3d BillboardType:int UseLighting:bool",
			"TerrainPlant::DetailModel", "Name:char* ModelName:char*",
		};

		static ArrayList s_kNames = new ArrayList();
		static Hashtable s_kProps = new Hashtable();

		static TypeTable()
		{
			for (int i = 0; i < s_kTable.Length; i += 2)
			{
				ArrayList kProps = new ArrayList();
				foreach (string sEntry in s_kTable[i + 1].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					Prop p = new Prop();
					string[] kParts = sEntry.Split(':');
					p.Name = kParts[0];
					p.Owned = kParts[1].EndsWith("+");
					p.Type = kParts[1].TrimEnd('+');
					kProps.Add(p);
				}
				s_kNames.Add(s_kTable[i]);
				s_kProps[s_kTable[i]] = kProps;
			}
		}

		/// <summary>
		/// The properties of a remote type in table order; none for a type the table lacks.
		/// </summary>
		public static ArrayList Props(string sType)
		{
			ArrayList kProps = (ArrayList)s_kProps[sType];
			return kProps != null ? kProps : new ArrayList();
		}

		public static Prop Find(string sType, string sName)
		{
			foreach (Prop p in Props(sType))
			{
				if (p.Name == sName)
					return p;
			}
			return null;
		}

		/// <summary>
		/// The REQUEST_TYPE_TABLE reply: the type count, then per type its name, an int the client
		/// skips, the property count and each property's name and type string.
		/// </summary>
		public static void Write(BinaryWriter w)
		{
			w.Write(s_kNames.Count);
			foreach (string sType in s_kNames)
			{
				Server.WriteString(w, sType);
				w.Write(0);
				w.Write(Props(sType).Count);
				foreach (Prop p in Props(sType))
				{
					Server.WriteString(w, p.Name);
					Server.WriteString(w, p.Type);
				}
			}
		}
	}
}
