/*
 * Property holder that records, in a parent list, the containers it belongs to.
 */
using System.Collections;

namespace GartaRa.Common.Controls {
	public interface IPropertyContained : IPropertyHolder {

		IList Parents   { get; }
		void  AddParent(    IPropertyContainer p );
		void  RemoveParent( IPropertyContainer p );

	} // interface IPropertyContained

} // namespace
