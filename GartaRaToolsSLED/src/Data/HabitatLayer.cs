/*
 * Habitat layers whose settings are pushed to a remote view through UpdateRemote. HabitatLayer
 * holds the shared state: owner, mask, layer index and template link. HabitatTexture derives its
 * layer type from its mask. A layer made by Clone points Template at its source and subscribes to
 * the source's TemplateUpdated event, so each Update on the source copies its placement, blend,
 * LOD, texture, colour and layer into the clone. HabitatFlipRasterTexture adds a frame list that
 * clones mirror through FrameAdded and FrameRemoved, plus a flip speed copied with the other
 * settings.
 */
using System;
using Belief.Math3D;

using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;


namespace GartaRa.Tools.SLED.Data
{
	public abstract class HabitatLayer : HabitatObject
	{
		/// <summary>
		/// Of these values, HabitatTexture.LayerType only yields BINARYMASK, TEXTUREMASK or GLOBAL.
		/// </summary>
		public enum HabitatType
		{
			INVALID = -1,
			ROAD,
			BINARYMASK,
			TEXTUREMASK,
			GLOBAL,
			SHADOW,
			REFLECTION
		};

		protected HabitatLayer() : base() {}

		/// <summary>
		/// Clone builds a template-linked copy. FixupTemplate subscribes to the Template's change
		/// events and UnhookTemplate removes those subscriptions again.
		/// </summary>
		public abstract HabitatLayer Clone();
		public abstract void FixupTemplate();
		public abstract void UnhookTemplate();

		private HabitatOwner m_kParent;
		public HabitatOwner Parent  
		{
			get { return m_kParent; } 
			set { m_kParent = value; } 
		}

		/// <summary>
		/// The base version only pushes to the remote. HabitatTexture overrides it to also notify
		/// template-linked clones, so the Mask and Layer setters reach them too.
		/// </summary>
		public virtual void Update()
		{
			UpdateRemote();
		}

		protected HabitatMask m_kMask = null;
		[EditProperty(RemoteName="Mask", Hidden=true)]
		public HabitatMask Mask 
		{
			get { return m_kMask; } 
			set 
			{ 
				m_kMask = value; 
				Update(); 
			} 
		}

		public abstract HabitatType LayerType { get; }

		public virtual void DrawHabitatPreview(System.Drawing.Graphics g, int x, int y)
		{
		}
		
		/// <summary>
		/// The layer whose settings this one copies. It must be set before FixupTemplate is called.
		/// </summary>
		private HabitatLayer m_kTemplate;
		public HabitatLayer Template
		{
			get { return m_kTemplate; } 
			set { m_kTemplate = value; }
		}

		private HabitatTemplate m_kTemplateObject;
		public HabitatTemplate TemplateObject
		{
			get { return m_kTemplateObject; } 
			set { m_kTemplateObject = value; }
		}

		protected int m_iLayer = -1;
		[EditProperty(RemoteName="Layer" )]
		public int Layer
		{
			get { return m_iLayer; }
			set { m_iLayer = value; Update(); }
		}

		/// <summary>
		/// The mask's remote is destroyed and the reference dropped before this layer's own remote
		/// goes.
		/// </summary>
		public override void DestroyRemote()
		{
			if( m_kMask != null )
			{
				m_kMask.DestroyRemote();
				m_kMask = null;
			}
			base.DestroyRemote();
		}
	}

	public class HabitatTexture : HabitatLayer
	{
		public HabitatTexture() : base()
		{
			// One stored delegate is both added in FixupTemplate and removed in UnhookTemplate.
			m_kHandleTemplateUpdated = new HabitatEventHandler( HandleTemplateUpdated );
		}

		public override void CreateRemote()
		{
			// After creation, the client is asked to query this object back. With no client
			// instance, only the base creation runs.
			base.CreateRemote();

			if( GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance != null )
			{
				GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance.QueryRemoteObject( this );
			}
		}

		/// <summary>
		/// Clone builds through this factory, so a subclass override makes Clone produce the
		/// subclass.
		/// </summary>
		public virtual HabitatTexture Create()
		{
			return new HabitatTexture();
		}

		public override HabitatType LayerType
		{
			get
			{ 
				if( Mask != null )
				{
					if( Mask is HabitatBinaryMask )
					{
						return HabitatType.BINARYMASK;
					}
					else
					{
						return HabitatType.TEXTUREMASK;
					}
				}
				else
				{
					return HabitatType.GLOBAL;
				}
			}
		}

		public bool Equals( HabitatTexture t )
		{
			// t must not be null. Color and Layer are not compared, even though
			// HandleTemplateUpdated copies them.
			if(	( t.Size == this.Size ) && 
				( t.Center == this.Center ) &&
				( t.Angle == this.Angle ) &&
				( t.BlendMode == this.BlendMode ) &&
				( t.ClampMode == this.ClampMode ) &&
				( t.TextureName == this.TextureName ) &&
				( t.AutoLODCull == this.AutoLODCull ) &&
				( t.MaxLOD == this.MaxLOD ) &&
				( t.MinLOD == this.MinLOD ) &&
				( t.FadeinDeltaLOD == this.FadeinDeltaLOD ) )
			{
				return true;
			}

			return false;
		}

		public override HabitatLayer Clone()
		{
			// Called directly with null arguments, which it never reads, HandleTemplateUpdated
			// copies the source's current settings at once. The subscription made by FixupTemplate
			// only covers later source updates.
			HabitatTexture kClone = Create();
			kClone.CreateRemote();
			kClone.Name = Name;
			kClone.Template = this;
			kClone.FixupTemplate();
			kClone.HandleTemplateUpdated( null, null );
			return kClone;
		}


		public override void Update()
		{
			// While updates are suspended, neither the remote push nor the notification happens.
			// Each clone's handler ends in its own Update, so a chain of templates passes a change
			// all the way down.
			if( !SuspendUpdate )
			{
				UpdateRemote();

				if( TemplateUpdated != null )
				{
					TemplateUpdated( this, new HabitatEventArgs( this ));
				}
			}
		}

		public override void Fixup()
		{
			string sFilename = App.TeslaDir + "pc/textures/" + TextureName + ".png";
			
			if( System.IO.File.Exists( sFilename ) )
			{
				Filename = sFilename;
			}

			// The .pna path is checked last, so it wins when both files exist. Assigning Filename
			// also re-derives TextureName and loads the image.
			sFilename = App.TeslaDir + "pc/textures/" + TextureName + ".pna";

			if( System.IO.File.Exists( sFilename ) )
			{
				Filename = sFilename;
			}
		}

		HabitatEventHandler m_kHandleTemplateUpdated;

		public override void FixupTemplate()
		{
			// Template must be a HabitatTexture, or the cast throws.
			if( Template != null )
			{
				((HabitatTexture)Template).TemplateUpdated += m_kHandleTemplateUpdated;
			}
		}

		public override void UnhookTemplate()
		{
			if( Template != null )
			{
				((HabitatTexture)Template).TemplateUpdated -= m_kHandleTemplateUpdated;
			}
		}


		protected virtual void HandleTemplateUpdated( object source, HabitatEventArgs e )
		{
			// Most settings are written to backing fields so each copy avoids an Update. The four
			// LOD properties go through setters that each call Update, and one final Update
			// follows.
			HabitatTexture kTemplate = (HabitatTexture)Template;

			m_kSize = kTemplate.Size;
			m_kCenter = kTemplate.Center;
			m_fAngle = kTemplate.Angle;
			m_iBlendMode = kTemplate.BlendMode;
			m_iClampMode = kTemplate.ClampMode;
			AutoLODCull = kTemplate.AutoLODCull;
			MaxLOD = kTemplate.MaxLOD;
			MinLOD = kTemplate.MinLOD;
			FadeinDeltaLOD = kTemplate.FadeinDeltaLOD;
			m_sTextureName = kTemplate.TextureName;
			m_kColor = kTemplate.Color;
			m_iLayer = kTemplate.Layer;

			Update();
		}

		public event HabitatEventHandler TemplateUpdated;

		/// <summary>
		/// This hides HabitatLayer.Parent with a separate field of another type. Code holding the
		/// object as a HabitatLayer reads the HabitatOwner field instead.
		/// </summary>
		private HabitatGroup m_kParent;
		[EditProperty(RemoteName = "Parent", Hidden=true)]
		public new HabitatGroup Parent
		{
			get { return m_kParent; }
			set { m_kParent = value; }
		}

		private string m_sTextureName;
		[EditProperty(RemoteName="TextureName" )]
		public virtual string TextureName
		{
			get { return m_sTextureName; }
			set { m_sTextureName = value; }
		}

		private Vector2D m_kSize;
		[EditProperty(RemoteName="Size", Hidden=true)]
		public virtual Vector2D Size
		{
			get { return m_kSize; }
			set 
			{ 
				// When not suspended, this pushes and re-queries the mip raster. Update then
				// pushes again.
				m_kSize = value; 
				
				if( !SuspendUpdate )
				{
					UpdateRemote();
					if( m_kMipRaster != null )
					{
						m_kMipRaster.QueryRemote();
					}
				}

				Update(); 
			}
		}
		/// <summary>
		/// Width and Height change one component of Size. When updates aren't suspended they call
		/// the mip raster without a null check, so a MipRaster must be set.
		/// </summary>
		[EditProperty()]
		public virtual float Width
		{
			get { return m_kSize.x; }
			set 
			{ 
				m_kSize.x = value; 
				
				if( !SuspendUpdate )
				{
					UpdateRemote();
					m_kMipRaster.QueryRemote();
				}

				Update(); 
			}
		}
		[EditProperty()]
		public virtual float Height
		{
			get { return m_kSize.y; }
			set 
			{ 
				m_kSize.y = value;
				
				if( !SuspendUpdate )
				{
					UpdateRemote();
					m_kMipRaster.QueryRemote();
				}

				Update(); 
			}
		}

		private Vector2D m_kCenter;
		[EditProperty(RemoteName="Center", Hidden=true)]
		public virtual Vector2D Center
		{
			get { return m_kCenter; }
			set { m_kCenter = value; Update(); }
		}

		private float m_fAngle;
		[EditProperty(RemoteName="Angle", Hidden=true)]
		public virtual float Angle
		{
			get { return m_fAngle; }
			set { m_fAngle = value; Update(); }
		}

		/// <summary>
		/// Holds the LOD settings. The four LOD properties below read and write through it, so they
		/// need a MipRaster to be set.
		/// </summary>
		private HabitatMipRaster m_kMipRaster;
		[EditProperty(RemoteName="MipRaster")]
		public HabitatMipRaster MipRaster
		{
			get { return m_kMipRaster; }
			set { m_kMipRaster = value; }
		}

		[EditProperty()]
		public bool AutoLODCull
		{
			get { return m_kMipRaster.AutoLODCull; }
			set { m_kMipRaster.AutoLODCull = value; Update(); }
		}

		[EditProperty()]
		public int MaxLOD
		{
			get { return m_kMipRaster.MaxLOD; }
			set { m_kMipRaster.MaxLOD = value; Update(); }
		}

		[EditProperty()]
		public int MinLOD
		{
			get { return m_kMipRaster.MinLOD; }
			set { m_kMipRaster.MinLOD = value; Update(); }
		}

		[EditProperty()]
		public int FadeinDeltaLOD
		{
			get { return m_kMipRaster.FadeinDeltaLOD; }
			set { m_kMipRaster.FadeinDeltaLOD = value; Update(); }
		}

		private int m_iBlendMode;
		[EditProperty(RemoteName="BlendMode", Hidden=true)]
		public virtual int BlendMode
		{
			get { return m_iBlendMode; }
			set { m_iBlendMode = value; Update(); }
		}

		private int m_iClampMode;
		/// <summary>
		/// Stored remotely under the name UVAddressing.
		/// </summary>
		[EditProperty(RemoteName="UVAddressing", Hidden=true)]
		public virtual int ClampMode
		{
			get { return m_iClampMode; }
			set { m_iClampMode = value; Update(); }
		}

		private GartaRa.Common.Utils.Color4 m_kColor;
		[EditProperty(RemoteName="Color")]
		public virtual GartaRa.Common.Utils.Color4 Color
		{
			get { return m_kColor; }
			set
			{
				m_kColor = value; Update();
			}
		}

		private string m_sFilename;
		[EditProperty(DisplayName="Texture File", Editor=typeof(FileEditor))]
		public virtual string Filename
		{
			get { return m_sFilename; }
			set
			{
				m_sFilename = value;
				
				if( m_sFilename != null )
				{
					// strip the texture name out from the supplied filename
					// Same name stripping as the binary mask's bank filename: the part between
					// "textures\" (or "textures/") and the last '.'.
					int iTextureStart = m_sFilename.ToLower().Replace( '/', '\\' ).LastIndexOf( "textures\\" ) + "textures\\".Length - 1;
					// The index is found in a lowercased, backslash-normalised copy of the same
					// length, so the substring keeps the original case and slashes. For example,
					// D:/Game/Textures/rock/moss.png gives rock/moss.
					if( iTextureStart > -1 )
					{
						int iTextureEnd = m_sFilename.LastIndexOf( '.' );
						if( iTextureEnd > -1 )
						{
							m_sTextureName = m_sFilename.Substring( iTextureStart + 1, iTextureEnd - iTextureStart - 1 );
						}
					}
				}

				// If the file doesn't exist, the previously loaded image stays in place.
				if( System.IO.File.Exists( m_sFilename ) )
				{
					m_kTexture = new System.Drawing.Bitmap( m_sFilename );
				}

				Update();
			}
		}

		private System.Drawing.Image m_kTexture;
		public System.Drawing.Image Texture
		{
			get { return m_kTexture; }
		}

		/// <summary>
		/// Both image sizes read -1 while no image is loaded.
		/// </summary>
		[EditProperty()]
		public virtual int ImageWidth
		{
			get 
			{ 
				if( m_kTexture != null )
				{
					return m_kTexture.Width;
				}
				return -1;
			}
		}
		
		[EditProperty()]
		public virtual int ImageHeight
		{
			get 
			{ 
				if( m_kTexture != null )
				{
					return m_kTexture.Height;
				}
				return -1;
			}
		}
		
		[EditProperty( DisplayName="Blend Mode", Editor=typeof(GenericEnumEditor) )]
		public virtual BlendModes DisplayBlendMode
		{
			// The setter goes through BlendMode, so Update runs. ClampMode below works the same
			// way.
			get { return (BlendModes)m_iBlendMode; }
			set { BlendMode = (int)value; }
		}
		
		/// <summary>
		/// The display name for the property and a strongly-typed enum pseudo-property on top of m_iClampMode
		/// </summary>
		[EditProperty( DisplayName="Clamp Mode", Editor=typeof(GenericEnumEditor) )]
		public virtual ClampModes DisplayClampMode
		{
			get { return (ClampModes)m_iClampMode; }
			set { ClampMode = (int)value; }
		}
		
		/// <summary>
		/// The display name for the property and a pseudo-property on top of Angle, in degrees
		/// </summary>
		[EditProperty( DisplayName="Angle" )]
		public virtual float DisplayAngle
		{
			// Radians and degrees are converted here: a stored Angle of about 1.5708 reads as 90.
			get { return Angle * 180.0f / 3.14159265359f; }
			set { Angle = value * 3.14159265359f / 180.0f; }
		}
	}


	/*
	 * HabitatFlipRasterTexture lets a texture be specified as a flip raster.  The user can freely add or delete frames,
	 * each naming a texture.  It's a separate class to avoid changing the data format for the HabitatTexture.
	 */
	public class HabitatFlipRasterTexture : HabitatTexture
	{
		/// <summary>
		/// Carries the frame that was added or removed.
		/// </summary>
		public class FrameEventArgs
		{
			private Frame m_kFrame;

			public FrameEventArgs( Frame kFrame )
			{
				m_kFrame = kFrame;
			}

			public Frame Frame
			{
				get { return m_kFrame; }
				set { m_kFrame = value; }
			}
		};

		public delegate void FrameEventHandler( object source, FrameEventArgs e );
		
		/// <summary>
		/// One frame naming a texture. Fixup and Filename derive the name and load the image the
		/// same way as HabitatTexture, but they call no Update.
		/// </summary>
		public class Frame : GenericPropertyContained
		{

			/// <summary>
			/// Only TextureName is copied. The clone's Filename and image stay unset until its
			/// Fixup runs.
			/// </summary>
			public Frame Clone()
			{
				Frame kClone = new Frame();
				kClone.TextureName = this.TextureName;
				kClone.CreateRemote();
				return kClone;
			}

			public virtual void Fixup()
			{
				string sFilename = App.TeslaDir + "pc/textures/" + TextureName + ".png";
			
				if( System.IO.File.Exists( sFilename ) )
				{
					Filename = sFilename;
				}

				sFilename = App.TeslaDir + "pc/textures/" + TextureName + ".pna";

				if( System.IO.File.Exists( sFilename ) )
				{
					Filename = sFilename;
				}
			}

			private string m_sTextureName;
			[EditProperty(RemoteName="TextureName" )]
			public string TextureName
			{
				get { return m_sTextureName; }
				set { m_sTextureName = value; }
			}
		
			private string m_sFilename;
			[EditProperty(DisplayName="Texture File", Editor=typeof(FileEditor))]
			public virtual string Filename
			{
				get { return m_sFilename; }
				set
				{
					m_sFilename = value;
				
					if( m_sFilename != null )
					{
						// strip the texture name out from the supplied filename
						int iTextureStart = m_sFilename.ToLower().Replace( '/', '\\' ).LastIndexOf( "textures\\" ) + "textures\\".Length - 1;
						if( iTextureStart > -1 )
						{
							int iTextureEnd = m_sFilename.LastIndexOf( '.' );
							if( iTextureEnd > -1 )
							{
								m_sTextureName = m_sFilename.Substring( iTextureStart + 1, iTextureEnd - iTextureStart - 1 );
							}
						}
					}

					if( System.IO.File.Exists( m_sFilename ) )
					{
						m_kTexture = new System.Drawing.Bitmap( m_sFilename );
					}
				}
			}

			private System.Drawing.Image m_kTexture;
			public System.Drawing.Image Texture
			{
				get { return m_kTexture; }
			}
		};

		public HabitatFlipRasterTexture() : base()
		{
		}

		/// <summary>
		/// Makes Clone and other Create callers build a flip raster texture.
		/// </summary>
		public override HabitatTexture Create()
		{
			return new HabitatFlipRasterTexture();
		}

		/// <summary>
		/// Unlike the base Clone, this also queries the remote and copies each frame through
		/// AddFrame before settings are copied. AddFrame needs the clone's FrameContainer to be
		/// non-null by then.
		/// </summary>
		public override HabitatLayer Clone()
		{
			HabitatFlipRasterTexture kClone = (HabitatFlipRasterTexture)Create();
			kClone.CreateRemote();
			kClone.QueryRemote();
			kClone.Name = Name;
			kClone.Template = this;
			kClone.FixupTemplate();
			foreach( Frame kFrame in FrameContainer )
			{
				Frame kNewFrame = kFrame.Clone();
				kClone.AddFrame( kNewFrame );
			}
			kClone.HandleTemplateUpdated( null, null );
			return kClone;
		}

		public override void CreateRemote()
		{
			base.CreateRemote();

			if( GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance != null )
			{
				GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance.QueryRemoteObject( this );
			}
		}

		/// <summary>
		/// There is no null check here, unlike UnhookTemplate, so Template must already be a
		/// HabitatFlipRasterTexture.
		/// </summary>
		public override void FixupTemplate()
		{
			base.FixupTemplate();
			HabitatFlipRasterTexture kTemplate = (HabitatFlipRasterTexture)Template;
			kTemplate.FrameAdded += new FrameEventHandler( HandleTemplateFrameAdded );
			kTemplate.FrameRemoved += new FrameEventHandler( HandleTemplateFrameRemoved );
		}

		public override void UnhookTemplate()
		{
			base.UnhookTemplate();
			if( Template != null )
			{
				HabitatFlipRasterTexture kTemplate = (HabitatFlipRasterTexture)Template;
				// Removing a new delegate instance works because delegate equality compares target
				// and method.
				kTemplate.FrameAdded -= new FrameEventHandler( HandleTemplateFrameAdded );
				kTemplate.FrameRemoved -= new FrameEventHandler( HandleTemplateFrameRemoved );
			}
		}

		/// <summary>
		/// Also fixes up each frame, since the overridden TextureName and Filename make the base
		/// Fixup have no effect.
		/// </summary>
		public override void Fixup()
		{
			base.Fixup();
			foreach( Frame kFrame in FrameContainer )
			{
				kFrame.Fixup();
			}
		}

		protected override void HandleTemplateUpdated( object source, HabitatEventArgs e )
		{
			HabitatFlipRasterTexture kTemplate = (HabitatFlipRasterTexture)Template;
			// The flip speed is copied first, because the base handler ends in Update, which
			// pushes and notifies with the new value.
			m_fFlipSpeed = kTemplate.FlipSpeed;
			base.HandleTemplateUpdated( source, e );
		}

		public event FrameEventHandler FrameAdded;
		public event FrameEventHandler FrameRemoved;

		private float m_fFlipSpeed;
		[EditProperty(RemoteName="FlipSpeed")]
		public float FlipSpeed
        {
            get { return m_fFlipSpeed; }
            set 
			{ 
				m_fFlipSpeed = value;
				Update();
			}
        }

        private GenericPropertyContainer m_kFrameContainer;
        [EditProperty(RemoteName="FrameContainer")]
        public GenericPropertyContainer FrameContainer
        {
            get { return m_kFrameContainer; }
			set	{ m_kFrameContainer = value; }
        }
  
		/// <summary>
		/// Frames are appended, then clones are notified. Each clone appends its own copy, which
		/// keeps the frame order matched across template and clones.
		/// </summary>
		public void AddFrame( Frame kFrame )
		{
			m_kFrameContainer.Add(kFrame);

			if( FrameAdded != null )
			{
				FrameAdded(this, new FrameEventArgs(kFrame));
			}
		}

		public void HandleTemplateFrameAdded( object source, FrameEventArgs e )
		{
			AddFrame( e.Frame.Clone() );
		}

        public void RemoveFrame( Frame kFrame )
        {
			// Clones are notified before the frame leaves this container.
			// HandleTemplateFrameRemoved looks up the frame's index here, and it can't be found
			// once removed.
			if( FrameRemoved != null )
			{
				FrameRemoved(this, new FrameEventArgs(kFrame));
			}

			m_kFrameContainer.Remove(kFrame);
			kFrame.DestroyRemote();
		}

		public void HandleTemplateFrameRemoved( object source, FrameEventArgs e )
		{
			// The same index is used in both lists: removing the template's frame at index 2
			// removes this layer's frame at index 2, so both lists must stay in the same order.
			HabitatFlipRasterTexture kTemplate = (HabitatFlipRasterTexture)Template;
			int pos = kTemplate.FrameContainer.IndexOf(e.Frame);
			Frame kFrame = (Frame)m_kFrameContainer[pos];
			RemoveFrame(kFrame);
		}

        /// <summary>
        /// A flip raster has no single texture. Name and file read as empty and assignments are
        /// ignored, because each Frame carries its own texture.
        /// </summary>
        public override string TextureName
        {
            get { return String.Empty; }
			set {}
        }

		public override string Filename
		{
			get { return String.Empty; }
			set {}
		}

		/// <summary>
		/// With no single image, both image sizes always read -1.
		/// </summary>
		public override int ImageWidth
		{
			get { return -1; }
		}

		public override int ImageHeight
		{
			get { return -1; }
		}
	}
}
