/*
 * Lists the trait holders of an ITraitHolderProvider with an icon for each kind and keeps the list
 * in step with the provider through its add, remove and rename events. Items are also indexed by
 * name in a Hashtable beside the ListView's own collection, and the add and remove helpers update
 * both together. Setting DataProvider swaps the event subscriptions and rebuilds the list. A
 * single selected item is handed to the main form as the object to edit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using GartaRa.Common;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Controls
{
	public class TraitHolderListView : System.Windows.Forms.ListView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.ImageList TraitHolderImages;

		ITraitHolderProvider m_DataProvider = null;

		TraitHolderEventHandler m_TraitHolderAddedHandler = null;
		TraitHolderEventHandler m_TraitHolderRemovedHandler = null;
		TraitHolderNameEventHandler m_TraitHolderNameChangedHandler = null;

		/// <summary>
		/// Maps each name to its ListViewItem for lookups by name; Hashtable.Add throws on a
		/// duplicate key, so holder names must be unique within the provider.
		/// </summary>
		private System.Collections.Hashtable ListViewItems = new System.Collections.Hashtable();

		public TraitHolderListView()
		{
			InitializeComponent();

			this.HideSelection = false;
			m_TraitHolderAddedHandler = new TraitHolderEventHandler(TraitHolderAdded);
			m_TraitHolderRemovedHandler = new TraitHolderEventHandler(TraitHolderRemoved);
			m_TraitHolderNameChangedHandler = new TraitHolderNameEventHandler(TraitHolderNameChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Detaches from the provider on every Dispose call, whatever the disposing flag,
			// before the base class tears the control down.
			RemoveDataProviderHandlers();

			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		private ListViewItemEventHandler m_ItemAddedHandler;
		/// <summary>
		/// Raised after an item has been added and given its icon; the Synchronized accessors lock
		/// while subscribers are added or removed.
		/// </summary>
		public event ListViewItemEventHandler ItemAdded {
			[System.Runtime.CompilerServices.MethodImpl(System
				.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {  m_ItemAddedHandler += value;  }
			[System.Runtime.CompilerServices.MethodImpl(System
				.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {  m_ItemAddedHandler -= value; }
		}

		#region Properties

		public ITraitHolderProvider DataProvider
		{
			get { return m_DataProvider; }
			set
			{
				// The old subscriptions must come off before the field is replaced, or the old
				// provider could not be reached again; null is allowed and leaves an empty list.
				RemoveDataProviderHandlers();
				m_DataProvider = value;
				AddDataProviderHandlers();
				RefreshList();
			}
		}

		private void RemoveDataProviderHandlers()
		{
			if ( m_DataProvider != null )
			{
				m_DataProvider.AddingTraitHolder -= m_TraitHolderAddedHandler;
				m_DataProvider.RemovingTraitHolder -= m_TraitHolderRemovedHandler;
				m_DataProvider.TraitHolderNameChanged -= m_TraitHolderNameChangedHandler;
			}
		}

		private void AddDataProviderHandlers()
		{
			if ( m_DataProvider != null )
			{
				m_DataProvider.AddingTraitHolder += m_TraitHolderAddedHandler;
				m_DataProvider.RemovingTraitHolder += m_TraitHolderRemovedHandler;
				m_DataProvider.TraitHolderNameChanged += m_TraitHolderNameChangedHandler;
			}
		}

		#endregion

		#region Event Handlers

		// Get/Remove names
		private void TraitHolderAdded(object sender, TraitHolderEventArgs e)
		{
			foreach (ITraitHolder th in e.TraitHolders)
			{
				AddTraitHolderToList(th);
			}
		}

		private void TraitHolderRemoved(object sender, TraitHolderEventArgs e)
		{
			foreach ( ITraitHolder obj in e.TraitHolders )
			{
				RemoveTraitHolderFromListByName( obj.Name );
			}
		}

		private void RemoveTraitHolderFromListByName( string name )
		{
			ListViewItem lvi = GetListViewItem( name );
			// Removes the name from the index and the item from the visible list together.
			ListViewItems.Remove( name );
			Items.Remove( lvi );
		}

		private void TraitHolderNameChanged(object sender, TraitHolderNameEventArgs e)
		{
			bool selected = false;
			// A rename is handled as a removal under the old name and an add under the new one,
			// because the index is keyed by name; the selected state is carried across.
			ListViewItem lvi = GetListViewItem( e.OldName );

			if ( ( lvi != null ) && lvi.Selected )
			{
				selected = true;
			}

			RemoveTraitHolderFromListByName( e.OldName );

			ListViewItem result = AddTraitHolderToList( e.TraitHolder );

			if ( selected && ( result != null ) )
			{
				result.Selected = true;
			}
		}

		#endregion

		/// <summary>
		/// Each value is a position in TraitHolderImages, so the order must match the image strip,
		/// from Unknown at 0 to AIGroup at 7.
		/// </summary>
		private enum ImageIndex
		{
			Unknown = 0,

			Waypoint,
			Plane,
			GroundObject,
			StaticObject,
			Ship,
			Group,
			AIGroup
		};

		// Make this available to derived classes, so they can post events in their own fashion...
		protected virtual void OnListViewItemAdded( ListViewItem lvi )
		{
			// Only items whose Tag is a trait holder get an icon; subscribers are notified in
			// either case.
			if ( lvi.Tag is ITraitHolder )
			{
				ITraitHolder th = (ITraitHolder)lvi.Tag;
				lvi.ImageIndex = GetImageIndexForTraitHolder( th );
			}

			if ( m_ItemAddedHandler != null )
			{
				m_ItemAddedHandler( this, new ListViewItemEventArgs( lvi ) );
			}
		}

		private ListViewItem AddTraitHolderToList(ITraitHolder th)
		{
			ListViewItem lvi = new ListViewItem();
			lvi.Text = th.Name;
			lvi.Tag = th;

			if ( th is TraitHolderGroup )
			{
				// Groups are shown in bold, and the font's existing style flags are kept.
				lvi.Font = new Font( lvi.Font, lvi.Font.Style | FontStyle.Bold );
			}

			ListViewItems.Add( th.Name, lvi );
			this.Items.Add( lvi );

			OnListViewItemAdded( lvi );

			return lvi;
		}

		protected void RefreshList()
		{
			// Both collections are cleared before every holder is re-added in the provider's
			// enumeration order.
			this.Items.Clear();
			ListViewItems.Clear();

			if (m_DataProvider != null)
			{
				foreach (ITraitHolder th in m_DataProvider)
				{
					AddTraitHolderToList(th);
				}
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TraitHolderListView));
			this.TraitHolderImages = new System.Windows.Forms.ImageList(this.components);
			// 
			// TraitHolderImages
			// 
			this.TraitHolderImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.TraitHolderImages.ImageSize = new System.Drawing.Size(16, 16);
			this.TraitHolderImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TraitHolderImages.ImageStream")));
			this.TraitHolderImages.TransparentColor = System.Drawing.Color.Transparent;
			this.SmallImageList = this.TraitHolderImages;
			this.View = System.Windows.Forms.View.List;

		}
		#endregion

		public ListViewItem GetListViewItem( string name )
		{
			return (ListViewItem)ListViewItems[ name ];
		}

		protected override void OnSelectedIndexChanged(System.EventArgs e)
		{
			base.OnSelectedIndexChanged (e);

			// One selected item is handed to the main form for editing; with none or several
			// selected, the edit object is cleared.
			if (this.SelectedItems.Count == 1)
			{
				MainForm.SetEditObject( this.SelectedItems[ 0 ].Tag );
			}
			else
			{
				MainForm.SetEditObject( null );
			}
		}

		private int GetImageIndexForTraitHolder(ITraitHolder th)
		{
			// Only the first matching type branch runs: a LinkableGameObject that is neither a
			// waypoint nor a train falls through to Unknown and is not tested by the later
			// branches.
			if ( th is LinkableGameObject )
			{
				if ( ((LinkableGameObject)th).LinkingTrait == "IsWaypoint" )
				{
					return (int)ImageIndex.Waypoint;
				}
				else if ( ((LinkableGameObject)th).LinkingTrait == "IsTrain" )
				{
					// Trains share the ground object icon.
					return (int)ImageIndex.GroundObject;
				}
			}
			else if ( th is GameObject )
			{
				GameObject o = (GameObject)th;

				if ( o.Type.Category.Name == "Plane" )
				{
					return (int)ImageIndex.Plane;
				}
				else if ( o.Type.Category.Name == "GroundObject" )
				{
					return (int)ImageIndex.GroundObject;
				}
				else if ( o.Type.Category.Name == "StaticObject" )
				{
					return (int)ImageIndex.StaticObject;
				}
				else if ( o.Type.Category.Name == "Ship" )
				{
					return (int)ImageIndex.Ship;
				}
			}
			else if ( th is TraitHolderGroup )
			{
				// AIGroup is tested inside the group branch, so AI groups get their own icon and
				// every other group gets the generic one.
				if ( th is AIGroup )
				{
					return (int)ImageIndex.AIGroup;
				}
				else
				{
					return (int)ImageIndex.Group;
				}
			}

			// something else, some sort of custom trait holder
			return (int)ImageIndex.Unknown;
		}
	}
}
