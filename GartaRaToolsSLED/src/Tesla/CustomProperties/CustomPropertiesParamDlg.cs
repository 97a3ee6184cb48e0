/*
 * A dialog that edits a list of name/value overrides for the added properties of one game object.
 * The user picks an object, ticks which of its added properties to override, and edits their
 * values in a property editor. The editor is bound to a separate holder (StubHolder), not to the
 * object itself. On opening, saved changes are copied into that holder; on OK, its properties are
 * written back as PropertyChange entries that replace the old list. PropertyChangeCollection and
 * PropertyChange keep that list as plain strings.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Common.Controls;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.CustomProperties
{
	/// <summary>
	/// Summary description for CustomPropertiesParamDlg.
	/// </summary>
	public class CustomPropertiesParamDlg : GartaRa.Tools.SLED.Dialogs.GameSpecificEditor
	{
		private System.Windows.Forms.ComboBox comboObject;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.CheckedListBox listProperties;
		private GartaRa.Common.Controls.PropertyEditor propertyEditor;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Holds the properties being edited. It is replaced by a fresh holder whenever the
		/// selected object changes, so properties from one object do not linger on another.
		/// </summary>
		private SLEDPropertyHolder StubHolder = new SLEDPropertyHolder();



		public CustomPropertiesParamDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			propertyEditor.SelectedObject = StubHolder;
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
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboObject = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.listProperties = new System.Windows.Forms.CheckedListBox();
			this.propertyEditor = new GartaRa.Common.Controls.PropertyEditor();
			this.SuspendLayout();
			// 
			// comboObject
			// 
			this.comboObject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboObject.Location = new System.Drawing.Point(8, 8);
			this.comboObject.Name = "comboObject";
			this.comboObject.Size = new System.Drawing.Size(121, 21);
			this.comboObject.Sorted = true;
			this.comboObject.TabIndex = 0;
			this.comboObject.SelectedIndexChanged += new System.EventHandler(this.comboObject_SelectedIndexChanged);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.buttonOK.Location = new System.Drawing.Point(312, 408);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// listProperties
			// 
			this.listProperties.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.listProperties.CheckOnClick = true;
			this.listProperties.Location = new System.Drawing.Point(8, 40);
			this.listProperties.Name = "listProperties";
			this.listProperties.Size = new System.Drawing.Size(160, 394);
			this.listProperties.TabIndex = 2;
			this.listProperties.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listProperties_ItemCheck);
			// 
			// propertyEditor
			// 
			this.propertyEditor.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.propertyEditor.Location = new System.Drawing.Point(176, 40);
			this.propertyEditor.Name = "propertyEditor";
			this.propertyEditor.SelectedObject = null;
			this.propertyEditor.Size = new System.Drawing.Size(216, 352);
			this.propertyEditor.TabIndex = 3;
			// 
			// CustomPropertiesParamDlg
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 445);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.propertyEditor,
																		  this.listProperties,
																		  this.buttonOK,
																		  this.comboObject});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CustomPropertiesParamDlg";
			this.Text = "Modify Custom Properties";
			this.ResumeLayout(false);

		}
		#endregion

		protected CustomPropertiesData CustomPropertiesData
		{
			get {return (CustomPropertiesData) EditObject;}
		}

		private GameObject SelectedObject
		{
			get {return (GameObject) comboObject.SelectedItem;}
		}



		/// <summary>
		/// Setting SelectedItem can raise SelectedIndexChanged, which already rebuilds the holder.
		/// The refresh and setup that follow then run again, and AddStubProperty reuses a property
		/// already in the holder, so nothing is added twice.
		/// </summary>
		protected override void OnEditObjectChanged()
		{
			if (CustomPropertiesData != null)
			{
				RefreshObjectDropdown();
				comboObject.SelectedItem = CustomPropertiesData.EditObject;
				RefreshCheckboxList();

				SetupStubObject();
			}
		}

		private void RefreshObjectDropdown()
		{
			comboObject.Items.Clear();

			// create a list of any GameObject traitholders in the doc
			foreach (ITraitHolder it in MainForm.ActiveSLEDDoc.World)
			{
				// Only GameObject entries of the world are offered; other trait holders are left
				// out.
				if (it is GameObject)
					comboObject.Items.Add(it);
			}
		}

		private void RefreshCheckboxList()
		{
			// Clearing and re-adding items with a check state does not seem to go through
			// ItemCheck, so the stub is rebuilt separately when the object changes.
			listProperties.Items.Clear();
			if (SelectedObject != null)
			{
				// list the added properties of the selected object
				foreach (Property p in SelectedObject.PropertySet)
				{
					if (p is AddedProperty)
						listProperties.Items.Add(p, (CustomPropertiesData.Changes[p.Name] != null));
				}
			}
		}

		private void SetupStubObject()
		{
			// take any properties defined in the CustomPropertiesData object
			// and copy them to the Stub property collection
			foreach (PropertyChange pc in CustomPropertiesData.Changes)
			{
				// A change whose name no longer matches an added property on the object is
				// skipped, so it is dropped at the next OK.
				Property p = CustomPropertiesData.EditObject.PropertySet.FindProperty(pc.PropertyName);
				if ((p != null) && (p is AddedProperty))
				{
					AddedProperty ap = (AddedProperty) p;
					AddedProperty app = AddStubProperty(ap);
					app.SetValueFromString(pc.PropertyValue);
				}
			}

			propertyEditor.RefreshPropertyValues();
		}

		/// <summary>
		/// Rebuilds Changes from scratch out of the holder. Every added property left in it becomes
		/// one entry, and a null value is written as an empty string. Unticked properties were
		/// already removed from the holder, so they disappear from Changes.
		/// </summary>
		private void ExtractDataValues()
		{
			// remove any changes defined
			CustomPropertiesData.EditObject = (GameObject) comboObject.SelectedItem;
			CustomPropertiesData.Changes.Clear();


			foreach (Property p in StubHolder.PropertySet)
			{
				if (p is AddedProperty)
				{
					string sPropValue = "";
					if (p.Value != null)
						sPropValue = p.Value.ToString();

					PropertyChange pc = new PropertyChange(p.Name, sPropValue);
					CustomPropertiesData.Changes.Add(pc);
				}
			}
		}

		/// <summary>
		/// Returns the holder's property with p's name. If there is none, a clone of p is added
		/// with its DataSource set to StubHolder, so edits go to the holder and not to the object's
		/// own property. If a same-named property of another kind exists, the result is null.
		/// </summary>
		private GartaRa.Common.Controls.AddedProperty AddStubProperty(GartaRa.Common.Controls.AddedProperty p)
		{
			Property prop = StubHolder.PropertySet.FindProperty(p.Name);

			// if the property is defined, but isn't the correct type, then bag out!
			if ((prop != null) && !(prop is AddedProperty))
				return null;
			
			// if the property is un-defined, then define it	
			if (prop == null)
			{
				prop = (AddedProperty) p.Clone();
				prop.DataSource = StubHolder;
				StubHolder.PropertySet.Add(prop);

				// refresh the list [if the add was successful]
				propertyEditor.RefreshPropertyList();
			}

			// return the finished version!
			return (GartaRa.Common.Controls.AddedProperty) prop;
		}

		private void RemoveStubProperty(AddedProperty p)
		{
			// first check to see if the prop already exists
			Property prop = StubHolder.PropertySet.FindProperty(p.Name);

			// if it does exist, delete it
			if ((prop != null) && (prop is AddedProperty))
			{
				AddedProperty ap = (AddedProperty) prop;
				StubHolder.PropertySet.Remove(ap);
			}

			// refresh the list [even if the delete wasn't succesful]
			propertyEditor.RefreshPropertyList();
		}



		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			ExtractDataValues();
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Switching back to the object being edited restores its saved values. For any other
		/// object, the ticks come from names found in Changes, so matching names are added to the
		/// holder without loading saved values.
		/// </summary>
		private void comboObject_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			StubHolder = new SLEDPropertyHolder();
			propertyEditor.SelectedObject = StubHolder;
			RefreshCheckboxList();
			if ((SelectedObject != null) && (SelectedObject == CustomPropertiesData.EditObject))
			{
				SetupStubObject();
			}
			else
			{
				foreach (AddedProperty ap in listProperties.CheckedItems)
					AddStubProperty(ap);
			}
			propertyEditor.RefreshPropertyList();
		}

		private void listProperties_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck fires before the check state changes, so NewValue decides whether to add
			// or remove.
			if (e.NewValue == CheckState.Checked)
			{
				AddStubProperty((AddedProperty) listProperties.Items[e.Index]);
			}
			else
			{
				RemoveStubProperty((AddedProperty) listProperties.Items[e.Index]);
			}
		}


	}






	#region Supporting and Utility Functions

	public class PropertyChangeCollection : System.Collections.CollectionBase
	{
		public PropertyChange this[int index]
		{
			get{return ((PropertyChange)this.List[index]);}
			set{this.List[index]=value;}
		}
		/// <summary>
		/// Linear search that returns the first entry whose name matches exactly (case-sensitive),
		/// or null when none does. The dialog uses the null result to decide each item's initial
		/// tick.
		/// </summary>
		public PropertyChange this[string sName]
		{
			get{
				foreach (PropertyChange pc in List)
					if (pc.PropertyName.Equals(sName))
						return pc;

				return null;
			}
		}

		public int Add(PropertyChange value)
		{
			return(this.List.Add(value));
		}

		public bool Contains(PropertyChange value)
		{
			return(this.List.Contains(value));
		}

		public void Remove(PropertyChange value)
		{
			this.List.Remove(value);
		}

		public int IndexOf(PropertyChange value)
		{
			return this.List.IndexOf(value);
		}
	}

	/// <summary>
	/// One override: a property name and its value in string form, as produced by ToString on save
	/// and read back by SetValueFromString.
	/// </summary>
	public class PropertyChange
	{
		string m_sPropertyName = string.Empty;
		public string PropertyName
		{
			get {return m_sPropertyName;}
			set {m_sPropertyName = value;}
		}

		string m_sPropertyValue = string.Empty;
		public string PropertyValue
		{
			get {return m_sPropertyValue;}
			set {m_sPropertyValue = value;}
		}

		public PropertyChange()
		{}
		public PropertyChange(string sName, string sValue)
		{
			PropertyName = sName;
			PropertyValue = sValue;
		}

		public object Clone()
		{
			PropertyChange p = new PropertyChange(this.PropertyName, this.PropertyValue);
			return (p);
		}

	}

	#endregion
}
