/*
 * Stores a named vegetation layer with a game plant and a separate editor plant. Changes to either
 * plant are pushed through UpdateRemote, but renaming is not. Tree removal is forwarded to the
 * SLED client together with this layer, and ToString returns Name so the layer shows by name
 * wherever it is listed.
 */
using Belief.Math3D;
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED.Data
{
	public class HabitatVegetationLayer : GenericPropertyContained
	{        
		private string		m_sName;
        [EditProperty(RemoteName="Name")]
		public string		Name {
            get{ return m_sName; }
            set{
                // Unlike Plant and EditorPlant, a new name is only stored and never pushed through
                // UpdateRemote.
                m_sName = value;
            }
        }

		private PLANTPlant	m_kPlant;
        [EditProperty(RemoteName="Plant", Hidden=true)]
		public PLANTPlant	Plant {
            get{ return m_kPlant; }
            set
            {
                m_kPlant = value;
                UpdateRemote();
            }
        }

		private PLANTPlant	m_kEditorPlant;
        [EditProperty(RemoteName="EditorPlant", Hidden=true, RemoteNull = true)]
		public PLANTPlant	EditorPlant {
			get{ return m_kEditorPlant; }
			set{ 
				m_kEditorPlant = value;
				UpdateRemote();
			}
		}


		public HabitatVegetationLayer()
		{	
			m_kEditorPlant = null;
		}

        /// <summary>
        /// x and z are packed into a ground-plane position and w and h into an extent. The layer
        /// passes itself along so the client knows which layer's trees to remove.
        /// </summary>
        public void RemoveTree(float x, float z, float w, float h)
        {
            Vector2D kPosition = new Vector2D(x, z);
            Vector2D kSize = new Vector2D(w, h);
            
            TeslaClientSLED.SLEDInstance.RemoveTrees(this, kPosition, kSize);
        }
		
		public override string ToString() 
		{
			return Name;
		}
	}
}
