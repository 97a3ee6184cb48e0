/*
 * A dialog for choosing up to four localization keys as radio chatter. Keys come from the global
 * TGL file plus the open document, and the user adds them with Add and removes them with the
 * Delete key. Opening copies RadioChatterData.Items into the list, and OK copies the list back.
 * RadioChatterData saves the keys as MemberName elements under Members.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Common.Asset;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.RadioChatter
{
	/// <summary>
	/// Summary description for RadioChatterParamDlg.
	/// </summary>
	public class RadioChatterParamDlg : GartaRa.Tools.SLED.Dialogs.GameSpecificEditor
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.ComboBox comboTGLKeys;
		private System.Windows.Forms.ListBox listStrings;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;

		public RadioChatterParamDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Keys are filled once at construction, from the document that is active at that
			// moment.
			PopulateTGLKeys();
		}

		private void PopulateTGLKeys()
		{
			LocalizationItemCollection keys = RadioChatterUtils.GetAvailableTGLStrings(MainForm.ActiveSLEDDoc);
			foreach (LocalizationItem c in keys)
			{
				comboTGLKeys.Items.Add(c.Key);
			}
			// The first key is preselected so Add works without choosing first; the combo is
			// sorted, so this is the alphabetically first key.
			if (comboTGLKeys.Items.Count > 0)
				comboTGLKeys.SelectedIndex = 0;
		}

		protected override void OnEditObjectChanged()
		{
			// ExtractData fills the list from the edit object. The data object only changes
			// through PersistData when OK is pressed.
			ExtractData();
		}

		private void ExtractData()
		{
			RadioChatterData data = (RadioChatterData) EditObject;

			listStrings.Items.Clear();
			foreach (string s in data.Items)
				listStrings.Items.Add(s);
		}

		private void PersistData()
		{
			RadioChatterData data = (RadioChatterData) EditObject;

			// Replaces the stored items with the list contents, in list order.
			data.Items.Clear();
			foreach (string s in listStrings.Items)
				data.Items.Add(s);

		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.comboTGLKeys = new System.Windows.Forms.ComboBox();
			this.listStrings = new System.Windows.Forms.ListBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(304, 200);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// comboTGLKeys
			// 
			this.comboTGLKeys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboTGLKeys.Location = new System.Drawing.Point(8, 48);
			this.comboTGLKeys.Name = "comboTGLKeys";
			this.comboTGLKeys.Size = new System.Drawing.Size(336, 21);
			this.comboTGLKeys.Sorted = true;
			this.comboTGLKeys.TabIndex = 1;
			// 
			// listStrings
			// 
			this.listStrings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listStrings.ItemHeight = 16;
			this.listStrings.Location = new System.Drawing.Point(8, 72);
			this.listStrings.Name = "listStrings";
			this.listStrings.Size = new System.Drawing.Size(376, 116);
			this.listStrings.TabIndex = 2;
			this.listStrings.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listStrings_KeyDown);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(344, 48);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(40, 23);
			this.buttonAdd.TabIndex = 3;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(376, 32);
			this.label1.TabIndex = 4;
			this.label1.Text = "The radio chatter to play is chosen randomly from the first four in the list of r" +
				"adio chatters below";
			// 
			// RadioChatterParamDlg
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(394, 231);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.buttonAdd,
																		  this.listStrings,
																		  this.comboTGLKeys,
																		  this.buttonOK});
			this.Name = "RadioChatterParamDlg";
			this.Text = "Choose Radio Chatter";
			this.ResumeLayout(false);

		}
		#endregion


		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			PersistData();
			
			this.DialogResult = DialogResult.OK;
		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			// Caps the list at four, as the label states; the same key can still be added more
			// than once.
			if (listStrings.Items.Count >= 4)
			{
				MessageBox.Show(this, "You can't have more than 4 Radio chatters to randomize through.\r\n Please delete one first");
				return;
			}
			if (comboTGLKeys.SelectedIndex > -1)
				listStrings.Items.Add(comboTGLKeys.SelectedItem);
		}

		private void listStrings_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// A SelectedIndex of -1 means no row is selected, so there is nothing to remove.
				if (listStrings.SelectedIndex > -1)
				{
				listStrings.Items.Remove(listStrings.SelectedItem);
				}
			}
		}

	}

	#region Utility functions

	public class RadioChatterData : IGameSpecificParamData, ISLEDSerializable, ICloneable
	{
		public StringCollection Items = new StringCollection();

		public RadioChatterData()
		{}

		public System.Object Clone()
		{
			RadioChatterData clonedData = new RadioChatterData();

			foreach (string s in Items)
				clonedData.Items.Add(s);

			return clonedData;
		}

		public string SuggestedName
		{
			get{return "RadioChatter";}
		}

		/// <summary>
		/// Clears any existing Members element first, so saving again replaces the entries instead
		/// of adding to them.
		/// </summary>
		public virtual void Serialize(System.Xml.XmlNode kParent)
		{
			System.Xml.XmlNode membersNode = GartaRa.Common.Utils.XmlHelper.SafeCreateElement(kParent, DataLabel.Members);
			membersNode.RemoveAll();

			foreach (string s in Items)
				GartaRa.Common.Utils.XmlHelper.AppendElementWithText(membersNode, DataLabel.MemberName, s);

		}

		public virtual void Unserialize(System.Xml.XmlNode kParent, ObjectDepot depot)
		{
			Items.Clear();

			// Reads the text of each Members/MemberName element in document order, replacing the
			// current items.
			System.Xml.XmlNodeList nodeList = kParent.SelectNodes(DataLabel.Members + "/" + DataLabel.MemberName);
			foreach (System.Xml.XmlNode memberNode in nodeList)
				Items.Add((string) memberNode.FirstChild.Value);
		}

		public virtual void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{}

		public override string ToString()
		{
			// For example, items "A" and "B" give "[A][B]".
			if (Items.Count == 0)
				return ("(undefined)");

			string sMembers = string.Empty;
			foreach (string s in Items)
				sMembers += "[" + s + "]";

			return (sMembers);
		}
	}

	public class RadioChatterUtils
	{
		private RadioChatterUtils()
		{}

		/// <summary>
		/// Global file entries come first, then the document's entries. A missing TGL file only
		/// leaves out the global part, while other errors propagate to the caller.
		/// </summary>
		public static LocalizationItemCollection GetAvailableTGLStrings(SLEDDoc doc)
		{
			LocalizationItemCollection coll = new LocalizationItemCollection();

			// arbitrarily pull in the global list
			try
			{
				LocalizationDatabase db = LocalizationDatabase.Create(App.GameSchema.TGLFile);
				foreach (LocalizationItem item in db.Items)
				{
					coll.Add(item);
				}
			}
			catch (FileNotFoundException)
			{
				//silently ignore this type of error
			}

			// Now add the entries form the loaded world
			foreach (LocalizationItem item in doc.GetAvailableTGLStrings())
			{
				coll.Add(item);
			}

			return (coll);
		}
	}
	#endregion
}
