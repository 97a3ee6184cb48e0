using System;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary>
	/// Object list for the active document, keeping its selection and the world's selection in step
	/// both ways.
	/// </summary>
	public class ObjectList : TraitHolderListView
	{
		// This SLEDDoc refers to the document this list is viewing
		// or displaying, and not the UI itself or application.
		// I tried a different approach where it all is kept within
		// the UserControl itself, but didn't work nearly as well
		// mostly trying to keep the DocI heirarchy vs. Control
		// heirarchy as two distinct things
		SLEDDoc m_kDoc = null;
		private System.ComponentModel.IContainer components = null;

		// keep handlers for the document, so we can rip them
		// out easily when doing doc swapping...
		System.EventHandler SelectionObjectEventHandler = null;

		/// <summary>
		/// Guards the two-way sync so that a selection pushed to one side does not bounce back.
		/// </summary>
		bool DoingUpdate = false;

		public ObjectList()
		{
			InitializeComponent();

			// Null when there is no main form yet, e.g. in the designer; the list then never
			// follows document changes.
			if ( MainForm.theForm != null )
			{
				MainForm.theForm.PaletteManager.DocumentChanged += new PaletteManager.DocumentChangedHandler(OnDocumentChanged);
			}

			SelectionObjectEventHandler = new System.EventHandler(OnObjectSelectionChanged);

			m_kDoc = null;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.View = System.Windows.Forms.View.List;
		}
		#endregion
		
		
		#region Document Event Handlers

		// This is mostly just saying the UI is updating to track
		// whatever this new active document is from the user...
		public void OnDocumentChanged(object source, PaletteManager.DocumentChangedEventArgs e)
		{
			// always clear
			this.Items.Clear();

			// remove old document handlers
			if ( m_kDoc != null )
			{
				m_kDoc.World.SelectionChange -= SelectionObjectEventHandler;
			}

			m_kDoc = e.document;

			// if new document exists, update...
			if ( m_kDoc != null )
			{
				// update handlers
				m_kDoc.World.SelectionChange += SelectionObjectEventHandler;

				// update individual UI controls...
				this.DataProvider = m_kDoc.Filtered;
			}
		}

		protected void OnObjectSelectionChanged( object source, EventArgs e )
		{
			if ( DoingUpdate ) return;

			DoingUpdate = true;

			this.BeginUpdate();
			// Clears and reselects inside BeginUpdate/EndUpdate so the list draws once for the
			// whole selection.
			this.SelectedItems.Clear();

			foreach ( GameObject o in m_kDoc.World.SelectedObjects )
			{
				// Objects hidden by the filter have no item and are skipped.
				ListViewItem lvi = GetListViewItem( o.Name );

				if ( lvi != null )
				{
					lvi.Selected = true;
				}
			}

			this.EndUpdate();

			DoingUpdate = false;
		}

		#endregion

		#region Event Handlers
		
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);

			if ( DoingUpdate ) return;

			DoingUpdate = true;

			// Selects quietly with false and notifies listeners once at the end, not once per
			// object.
			m_kDoc.World.ClearSelection( false );

			foreach ( ListViewItem lvi in this.SelectedItems )
			{
				GameObject o = m_kDoc.World.GetObject( lvi.Text );

				if ( o != null )
				{
					if ( !m_kDoc.World.SelectedObjects.Contains( o ) )
					{
						m_kDoc.World.SelectObject( o, false );
					}
				}
			}

			m_kDoc.World.UpdateSelectListeners();

			DoingUpdate = false;
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag (e);

			// only allow copy drags...
			DragDropEffects ddEffects = DragDropEffects.Copy;

			// let the drag operation know what we're dragging
			ListViewItem lvi = (ListViewItem)e.Item;

			// Drags the trait holder itself rather than its name, so the drop target gets the
			// object.
			ITraitHolder th = DataProvider.GetTraitHolderByName(lvi.Text);
			// we're only dragging one...
			DoDragDrop( th, ddEffects );
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);

			if ( this.SelectedItems.Count < 1 )
			{
				return;
			}

			GameObject o = m_kDoc.World.GetObject( this.SelectedItems[ 0 ].Text );

			if ( o != null )
			{
				ZoomToObject( o );
			}
		}

		private void ZoomToObject( GameObject o )
		{
			Belief.Math3D.Vector3D camPos = o.Position;
			// Puts the camera 250 units above the object, looking straight down.
			camPos.y += 250;

			foreach (GartaRa.Tools.SLED.Data.SLEDCamera cam in m_kDoc.World.Cameras)
			{
				// Cameras marked NoGlobalOps are left alone; plane-locked ones are moved but keep
				// their orientation.
				if ( !cam.NoGlobalOps )
				{
					cam.Position = camPos;

					if ( !cam.LockedToPlane )
					{
						cam.Direction = Belief.Math3D.Vector3D.NegYAxis;
						cam.Right = Belief.Math3D.Vector3D.XAxis;
						cam.Up = Belief.Math3D.Vector3D.ZAxis;
					}

					cam.Update();
				}
			}
		}

		#endregion
	}
}
