/*
 * Works like XMLEnumEditor, except that both constructors prefix App.TeslaDir to the Filename set
 * by the base constructor, so the file name is read relative to that directory.
 */
using System.Windows.Forms;

using GartaRa.Common;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Tesla
{
	public class FilepathXMLEnumEditor : XMLEnumEditor
	{
		public FilepathXMLEnumEditor(string filename, string XPath) : base(filename, XPath)
		{
			Filename=App.TeslaDir+Filename;
		}
		
		public FilepathXMLEnumEditor(string filename, string XPath, string valueXPath) : base(filename, XPath, valueXPath)
		{
			Filename=App.TeslaDir+Filename;
		}
	}
}
