/*
 * Formats an exception and its chain of inner exceptions as text and shows that text in an
 * ExceptionDialog.
 */
using System;
using System.Windows.Forms;

namespace GartaRa.Common.Utils
{
	public class ExceptionUtil
	{
		private ExceptionUtil()
		{
		}

		public static string CreateDetailedMessageString(Exception e)
		{
			string errorString = string.Empty; 
			errorString += "(" + e.Source + ":" + e.TargetSite + ")" + e.Message + Environment.NewLine;
			errorString += "Stack Trace: " + e.StackTrace + Environment.NewLine; 
			if (e.InnerException != null)
			{
				// The recursion adds each nested exception below its outer one and stops at the
				// first with no inner exception.
				errorString += "Inner Exception: " + Environment.NewLine + CreateDetailedMessageString(e.InnerException);
			}
			return errorString;
		}

		public static void ShowDialogForException(Exception e)
		{
			ExceptionDialog dlgError = new ExceptionDialog();
			dlgError.ErrorText = ExceptionUtil.CreateDetailedMessageString(e);
			dlgError.ShowDialog();
		}
	}
}
