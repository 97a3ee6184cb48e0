using System;
using System.Windows.Forms;

namespace GartaRa.Common.Utils
{
	/// <summary>
	/// Shows the detailed text of an exception, see ExceptionUtil.ShowDialogForException.
	/// </summary>
	public class ExceptionDialog : Form
	{
		private TextBox m_kText;

		public ExceptionDialog()
		{
			m_kText = new TextBox();
			m_kText.Multiline = true;
			m_kText.ReadOnly = true;
			m_kText.ScrollBars = ScrollBars.Both;
			m_kText.WordWrap = false;
			m_kText.Dock = DockStyle.Fill;

			Button kOK = new Button();
			kOK.Text = "OK";
			kOK.DialogResult = DialogResult.OK;
			kOK.Dock = DockStyle.Bottom;

			Controls.Add(m_kText);
			Controls.Add(kOK);
			AcceptButton = kOK;
			Text = "Error";
			ClientSize = new System.Drawing.Size(600, 400);
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// The text shown in the dialog
		/// </summary>
		public string ErrorText
		{
			get { return m_kText.Text; }
			set { m_kText.Text = value; }
		}
	}
}
