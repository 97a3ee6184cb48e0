namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// Summary description for ISLEDView.
	/// </summary>
    public interface SLEDView
	{
		/// <summary>
		/// Set/get the document for this view...in case doc switches underneath it.
		/// </summary>
		SLEDDoc Document
		{
			// Settable so the view can be pointed at a different document.
			get;
			set;
		}

        bool AllowClose
        {
            get;
            set;
        }
	}
}
