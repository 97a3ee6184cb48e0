using System;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Shows or hides whole object categories through the main form's object filter. Hidden
	/// objects leave the object lists and can't be selected. The filter belongs to the main form,
	/// so this palette needs no document; a category shows checked while none of its types is
	/// filtered, here or in Object Types.
	/// </summary>
	public class FilteringOptionsDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckedListBox CategoryList;
		private System.Windows.Forms.Panel ButtonPanel;
		private System.Windows.Forms.Button ShowAll;
		private System.Windows.Forms.Button HideAll;
		private bool m_bShowingFilter = false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The schema is loaded before the palettes are built, so the categories are listed here,
		/// all shown, in schema order.
		/// </summary>
		public FilteringOptionsDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			foreach (ObjectCategory c in App.GameSchema.ObjectCategories)
			{
				CategoryList.Items.Add(c.Name, true);
			}
			MainForm.theForm.ObjectFilter.FilterChanged += new EventHandler(ObjectFilter_FilterChanged);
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
			this.CategoryList = new System.Windows.Forms.CheckedListBox();
			this.ButtonPanel = new System.Windows.Forms.Panel();
			this.ShowAll = new System.Windows.Forms.Button();
			this.HideAll = new System.Windows.Forms.Button();
			this.ButtonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// CategoryList
			// 
			this.CategoryList.CheckOnClick = true;
			this.CategoryList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.CategoryList.IntegralHeight = false;
			this.CategoryList.Name = "CategoryList";
			this.CategoryList.Size = new System.Drawing.Size(160, 256);
			this.CategoryList.TabIndex = 0;
			this.CategoryList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.CategoryList_ItemCheck);
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.ShowAll,
																					  this.HideAll});
			this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ButtonPanel.Name = "ButtonPanel";
			this.ButtonPanel.Size = new System.Drawing.Size(160, 32);
			this.ButtonPanel.TabIndex = 1;
			// 
			// ShowAll
			// 
			this.ShowAll.Location = new System.Drawing.Point(4, 4);
			this.ShowAll.Name = "ShowAll";
			this.ShowAll.Size = new System.Drawing.Size(72, 23);
			this.ShowAll.TabIndex = 0;
			this.ShowAll.Text = "Show all";
			this.ShowAll.Click += new System.EventHandler(this.ShowAll_Click);
			// 
			// HideAll
			// 
			this.HideAll.Location = new System.Drawing.Point(80, 4);
			this.HideAll.Name = "HideAll";
			this.HideAll.Size = new System.Drawing.Size(72, 23);
			this.HideAll.TabIndex = 1;
			this.HideAll.Text = "Hide all";
			this.HideAll.Click += new System.EventHandler(this.HideAll_Click);
			// 
			// FilteringOptionsDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(160, 288);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.CategoryList,
																		  this.ButtonPanel});
			this.Name = "FilteringOptionsDlg";
			this.Text = "Filtering Options";
			this.ButtonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Unchecking hides every type of the category and checking shows them again. The list
		/// holds the categories in schema order, so the index finds the category.
		/// </summary>
		private void CategoryList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if (m_bShowingFilter)
			{
				return;
			}
			ObjectCategory kCategory = (ObjectCategory)App.GameSchema.ObjectCategories[e.Index];

			foreach (ObjectType kType in App.GameSchema.ObjectTypes)
			{
				if (kType.Category == kCategory)
				{
					if (e.NewValue == CheckState.Checked)
					{
						MainForm.theForm.ObjectFilter.RemoveFilteredType(kType);
					}
					else
					{
						MainForm.theForm.ObjectFilter.AddFilteredType(kType);
					}
				}
			}
		}

		/// <summary>
		/// Checks each category while none of its types is filtered.
		/// </summary>
		private void ObjectFilter_FilterChanged(object sender, System.EventArgs e)
		{
			m_bShowingFilter = true;
			for (int i = 0; i < CategoryList.Items.Count; i++)
			{
				ObjectCategory kCategory = (ObjectCategory)App.GameSchema.ObjectCategories[i];
				bool bShown = true;
				foreach (ObjectType kType in App.GameSchema.ObjectTypes)
				{
					if (kType.Category == kCategory && MainForm.theForm.ObjectFilter.IsTypeFiltered(kType))
					{
						bShown = false;
					}
				}
				CategoryList.SetItemChecked(i, bShown);
			}
			m_bShowingFilter = false;
		}

		private void ShowAll_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < CategoryList.Items.Count; i++)
			{
				CategoryList.SetItemChecked(i, true);
			}
		}

		private void HideAll_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < CategoryList.Items.Count; i++)
			{
				CategoryList.SetItemChecked(i, false);
			}
		}
	}
}
