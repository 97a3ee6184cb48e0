/*
 * Holds a named set of road appearance settings (surface and detail texture names, width, texture
 * size, and detail fade, alpha and texture dimensions) that can be edited, copied, written to and
 * read from XML, and applied to new Road objects. The texture name setters reduce a path such as
 * "textures/road.dds" to the lowercased bare name "road". Because of that, the stored name,
 * Export's output and the road built by Create all carry the stripped form. Import and Export use
 * the same element names, so a template written by one is read back by the other.
 */
using System;
using System.Xml;

namespace GartaRa.Tools.SLED.Data
{
    public class RoadTemplate
    {
        #region Data
        private string m_sName;

        /// <summary>
        /// Holds the form produced by the TextureName setter, which may differ from the string that
        /// was assigned.
        /// </summary>
        private string m_sTextureName;
        private string m_sDetailTextureName;
        private float m_fWidth;
        private float m_fTextureSize;
        private float m_fDetailFadeIn;
        private float m_fDetailFadeInDelta;
        private float m_fDetailAlpha;
        private float m_fDetailTextureWidth;
        private float m_fDetailTextureHeight;
        #endregion
        #region Constructors
        /// <summary>
        /// Width and TextureSize start at 8 and every detail setting at 0, with empty strings for
        /// all three names, so a new template starts with no null name.
        /// </summary>
        public RoadTemplate()
        {
            m_sName = string.Empty;
            m_sTextureName = string.Empty;
            m_sDetailTextureName = string.Empty;
            m_fDetailAlpha = 0.0f;
            m_fDetailFadeIn = 0.0f;
            m_fDetailFadeInDelta = 0.0f;
            m_fDetailTextureWidth = 0.0f;
            m_fDetailTextureHeight = 0.0f;
            m_fWidth = 8.0f;
            m_fTextureSize = 8.0f;
        }

        /// <summary>
        /// Copies through the property setters rather than the fields, so both texture names pass
        /// through the path-stripping logic again; a name that is already stripped has no separator
        /// and is kept unchanged. A null t throws before anything is copied.
        /// </summary>
        public RoadTemplate(RoadTemplate t)
        {
            Name = t.Name;
            TextureName = t.TextureName;
            DetailTextureName = t.DetailTextureName;
            Width = t.Width;
            TextureSize = t.TextureSize;
            DetailAlpha = t.DetailAlpha;
            DetailFadeIn = t.DetailFadeIn;
            DetailFadeInDelta = t.DetailFadeInDelta;
            DetailTextureWidth = t.DetailTextureWidth;
            DetailTextureHeight = t.DetailTextureHeight;
        }
        #endregion
        #region Actions
        /// <summary>
        /// Builds a Road from the template's current values. Name is not transferred, so the road
        /// receives only the appearance settings.
        /// </summary>
        public Road Create()
        {
            Road road = new Road();
            // SuspendUpdate is raised before the nine assignments and lowered after them, so any
            // new setting copied to the road belongs between these two lines.
            road.SuspendUpdate = true;
            road.TextureName = TextureName;
            road.DetailTextureName = DetailTextureName;
            road.Width = Width;
            road.TextureSize = TextureSize;
            road.DetailAlpha = DetailAlpha;
            road.DetailFadeIn = DetailFadeIn;
            road.DetailFadeInDelta = DetailFadeInDelta;
            road.DetailTextureWidth = DetailTextureWidth;
            road.DetailTextureHeight = DetailTextureHeight;
            road.SuspendUpdate = false;
            return road;
		}
		#endregion
     	#region Overrides
		/// <summary>
        /// Override the default ToString method
        /// </summary>
        public override string ToString()
        {
            // Returns Name directly, so a template whose name is empty or null shows as empty
            // text.
            return Name;
        }
        #endregion
        #region Properties
        [GartaRa.Common.Controls.EditProperty()]
        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }
        [GartaRa.Common.Controls.EditProperty(
            Editor = typeof(GartaRa.Common.TypeEditors.FileEditor)
            )]

        public string TextureName
        {
            get { return m_sTextureName; }
            set
            {
                // A null value is ignored and the previous name is kept. Only a value with a
                // backslash or slash is lowercased and trimmed: "C:\Tex\Asphalt.DDS" becomes
                // "asphalt". A name with neither is kept as given, with its case unchanged.
                string val = value;
                if (value != null)
                {
                    val = val.ToLower();
                    //strip path from name
                    int startIndexOfFile = val.LastIndexOfAny(new char[] { '\\', '/' });
                    if (startIndexOfFile > -1) // check if file name is included
                    {
                        int endIndexOfFile = val.LastIndexOf('.');
                        // A dot counts as an extension only if it follows the last separator. In
                        // "dir.v2/road" the dot at index 3 comes before the slash at 6, so the
                        // whole value is kept, path and original case included.
                        if (endIndexOfFile > startIndexOfFile)
                        {
                            // The length is the gap between the separator and the dot. For
                            // "textures/road.dds", the separator at 8 and the dot at 13 give
                            // Substring(9, 4), which is "road".
                            m_sTextureName = val.Substring(startIndexOfFile + 1, endIndexOfFile - startIndexOfFile - 1);
                        }
                        else // file has no extension
                        {
                            m_sTextureName = value;
                        }
                    }
                    else // doesn't have a path either. possible that its invalid but leave it
                    {
                        m_sTextureName = value;
                    }
                }
            }
        }
        [GartaRa.Common.Controls.EditProperty(
            Editor = typeof(GartaRa.Common.TypeEditors.FileEditor)
            )]
        public string DetailTextureName
        {
            get { return m_sDetailTextureName; }
            // Follows exactly the same rules as TextureName: null is ignored, and only a value
            // that contains a slash or backslash with its last dot after that separator is
            // lowercased and cut down to the bare file name; any other value is stored as given.
            set
            {
                string val = value;
                if (value != null)
                {
                    val = val.ToLower();
                    //strip path from name
                    int startIndexOfFile = val.LastIndexOfAny(new char[] { '\\', '/' });
                    if (startIndexOfFile > -1) // check if file name is included
                    {
                        int endIndexOfFile = val.LastIndexOf('.');
                        if (endIndexOfFile > startIndexOfFile)
                        {
                            m_sDetailTextureName = val.Substring(startIndexOfFile + 1, endIndexOfFile - startIndexOfFile - 1);
                        }
                        else // file has no extension
                        {
                            m_sDetailTextureName = value;
                        }
                    }
                    else // doesn't have a path either. possible that its invalid but leave it
                    {
                        m_sDetailTextureName = value;
                    }
                }
            }
        }
        [GartaRa.Common.Controls.EditProperty()]
        public float Width
        {
            get { return m_fWidth; }
            set { m_fWidth = value; }
        }
        [GartaRa.Common.Controls.EditProperty()]
        public float TextureSize
        {
            get { return m_fTextureSize; }
            set { m_fTextureSize = value; }
        }
        [GartaRa.Common.Controls.EditProperty()]
        public float DetailFadeIn
        {
            get { return m_fDetailFadeIn; }
            set { m_fDetailFadeIn = value; }
        }
        [GartaRa.Common.Controls.EditProperty()]
        public float DetailFadeInDelta
        {
            get { return m_fDetailFadeInDelta; }
            set { m_fDetailFadeInDelta = value; }
        }
        [GartaRa.Common.Controls.EditProperty()]
        public float DetailAlpha
        {
            get { return m_fDetailAlpha; }
            set { m_fDetailAlpha = value; }
        }
        [GartaRa.Common.Controls.EditProperty()]
        public float DetailTextureWidth
        {
            get { return m_fDetailTextureWidth; }
            set { m_fDetailTextureWidth = value; }
        }
        [GartaRa.Common.Controls.EditProperty()]
        public float DetailTextureHeight
        {
            get { return m_fDetailTextureHeight; }
            set { m_fDetailTextureHeight = value; }
        }
        #endregion
        #region Import/Export
        /// <summary>
        /// Reads each setting from kParent by the same name as its property, passing the
        /// constructor's values as defaults. Values go through the setters, so a path found in the
        /// XML is stripped on load, and Name is read first, as in Export.
        /// </summary>
        public void Import(XmlElement kParent)
        {
            Name = GartaRa.Common.Utils.XmlHelper.GetTextValue(kParent, "Name", string.Empty);
            TextureName = GartaRa.Common.Utils.XmlHelper.GetTextValue(kParent, "TextureName", string.Empty);
            DetailTextureName = GartaRa.Common.Utils.XmlHelper.GetTextValue(kParent, "DetailTextureName", string.Empty);
            Width = GartaRa.Common.Utils.XmlHelper.GetFloatValue(kParent, "Width", 8.0f);
            TextureSize = GartaRa.Common.Utils.XmlHelper.GetFloatValue(kParent, "TextureSize", 8.0f);
            DetailFadeIn = GartaRa.Common.Utils.XmlHelper.GetFloatValue(kParent, "DetailFadeIn", 0.0f);
            DetailFadeInDelta = GartaRa.Common.Utils.XmlHelper.GetFloatValue(kParent, "DetailFadeInDelta", 0.0f);
            // The default here is 1, while the constructor starts DetailAlpha at 0, so a template
            // imported from XML without this element differs from a newly constructed one.
            DetailAlpha = GartaRa.Common.Utils.XmlHelper.GetFloatValue(kParent, "DetailAlpha", 1.0f);
            DetailTextureWidth = GartaRa.Common.Utils.XmlHelper.GetFloatValue(kParent, "DetailTextureWidth", 0.0f);
            DetailTextureHeight = GartaRa.Common.Utils.XmlHelper.GetFloatValue(kParent, "DetailTextureHeight", 0.0f);
        }

        /// <summary>
        /// Writes each setting into kParent under the same names Import reads, so the two methods
        /// stay paired; a new property needs a matching line in both. The texture names written are
        /// the stored, already stripped forms, not the paths that were originally assigned.
        /// </summary>
        public void Export(XmlElement kParent)
        {
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "Name", Name);
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "TextureName", TextureName);
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "DetailTextureName", DetailTextureName);
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "Width", Width);
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "TextureSize", TextureSize);
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "DetailFadeIn", DetailFadeIn);
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "DetailFadeInDelta", DetailFadeInDelta);
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "DetailAlpha", DetailAlpha);
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "DetailTextureWidth", DetailTextureWidth);
            GartaRa.Common.Utils.XmlHelper.SafeReplaceValue(kParent, "DetailTextureHeight", DetailTextureHeight);
        }
        #endregion
    }
}
