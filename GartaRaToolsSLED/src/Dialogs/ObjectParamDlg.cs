using System;
using System.Collections;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Picks a world object or group of the active document that has any of the parameter's
	/// traits (all of them when it names none), or "(none)" to clear it.
	/// </summary>
	public class ObjectParamDlg : DropDownParamDlgBase
	{
		private const string NoneItem = "(none)";

		protected override object GetDefaultValue()
		{
			ITraitHolder kItem = ((ObjectParameter)EditObject).Item;
			if (kItem == null)
			{
				return NoneItem;
			}
			return kItem;
		}

		protected override void PersistDataValue(object value)
		{
			((ObjectParameter)EditObject).Item = value as ITraitHolder;
		}

		protected override IEnumerable GetDataValues()
		{
			ArrayList kTraits = ((ObjectParameter)EditObject).Traits;
			ArrayList kValues = new ArrayList();
			kValues.Add(NoneItem);

			// The same set FixupRefs resolves names against: world objects, then groups.
			foreach (ITraitHolder kHolder in MainForm.ActiveSLEDDoc)
			{
				bool bMatch = (kTraits.Count == 0);
				foreach (string sTrait in kTraits)
				{
					if (kHolder.HasTrait(sTrait))
					{
						bMatch = true;
						break;
					}
				}
				if (bMatch)
				{
					kValues.Add(kHolder);
				}
			}
			return kValues;
		}
	}
}
