/*
 * Builds a checkbox tree of the schema's object types, one dotted Namespace.Name path per type,
 * and turns user actions on it into editor state. Outside advanced mode some namespaces and the
 * types whose names end in "Landing" are left out. A check on a branch node is pushed down to its
 * children. A check on a leaf adds its type to the main form's object filter or removes it, and
 * selecting or dragging a leaf exposes the type through the leaf's text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Controls
{
	public class ObjectTypeTree: SmartTreeView
	{
		private System.ComponentModel.Container components = null;

		public ObjectTypeTree()
		{
			InitializeComponent();

			PathSeparator = ".";

			foreach ( ObjectType ot in App.GameSchema.ObjectTypes )
			{
				if (    !Settings.AdvancedMode &&
						( ot.Namespace.StartsWith( "Weapons" ) ||
						  ot.Namespace.Equals( "Airfield Symbols" ) ||
						  ot.Namespace.StartsWith( "Props" ) ||
						  ot.Namespace.Equals( "Pylons" ) ||
						  ot.Namespace.StartsWith( "Effects" ) ||
						  ot.Name.EndsWith( "Landing" ) ) )
				{
					continue;
				}

				// AddNode splits on PathSeparator, so types sharing a namespace share branch nodes
				// and dots inside a namespace give extra tree levels.
				AddNode( ot.Namespace + "." + ot.Name );
			}

			foreach ( TreeNode mainNode in Nodes )
			{
				// Checking each root raises OnAfterCheck, which pushes the check down to the
				// leaves.
				mainNode.Checked = true;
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

		private void InitializeComponent()
		{
			this.CheckBoxes = true;
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			TreeNode node = (TreeNode)e.Item;

			// Only leaves, nodes with no descendants, can be dragged; the drop target receives the
			// type name as text.
			if ( node.GetNodeCount( true ) == 0 )
			{
				SelectedNode = node;
				Invalidate();

				// only allow copy drags, node drags...
				DragDropEffects ddEffects = DragDropEffects.Copy;
				DoDragDrop( node.Text, ddEffects );
			}
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);

			if ( e.Node.GetNodeCount( true ) == 0 )
			{
				ObjectType.CurrentlySelectedType = App.GameSchema.GetObjectTypeByName( e.Node.Text );
			}
			else
			{
				ObjectType.CurrentlySelectedType = null;
			}
		}

		protected override void OnAfterCheck(TreeViewEventArgs e)
		{
			if ( e.Node.Nodes.Count > 0 )
			{
				// if it's a namespace, check all downstream items...
				foreach ( TreeNode tn in e.Node.Nodes )
				{
					tn.Checked = e.Node.Checked;
				}
			}
			else if ( MainForm.ActiveSLEDDoc != null )
			{
				// only do filtering at the higest leaf level...
				string name = e.Node.Text;
				// The lookup uses the leaf text alone, which is the type name without its
				// namespace.
				ObjectType ot = App.GameSchema.GetObjectTypeByName( name );
				// An unchecked leaf adds its type to the filter, and checking it again removes the
				// type.
				bool isFiltered = !e.Node.Checked;

				if ( isFiltered )
				{
					MainForm.theForm.ObjectFilter.AddFilteredType( ot );
				}
				else
				{
					MainForm.theForm.ObjectFilter.RemoveFilteredType( ot );
				}
			}

			base.OnAfterCheck(e);
		}
	}
}
