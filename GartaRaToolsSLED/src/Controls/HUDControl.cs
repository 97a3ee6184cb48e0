/*
 * Keeps one ObjectLabel per game object in the view panel and moves the labels whenever the camera
 * changes. Labels are created for every game object already in the data source and for each one
 * added later. They are removed and disposed when the source removes the object. On each camera
 * update the camera's screen points are recomputed, and then each label repositions itself, with
 * panel layout suspended meanwhile.
 */
using System.Collections;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	/// summary description for HUDControl.
	public class HUDControl
	{
        private SLEDCamera              m_kCamera;
        private TeslaViewPanelSLED      m_kViewPanel;
        /// <summary>
        /// Maps each GameObject to its label; Hashtable.Add throws if the object already has one.
        /// </summary>
        private Hashtable               m_kLabels;
		private Hashtable               m_kIcons;
        private bool                    m_bVisible;
		private Data.ITraitHolderProvider	m_DataSource;

        public SLEDCamera theCamera
        {
            get {return m_kCamera;}
        }

        public TeslaViewPanelSLED ViewPanel
        {
            get {return m_kViewPanel;}
        }

        public bool Visible
        {
            get {return m_bVisible;}
            set
            {
                // Applies the flag to every existing label; labels created later copy it.
                m_bVisible = value;
                foreach (ObjectLabel kLabel in m_kLabels.Values)
                {
                    kLabel.LogicVisible = m_bVisible;
                }
            }
        }

        public HUDControl(TeslaViewPanelSLED kPanel)
        {
            m_kViewPanel = kPanel;
            m_kCamera = m_kViewPanel.SLEDCamera;
            m_kLabels = new Hashtable();
            m_kIcons = new Hashtable();
            m_bVisible = true;
            m_kCamera.Updated += new System.EventHandler(OnCameraUpdated);
			// Assigned last because the setter builds labels using m_kLabels, the panel and
			// m_bVisible, all set above.
			DataSource = m_kCamera.World.Filtered;
        }

		public Data.ITraitHolderProvider DataSource
		{
			get { return m_DataSource; }
			set 
			{ 
				m_DataSource = value;
				if (m_DataSource != null)
				{
					m_DataSource.AddingTraitHolder += new Data.TraitHolderEventHandler(OnObjectAdded);
					m_DataSource.RemovingTraitHolder += new Data.TraitHolderEventHandler(OnObjectRemoved);

					foreach (Data.ITraitHolder o in m_DataSource)
					{
						// Only game objects get labels; other trait holders are skipped.
						if (o is GameObject)
							CreateLabelForObject(o as GameObject);
					}
				}
			}
		}

		public void OnObjectAdded(object source, Data.TraitHolderEventArgs e)
        {
			foreach (Data.ITraitHolder pkBaseObj in e.TraitHolders) 
            {
                if (pkBaseObj is GameObject)
                {
                    GameObject kObj = (GameObject) pkBaseObj;
                    CreateLabelForObject(kObj);
				}
			}
		}

		private void CreateLabelForObject(GameObject o)
		{
			// Add a label
			ObjectLabel kLabel = new ObjectLabel(o);
			m_kLabels.Add(o, kLabel);
			ViewPanel.AddControlLabel(kLabel);
			// The new label takes the current visibility and is positioned at once rather than at
			// the next camera update.
			kLabel.LogicVisible = m_bVisible;
			kLabel.UpdatePosition();
		}

		public void OnObjectRemoved(object source, Data.TraitHolderEventArgs e)
        {
			foreach (Data.ITraitHolder pkBaseObj in e.TraitHolders) 
            {
                if (pkBaseObj is GameObject)
                {
                    GameObject kObj = (GameObject) pkBaseObj;

                    // Remove a label
                    Label kLabel = (Label)m_kLabels[kObj];

                    // The label is detached from the panel and dropped from the map before it is
                    // disposed.
                    ViewPanel.Controls.Remove(kLabel);
                    m_kLabels.Remove(kObj);

                    kLabel.Dispose();
                }
			}
		}

        public void OnCameraUpdated(object source, System.EventArgs e)
        {
            // Layout is suspended while all labels move and resumed once afterwards.
            ViewPanel.SuspendLayout();

            Refresh();

            ViewPanel.ResumeLayout();
        }

        public void Refresh()
        {
            // Screen points are refreshed before any label moves.
            m_kCamera.RefreshObjectScreenPoints();

            foreach (ObjectLabel kLabel in m_kLabels.Values)
            {
                 kLabel.UpdatePosition();
            }
        }
    }
}
