/*
 * Property holder keeping an ordered child list that supports add, insert at index, single removal
 * and clearing.
 */
using System.Collections;


namespace GartaRa.Common.Controls {

	public interface IPropertyContainer : IPropertyHolder {

		IList Children { get; }

		int  Add(       IPropertyContained c     );
		void Insert(    int index, IPropertyContained c);
		void Remove(    IPropertyContained c     );
		void RemoveAll();

	} // interface IPropertyContainer

} // namespace
