/*
 * Holds a terrain mask backed by an image file, along with its placement (size, center, angle) and
 * a UV clamp mode. Setting Filename works out TextureName from the path, loads the bitmap when the
 * file exists, and raises Updated. Size, Center, Angle and TextureName push each change through
 * UpdateRemote. Serialize writes only Name, Filename and ClampMode. Unserialize assigns Filename
 * through its setter, so the bitmap and TextureName are rebuilt from the path rather than read
 * from the XML.
 */
using System;
using System.Drawing;
using System.Xml;
using System.IO;
using Belief.Math3D;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using GartaRa.Common.TypeEditors;

namespace GartaRa.Tools.SLED.Data
{
    public class HabitatTextureMask : HabitatMask
    {
	    private string			m_sTextureName;
		[EditProperty(RemoteName = "Size", Hidden=true)]
        public Vector2D			Size {
            get{ return m_kSize; }
            set
            {
                m_kSize = value;
                UpdateRemote();
            }
        }
        private Vector2D		m_kSize;
        [EditProperty(RemoteName = "Center", Hidden=true)]
        public Vector2D			Center
		{
            get{ return m_kCenter; }
            set
            {
                m_kCenter = value;
                UpdateRemote();
            }
        }

        private Vector2D		m_kCenter;
        private float			m_fAngle;
		[EditProperty(RemoteName = "Angle", Hidden=true)]
        public virtual float			Angle {
            get{ return m_fAngle; }
            set
            {
                m_fAngle = value;
                UpdateRemote();
            }
        }
		/// <summary>
		/// Backing store shared by ClampMode (the raw int sent as UVAddressing) and
		/// DisplayClampMode (the same value shown as a ClampModes enum), so a write through either
		/// one changes both.
		/// </summary>
		private int				m_iClampMode;

        public event EventHandler Updated;

        /// <summary>
        /// The null check makes raising the event a no-op when no handler is attached, as during
        /// construction.
        /// </summary>
        protected void SendUpdateEvent()
        {
            if (Updated != null)
            {
                Updated(this, new EventArgs());
            }
        }

	    public HabitatTextureMask() {
		    TextureName = string.Empty;
		    // A new mask starts with clamp mode 3, but Unserialize falls back to 1 when the XML
		    // has no ClampMode value.
		    m_iClampMode = 3;
            Size = new Vector2D(0, 0);
            Center = new Vector2D(0, 0);
            Name = string.Empty;
		    // Filename is assigned last, and its empty value skips both name parsing and bitmap
		    // loading, so a new mask has no texture and PixelWidth and PixelHeight return -1.
		    Filename = string.Empty;
	    }

	    /// <summary>
	    /// Copies only the texture name and clamp mode, writing the fields directly so
	    /// TextureName's UpdateRemote is not triggered. Size and Center are reset to zero, and
	    /// Filename, texture, angle and Name are not carried over.
	    /// </summary>
	    protected HabitatTextureMask(HabitatTextureMask t) {
		    m_sTextureName=t.TextureName;
		    m_iClampMode=t.ClampMode;
		    Size = new Vector2D(0, 0);
            Center = new Vector2D(0, 0);
	    }

        public virtual HabitatTextureMask Clone()
		{
			HabitatTextureMask m = new HabitatTextureMask( this );
			// The copy gets its own remote counterpart only after it is fully constructed.
			m.CreateRemote();
			return m;
		}

        private string		m_sFilename;
        [EditProperty(Editor = typeof(FileEditor))]
		public virtual string Filename {
            get{ return m_sFilename; }
            set
            {
                m_sFilename = value;

                // Filename must not be null, since its Length is read here. An empty string skips
                // parsing and loading, so any previously loaded texture stays in place.
                if (m_sFilename.Length > 0)
                {
                    // TextureName is the part between the last backslash or slash and the last
                    // dot, e.g. "C:\\masks\\grass.png" gives "grass"; a path with no separator or no dot after it
                    // leaves TextureName unchanged.
                    int i = m_sFilename.LastIndexOfAny(new char[] { '\\', '/' });
                    if (i > -1)
                    {
                        int j = m_sFilename.LastIndexOf('.');
                        if (j > i)
                        {
                            TextureName = m_sFilename.Substring(i + 1, j - i - 1);
                        }
                    }

                    // A path to a missing file clears the texture, after which PixelWidth and
                    // PixelHeight report -1.
                    if (System.IO.File.Exists(m_sFilename))
                    {
                        m_kTexture = new Bitmap(m_sFilename);
                    }
                    else
                    {
                        m_kTexture = null;
                    }
                }
                // Updated is raised for every assignment, including an empty filename.
                SendUpdateEvent();
            }
        }
        protected Image m_kTexture;
        public Image Texture
		{
            get{ return m_kTexture; }
        }

        [EditProperty(RemoteName = "TextureName", Hidden=true)]
	    public string TextureName {
		    get{ return m_sTextureName; }
		    set
		    {
		        m_sTextureName = value;
		        UpdateRemote();
		    }
	    }

        [EditProperty]
        public int PixelWidth
        {
            get 
            {
                // -1 means no texture is loaded, either because the file was missing or because
                // Filename was never set to a non-empty path.
                if (m_kTexture != null) return m_kTexture.Width;
                return -1; 
            }
        }
        [EditProperty]
        public int PixelHeight
        {
            get
            {
                if (m_kTexture != null) return m_kTexture.Height;
                return -1;
            }
        }

        [EditProperty(RemoteName = "UVAddressing", Hidden=true)]
        public int			ClampMode {
            get{ return m_iClampMode; }
            // Neither this setter nor DisplayClampMode's setter calls UpdateRemote, so a clamp
            // mode change is not pushed on its own.
            set{ m_iClampMode = value; }
        }
        [EditProperty(DisplayName="ClampMode", Editor=typeof(GenericEnumEditor))]
        public ClampModes	DisplayClampMode {
            get{ return (ClampModes)m_iClampMode; }
            set{ m_iClampMode = (int)value; }
        }

		public virtual void Serialize(XmlElement kParent) 
		{
			XmlHelper.SafeReplaceValue(kParent, "Name", Name);
			XmlHelper.SafeReplaceValue(kParent, "Filename", Filename);
			XmlHelper.SafeReplaceValue(kParent, "ClampMode", ClampMode);
		}

		public virtual void Unserialize(XmlElement kParent) 
		{
			Name = XmlHelper.GetTextValue(kParent, "Name");
			// Going through the Filename setter reloads the bitmap and re-derives TextureName, so
			// the XML needs no texture name element.
			Filename = XmlHelper.GetTextValue(kParent, "Filename");
			ClampMode = XmlHelper.GetIntValue(kParent, "ClampMode", 1);
		}
        [EditProperty]	
        public float Left
		{
            // Left and Top alias the center's x and y, and Width and Height alias the size's.
            // Their setters write the fields directly, bypassing the Center and Size setters, so
            // UpdateRemote is not called.
            get{ return m_kCenter.x; }
            set{ m_kCenter.x = value; }
        }
        [EditProperty]	
        public float Top
		{
            get{ return m_kCenter.y; }
            set{ m_kCenter.y = value; }
        }
        [EditProperty]	
        public float Width
		{
            get{ return m_kSize.x; }
            set{ m_kSize.x = value; }
        }
        [EditProperty]	
        public float Height
		{
            get{ return m_kSize.y; }
            set{ m_kSize.y = value; }
        }		
    }
}
