/*
 * Keeps a filtered view of another ITraitHolderProvider. List holds the source's holders that the
 * current filter lets through. Add, remove and rename events from the source update List, and only
 * the matching subset is raised again as this provider's own events. Setting a source, or a
 * FilterChanged event, runs ReapplyFilter. It removes holders that are now filtered out or missing
 * from the source, then adds holders that now pass, raising one batched event for each. Adds,
 * removals and renames of GameObjects are also passed to the main form's mission properties
 * dialog.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Data
{
	public class FilteredTraitHolderProvider : ITraitHolderProvider
	{
		/// <summary>
		/// Holds only holders that passed the filter; every lookup and enumeration on this provider
		/// works on this list, not on the source.
		/// </summary>
		private ArrayList List = new ArrayList( );

		#region ctor/init
		public FilteredTraitHolderProvider( )
		{
			// The handler delegates are built once and kept, so the same instances are used to
			// subscribe to a source and to unsubscribe from it.
			this.AddingTraitHolderHandler = new TraitHolderEventHandler( this.DataSource_AddingTraitHolder );
			this.RemovingTraitHolderHandler = new TraitHolderEventHandler( this.DataSource_RemovingTraitHolder );
			this.TraitHolderNameChangedHandler = new TraitHolderNameEventHandler( this.DataSource_TraitHolderNameChanged );
			this.FilterChangedHandler = new EventHandler( this.Filter_FilterChanged );
		}

		public FilteredTraitHolderProvider( TraitHolderFilter filter ) : this( )
		{
			this.Filter = filter;
		}

		public FilteredTraitHolderProvider( ITraitHolderProvider source ) : this( )
		{
			this.DataSource = source;
		}

		/// <summary>
		/// The filter is set before the source, so the ReapplyFilter run by registering the source
		/// already uses it.
		/// </summary>
		public FilteredTraitHolderProvider( TraitHolderFilter filter, ITraitHolderProvider source ) : this( )
		{
			this.Filter = filter;
			this.DataSource = source;
		}
		#endregion

		#region Data and Filter
		private TraitHolderFilter m_Filter;
		private EventHandler FilterChangedHandler;
		
		public TraitHolderFilter Filter
		{
			get
			{
				return this.m_Filter;
			}
			set
			{
				if ( this.m_Filter != null )
				{
					m_Filter.FilterChanged -= this.FilterChangedHandler;
				}
				// Swapping the filter only moves the FilterChanged subscription; List is not
				// recomputed until that event fires or a source is set.
				this.m_Filter = value;
				if ( this.m_Filter != null )
				{
					m_Filter.FilterChanged += this.FilterChangedHandler;
				}
			}
		}

		private void Filter_FilterChanged( object sender, EventArgs e )
		{
			this.ReapplyFilter( );
		}

		/// <summary>
		/// With no filter set, no holder is filtered out.
		/// </summary>
		protected bool IsTraitHolderFiltered( ITraitHolder th )
		{
			if ( Filter == null )
			{
				return false;
			}
			return Filter.IsTraitHolderFiltered( th );
		}

		protected void ReapplyFilter( )
		{
			// Removals are done before additions, so listeners get the removal event first and
			// then the add event.
			this.RemoveInvalidTraitHolders( );
			this.AddValidTraitHolders( );
		}

		private void RemoveInvalidTraitHolders()
		{
			// Holders are gathered first and removed afterwards, because an ArrayList cannot be
			// modified while it is being enumerated.
			ArrayList removedNodes = new ArrayList(  );

			foreach ( ITraitHolder th in List )
			{
				// A holder is also dropped when the source no longer finds its name, for example
				// after it was removed from the source.
				if ( this.IsTraitHolderFiltered( th ) || DataSource.GetTraitHolderByName( th.Name ) == null )
				{
					removedNodes.Add( th );
				}
			}

			if ( removedNodes.Count > 0 )
			{
				foreach ( ITraitHolder th in removedNodes )
				{
					List.Remove( th );
				}

				if ( RemovingTraitHolder != null )
				{
					RemovingTraitHolder( this, new TraitHolderEventArgs( removedNodes ) );
				}
			}
		}

		private void AddValidTraitHolders()
		{
			ArrayList addedNodes = new ArrayList(  );

			foreach ( ITraitHolder th in DataSource )
			{
				// The Contains check stops a holder already in List from being added or reported
				// twice.
				if ( ! this.IsTraitHolderFiltered( th ) && ! List.Contains( th ) )
				{
					addedNodes.Add( th );
					List.Add( th );
				}
			}

			if ( addedNodes.Count > 0 && AddingTraitHolder != null )
			{
				AddingTraitHolder( this, new TraitHolderEventArgs( addedNodes ) );
			}
		}
		#endregion

		#region Data Source

		private ITraitHolderProvider m_DataSource;
		public ITraitHolderProvider DataSource
		{
			set
			{
				// Unsubscribing from the old source comes first. Setting null leaves List as it
				// is, and a non-null source is subscribed and refiltered.
				this.UnregisterDataSource( );
				this.m_DataSource = value;
				this.RegisterDataSource( );
			}
			get
			{
				return this.m_DataSource;
			}
		}

		private void UnregisterDataSource()
		{
			if ( this.m_DataSource != null )
			{
				this.m_DataSource.AddingTraitHolder -= this.AddingTraitHolderHandler;
				this.m_DataSource.RemovingTraitHolder -= this.RemovingTraitHolderHandler;
				this.m_DataSource.TraitHolderNameChanged -= this.TraitHolderNameChangedHandler;

			}
		}

		private void RegisterDataSource()
		{
			if ( this.m_DataSource != null )
			{
				this.m_DataSource.AddingTraitHolder += this.AddingTraitHolderHandler;
				this.m_DataSource.RemovingTraitHolder += this.RemovingTraitHolderHandler;
				this.m_DataSource.TraitHolderNameChanged += this.TraitHolderNameChangedHandler;

				this.ReapplyFilter( );
			}
		}
		#endregion

		#region ITraitHolderProvider Members
		public event TraitHolderEventHandler AddingTraitHolder;
		public event TraitHolderEventHandler RemovingTraitHolder;

		public event TraitHolderNameEventHandler TraitHolderNameChanged;

		private TraitHolderEventHandler AddingTraitHolderHandler;
		private TraitHolderEventHandler RemovingTraitHolderHandler;
		private TraitHolderNameEventHandler TraitHolderNameChangedHandler;
		
		private void DataSource_AddingTraitHolder(object sender,TraitHolderEventArgs e)
		{
			ArrayList addedNodes = new ArrayList(  );
			foreach ( ITraitHolder th in e.TraitHolders )
			{
				// Unlike AddValidTraitHolders, only the filter is checked here, not whether List
				// already holds the holder.
				if ( ! this.IsTraitHolderFiltered( th ) )
				{
					addedNodes.Add( th );
					this.List.Add( th );
					if(th is GameObject)
					{
						MainForm.theForm.MissionPropertiesDlg.OnGameObjectAdded( th as GameObject );
					}
				}
			}

			if ( addedNodes.Count > 0 && AddingTraitHolder != null )
			{
				AddingTraitHolder( this, new TraitHolderEventArgs( addedNodes ) );
			}

		}

		private void DataSource_RemovingTraitHolder(object sender, TraitHolderEventArgs e)
		{
			ArrayList removedNodes = new ArrayList(  );
			foreach ( ITraitHolder th in e.TraitHolders)
			{
				// Only holders this view actually holds are removed and reported; removals of
				// filtered-out holders are ignored.
				if ( List.Contains( th ) )
				{
					removedNodes.Add( th );
					List.Remove( th );
					if(th is GameObject)
					{
						MainForm.theForm.MissionPropertiesDlg.OnGameObjectRemoved( th as GameObject );
					}
				}
			}

			if ( removedNodes.Count > 0 && RemovingTraitHolder != null )
			{
				RemovingTraitHolder( this, new TraitHolderEventArgs( removedNodes ) );
			}
			
		}

		private void DataSource_TraitHolderNameChanged(object sender, TraitHolderNameEventArgs e)
		{
			// The dialog is told about a rename only when this provider's own
			// TraitHolderNameChanged event has subscribers and the holder is in List.
			if ( TraitHolderNameChanged != null )
			{
				if ( List.Contains( e.TraitHolder ) )
				{
					if(e.TraitHolder is GameObject)
					{
						MainForm.theForm.MissionPropertiesDlg.OnGameObjectNameChanged( e );
					}
					TraitHolderNameChanged( this, e );
				}
			}
		}

		#endregion

		#region IList Members


		/// <summary>
		/// Linear scan of the filtered list only; it returns the first holder whose name matches
		/// exactly, or null.
		/// </summary>
		public ITraitHolder GetTraitHolderByName( string Name )
		{
			foreach ( ITraitHolder trait in List )
			{
				if ( trait.Name.Equals( Name ) )
				{
					return trait;
				}
			}
			return null;
		}


		public System.Collections.IEnumerator GetEnumerator()
		{
			return List.GetEnumerator(  );
		}
		#endregion

		
	}

	#region Events
	/// <summary>
	/// Carries a batch of holders in a single add or remove event.
	/// </summary>
	public class TraitHolderEventArgs : EventArgs
	{
		public ArrayList TraitHolders;

		public TraitHolderEventArgs()
		{
			TraitHolders = new ArrayList();
		}

		/// <summary>
		/// Stores the given list itself as TraitHolders.
		/// </summary>
		public TraitHolderEventArgs(ArrayList items)
		{
			TraitHolders = items;
		}

	}

	#endregion
}
