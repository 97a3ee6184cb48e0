using System.Collections;

namespace GartaRa.Common.Controls {

	/// <summary>
	/// Any object whose properties can be shown and edited through a PropertySet.
	/// </summary>
	public interface IPropertyHolder {

		/// <summary>The properties this object holds</summary>
		PropertySet PropertySet { get; }

		/// <summary>
		/// Holds properties added on top of those in PropertySet.
		/// </summary>
		Hashtable AddedPropertyTable { get; }

		/// <summary>
		/// While true, the holder is asked not to refresh itself on each property change.
		/// </summary>
		bool SuspendUpdate { get; set; }

		/// <summary>
		/// Called when some entity in the system (such as an inspector)
		/// decides that something about your object is relevant.
		/// Use this so that you don't have to update it more often than you need to.
		/// </summary>
		void OnObjectQueried();

	} // interface IPropertyHolder

} // namespace
