/*
 * Holds the editor-side terrain: render tuning values, sun and sky lighting, and the containers of
 * habitat templates, water planes, river meshes and shore effects, along with the shadow layers
 * generated for game objects. Most tuning setters call UpdateRemote, and the lighting setters
 * derive the Actual colors, which are the values that carry the remote names. Fixup walks the
 * loaded habitat layers to register roads and to rebuild the shadow-number bookkeeping that
 * AddShadow, RemoveShadow and ClearAllShadows share. Lighting and effect values move to and from
 * XML through the paired Serialize and Unserialize methods.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;

using Belief.Math3D;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Controls;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	[System.Serializable]
	public class Terrain : HabitatOwner
	{
		public Terrain()
		{
		}

		GenericPropertyContainer m_kVegetationLayers;
		bool m_bRenderVegetation = true;

		[EditPropertyAttribute(RemoteName="Vegetation", Hidden=true)]
		public GenericPropertyContainer VegetationLayers
		{
			get { return m_kVegetationLayers; }
			set { m_kVegetationLayers = value; }
		}

		[EditPropertyAttribute(RemoteName="RenderVegetation", Hidden=true)]
		public bool RenderVegetation
		{
			get { return m_bRenderVegetation; }
			set { m_bRenderVegetation = value; UpdateRemote(); }
		}

		/// <summary>
		/// Fixup and AddShadow both dereference World with no null check, so it has to be set
		/// before either runs.
		/// </summary>
		GameWorld m_kWorld;
		public GameWorld World
		{
			get { return m_kWorld; }
			set { m_kWorld = value; }
		}

		/// <summary>
		/// Rebuilds runtime state from the loaded layers. Roads are handed to the world's road
		/// manager, and shadow numbers and object-to-shadow links are recovered from the
		/// HabitatShadow layers. Only then does base.Fixup run, followed by the water planes, the
		/// templates and the river meshes.
		/// </summary>
		public override void Fixup()
		{
			// Inform the terrain of its roads and retrieve the existing shadows
			foreach(HabitatLayer kLayer in HabitatLayers)
			{
				if(kLayer is Road)
				{
					World.RoadManager.AddRemoteRoad((Road)kLayer);
				}
				else if(kLayer is HabitatShadow)
				{
					HabitatShadow kHabitatShadow = (HabitatShadow)kLayer;
					// Shadow texture names end in '_' followed by the number AddShadow gave them,
					// so "..._shadow_3" yields 3. A name without a numeric tail makes int.Parse
					// throw.
					int iLast = kHabitatShadow.TextureName.LastIndexOf('_');
					string sNumber = kHabitatShadow.TextureName.Substring(iLast+1);
					int iNumber = int.Parse(sNumber);
					// Keeps the free list ascending and below m_iMaxShadowNumber. For example,
					// with max 0, finding shadow 3 adds 0, 1 and 2 as free and sets max to 4.
					// Finding shadow 1 afterwards removes 1 from the free list and leaves max at
					// 4.
					m_kFreeNumberArray.Remove(iNumber);
					if(m_iMaxShadowNumber <= iNumber)
					{
						for(int i=m_iMaxShadowNumber;i<iNumber;i++) m_kFreeNumberArray.Add(i);
						m_iMaxShadowNumber = iNumber+1;
					}

					// Every object covered by this shadow maps back to the same layer, which lets
					// RemoveShadow find the layer from any one of them.
					foreach(GameObject kAssociatedObject in kHabitatShadow.AssociatedObjects)
					{
						m_kObjectToShadow[kAssociatedObject] = kLayer;
					}
				}
			}

			base.Fixup();

			foreach(TerrainWaterPlane kWaterPlane in WaterPlanes)
			{
				kWaterPlane.Fixup();
			}

			foreach(HabitatTemplate kTemplate in HabitatTemplates)
			{
				kTemplate.Fixup();
			}
			// RiverMeshes may be null here, and then it is skipped.
			if(RiverMeshes != null)
			{
				foreach(TerrainRiverMesh riverMesh in RiverMeshes)
				{
					riverMesh.Fixup();
				}
			}
		}

		float m_fVerticalSize;
		[EditPropertyAttribute(RemoteName="VerticalSize",Hidden=true)]
		public float VerticalSize
		{
			get { return m_fVerticalSize; }
			set { m_fVerticalSize = value; }
		}

		float m_fMinLandScreenPixelToTexelRatio;
		[EditPropertyAttribute(RemoteName="MinLandScreenPixelToTexelRatio")]
		public float MinLandScreenPixelToTexelRatio
		{
			get { return m_fMinLandScreenPixelToTexelRatio; }
			set { m_fMinLandScreenPixelToTexelRatio = value; UpdateRemote(); }
		}

		float m_fMaxLandGeomErrorSize;
		[EditPropertyAttribute(RemoteName="MaxLandGeomErrorSize")]
		public float MaxLandGeomErrorSize
		{
			get { return m_fMaxLandGeomErrorSize; }
			set { m_fMaxLandGeomErrorSize = value; UpdateRemote(); }
		}

		float m_fLandCoverageStrengthFactor;
		[EditPropertyAttribute(RemoteName="LandCoverageStrengthFactor")]
		public float LandCoverageStrengthFactor
		{
			get { return m_fLandCoverageStrengthFactor; }
			set { m_fLandCoverageStrengthFactor = value; UpdateRemote(); }
		}

		float m_fLandCoverageSideBias;
		[EditPropertyAttribute(RemoteName="LandCoverageSideBias")]
		public float LandCoverageSideBias
		{
			get { return m_fLandCoverageSideBias; }
			set { m_fLandCoverageSideBias = value; UpdateRemote(); }
		}


		float m_fWaterScreenPixelToTexelRatio;
		[EditPropertyAttribute(RemoteName="WaterScreenPixelToTexelRatio")]
		public float WaterScreenPixelToTexelRatio
		{
			get { return m_fWaterScreenPixelToTexelRatio; }
			set { m_fWaterScreenPixelToTexelRatio = value; UpdateRemote(); }
		}

		float m_fWaterCoverageStrengthFactor;
		[EditPropertyAttribute(RemoteName="WaterCoverageStrengthFactor")]
		public float WaterCoverageStrengthFactor
		{
			get { return m_fWaterCoverageStrengthFactor; }
			set { m_fWaterCoverageStrengthFactor = value; UpdateRemote(); }
		}


		#region Lighting Values
		/// <summary>
		/// The Actual colors carry the remote names SkyColor and SunColor. The setters of SkyColor
		/// and SunColor derive them, so assigning an Actual color directly leaves its source color
		/// unchanged.
		/// </summary>
		Color4 m_kActualSkyColor;
		[EditPropertyAttribute(RemoteName="SkyColor",Hidden=true)]
		public Color4 ActualSkyColor
		{
			get{ return m_kActualSkyColor; }
			set{ m_kActualSkyColor = value; }
		}

		Color4 m_kSkyColor;
		public Color4 SkyColor
		{
			get{ return m_kSkyColor; }
			set
			{ 
				m_kSkyColor = value; 
				// Each channel is scaled by 0.5 times the intensity. An intensity of 2 gives a
				// factor of 1, and an intensity of 1 gives a factor of 0.5.
				ColorSingle k = (ColorSingle)(Color)m_kSkyColor; 
				// store that "ColorInColor = Real Color / 2f", loading the game checks if
				// the global skyscalar is > 2
				k *= 0.5f * SkyIntensity;
				m_kActualSkyColor = (Color4)(Color)k; 
			}
		}

		float m_fSkyIntensity;
		public float SkyIntensity
		{
			get { return m_fSkyIntensity; }
			set
			{ 
				m_fSkyIntensity = value;
				// Self-assignment reruns the SkyColor setter, so ActualSkyColor is recomputed with
				// the intensity just stored.
				SkyColor = SkyColor;
			}
		}

		Color4 m_kActualSunColor;
		[EditPropertyAttribute(RemoteName="SunColor",Hidden=true)]
		public Color4 ActualSunColor
		{
			get{ return m_kActualSunColor; }
			set{ m_kActualSunColor = value; }
		}

		Color4 m_kSunColor;
		public Color4 SunColor
		{
			get{ return m_kSunColor; }
			set
			{ 
				m_kSunColor = value; 
				ColorSingle k = (ColorSingle)(Color)m_kSunColor; 
				// store that "ColorInColor = Real Color / 2f", loading the game checks if
				// the global skyscalar is > 2
				k *= 0.5f * SunIntensity;
				m_kActualSunColor = (Color4)(Color)k; 
			}
		}

		float m_fSunIntensity;
		public float SunIntensity
		{
			get { return m_fSunIntensity; }
			set
			{ 
				m_fSunIntensity = value;
				// Same as SkyIntensity: this reruns the SunColor setter so that ActualSunColor
				// reflects the new factor.
				SunColor = SunColor;
			}
		}


		/// <summary>
		/// There is no setter, so UnserializeLightingValues is the only thing that writes
		/// Elevation. It is independent of SunVector.
		/// </summary>
		float m_fElevation;
		public float Elevation
		{ 
			get { return m_fElevation; }
		}

		Vector3D m_kSunVector;
		[EditPropertyAttribute(RemoteName="SunVector", Hidden=true)]
		public Vector3D SunVector
		{
			get{ return m_kSunVector; }
			set{ m_kSunVector = value; }
		}

		float m_fEffectElevation;
		public float EffectElevation
		{ 
			get { return m_fEffectElevation; }
		}

		Vector3D m_kEffectSunVector;
		[EditPropertyAttribute(RemoteName="EffectSunVector", Hidden=true)]
		public Vector3D EffectSunVector
		{
			get{ return m_kEffectSunVector; }
			set{ m_kEffectSunVector = value; }
		}

		float m_fSunAngularSize;
		[EditPropertyAttribute(RemoteName="SunAngularSize", Hidden=true)]
		public float SunAngularSize
		{
			get{ return m_fSunAngularSize; }
			set{ m_fSunAngularSize = value; }
		}


		/// <summary>
		/// Writes the sun and sky values as named child values of kParent. Color bytes are stored
		/// as 0..1 floats, so 255 becomes 1.0. Each name is collected in the order it is written,
		/// and the list is then given to XmlHelper.RearrangeChildren.
		/// </summary>
		public void SerializeLightingValues(XmlNode kParent)
		{
			StringCollection kCollection = new StringCollection();

			kCollection.Add( "R" );
			XmlHelper.SafeReplaceValue( kParent, "R", ((float)SunColor.r/255.0f) );

			kCollection.Add( "G" );
			XmlHelper.SafeReplaceValue( kParent, "G", ((float)SunColor.g/255.0f) );

			kCollection.Add( "B" );
			XmlHelper.SafeReplaceValue( kParent, "B", ((float)SunColor.b/255.0f) );

			kCollection.Add( "SunIntensity" );
			XmlHelper.SafeReplaceValue( kParent, "SunIntensity", SunIntensity );

			kCollection.Add( "Elevation" );
			XmlHelper.SafeReplaceValue( kParent, "Elevation", Elevation );

			kCollection.Add( "EffectElevation" );
			XmlHelper.SafeReplaceValue( kParent, "EffectElevation", EffectElevation );

			kCollection.Add( "Size" );
			XmlHelper.SafeReplaceValue( kParent, "Size", SunAngularSize );

			kCollection.Add( "AmbientR" );
			XmlHelper.SafeReplaceValue( kParent, "AmbientR", ((float)SkyColor.r/255.0f) );

			kCollection.Add( "AmbientG" );
			XmlHelper.SafeReplaceValue( kParent, "AmbientG", ((float)SkyColor.g/255.0f) );

			kCollection.Add( "AmbientB" );
			XmlHelper.SafeReplaceValue( kParent, "AmbientB", ((float)SkyColor.b/255.0f) );

			kCollection.Add( "SkyIntensity" );
			XmlHelper.SafeReplaceValue( kParent, "SkyIntensity", ((float)SkyIntensity) );

			XmlHelper.RearrangeChildren( kParent, kCollection );
		}


		/// <summary>
		/// Reverses SerializeLightingValues. Each 0..1 float is multiplied by 255 and cast to byte,
		/// which truncates, so 0.5 becomes 127. Only r, g and b are read; alpha stays as it was.
		/// </summary>
		public void UnserializeLightingValues(XmlNode kParent)
		{
			m_kSunColor.r = (byte)(XmlHelper.GetFloatValue(kParent,"R",0.0f) * 255.0f);
			m_kSunColor.g = (byte)(XmlHelper.GetFloatValue(kParent,"G",0.0f) * 255.0f);
			m_kSunColor.b = (byte)(XmlHelper.GetFloatValue(kParent,"B",0.0f) * 255.0f);
			// The fields are written directly and the setter runs once afterwards, so the Actual
			// color uses the loaded intensity. Assigning SunColor and then SunIntensity through
			// the properties would first compute with the old intensity.
			m_fSunIntensity = XmlHelper.GetFloatValue(kParent,"SunIntensity",1.0f);

			// Call setter once, in the outside world it is illegal that the colors directly
			SunColor = SunColor;

			// Missing entries fall back to defaults: size and effect elevation to 0, elevation to
			// 0.5, and both intensities to 1.
			m_fSunAngularSize = XmlHelper.GetFloatValue(kParent,"Size",0.0f);
			m_fElevation = XmlHelper.GetFloatValue(kParent, "Elevation", 0.5f);
			m_fEffectElevation = XmlHelper.GetFloatValue(kParent, "EffectElevation", 0.0f);

			m_kSkyColor.r = (byte)(XmlHelper.GetFloatValue(kParent,"AmbientR",0.0f) * 255.0f);
			m_kSkyColor.g = (byte)(XmlHelper.GetFloatValue(kParent,"AmbientG",0.0f) * 255.0f);
			m_kSkyColor.b = (byte)(XmlHelper.GetFloatValue(kParent,"AmbientB",0.0f) * 255.0f);
			// Loaded in the same order as the sun values, so ActualSkyColor is derived from both
			// the loaded color and the loaded intensity.
			m_fSkyIntensity = XmlHelper.GetFloatValue(kParent,"SkyIntensity",1.0f);
			
			// Call setter once, in the outside world it is illegal that the colors directly
			SkyColor = SkyColor;
		}

		string m_sGroundExpLargeEffect;
		public string GroundExpLargeEffect
		{
			get{ return m_sGroundExpLargeEffect; }
			set{ m_sGroundExpLargeEffect = value; }
		}

		/// <summary>
		/// Writes only the ground explosion effect name, under the
		/// DataLabel.TerrainGroundExpLargeEffect key.
		/// </summary>
		public void SerializeTerrainEffectValues(XmlNode kParent)
		{
			StringCollection kCollection = new StringCollection();

			kCollection.Add( DataLabel.TerrainGroundExpLargeEffect );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.TerrainGroundExpLargeEffect, GroundExpLargeEffect );		
		}

		public void UnserializeTerrainEffectValues(XmlNode kParent)
		{
			try
			{
				// A null or empty result, or an XmlException while reading, leaves the field set
				// to "DustPlume".
				m_sGroundExpLargeEffect = XmlHelper.GetTextValue(kParent,DataLabel.TerrainGroundExpLargeEffect, "GroundEXPlrg");

				if( ( m_sGroundExpLargeEffect == null ) ||
					( m_sGroundExpLargeEffect.Equals(String.Empty)) )
				{
					m_sGroundExpLargeEffect = "DustPlume";
				}
			}
			catch( XmlException e )
			{
				string s = e.StackTrace;
				m_sGroundExpLargeEffect = "DustPlume"; 
			}	
		}
		#endregion Lighting Values

		#region Manage Habitats
		GenericPropertyContainer m_kHabitatTemplates;
		[EditPropertyAttribute(RemoteName="HabitatTemplates", Hidden=true)]
		public GenericPropertyContainer HabitatTemplates
		{
			get { return m_kHabitatTemplates; }
			set { m_kHabitatTemplates = value; }
		}

		/// <summary>
		/// These are declared with new, so they hide the base-class members. Code holding a
		/// HabitatOwner reference reaches the base versions and never raises these events.
		/// </summary>
		public new event HabitatEventHandler TemplateAdded;

		public new event HabitatEventHandler TemplateRemoved;

		public new void AddTemplate(HabitatTemplate kTemplate)
		{
			m_kHabitatTemplates.Add(kTemplate);

			// Fire event
			if(TemplateAdded != null)
			{
				TemplateAdded(this,new HabitatEventArgs(kTemplate));
			}
		}

		/// <summary>
		/// The template is removed and its remote side destroyed before TemplateRemoved fires, so
		/// handlers already see it gone.
		/// </summary>
		public new void RemoveTemplate(HabitatTemplate kTemplate)
		{
			m_kHabitatTemplates.Remove(kTemplate);
			kTemplate.DestroyRemote();

			// Fire event
			if(TemplateRemoved != null)
			{
				TemplateRemoved(this,new HabitatEventArgs(kTemplate));
			}
		}

		/// <summary>
		/// Returns the first template whose Name equals sName exactly under string ==, or null if
		/// none matches.
		/// </summary>
		public HabitatTemplate GetTemplateByName(string sName)
		{
			HabitatTemplate kTemplate = null;
			foreach(HabitatTemplate kT in HabitatTemplates)
			{
				if(kT.Name == sName)
				{
					kTemplate = kT;
					break;
				}
			}
			return kTemplate;
		}

		public event HabitatEventHandler SelectionChanged;

		HabitatLayerEditor m_kSelectedLayer = null;
        /// <summary>
        /// SelectionChanged fires on every assignment, including reassigning the same editor. The
        /// event argument is the editor's Layer, or null when the selection is cleared.
        /// </summary>
        public HabitatLayerEditor SelectedLayer
		{
			get { return m_kSelectedLayer; }
			set 
			{
				m_kSelectedLayer = value;
 
				// Fire selection changed
				if(SelectionChanged != null)
				{
    				SelectionChanged(this, new HabitatEventArgs(m_kSelectedLayer != null ? m_kSelectedLayer.Layer : null));
				}
			}
		}
		#endregion Manage Habitats

		#region Manage WaterPlanes
		/// <summary>
		/// Water planes, river meshes and shore effects follow the same pattern. Add fires its
		/// event after the insert. Remove takes the item out, calls DestroyRemote, then fires its
		/// event.
		/// </summary>
		GenericPropertyContainer m_kWaterPlanes;
		[EditPropertyAttribute(RemoteName="WaterPlanes", Hidden=true)]
		public GenericPropertyContainer WaterPlanes
		{
			get { return m_kWaterPlanes; }
			set { m_kWaterPlanes = value; }
		}

		public event HabitatEventHandler WaterPlaneAdded;

		public event HabitatEventHandler WaterPlaneRemoved;

		public void AddWaterPlane(TerrainWaterPlane kWaterPlane)
		{
			m_kWaterPlanes.Add(kWaterPlane);

			// Fire event
			if(WaterPlaneAdded != null)
			{
				WaterPlaneAdded(this,new HabitatEventArgs(kWaterPlane));
			}
		}

		public void RemoveWaterPlane(TerrainWaterPlane kWaterPlane)
		{
			m_kWaterPlanes.Remove(kWaterPlane);
			kWaterPlane.DestroyRemote();

			// Fire event
			if(WaterPlaneRemoved != null)
			{
				WaterPlaneRemoved(this,new HabitatEventArgs(kWaterPlane));
			}
		}
		#endregion Manage WaterPlanes

		#region Manage RiverMeshes
		GenericPropertyContainer m_kRiverMeshes;
		[EditPropertyAttribute(RemoteName="RiverMeshes", Hidden=true)]
		public GenericPropertyContainer RiverMeshes
		{
			get { return m_kRiverMeshes; }
			set { m_kRiverMeshes = value; }
		}

		public event HabitatEventHandler RiverMeshAdded;

		public event HabitatEventHandler RiverMeshRemoved;

		public void AddRiverMesh(TerrainRiverMesh kRiverMesh)
		{
			m_kRiverMeshes.Add(kRiverMesh);

			// Fire event
			if(RiverMeshAdded != null)
			{
				RiverMeshAdded(this,new HabitatEventArgs(kRiverMesh));
			}
		}

		public void RemoveRiverMesh(TerrainRiverMesh kRiverMesh)
		{
			m_kRiverMeshes.Remove(kRiverMesh);
			kRiverMesh.DestroyRemote();

			// Fire event
			if(RiverMeshRemoved != null)
			{
				RiverMeshRemoved(this,new HabitatEventArgs(kRiverMesh));
			}
		}
		#endregion

		#region Manage ShoreEffects
		GenericPropertyContainer m_kShoreEffects;
		[EditPropertyAttribute(RemoteName="ShoreEffects", Hidden=true)]
		public GenericPropertyContainer ShoreEffects
		{
			get { return m_kShoreEffects; }
			set { m_kShoreEffects = value; }
		}

		public event HabitatEventHandler ShoreEffectAdded;

		public event HabitatEventHandler ShoreEffectRemoved;

		public void AddShoreEffect(TerrainShoreEffect kShoreEffect)
		{
			m_kShoreEffects.Add(kShoreEffect);
			
			// Fire event
			if(ShoreEffectAdded != null)
			{
				ShoreEffectAdded(this,new HabitatEventArgs(kShoreEffect));
			}
		}

		public void RemoveShoreEffect(TerrainShoreEffect kShoreEffect)
		{
			m_kShoreEffects.Remove(kShoreEffect);
			kShoreEffect.DestroyRemote();

			// Fire event
			if(ShoreEffectRemoved != null)
			{
				ShoreEffectRemoved(this,new HabitatEventArgs(kShoreEffect));
			}
		}
		#endregion

		#region Shadow Handling
		/// <summary>
		/// Maps each GameObject to its HabitatShadow layer. Several objects can share one shadow.
		/// </summary>
		Hashtable m_kObjectToShadow = new Hashtable();
		/// <summary>
		/// One past the highest shadow number handed out. It only grows, until ClearAllShadows
		/// resets it.
		/// </summary>
		int m_iMaxShadowNumber = 0;
		/// <summary>
		/// Numbers below m_iMaxShadowNumber that are not in use, kept in ascending order.
		/// </summary>
		ArrayList m_kFreeNumberArray = new System.Collections.ArrayList();
		
		/// <summary>
		/// Reuses the smallest free number first. For example, free {1, 4} with max 6 returns 1. An
		/// empty list returns 6 and raises max to 7.
		/// </summary>
		int UseNextFreeShadowNumber()
		{
			int iRet = 0;
			if(m_kFreeNumberArray.Count > 0)
			{
				iRet = (int)m_kFreeNumberArray[0];
				m_kFreeNumberArray.RemoveAt(0);
			}
			else
			{
				iRet = m_iMaxShadowNumber++;
			}
			return iRet;
		}

		/// <summary>
		/// Generates a single shadow layer covering every object in c. Any shadow an object already
		/// has is removed first, which also unlinks the other objects that shared it. The new
		/// shadow is added as a layer, and each object is mapped to it.
		/// </summary>
		public void AddShadow(ICollection c,int iPixelSize, int iAlpha)
		{
			foreach(GameObject o in c)
			{
				RemoveShadow(o);
			}

			// Takes the bare file name of the world's environment file, cutting at either slash
			// kind and before the last dot. For example, "maps\desert.env" yields "desert".
			string sTextureName = World.EnvironmentFilename;
			int iLastSlash = sTextureName.LastIndexOf('\\');
			int iLastSlash2 = sTextureName.LastIndexOf('/');
			int iExt = sTextureName.LastIndexOf('.');
			iLastSlash = iLastSlash > iLastSlash2 ? iLastSlash : iLastSlash2;
			sTextureName = sTextureName.Substring(iLastSlash + 1,iExt - iLastSlash - 1);

			int iNum = UseNextFreeShadowNumber();
			// The texture name ends in "_" plus the number. Fixup and RemoveShadow parse that tail
			// back, so the format must stay as it is.
			sTextureName = "TerrainShadows/" + sTextureName + "_shadow_" + iNum;
			HabitatShadow kShadow = GartaRa.Tools.SLED.Tesla.TeslaClientSLED.SLEDInstance.GenerateShadow(World,sTextureName,iPixelSize,iAlpha,c);
			kShadow.Name = "_SDW_" + iNum;
			kShadow.Layer = 65535;
			kShadow.UpdateRemote();
			AddLayer(kShadow);			

			foreach(GameObject o in c)
			{
				m_kObjectToShadow[o] = kShadow;
			}
		}

		/// <summary>
		/// True only for objects that AddShadow or Fixup linked to a shadow and that have not been
		/// removed since.
		/// </summary>
		public bool HasShadow(GameObject o)
		{
			return m_kObjectToShadow.ContainsKey(o);
		}

		/// <summary>
		/// Does nothing for an object without a shadow. Otherwise the shadow's number goes back
		/// into the free list, every object sharing it is unlinked, and the layer is removed.
		/// m_iMaxShadowNumber is not lowered.
		/// </summary>
		public void RemoveShadow(GameObject o)
		{
			HabitatShadow kShadow = (HabitatShadow)m_kObjectToShadow[o];
			if(kShadow != null)
			{
				int iLast = kShadow.TextureName.LastIndexOf('_');
				string sNumber = kShadow.TextureName.Substring(iLast+1);
				int iNumber = int.Parse(sNumber);				
				int i;
				// Inserts the number before the first larger free number to keep the list
				// ascending. For example, free {1, 5} with number 3 becomes {1, 3, 5}.
				for(i=0;i<m_kFreeNumberArray.Count;i++)
				{
					if((int)m_kFreeNumberArray[i] > iNumber) break;
				}
				m_kFreeNumberArray.Insert(i,iNumber);

				foreach(GameObject kAssociatedObject in kShadow.AssociatedObjects)
				{
					m_kObjectToShadow.Remove(kAssociatedObject);
				}

				RemoveLayer(kShadow);
			}
		}

		/// <summary>
		/// Removes the shadow layers and resets the numbering, so the next AddShadow uses number 0
		/// again.
		/// </summary>
		public void ClearAllShadows()
		{
			foreach(HabitatShadow kShadow in m_kObjectToShadow.Values)
			{
				RemoveLayer(kShadow);
			}
			m_kObjectToShadow.Clear();
			m_kFreeNumberArray.Clear();
			m_iMaxShadowNumber = 0;
		}
		#endregion
	}
}
