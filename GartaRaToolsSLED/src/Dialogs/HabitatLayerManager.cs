/*
 * Shows the current document's terrain, its water planes, river meshes and shore effects as a
 * tree, with each owner's habitat layers as children kept in descending order of their Layer
 * value. The PaletteManager's DocumentChanged event drives the Document setter, which rebuilds the
 * tree and moves the terrain event subscriptions from the old terrain to the new one. After that,
 * terrain and owner events add and remove nodes, so the context-menu commands change only the data
 * and never touch the tree. Selecting a node hands its object to MainForm.SetEditObject, and the
 * move buttons reorder layers and renumber their Layer values. The m_bSupressSelection flag is
 * shared by the selection paths so that a selection made in code does not start another round.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	public class HabitatLayerManager : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button MoveUp;
		private System.Windows.Forms.Button MoveDown;

		/// <summary>
		/// Null until the first DocumentChanged, and the Document setter is its only writer. The
		/// context-menu commands read it without a null check; they are reachable only from nodes,
		/// and nodes are built only once a document with a terrain is set.
		/// </summary>
		private SLEDDoc m_kDocument = null;

		private TreeView HabitatTree;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HabitatLayerManager()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			MainForm.theForm.PaletteManager.DocumentChanged +=  new PaletteManager.DocumentChangedHandler(OnDocumentChanged);
			// The delegates are kept in fields because the Document setter must remove these exact
			// instances from the old terrain before adding them to the new one, so they must exist
			// before Document is first set.
			m_kHabitatSelectionChangedHandler = new HabitatEventHandler(OnHabitatSelectionChanged);
			m_kHabitatOwnerAddedEventHandler = new HabitatEventHandler(OnHabitatOwnerAdded);
			m_kHabitatOwnerRemovedEventHandler = new HabitatEventHandler(OnHabitatOwnerRemoved);
			m_kShoreEffectAddedEventHandler = new HabitatEventHandler(OnShoreEffectAdded);
			m_kShoreEffectRemovedEventHandler = new HabitatEventHandler(OnShoreEffectRemoved);
			m_kTextureCreateHandler = new EventHandler(HandleAddGlobalTexture);
		}

		private void OnDocumentChanged(object source, PaletteManager.DocumentChangedEventArgs e)
		{
			Document = e.document;
		}

		public SLEDDoc Document
		{
			get { return m_kDocument; }
			set
			{
				// The tree is cleared first whatever the new value is, so setting null leaves an
				// empty tree.
				HabitatTree.Nodes.Clear();

				// Terrain may be null; in that case no handlers were added when this document was
				// set, so none are removed.
				if (m_kDocument != null && m_kDocument.World.Terrain != null)
				{
					m_kDocument.World.Terrain.SelectionChanged -= m_kHabitatSelectionChangedHandler;
					m_kDocument.World.Terrain.WaterPlaneAdded -= m_kHabitatOwnerAddedEventHandler;
					m_kDocument.World.Terrain.WaterPlaneRemoved -= m_kHabitatOwnerRemovedEventHandler;
					m_kDocument.World.Terrain.RiverMeshAdded -= m_kHabitatOwnerAddedEventHandler;
					m_kDocument.World.Terrain.RiverMeshRemoved -= m_kHabitatOwnerRemovedEventHandler;
					m_kDocument.World.Terrain.ShoreEffectAdded -= m_kShoreEffectAddedEventHandler;
					m_kDocument.World.Terrain.ShoreEffectRemoved -= m_kShoreEffectRemovedEventHandler;
				}

				m_kDocument = value;

				if (m_kDocument != null && m_kDocument.World.Terrain != null)
				{
					// After a rebuild the top-level order is terrain, water planes, river meshes,
					// then shore effects; nodes added later by events go to the end instead.
					HabitatTree.Nodes.Add(new HabitatOwnerTreeNode(m_kDocument.World.Terrain));

					foreach (HabitatOwner o in m_kDocument.World.Terrain.WaterPlanes)
					{
						HabitatTree.Nodes.Add(new HabitatOwnerTreeNode(o));
					}

					foreach (HabitatOwner o in m_kDocument.World.Terrain.RiverMeshes)
					{
						HabitatTree.Nodes.Add(new HabitatOwnerTreeNode(o));
					}

					foreach (TerrainShoreEffect e in m_kDocument.World.Terrain.ShoreEffects)
					{
						HabitatTree.Nodes.Add(new ShoreEffectTreeNode(e));
					}

					// Handlers are attached after the initial nodes are built, so the tree starts
					// from the terrain's current lists and then follows later changes.
					m_kDocument.World.Terrain.SelectionChanged += m_kHabitatSelectionChangedHandler;
					m_kDocument.World.Terrain.WaterPlaneAdded += m_kHabitatOwnerAddedEventHandler;
					m_kDocument.World.Terrain.WaterPlaneRemoved += m_kHabitatOwnerRemovedEventHandler;
					m_kDocument.World.Terrain.RiverMeshAdded += m_kHabitatOwnerAddedEventHandler;
					m_kDocument.World.Terrain.RiverMeshRemoved += m_kHabitatOwnerRemovedEventHandler;
					m_kDocument.World.Terrain.ShoreEffectAdded += m_kShoreEffectAddedEventHandler;
					m_kDocument.World.Terrain.ShoreEffectRemoved += m_kShoreEffectRemovedEventHandler;
				}

				HabitatTree.ExpandAll();
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HabitatLayerManager));
			this.panel1 = new System.Windows.Forms.Panel();
			this.MoveUp = new System.Windows.Forms.Button();
			this.MoveDown = new System.Windows.Forms.Button();
			this.HabitatTree = new System.Windows.Forms.TreeView();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.MoveUp,
																				 this.MoveDown});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(288, 48);
			this.panel1.TabIndex = 1;
			// 
			// MoveUp
			// 
			this.MoveUp.Image = ((System.Drawing.Image)(resources.GetObject("MoveUp.Image")));
			this.MoveUp.Location = new System.Drawing.Point(40, 8);
			this.MoveUp.Name = "MoveUp";
			this.MoveUp.Size = new System.Drawing.Size(32, 32);
			this.MoveUp.TabIndex = 0;
			this.MoveUp.Click += new System.EventHandler(this.MoveUp_Click);
			// 
			// MoveDown
			// 
			this.MoveDown.Image = ((System.Drawing.Image)(resources.GetObject("MoveDown.Image")));
			this.MoveDown.Location = new System.Drawing.Point(8, 8);
			this.MoveDown.Name = "MoveDown";
			this.MoveDown.Size = new System.Drawing.Size(32, 32);
			this.MoveDown.TabIndex = 0;
			this.MoveDown.Click += new System.EventHandler(this.MoveDown_Click);
			// 
			// HabitatTree
			// 
			this.HabitatTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.HabitatTree.ImageIndex = -1;
			this.HabitatTree.Location = new System.Drawing.Point(0, 48);
			this.HabitatTree.Name = "HabitatTree";
			this.HabitatTree.SelectedImageIndex = -1;
			this.HabitatTree.Size = new System.Drawing.Size(288, 269);
			this.HabitatTree.TabIndex = 2;
			this.HabitatTree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.HabitatTree_MouseUp);
			this.HabitatTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.HabitatTree_AfterSelect);
			// 
			// HabitatLayerManager
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 317);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.HabitatTree,
																		  this.panel1});
			this.Name = "HabitatLayerManager";
			this.Text = "Habiat Layer Manager";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Searches only the top-level nodes, because owner nodes are never nested; returns the
		/// first node whose Owner is the same reference, or null.
		/// </summary>
		private HabitatOwnerTreeNode GetNodeFromOwner(HabitatOwner o)
		{
			// first find the habitat item within the tree
			HabitatOwnerTreeNode result = null;

			foreach (TreeNode n in HabitatTree.Nodes)
			{
				if (n is HabitatOwnerTreeNode && ((HabitatOwnerTreeNode)n).Owner == o)
				{
					result = (HabitatOwnerTreeNode)n;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Same top-level search as GetNodeFromOwner, matching shore-effect nodes by reference.
		/// </summary>
		private ShoreEffectTreeNode GetNodeFromShoreEffect(TerrainShoreEffect s)
		{
			// first find the habitat item within the tree
			ShoreEffectTreeNode result = null;

			foreach (TreeNode n in HabitatTree.Nodes)
			{
				if (n is ShoreEffectTreeNode && ((ShoreEffectTreeNode)n).Effect == s)
				{
					result = (ShoreEffectTreeNode)n;
					break;
				}
			}

			return result;
		}


		/// <summary>
		/// Goes through the layer's Parent to find its owner node, then asks that node for the
		/// child; null if either step finds nothing.
		/// </summary>
		private HabitatLayerTreeNode GetNodeFromLayer(HabitatLayer l)
		{
			// first find the habitat item within the tree
			HabitatLayerTreeNode result = null;

			HabitatOwnerTreeNode n = GetNodeFromOwner(l.Parent);

			if (n != null)
			{
				result = n.GetNodeFromLayer(l);
			}

			return result;
		}


		/************************************************************/
		/* EVENT HANDLER                                            */
		/************************************************************/
		#region Event Handlers for SLED Document

		private HabitatEventHandler m_kHabitatSelectionChangedHandler;
		/// <summary>
		/// Set while code changes the selection in either direction, so that
		/// OnHabitatSelectionChanged and HabitatTree_AfterSelect ignore the events their own
		/// changes cause; each path resets it when done.
		/// </summary>
		private bool m_bSupressSelection = false;

		/// <summary>
		/// Mirrors the terrain's SelectedLayer into the tree. With the flag set, the AfterSelect
		/// raised by assigning SelectedNode does nothing, so the edit object is not replaced. A
		/// null SelectedLayer leaves the tree selection as it is.
		/// </summary>
		private void OnHabitatSelectionChanged(object source, HabitatEventArgs e)
		{
			if (Document.World.Terrain.SelectedLayer != null && m_bSupressSelection == false)
			{
				m_bSupressSelection = true;
				HabitatTree.SelectedNode = GetNodeFromLayer(Document.World.Terrain.SelectedLayer.Layer);
				m_bSupressSelection = false;
			}
		}
		#endregion

		/************************************************************/
		/* EVENT HANDLERS	                                       */
		/************************************************************/
		#region Control Event Handlers
		private void MoveDown_Click(object sender, System.EventArgs e)
		{
			if (HabitatTree.SelectedNode != null && HabitatTree.SelectedNode is HabitatLayerTreeNode)
			{
				HabitatLayerTreeNode n = (HabitatLayerTreeNode)HabitatTree.SelectedNode;
				// Layer nodes are only ever added under owner nodes, so this cast holds.
				HabitatOwnerTreeNode o = (HabitatOwnerTreeNode)n.Parent;

				// Runs only when the layer is not already last, which keeps n.Index + 1 a valid
				// child for MoveLayer.
				if (o.Nodes.Count > 1 && n.Index < o.Nodes.Count - 1)
				{
					m_bSupressSelection = true;
					// The flag keeps the reselection from reopening an editor.
					o.MoveLayer(n, 1);

					// Reselects n after MoveLayer took it out of the tree and put it back.
					HabitatTree.SelectedNode = n;

					m_bSupressSelection = false;

					// MoveLayer changed the layers' Layer values, so the active view is refreshed
					// to show the new order.
					MainForm.RefreshActiveView();
				}
			}
		}

		private void MoveUp_Click(object sender, System.EventArgs e)
		{
			if (HabitatTree.SelectedNode != null && HabitatTree.SelectedNode is HabitatLayerTreeNode)
			{
				HabitatLayerTreeNode n = (HabitatLayerTreeNode)HabitatTree.SelectedNode;
				HabitatOwnerTreeNode o = (HabitatOwnerTreeNode)n.Parent;

				// The count test always holds once n is a child; n.Index > 0 is what keeps n.Index
				// - 1 in range.
				if (o.Nodes.Count > 0 && n.Index > 0)
				{
					m_bSupressSelection = true;
					o.MoveLayer(n, -1);

					HabitatTree.SelectedNode = n;

					m_bSupressSelection = false;

					MainForm.RefreshActiveView();
				}
			}
		}

		private void HabitatTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Ignored while a selection is being made in code. Otherwise the flag is raised so
			// that the edit-object and SelectedLayer changes below do not loop back through
			// OnHabitatSelectionChanged.
			if (m_bSupressSelection == false)
			{
				m_bSupressSelection = true;

				if (e.Node is HabitatLayerTreeNode)
				{
					HabitatLayer l = ((HabitatLayerTreeNode)e.Node).Layer;

					// Layer types not listed here are selected in the tree but change no edit
					// object.
					switch (l.LayerType)
					{
						case HabitatLayer.HabitatType.ROAD:
						case HabitatLayer.HabitatType.BINARYMASK:
						case HabitatLayer.HabitatType.SHADOW:
						case HabitatLayer.HabitatType.REFLECTION:
							// this type can be edited directly
							MainForm.SetEditObject(l);
							break;
						case HabitatLayer.HabitatType.TEXTUREMASK:
						case HabitatLayer.HabitatType.GLOBAL:
							// these require an editor
							HabitatLayerEditor kEditor = new HabitatLayerEditor(l);
							MainForm.SetEditObject(kEditor);
							Document.World.Terrain.SelectedLayer = kEditor;
							break;
					}
				}
				else if (e.Node is HabitatOwnerTreeNode)
				{
					// The terrain's own node matches neither branch below, so selecting it changes
					// no edit object.
					HabitatOwner owner = ((HabitatOwnerTreeNode)e.Node).Owner;

					if (owner is TerrainWaterPlane)
					{
						MainForm.SetEditObject(owner);
					}
					else if (owner is TerrainRiverMesh)
					{
						MainForm.SetEditObject(owner);
						// River meshes and shore effects are also passed to the environment
						// toolbox; water planes are not.
						EnvironmentToolbox.Instance.SelectedRiverMesh = owner as TerrainRiverMesh;
					}
				}
				else if (e.Node is ShoreEffectTreeNode)
				{
					TerrainShoreEffect effect = ((ShoreEffectTreeNode)e.Node).Effect;
					MainForm.SetEditObject(effect);
					EnvironmentToolbox.Instance.SelectedShoreEffect = effect;
				}

				m_bSupressSelection = false;
			}
		}
		#endregion

		#region Event Handlers for the HabitatOwners
		private HabitatEventHandler m_kHabitatOwnerAddedEventHandler;
		/// <summary>
		/// Shared by WaterPlaneAdded and RiverMeshAdded. e.Object must be a HabitatOwner, and its
		/// node is appended at the end of the top level.
		/// </summary>
		private void OnHabitatOwnerAdded(object source, HabitatEventArgs e)
		{
			HabitatTree.Nodes.Add(new HabitatOwnerTreeNode((HabitatOwner)e.Object));
		}

		private HabitatEventHandler m_kHabitatOwnerRemovedEventHandler;
		/// <summary>
		/// Shared by both removal events; an owner that has no node is ignored.
		/// </summary>
		private void OnHabitatOwnerRemoved(object source, HabitatEventArgs e)
		{
			HabitatOwnerTreeNode n = GetNodeFromOwner((HabitatOwner)e.Object);

			if (n != null)
				HabitatTree.Nodes.Remove(n);
		}

		private HabitatEventHandler m_kShoreEffectAddedEventHandler;
		/// <summary>
		/// Shore-effect counterparts of the owner handlers: append on add, and on remove drop the
		/// node matched by reference.
		/// </summary>
		private void OnShoreEffectAdded(object source, HabitatEventArgs e)
		{
			HabitatTree.Nodes.Add(new ShoreEffectTreeNode((TerrainShoreEffect)e.Object));
		}

		private HabitatEventHandler m_kShoreEffectRemovedEventHandler;
		private void OnShoreEffectRemoved(object source, HabitatEventArgs e)
		{
			ShoreEffectTreeNode n = GetNodeFromShoreEffect((TerrainShoreEffect)e.Object);
			
			if (n != null)
				HabitatTree.Nodes.Remove(n);
		}
		#endregion


		/// <summary>
		/// The menu is chosen from the currently selected node, not from the node under the
		/// pointer, and the menu commands later act on that same selected node. Road layers get no
		/// menu.
		/// </summary>
		private void HabitatTree_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && HabitatTree.SelectedNode != null)
			{
				if (HabitatTree.SelectedNode is HabitatOwnerTreeNode)
				{
					HabitatOwner o = ((HabitatOwnerTreeNode)HabitatTree.SelectedNode).Owner;

					if (o is Terrain)
					{
						ContextMenu cm = BuildTerrainContextMenu();
						cm.Show(HabitatTree, new Point(e.X,e.Y));
					}
					else if (o is TerrainWaterPlane)
					{
						ContextMenu cm = BuildWaterPlaneContextMenu();
						cm.Show(HabitatTree, new Point(e.X,e.Y));
					}
					else if (o is TerrainRiverMesh)
					{
						ContextMenu cm = BuildRiverMeshContextMenu();
						cm.Show(HabitatTree, new Point(e.X,e.Y));
					}
				}
				else if (HabitatTree.SelectedNode is HabitatLayerTreeNode)
				{
					if (!(((HabitatLayerTreeNode)HabitatTree.SelectedNode).Layer is Road))
					{
						ContextMenu cm = BuildLayerContextMenu();
						cm.Show(HabitatTree, new Point(e.X, e.Y));
					}
				}
				else if (HabitatTree.SelectedNode is ShoreEffectTreeNode)
				{
					ContextMenu cm = BuildShoreEffectContextMenu();
					cm.Show(HabitatTree, new Point(e.X, e.Y));
				}
			}
		}


		/// <summary>
		/// Each Build method creates a new ContextMenu on every right-click.
		/// </summary>
		private ContextMenu BuildLayerContextMenu()
		{
			ContextMenu c = new ContextMenu();

			c.MenuItems.Add("Delete", new EventHandler(CMHabitatLayerDelete_Click));

			return c;
		}

		private ContextMenu BuildWaterPlaneContextMenu()
		{
			ContextMenu c = new ContextMenu();

			MenuItem m = new MenuItem("Add Global Texture");
			// The template submenu is filled when the menu is built, so it lists the templates
			// present at the time of the click.
			AddTemplatesToMenuItem(m);
	
			c.MenuItems.Add(m);

			c.MenuItems.Add("Delete", new EventHandler(CMWaterPlaneDelete_Click));
			return c;
		}

		private ContextMenu BuildRiverMeshContextMenu()
		{
			ContextMenu c = new ContextMenu();

			MenuItem m = new MenuItem("Add Global Texture");
			AddTemplatesToMenuItem(m);

			c.MenuItems.Add(m);

			// Reflective texture is offered for river meshes and the terrain, but not for water
			// planes.
			c.MenuItems.Add("Add Reflective Texture", new EventHandler(CMAddReflectiveTexture));
			c.MenuItems.Add("Delete", new EventHandler(CMRiverMeshDelete));
			return c;
		}

        private ContextMenu BuildShoreEffectContextMenu()
        {
            ContextMenu c = new ContextMenu();
            c.MenuItems.Add("Delete", new EventHandler(CMShoreEffectDelete));
            return c;
        }

		private ContextMenu BuildTerrainContextMenu()
		{
			ContextMenu c = new ContextMenu();
			c.MenuItems.Add("Add Water Plane", new EventHandler(ContextMenuAddWaterPlane_Click));
			c.MenuItems.Add("Add River Mesh", new EventHandler(CMAddRiverMesh));
			c.MenuItems.Add("Add Shore Effect", new EventHandler(CMAddShoreEffect));

			MenuItem m = new MenuItem("Add Global Texture");
			AddTemplatesToMenuItem(m);
	
			c.MenuItems.Add(m);

			c.MenuItems.Add("Add Reflective Texture", new EventHandler(CMAddReflectiveTexture));
			return c;
		}

		/// <summary>
		/// Adds a water plane.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ContextMenuAddWaterPlane_Click(object sender, EventArgs e)
		{
			// The plane is created and queried before AddWaterPlane, so it has gone through both
			// calls before any WaterPlaneAdded handler builds its node; the node itself comes from
			// OnHabitatOwnerAdded.
			TerrainWaterPlane wp = new TerrainWaterPlane();
			wp.CreateRemote();
			wp.QueryRemote();
			m_kDocument.World.Terrain.AddWaterPlane(wp);
		}

		private void CMAddRiverMesh(object sender, EventArgs e)
		{
			// Same sequence as ContextMenuAddWaterPlane_Click; the node comes from the matching
			// Added event handler.
			TerrainRiverMesh rm = new TerrainRiverMesh();
			rm.CreateRemote();
			rm.QueryRemote();
			m_kDocument.World.Terrain.AddRiverMesh(rm);
		}

		private void CMAddShoreEffect(object sender, EventArgs e)
		{
			TerrainShoreEffect kEffect = new TerrainShoreEffect();
			kEffect.CreateRemote();
			kEffect.QueryRemote();
			m_kDocument.World.Terrain.AddShoreEffect(kEffect);
		}

		/// <summary>
		/// One shared handler for every template item; HandleAddGlobalTexture tells the items apart
		/// only by their caption.
		/// </summary>
		private EventHandler m_kTextureCreateHandler;

		/// <summary>
		/// Clears and rebuilds the submenu with one item per template, in collection order; with no
		/// templates the item is disabled and has no children.
		/// </summary>
		private void AddTemplatesToMenuItem(MenuItem i)
		{
			i.MenuItems.Clear();

			if (m_kDocument.World.Terrain.HabitatTemplates.Count > 0)
			{
				i.Enabled = true;
				foreach (HabitatTemplate t in m_kDocument.World.Terrain.HabitatTemplates)
				{
					i.MenuItems.Add(t.Name, m_kTextureCreateHandler);
				}
			}
			else
				i.Enabled = false;
		}

		/// <summary>
		/// Looks the template up by the clicked item's text and adds a clone of it to the selected
		/// owner. No node is added here; the owner node adds one in OnHabitatAdded when its owner
		/// raises ItemAdded. A null lookup, or a selection that is not an owner node, does nothing.
		/// </summary>
		private void HandleAddGlobalTexture(object sender, EventArgs e)
		{
			MenuItem m = (MenuItem)sender;
			HabitatTemplate t = m_kDocument.World.Terrain.GetTemplateByName(m.Text);

			if (t != null &&
				HabitatTree.SelectedNode is HabitatOwnerTreeNode)
			{
				HabitatOwnerTreeNode n = (HabitatOwnerTreeNode)HabitatTree.SelectedNode;

				HabitatLayer newT = t.Clone();
				newT.CreateRemote();

				n.Owner.AddLayer(newT);
			}
		}

		private void CMHabitatLayerDelete_Click(object sender, EventArgs e)
		{
			// this delete only deletes habitat layers, not complete
			// water planes or riverbeds
			HabitatLayerTreeNode n = (HabitatLayerTreeNode)HabitatTree.SelectedNode;
			// The node is not removed here; OnHabitatRemoved removes it when the owner raises
			// ItemRemoved.
			n.Layer.Parent.RemoveLayer(n.Layer);
		}

		private void CMWaterPlaneDelete_Click(object sender, EventArgs e)
		{
			// These casts rely on the menu having been built for this node type from the same
			// SelectedNode.
			HabitatOwnerTreeNode n = (HabitatOwnerTreeNode)HabitatTree.SelectedNode;
			m_kDocument.World.Terrain.RemoveWaterPlane((TerrainWaterPlane)n.Owner);
		}

		private void CMRiverMeshDelete(object sender, EventArgs e)
		{
			HabitatOwnerTreeNode n = (HabitatOwnerTreeNode)HabitatTree.SelectedNode;
			m_kDocument.World.Terrain.RemoveRiverMesh((TerrainRiverMesh)n.Owner);
		}

		private void CMShoreEffectDelete(object sender, EventArgs e)
		{
			ShoreEffectTreeNode n = (ShoreEffectTreeNode)HabitatTree.SelectedNode;
			m_kDocument.World.Terrain.RemoveShoreEffect(n.Effect);
		}

		private void CMAddReflectiveTexture(object sender, EventArgs e)
		{
			// Used from both the terrain and river-mesh menus, so Owner may be either; the layer
			// is created before it is added.
			HabitatOwner o = ((HabitatOwnerTreeNode)HabitatTree.SelectedNode).Owner;
			HabitatReflectiveTexture r = new HabitatReflectiveTexture();
			r.CreateRemote();
			o.AddLayer(r);
		}

		/// <summary>
		/// Shows one habitat layer as a type tag followed by its name, and refreshes the text when
		/// the layer's NameChanged fires. Example: a SHADOW layer named Cliffs reads "[Shadow]
		/// Cliffs".
		/// </summary>
		private class HabitatLayerTreeNode : TreeNode
		{
			private HabitatLayer m_kLayer;

			public HabitatLayerTreeNode(HabitatLayer l)
			{
				m_kLayer = l;
				m_kLayer.NameChanged += new EventHandler(OnLayerNameChanged);
				UpdateNodeAppearance();
			}

			public HabitatLayer Layer
			{
				get { return m_kLayer; }
			}


			private void OnLayerNameChanged(object source, EventArgs e)
			{
				UpdateNodeAppearance();
			}

			private void UpdateNodeAppearance()
			{
				string s = string.Empty;

				switch (Layer.LayerType)
				{
					case HabitatLayer.HabitatType.ROAD:
						s += "[Road] ";
						break;
					case HabitatLayer.HabitatType.SHADOW:
						s += "[Shadow] ";
						break;
					case HabitatLayer.HabitatType.BINARYMASK:
						s += "[Binary Mask] ";
						break;
					case HabitatLayer.HabitatType.REFLECTION:
						s += "[Reflection] ";
						break;
					case HabitatLayer.HabitatType.TEXTUREMASK:
						s += "[Texture Mask] ";
						break;
					case HabitatLayer.HabitatType.GLOBAL:
						s += "[Global] ";
						break;
					// Any other LayerType still shows the name, tagged [Unknown].
					default:
						s += "[Unknown] ";
						break;
				}

				s += Layer.Name;

				Text = s;
			}
		}

		/// <summary>
		/// Holds one child per habitat layer of its owner, kept in descending Layer order through
		/// AddLayer, and follows the owner's ItemAdded, ItemRemoved and NameChanged events.
		/// </summary>
		private class HabitatOwnerTreeNode : TreeNode
		{
			private HabitatOwner m_kOwner;

			public HabitatOwnerTreeNode(HabitatOwner o)
			{
				m_kOwner = o;

				// Handlers are kept in fields so that Dispose can detach these same instances.
				m_kHabitatAddedEventHandler = new HabitatEventHandler(OnHabitatAdded);
				m_kOwner.ItemAdded += m_kHabitatAddedEventHandler;

				m_kHabitatRemovedEventHandler = new HabitatEventHandler(OnHabitatRemoved);
				m_kOwner.ItemRemoved += m_kHabitatRemovedEventHandler;

				m_kOwner.NameChanged += new EventHandler(OnOwnerNameChanged);

				// Children go through AddLayer, so their order follows Layer values rather than
				// the order of HabitatLayers.
				foreach (HabitatLayer l in o.HabitatLayers)
				{
					AddLayer(new HabitatLayerTreeNode(l));
				}

				UpdateNodeAppearance();
			}

			public void Dispose()
			{
				m_kOwner.ItemAdded -= m_kHabitatAddedEventHandler;
				m_kOwner.ItemRemoved -= m_kHabitatRemovedEventHandler;
			}

			public HabitatOwner Owner
			{
				get { return m_kOwner; }
			}

			private void OnOwnerNameChanged(object source, EventArgs e)
			{
				UpdateNodeAppearance();
			}

			private void UpdateNodeAppearance()
			{
				string s = string.Empty;

				// Owners of any other type get no tag, only the name.
				if (Owner is TerrainWaterPlane)
				{
					s += "[Water Plane] ";
				}
				else if (Owner is TerrainRiverMesh)
				{
					s += "[River] ";
				}
				else if (Owner is Terrain)
				{
					s += "[Terrain] ";
				}

				s += Owner.Name;

				Text = s;
			}

			public HabitatLayerTreeNode GetNodeFromLayer(HabitatLayer l)
			{
				// first find the habitat item within the tree
				HabitatLayerTreeNode result = null;

				// Every child is a HabitatLayerTreeNode, since only AddLayer adds children, so the
				// foreach cast holds; the match is by reference.
				foreach (HabitatLayerTreeNode n in Nodes)
				{
					if (n.Layer == l)
					{
						result = n;
						break;
					}
				}

				return result;
			}

			/// <summary>
			/// Moves a child one place (iStep 1 down, -1 up), swapping its Layer value with the
			/// child it passes. Values tied or out of order are then raised from the bottom up, so
			/// the numbers saved keep the order shown. Example: -1, -1, -1 with the first moved
			/// down gives 1, 0, -1.
			/// </summary>
			public void MoveLayer(HabitatLayerTreeNode n, int iStep)
			{
				int iIndex = n.Index + iStep;
				HabitatLayer kPassed = ((HabitatLayerTreeNode)Nodes[iIndex]).Layer;
				int iValue = kPassed.Layer;
				// Example: moving a layer with 5 down past one with 3 gives them 3 and 5, matching
				// their new places.
				kPassed.Layer = n.Layer.Layer;
				n.Layer.Layer = iValue;

				// A TreeNode cannot be inserted while it still has a parent.
				Nodes.Remove(n);
				Nodes.Insert(iIndex, n);

				// The pass starts at the second-to-last child and compares each one with the child
				// after it, so a raised value can push the values above it up in the same pass.
				// Values already greater than the one below are never lowered. Example: 4, 2, 2
				// becomes 4, 3, 2.
				for (int i = Nodes.Count - 2; i >= 0; i--)
				{
					HabitatLayer kBelow = ((HabitatLayerTreeNode)Nodes[i + 1]).Layer;
					if (((HabitatLayerTreeNode)Nodes[i]).Layer.Layer <= kBelow.Layer)
						((HabitatLayerTreeNode)Nodes[i]).Layer.Layer = kBelow.Layer + 1;
				}
			}

			/// <summary>
			/// Inserts before the first child with a lower Layer value, so ties go after existing
			/// equal values and the list stays in descending order. Example: children 5, 3, 1 and a
			/// new 3 give 5, 3, 3, 1; a new 0 is appended.
			/// </summary>
			public void AddLayer(HabitatLayerTreeNode n)
			{
				bool bAdded = false;

				for (int i = 0; i < Nodes.Count; i++)
				{
					if (((HabitatLayerTreeNode)Nodes[i]).Layer.Layer < n.Layer.Layer)
					{
						this.Nodes.Insert(i, n);
						bAdded = true;
						break;
					}
				}

				if (bAdded == false)
					Nodes.Add(n);
			}

			#region HabitatOwner event handlers
			private HabitatEventHandler m_kHabitatAddedEventHandler;
			private void OnHabitatAdded(object source, HabitatEventArgs e)
			{
				AddLayer(new HabitatLayerTreeNode((HabitatLayer)e.Object));
			}

			private HabitatEventHandler m_kHabitatRemovedEventHandler;
			private void OnHabitatRemoved(object source, HabitatEventArgs e)
			{
				// A layer that has no node is ignored.
				HabitatLayerTreeNode rm = GetNodeFromLayer((HabitatLayer)e.Object);

				if (rm != null)
				{
					Nodes.Remove(rm);
				}
			}
			#endregion
		}

		/// <summary>
		/// Shows a shore effect as "[Shore Effect] " plus its name, refreshed on the effect's
		/// NameChanged; it never has child nodes, and its Dispose does nothing.
		/// </summary>
		private class ShoreEffectTreeNode : TreeNode
		{
			private TerrainShoreEffect m_kEffect;

			public ShoreEffectTreeNode(TerrainShoreEffect s)
			{
				m_kEffect = s;

				m_kEffect.NameChanged += new EventHandler(OnOwnerNameChanged);

				UpdateNodeAppearance();
			}

			public void Dispose()
			{
				return;
			}

			public TerrainShoreEffect Effect
			{
				get { return m_kEffect; }
			}


			private void OnOwnerNameChanged(object source, EventArgs e)
			{
				UpdateNodeAppearance();
			}

			private void UpdateNodeAppearance()
			{
				string s = string.Empty;
				s += "[Shore Effect] ";
				s += Effect.Name;
				Text = s;
			}
		}
    }
}
