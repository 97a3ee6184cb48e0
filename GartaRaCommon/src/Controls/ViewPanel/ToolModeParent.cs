namespace GartaRa.Common.Controls.ViewPanel
{
	/// <summary>
	/// An object that keeps a stack of tool modes.
	/// </summary>
	public interface ToolModeParent
	{
		/// <summary>
		/// Empties the stack, so that a following PopMode has no mode to return.
		/// </summary>
		void     ClearModeStack();
		void     PushMode( ToolMode m );
		ToolMode PopMode();

	} // interface ToolModeParent

} // namespace GartaRa.Common.Controls.ViewPanel
