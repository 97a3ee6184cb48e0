/*
 * Shows the editable properties of one selected object as a two-column list of names and values,
 * and opens a type editor over the value cell of the row the user activates. Assigning
 * SelectedObject fetches or builds a PropertySet, RefreshPropertyList fills the rows, and each
 * row's Tag holds its Property so later steps read values back from it. Only one editor is open at
 * a time: selecting another row, activating, validating or changing the object closes it first
 * through CloseActiveEditor, which rewrites the last selected row's value text and raises
 * ObjectChanged unless the edit was cancelled. Scrolling moves the whole list up inside the
 * control instead of using the list's own scrolling.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;

namespace GartaRa.Common.Controls
{
	public class PropertyEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ListView PropertyList;
		private System.Windows.Forms.ColumnHeader NameColumn;
		private System.Windows.Forms.ColumnHeader ValueColumn;
		private System.Windows.Forms.VScrollBar ScrollBar;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menuContextReset;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// When set, properties whose names end in "Bias" and whose type is a 2D or 3D vector get
		/// the bound vector editors instead of their normal editor.
		/// </summary>
		private bool m_bIsBindVectorControls = false;

		private object m_SelectedObject = null; 
		/// <summary>
		/// The selected object's readable, non-indexed bool property named ReadOnly, if it has one;
		/// its value is read again on every check, so the object's current state decides whether
		/// editing is allowed.
		/// </summary>
		private PropertyInfo m_kReadOnlyProperty = null;
        
		private PropertySet Properties = null;
		/// <summary>
		/// m_bResizing is true while the name/value boundary is being dragged; m_bCanResize marks
		/// that the pointer is within 2 pixels of that boundary, so a mouse-down there starts the
		/// drag.
		/// </summary>
		private bool	    m_bResizing = false;
		private bool	    m_bCanResize = false;
		/// <summary>
		/// Row chosen by the latest selection change; CloseActiveEditor and ResetActiveProperty
		/// rewrite its value text, so it must still be the edited row when the editor closes.
		/// </summary>
		private ListViewItem LastSelectedListViewItem = null;
		/// <summary>
		/// Kept as one instance so the same delegate can be removed again from an editor's
		/// Completed event.
		/// </summary>
		private CancelEventHandler ActiveEditorCompletedHandler = null;
		private ITypeEditor ActiveEditor = null;
		private ListViewItem EditingListViewItem = null;

		public PropertyEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			ActiveEditorCompletedHandler = new CancelEventHandler(ActiveEditor_Completed);
		}

		public bool IsBindVectorControls
		{
			get
			{
				return m_bIsBindVectorControls;
			}

			set
			{
				m_bIsBindVectorControls = value;
			}
		}

        public object SelectedObject
        {
            get
            {
                return m_SelectedObject;
            }

            set
            {
                // Any open editor is committed even when the same object is assigned again.
                CloseActiveEditor(true);

                if (m_SelectedObject != value)
                {
                    m_SelectedObject = value;
                    m_kReadOnlyProperty = null;
                    if (m_SelectedObject != null)
                    {
                        
                        if (m_SelectedObject is IPropertyHolder)
                        {
                            Properties = ((IPropertyHolder)m_SelectedObject).PropertySet;
                        }
                        else
                        {
                            Properties = PropertySet.CreatePropertySet(m_SelectedObject);
                        }

                        //Find ReadOnly property
                        MemberInfo[] mbi = m_SelectedObject.GetType().GetMember("ReadOnly");
                        if (mbi != null && mbi.Length > 0)
                        {
                            // Stops at the first member that qualifies; a field or method named
                            // ReadOnly is passed over.
                            for (int iMemberIter = 0; m_kReadOnlyProperty == null && iMemberIter < mbi.Length; ++iMemberIter)
                            {
                                if (mbi[iMemberIter].MemberType == MemberTypes.Property)
                                {
                                    PropertyInfo propertyInfo = (PropertyInfo)mbi[iMemberIter];
                                    if (propertyInfo.CanRead && propertyInfo.PropertyType == typeof(bool) && propertyInfo.GetIndexParameters().Length == 0)
                                    {
                                        m_kReadOnlyProperty = propertyInfo;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A null object gets an empty set, so the list ends up with no rows.
                        Properties = new PropertySet();
                    }

                    // Another object's list starts at its top row.
                    ScrollBar.Value = 0;
                    PropertyList.Top = 0;
                    RefreshPropertyList();                    
                }
            }
        }

        private bool IsSelectedObjectReadOnly()
        {
            bool bIsReadOnly = false;
            if (m_SelectedObject != null && m_kReadOnlyProperty != null)
            {
                bIsReadOnly = (bool)m_kReadOnlyProperty.GetValue(m_SelectedObject, null);
            }
            return bIsReadOnly;
        }

		public void RefreshPropertyList()
		{
			PropertyList.Items.Clear();
			foreach (Property p in Properties)
			{
			    if (!p.Hidden)
                {
					string name = p.Name;
					string value = "";
                    // Sub-object rows show "Edit" in place of a value and get an underlined blue
                    // name, because activating them switches the control to that sub-object; a
                    // null value shows as an empty cell.
                    if (p.Editor == typeof(SubObjectEditor))
						value = "Edit";
					else if (p.Value != null)
						value = p.Value.ToString();

					ListViewItem item = new ListViewItem(new string[] {name, value});
					item.Tag = p;

                    if (p.Editor == typeof(SubObjectEditor))
                    {
                        item.SubItems[0].Font = new Font(item.SubItems[0].Font, FontStyle.Underline);
                        item.SubItems[0].ForeColor = Color.Blue;
                    }

                    if (p.ReadOnly)
                    {
                        item.ForeColor = Color.DimGray;
                    }

					PropertyList.Items.Add(item);
				}
			}
			// Both sizes depend on the new rows: the height on their count, the name column on the
			// widest name.
			ResizeHeight();
			ResizeColumns();
		}

		public void RefreshPropertyValues()
		{
			foreach (ListViewItem item in PropertyList.Items)
			{
				Property p = (Property)item.Tag;
				// A null value leaves the cell's earlier text in place, whereas
				// RefreshLastSelectedProperty blanks it.
				if (p.Value != null)
					item.SubItems[1].Text = p.Value.ToString();
			}
		}

		public void RefreshPropertyValues(string sPropertyName)
		{
			foreach (ListViewItem item in PropertyList.Items)
			{
				Property p = (Property)item.Tag;
				// Only the first row with a matching name is updated.
				if (p.Name == sPropertyName && p.Value != null)
				{
					item.SubItems[1].Text = p.Value.ToString();
					break;
				}
			}
		}

		private void ResizeHeight()
		{
			int rowHeight = 0;
			if (PropertyList.Items.Count > 0)
				rowHeight = PropertyList.Items[0].Bounds.Height;

			// With 16-pixel rows and 10 rows the list needs 16 * 11 = 176 pixels; in a 304-pixel
			// client area that is raised to 304, so a short list still fills the control.
			int height = rowHeight * (PropertyList.Items.Count + 1 /* For the column header */);
			// Skipped while the control has no client height, which leaves the list and scroll bar
			// sizes unchanged.
			if (this.ClientRectangle.Height > 0)
			{
				if (height < this.ClientRectangle.Height)
					height = this.ClientRectangle.Height;

				PropertyList.Height = height;

				ScrollBar.Minimum = 0;
				// The scroll range is the list height in pixels and one page is the visible
				// height, so ScrollBar_Scroll can shift the list by the scroll value directly.
				ScrollBar.Maximum = height;
				ScrollBar.SmallChange = rowHeight;
				ScrollBar.LargeChange = this.ClientRectangle.Height;
			}
		}

		private void ResizeColumns() 
		{
		    int iLabelPad = 5;
			// The name column fits the widest name plus 5 pixels, and the value column takes the
			// rest of the list's client width.
			int labelLength = GetLongestLabelLength() + iLabelPad;
			NameColumn.Width = labelLength;
			ValueColumn.Width = PropertyList.ClientSize.Width - labelLength;
		}

		private int GetLongestLabelLength()
		{
			int length = 0;
            // Text is measured with a Graphics for the list's own window and each row's font; the
            // Graphics is disposed once all rows are measured.
            Graphics g = Graphics.FromHwnd(PropertyList.Handle);
			foreach (ListViewItem item in PropertyList.Items)
			{
                
				// item.Text is the first subitem, the property name.
				int l = (int)g.MeasureString(item.Text, item.Font).Width;
				if (l > length)
					length = l;
			}

            g.Dispose();
			return length;
		}

		private void CheckForResizeSplitter(int xPos) 
		{
			if (m_bResizing) 
			{
				NameColumn.Width = xPos;
				ValueColumn.Width = PropertyList.ClientSize.Width - NameColumn.Width;
				return;
			}

			// Within 2 pixels either side of the column boundary (a difference below 3) the cursor
			// becomes a split cursor and a drag may start.
			if (System.Math.Abs(xPos - NameColumn.Width) < 3) 
			{
				this.Cursor = Cursors.VSplit;
				m_bCanResize = true;
				return;
			}

			this.Cursor = Cursors.Default;
			m_bCanResize = false;
		}

		/// <summary>
		/// Returns true only for the mouse-up that ends a drag.
		/// </summary>
		private bool CheckResizeMouseUp(int xPos) 
		{
			if (m_bResizing) 
			{
				m_bResizing = false;
				return true;
			}
			return false;
		}

		private void CheckResizeMouseDown(int xPos)
		{
			if (m_bCanResize) 
				m_bResizing = true;
		}

		/// <summary>
		/// Called from both ItemActivate and a left mouse-up; because it closes any open editor
		/// first, a repeated call replaces the editor rather than opening a second one.
		/// </summary>
		private void CreateEditorForActiveItem()
		{
			// Close any active editor
			CloseActiveEditor(true);

            // A read-only object opens no editor at all, and ResetActiveProperty resets nothing on
            // it.
            if (!IsSelectedObjectReadOnly())
            {
			    Property p = GetSelectedProperty();

			    // Create a new editor for the property
			    ITypeEditor editor = CreateEditorForProperty(p);
			    if (editor != null)
			    {
				    ActiveEditor = editor;
				    ActiveEditor.Parent = PropertyList;
				    // The editor's parent is the list, so its rectangle is in list coordinates and
				    // moves with the list when it scrolls.
				    ActiveEditor.EditRect = GetEditRegion();
				    ActiveEditor.Completed += ActiveEditorCompletedHandler;
				    ActiveEditor.EditProperty = p;
				    ActiveEditor.Edit();

				    EditingListViewItem = GetSelectedListViewItem();
			    }
            }
		}

		private ITypeEditor CreateEditorForProperty(Property p)
		{
			ITypeEditor editor = null;

			// A missing or read-only property gets no editor, and the caller then opens nothing.
			if (p != null && !p.ReadOnly)
			{
				Type editorType = GetEditorForProperty(p);

				if (m_bIsBindVectorControls) 
				{
					if (p.Name.EndsWith("Bias"))
					{
						if (p.Type.Equals(typeof(Belief.Math3D.Vector2D)))
							editorType =  typeof(Vector2DBoundEditor);
						else if (p.Type.Equals(typeof(Belief.Math3D.Vector3D)))
							editorType = typeof(Vector3DBoundEditor);
					}
				}
				if (editorType != null)
				{
					// Activating a sub-object row opens no editor; the control switches to showing
					// that sub-object, which commits any edit and rebuilds the list, and a null
					// value leaves the list empty.
					if (editorType == typeof(SubObjectEditor))
					{
						SelectedObject = p.Value;
					}
					else
					{
						// The constructor is chosen by the runtime types of EditorArgs: arguments
						// {0, 100} look up a constructor taking (int, int), no arguments the
						// parameterless one, and with no match no editor opens.
						Type[] argTypes = Type.EmptyTypes;
						if (p.EditorArgs != null)
						{
							argTypes = new Type[p.EditorArgs.Length];
							for (int i = 0; i < p.EditorArgs.Length; ++i)
								argTypes[i] = p.EditorArgs[i].GetType();
						}

						ConstructorInfo ci = editorType.GetConstructor(argTypes);
						if (ci != null)
							editor = (ITypeEditor)ci.Invoke(p.EditorArgs);
					}
				}
			}
			return editor;
		}

		private Type GetEditorForProperty(Property p) 
		{
			// A property's own editor type wins over the registry entry for its value type.
			if (p.Editor != null)
				return p.Editor;
			
			return EditorRegistry.Instance.GetEditorType(p.Type);
		}

		private void ActiveEditor_Completed(object sender, CancelEventArgs args)
		{
			// A completion with Cancel set closes the editor without raising ObjectChanged.
			CloseActiveEditor(!args.Cancel);
		}

		private void CloseActiveEditor(bool bSendCompletedEvent)
		{
			if (ActiveEditor != null)
			{
				ITypeEditor edit = ActiveEditor;
				// The field is cleared and the handler detached before Close, so a re-entrant call
				// during closing finds no editor and the Completed handler cannot close it a
				// second time.
				ActiveEditor = null;
				edit.Completed -= ActiveEditorCompletedHandler;
				edit.Close();
				RefreshLastSelectedProperty();
				if (bSendCompletedEvent && (ObjectChanged != null))
				    ObjectChanged(this, new EventArgs());
			}
		}

		private void ResetActiveProperty()
		{
			Property p = GetSelectedProperty();
			// Both the property's own read-only flag and the whole object's ReadOnly value block a
			// reset.
			if (p != null && !p.ReadOnly && !IsSelectedObjectReadOnly())
			{
				p.Reset();
				RefreshLastSelectedProperty();
				if (ObjectChanged != null)
					ObjectChanged(this, new EventArgs());
			}
		}

		private void RefreshLastSelectedProperty()
		{
			if (LastSelectedListViewItem != null)
			{
				Property p = (Property)LastSelectedListViewItem.Tag;
				if (p.Value != null)
					LastSelectedListViewItem.SubItems[1].Text = p.Value.ToString();
				else
					LastSelectedListViewItem.SubItems[1].Text = "";
			}
		}

		private Property GetSelectedProperty()
		{
			if (GetSelectedListViewItem() != null)
				return (Property)GetSelectedListViewItem().Tag;
			else
				return null;
		}

		private Rectangle GetEditRegion()
		{
			ListViewItem item = GetSelectedListViewItem();
			if (item == null)
				return Rectangle.Empty;

			int top = item.Bounds.Top;
			int height = item.Bounds.Height;
			// With a 60-pixel name column and an 84-pixel value column the editor gets left 62 and
			// width 82, leaving a 2-pixel margin after the boundary.
			int left = NameColumn.Width + 2;
			int width = ValueColumn.Width - 2;

			return new Rectangle(left, top, width, height);
		}

		private ListViewItem GetSelectedListViewItem()
		{
			// MultiSelect is off, so at most one row is selected.
			if (PropertyList.SelectedItems.Count > 0)
				return PropertyList.SelectedItems[0];
			else
				return null;
		}

		public event System.EventHandler ObjectChanged;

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
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.PropertyList = new System.Windows.Forms.ListView();
			this.NameColumn = new System.Windows.Forms.ColumnHeader();
			this.ValueColumn = new System.Windows.Forms.ColumnHeader();
			this.ScrollBar = new System.Windows.Forms.VScrollBar();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menuContextReset = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// PropertyList
			// 
			this.PropertyList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.PropertyList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.NameColumn,
																						   this.ValueColumn});
			this.PropertyList.FullRowSelect = true;
			this.PropertyList.GridLines = true;
			this.PropertyList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.PropertyList.HideSelection = false;
			this.PropertyList.MultiSelect = false;
			this.PropertyList.Name = "PropertyList";
			this.PropertyList.Scrollable = false;
			this.PropertyList.Size = new System.Drawing.Size(144, 224);
			this.PropertyList.TabIndex = 0;
			this.PropertyList.View = System.Windows.Forms.View.Details;
			this.PropertyList.ItemActivate += new System.EventHandler(this.PropertyList_ItemActivate);
			this.PropertyList.SizeChanged += new System.EventHandler(this.PropertyList_SizeChanged);
			this.PropertyList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PropertyList_MouseUp);
			this.PropertyList.SelectedIndexChanged += new System.EventHandler(this.PropertyList_SelectedIndexChanged);
			// 
			// NameColumn
			// 
			this.NameColumn.Text = "Name";
			// 
			// ValueColumn
			// 
			this.ValueColumn.Text = "Value";
			// 
			// ScrollBar
			// 
			this.ScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.ScrollBar.Location = new System.Drawing.Point(144, 0);
			this.ScrollBar.Name = "ScrollBar";
			this.ScrollBar.Size = new System.Drawing.Size(16, 304);
			this.ScrollBar.TabIndex = 1;
			this.ScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.ScrollBar_Scroll);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuContextReset});
			// 
			// menuContextReset
			// 
			this.menuContextReset.Index = 0;
			this.menuContextReset.Text = "&Reset";
			this.menuContextReset.Click += new System.EventHandler(this.menuContextReset_Click);
			// 
			// PropertyEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.PropertyList,
																		  this.ScrollBar});
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "PropertyEditor";
			this.Size = new System.Drawing.Size(160, 304);
			this.SizeChanged += new System.EventHandler(this.PropertyEditor_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnValidating(CancelEventArgs e)
		{
			base.OnValidating(e);
			// Leaving the control commits an open edit and raises ObjectChanged.
			CloseActiveEditor(true);
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			// Values are read again from the properties on entry, since the object may have
			// changed while focus was elsewhere.
			RefreshPropertyValues();
		}

		private void PropertyList_SizeChanged(object sender, System.EventArgs e)
		{
			ResizeColumns();
		}

		private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			// Moves the list up by the scroll position in pixels; the list itself is not
			// scrollable.
			PropertyList.Top = -e.NewValue;
		}

		private void PropertyEditor_SizeChanged(object sender, System.EventArgs e)
		{
			// Narrowing the list raises its SizeChanged, which refits the columns; the height and
			// scroll range are then recomputed.
			PropertyList.Width = this.Width - ScrollBar.Width;
			ResizeHeight();
		}

		private void PropertyList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Closing first lets CloseActiveEditor refresh LastSelectedListViewItem while it still
			// points at the edited row, before the next line moves it to the new selection.
			CloseActiveEditor(true);
			LastSelectedListViewItem = GetSelectedListViewItem();
		}

		private void PropertyList_ItemActivate(object sender, System.EventArgs e)
		{
			CreateEditorForActiveItem();
		}

		private void PropertyList_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
				CreateEditorForActiveItem();
			else if (e.Button == System.Windows.Forms.MouseButtons.Right)
				contextMenu.Show((Control)sender, new Point(e.X, e.Y));
		}

		private void menuContextReset_Click(object sender, System.EventArgs e)
		{
			ResetActiveProperty();
		}
	}
}
