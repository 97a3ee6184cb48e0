/*
 * Shows a game object's name as a floating label over a view panel and keeps it in step with the
 * object's world. The constructor stores the object, then creates and subscribes three handlers on
 * the object's World, so both the object and its World must exist before construction. Update
 * events from the World reposition the label and recompute its visibility. Selection events
 * recolour it, rename events refresh its text, and Dispose unsubscribes the same handler instances
 * it registered.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	public class ObjectLabel : System.Windows.Forms.Label
	{
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Visibility the caller asks for; the control's real Visible is this value AND not Hidden,
		/// so a hidden object stays invisible even when this is true.
		/// </summary>
		private bool m_bVisible;
		public bool LogicVisible
		{
			set
			{
				m_bVisible = value;
				this.Visible = m_bVisible && !m_kGameObject.Hidden;
			}
			get { return m_bVisible; }
		}

		private GameObject m_kGameObject;
		public GameObject Object
		{
			get { return m_kGameObject; }
		}


		ObjectEventHandler ObjectUpdateHandlerObject;
		EventHandler SelectionChangeHandlerObject;
		TraitHolderNameEventHandler NameEventHandlerObject;

		public ObjectLabel(GameObject kGameObject)
		{
			m_kGameObject = kGameObject;
			InitializeComponent();

			CreateEventHandlers();
			RegisterEventHandlers();

			this.Text = m_kGameObject.Name;
			this.AutoSize = true;

			// Initialize Colors...
			this.ForeColor = Color.FromArgb( 0xff, 0xff, 0xff, 0xff );
			this.BackColor = Color.FromArgb( 0xff, 0x00, 0x00, 0x00 );

			// Set directly rather than through LogicVisible, so Visible is not recomputed here and
			// stays as it is until LogicVisible is set or the object updates.
			m_bVisible = true;
		}

		private void CreateEventHandlers()
		{
			ObjectUpdateHandlerObject = new ObjectEventHandler(OnObjectUpdate);
			SelectionChangeHandlerObject = new EventHandler(OnSelectionChange);
			NameEventHandlerObject = new TraitHolderNameEventHandler(OnNameChange);
		}

		private void RegisterEventHandlers()
		{
			m_kGameObject.World.UpdatingObject += ObjectUpdateHandlerObject;
			m_kGameObject.World.SelectionChange += SelectionChangeHandlerObject;
			m_kGameObject.World.TraitHolderNameChanged += NameEventHandlerObject;
		}

		private void UnregisterEventHandlers()
		{
			m_kGameObject.World.UpdatingObject -= ObjectUpdateHandlerObject;
			m_kGameObject.World.SelectionChange -= SelectionChangeHandlerObject;
			m_kGameObject.World.TraitHolderNameChanged -= NameEventHandlerObject;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				
			}
			
			base.Dispose( disposing );
			UnregisterEventHandlers();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region Event Handlers
		
		public void OnObjectUpdate( object source, ObjectEventArgs e )
		{
			// Every label hears every update in the world, so it reacts only when its own object
			// is among the updated ones.
			if (  e.m_kObjects.Contains( m_kGameObject )  )
			{
				this.Visible = m_bVisible && !m_kGameObject.Hidden;
				UpdatePosition();
			}
		}

		public  void UpdatePosition()
		{
			// Parent must be a TeslaViewPanelSLED or the cast throws, so the label has to be
			// placed on such a panel before any update reaches it.
			System.Drawing.Point _Position = ((TeslaViewPanelSLED)Parent).SLEDCamera.GetObjectScreenPoint( m_kGameObject, true );

			// Centres the label on the object's screen point: a 40×14 label for an object at
			// (100,50) is placed at (80,43).
			_Position.Offset( -this.Width / 2, -this.Height / 2 );

			this.Location = _Position;
		}

		public void OnSelectionChange( object source, EventArgs e )
		{
			if ( m_kGameObject.World.SelectedObjects.Contains( m_kGameObject ) )
			{
				// The three-argument FromArgb is RGB, so selected objects read red; unselected
				// ones go back to the white set in the constructor.
				ForeColor = Color.FromArgb( 0xff, 0x00, 0x00 );
			}
			else
			{
				ForeColor = Color.FromArgb( 0xff, 0xff, 0xff );
			}
		}

		public void OnNameChange( object source, TraitHolderNameEventArgs e )
		{
			// lame comparison, but may not be an ObjectLabel
			if ( e.TraitHolder == Object )
			{
				Text = Object.Name;
			}
		}

		#endregion
	}
}
