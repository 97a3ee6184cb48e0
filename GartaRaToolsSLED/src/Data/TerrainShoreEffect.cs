/*
 * Holds an editable shore effect: height, timing, size and color settings, a generation count, a
 * texture, and an ordered container of curve anchors. Each scalar setter stores its value and then
 * calls UpdateRemote. As an ICurveAnchorOwner it creates anchors together with their remote side,
 * and it sets their Parent when they are added or inserted into CurveAnchors. When an anchor is
 * removed, its remote side is destroyed. Fixup runs base.Fixup first and then sets each stored
 * anchor's Parent back to this object.
 */
using System.Collections;

using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
    public class TerrainShoreEffect : HabitatObject, ICurveAnchorOwner
    {
        /// <summary>
        /// Hidden from editing, and its setter does not call UpdateRemote; anchors are changed
        /// through AddAnchor, InsertAnchor and RemoveAnchor instead.
        /// </summary>
        [EditProperty(RemoteName = "CurveAnchors", Hidden = true)]
        public GenericPropertyContainer CurveAnchors
        {
            get { return m_kCurveAnchors; }
            set { m_kCurveAnchors = value; }
        }

        [EditProperty(RemoteName = "TravelHeight")]
        public float TravelHeight
        {
            get { return m_fTravelHeight; }
            set { m_fTravelHeight = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "ExpandHeight")]
        public float ExpandHeight
        {
            get { return m_fExpandHeight; }
            set { m_fExpandHeight = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "TravelTime")]
        public float TravelTime
        {
            get { return m_fTravelTime; }
            set { m_fTravelTime = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "ExpandTime")]
        public float ExpandTime
        {
            get { return m_fExpandTime; }
            set { m_fExpandTime = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "RecessTime")]
        public float RecessTime
        {
            get { return m_fRecessTime; }
            set { m_fRecessTime = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "RestTime")]
        public float RestTime
        {
            get { return m_fRestTime; }
            set { m_fRestTime = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "MovementSpeed")]
        public float MovementSpeed
        {
            get { return m_fMovementSpeed; }
            set { m_fMovementSpeed = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "SegmentWidth")]
        public float SegmentWidth
        {
            get { return m_fSegmentWidth; }
            set { m_fSegmentWidth = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "ContractedSize")]
        public float ContractedSize
        {
            get { return m_fContractedSize; }
            set { m_fContractedSize = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "ExpandedSize")]
        public float ExpandedSize
        {
            get { return m_fExpandedSize; }
            set { m_fExpandedSize = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "RecessedSize")]
        public float RecessedSize
        {
            get { return m_fRecessedSize; }
            set { m_fRecessedSize = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "TravelColor")]
        public Color4 TravelColor
        {
            get { return m_kTravelColor; }
            set { m_kTravelColor = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "ExpandColor")]
        public Color4 ExpandColor
        {
            get { return m_kExpandColor; }
            set { m_kExpandColor = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "RecessColor")]
        public Color4 RecessColor
        {
            get { return m_kRecessColor; }
            set { m_kRecessColor = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "NumGenerations")]
        public int NumGenerations
        {
            get { return m_iNumGenerations; }
            set { m_iNumGenerations = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "TextureName")]
        public string TextureName
        {
            get { return m_sTextureName; }
            set { m_sTextureName = value; UpdateRemote(); }
        }

        /// <summary>
        /// Has no RemoteName of its own. Setting it lowercases the stored path and may overwrite
        /// TextureName, and TextureName does carry a remote name.
        /// </summary>
        [EditProperty(DisplayName = "Texture File", Editor = typeof(FileEditor))]
        public string Filename
        {
            get { return m_sFilename; }
            set
            {
                m_sFilename = value;
                // A null path is stored as null; TextureName then keeps its old value, and
                // UpdateRemote still runs.
                if (m_sFilename != null)
                {
                    m_sFilename = m_sFilename.ToLower();
                    // Slashes are turned into backslashes only for this search, and the stored
                    // string keeps its own separators; because Replace keeps the length, idx is
                    // valid in both strings. Example: "C:/Art/Textures/Water/foam.dds" becomes
                    // "c:/art/textures/water/foam.dds", and the match is found at index 7.
                    int idx = m_sFilename.Replace('/', '\\').LastIndexOf("textures\\");
                    if (idx > -1)
                    {
                        // Moves idx onto the separator that ends the folder name, so idx + 1 is
                        // the first character after it; in the example, 7 + 8 gives 15.
                        idx += "textures\\".Length - 1;
                        int extIdx = m_sFilename.LastIndexOf('.');
                        // Needs a dot after the folder. In the example the dot is at 26, giving
                        // Substring(16, 10) = "water/foam", with the forward slash kept. With no
                        // extension there, TextureName keeps its previous value.
                        if (extIdx > idx)
                            m_sTextureName = m_sFilename.Substring(idx + 1, extIdx - idx - 1);
                    }
                }
                UpdateRemote();
            }
        }

        /// <summary>
        /// Creates the remote side before returning but does not store the anchor or set its
        /// Parent; AddAnchor or InsertAnchor does that.
        /// </summary>
        public CurveAnchor CreateAnchor()
        {
            CurveAnchor c = new ShoreEffectCurveAnchor();
            c.CreateRemote();
            return c;
        }

        public void AddAnchor(CurveAnchor c)
        {
            CurveAnchors.Add(c);
            c.Parent = this;
        }

        public void InsertAnchor(int index, CurveAnchor c)
        {
            CurveAnchors.Insert(index, c);
            c.Parent = this;
        }

        /// <summary>
        /// Does not reset Parent. The anchor's remote side is destroyed after the anchor is taken
        /// out of the container.
        /// </summary>
        public void RemoveAnchor(CurveAnchor c)
        {
            CurveAnchors.Remove(c);
            c.DestroyRemote();
        }

        /// <summary>
        /// Gives ICurveAnchorOwner callers the container's Children list as the anchor list.
        /// </summary>
        public IList AnchorCollection
        {
            get { return CurveAnchors.Children; }
        }

        public override void Fixup()
        {
 	        base.Fixup();

            // The foreach casts every item to ShoreEffectCurveAnchor, so an item of any other type
            // in the container throws InvalidCastException here.
            foreach (ShoreEffectCurveAnchor c in CurveAnchors)
            {
                c.Parent = this;
            }

        }

        private GenericPropertyContainer m_kCurveAnchors;
        private float m_fTravelHeight;
        private float m_fExpandHeight;
        private float m_fTravelTime;
        private float m_fExpandTime;
        private float m_fRecessTime;
        private float m_fRestTime;
        private float m_fMovementSpeed;
        private float m_fSegmentWidth;
        private float m_fContractedSize;
        private float m_fExpandedSize;
        private float m_fRecessedSize;
        private Color4 m_kTravelColor;
        private Color4 m_kExpandColor;
        private Color4 m_kRecessColor;
        private int m_iNumGenerations;
        private string m_sTextureName;
        private string m_sFilename;
    }
}
