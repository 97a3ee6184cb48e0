/*
 * A TreeView that builds its hierarchy from separator-delimited paths and creates only the levels
 * that are not already present.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace GartaRa.Tools.SLED.Controls
{
	public class SmartTreeView: System.Windows.Forms.TreeView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Constructors
		public SmartTreeView()
		{
			InitializeComponent();
		}

		#endregion

		#region Component Designer generated code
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
			this.components = new System.ComponentModel.Container();
		}

		#endregion

		#region Public

		// Add a node to the tree, based on dotted names...
		public TreeNode AddNode( string name )
		{
			TreeNode node = null;
			
			if ( name.Length > 0 )
			{
				// Every character of PathSeparator is a split point; empty segments, as in "a..b",
				// become nodes with empty text.
				string[] items = name.Split( this.PathSeparator.ToCharArray() );

				TreeNodeCollection col = this.Nodes;
				for ( int i = 0; i < items.Length; i++ )
				{
					if ( col.Count > 0 )
					{
						IEnumerator nodeEnum = col.GetEnumerator();

						bool exists = false;
						while ( nodeEnum.MoveNext() && !exists)
						{
							TreeNode tn = (TreeNode)nodeEnum.Current;
							// The assignment inside the condition both records the match, which
							// ends the scan, and moves the walk down into that node's children.
							if ( exists = ( tn.Text == items[ i ] ) )
							{
								col = tn.Nodes;
							}
						}

						if ( exists ) continue;
					}

					node = new TreeNode( items[ i ] );
					col.Add( node );
					col = node.Nodes;
				}
			}

			// Returns the deepest node this call created. For "Units.Plane" when Units exists,
			// only Plane is made and returned; if the whole path already exists, or the name is
			// empty, the result is null.
			return node;
		}

		#endregion
	}
}
