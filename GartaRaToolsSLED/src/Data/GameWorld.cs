/*
 * Keeps the editor's game objects in a table keyed by name, mirrors every add, update and delete
 * to the remote game client, and tells listeners through events that can be held back and sent in
 * one batch. It also holds the selection list, the sky, cloud, sun and sea settings, and the
 * terrain file names. Setting EnvironmentFilename unloads the previous environment's objects,
 * loads the new file's objects, pushes and re-queries the world remotely, then reads the
 * environment settings and fixes up the terrain. Mission objects are written and read through
 * Serialize and Unserialize; objects read by Unserialize wait in a list until FixupRefs runs. The
 * environment file is written and read by its own methods.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml;
using Belief.Math3D;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;

using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Tools.SLED.Diagnostics;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED.Data {
	/// <summary>
	/// The same name-keyed table backs the trait-holder lookup, the enumerator and the filtered
	/// view, so anything added or removed here shows in all three.
	/// </summary>
	public class GameWorld : TeslaWorld, ITraitHolderProvider, IEnumerable, ISLEDSerializable {

		/// <summary>
		/// Keys are the objects' current names; Hashtable.Add throws on a duplicate key, so two
		/// objects can never share a name in this table.
		/// </summary>
		Hashtable m_ObjectHashtable;  		
		SLEDDoc m_kDocument;
		FilteredTraitHolderProvider m_FilteredWorld;
		/// <summary>
		/// Held relative to App.TeslaDir; null until an environment is first set.
		/// </summary>
		string m_kEnvironmentFilename = null;

		bool m_bRenderSkyDome;
		RoadManager m_kRoadManager = null;

		Terrain m_kTerrain = null;

		ColorSingle m_kSunColor;
		ColorSingle m_kAmbientColor;
		float m_fCloudLayerStart;
		float m_fCloudLayerEnd;
		float m_fCloudThickness;

		AxisControl m_AxisControl;
		GridControl m_GridControl;
		HeightLineControl m_HeightLineControl = null;

		/// <summary>
		/// Objects queued while BatchObjectActions is true; each list is sent in one event and
		/// cleared when batching is switched off.
		/// </summary>
		ArrayList m_kAddBatch;
		ArrayList m_kRemoveBatch;
		ArrayList m_kUpdateBatch;

		ArrayList m_kTHAddBatch;
		ArrayList m_kTHRemoveBatch;

		bool m_bBatchObjectActions = false;

		/// <summary>
		/// Attached to each object in AddObject and detached in RemoveObject, so renamed objects
		/// are rekeyed in the table.
		/// </summary>
		private NameChangeEventHandler NameChangedHandler;

		/// <summary>
		/// Kept in selection order; the first entry is what CurrentSelectedObject returns.
		/// </summary>
		ArrayList m_kSelectedObjects;

		float m_fSeaLevel;

		string m_sTerrainPath;
		string m_sTerrainFilename;
		string m_sTerrainTDFilename;

		/// <summary>
		/// Filled by Unserialize and emptied by FixupRefs.
		/// </summary>
		ArrayList m_ObjectFixupList;

		public event ObjectEventHandler AddingObject;
		public event ObjectEventHandler RemovingObject;
		public event ObjectEventHandler UpdatingObject;

		public event TraitHolderEventHandler AddingTraitHolder;
		public event TraitHolderEventHandler RemovingTraitHolder;
		public event TraitHolderNameEventHandler TraitHolderNameChanged;

		public event System.EventHandler SelectionChange;

		/// <summary>
		/// Creates the world remotely through the base class, then its empty object table and
		/// selection, the filtered view of it, the axis and grid guides and the road manager.
		/// </summary>
		public GameWorld( TeslaClientSLED kClient ) : base( kClient ) {

			m_ObjectHashtable = new Hashtable();
			m_ObjectFixupList = new ArrayList();
			m_kSelectedObjects = new ArrayList();

			m_kAddBatch = new ArrayList();
			m_kRemoveBatch = new ArrayList();
			m_kUpdateBatch = new ArrayList();
			m_kTHAddBatch = new ArrayList();
			m_kTHRemoveBatch = new ArrayList();

			NameChangedHandler = new NameChangeEventHandler( Object_NameChanged );

			// MainForm.theForm and its ObjectFilter must exist before a world is built.
			m_FilteredWorld = new FilteredTraitHolderProvider( MainForm.theForm.ObjectFilter, this );
			m_AxisControl = new AxisControl( this );
			m_GridControl = new GridControl( this );
			m_kRoadManager = new RoadManager( this );
		}

		public TeslaClientSLED TheGameClient {
			get { return (TeslaClientSLED) theClient; }
		}
		public SLEDDoc Document {
			get { return m_kDocument;  }
			set { m_kDocument = value; }
		}
		
		public ITraitHolder GetTraitHolderByName(string Name) {

			// Returns null for a null name because the Hashtable indexer throws on a null key.
			if ( Name == null ) {
				return null;
			}

			return (GameObject) m_ObjectHashtable[ Name ];
		}

		public IEnumerator GetEnumerator() {

			return new DictionaryToNormalEnumerator( m_ObjectHashtable.GetEnumerator() );

		}

		public FilteredTraitHolderProvider Filtered {
			get { return m_FilteredWorld; }
		}

		/// <summary>
		/// This is the filename of the file with all the environment objects (lights, settings, sky domes, etc.)
		/// </summary>
		[EditPropertyAttribute( Editor=typeof(FileEditor), RemoteName="Environment", Hidden=true)]
		public string EnvironmentFilename {

			get { return m_kEnvironmentFilename; }

			set {

				// Assigning the current name again does nothing, so no reload happens.
				if ( value == m_kEnvironmentFilename ) {
					return;
				}

				// The old environment's external objects are removed before the new file's objects
				// are added.
				if ( m_kEnvironmentFilename != null ) {
					UnloadEnvironmentFile();
				}

				// Keeps only the last folder and file name, joined with a forward slash, so the
				// stored name is relative to App.TeslaDir. Example: "C:\game\env\desert.xml"
				// becomes "env/desert.xml"; a value with no more than one separator is kept as
				// given.
				string[] parts = value.Split(new char[]{'\\', '/'}, 20);

				if ( parts.Length > 2 ) {
					m_kEnvironmentFilename = parts[ parts.Length - 2 ] + "/" + parts[ parts.Length - 1 ];
				} else {
					m_kEnvironmentFilename = value;
				}
				
				// An empty name loads nothing; the previous environment has already been unloaded
				// above.
				if ( m_kEnvironmentFilename != null && m_kEnvironmentFilename.Length > 0 ) {
					// One depot is shared by both unserialize calls on the same file.
					ObjectDepot depot = new ObjectDepot();
					// Objects are added first, the world is then pushed and read back remotely,
					// and only afterwards are the environment settings read and the terrain fixed
					// up; Terrain must be set by the time these lines run.
					UnserializeEnvironmentObjects( App.TeslaDir + m_kEnvironmentFilename, depot );

					TheGameClient.UpdateRemoteObject( this );  // this is kind of oo-style hacky, but i'm too lazy atm to move the memberdata gathering stuff into GamWorld
					TheGameClient.QueryRemoteObject( this );

					UnserializeEnvironmentFile( App.TeslaDir + m_kEnvironmentFilename, depot );
					Terrain.World = this;
					Terrain.Fixup();
				}
			}
		}

		[EditPropertyAttribute( RemoteName="RenderSkydome", Hidden=true)]
		public bool RenderSkyDome {

			get { return m_bRenderSkyDome; }

			set {
				// Each set pushes the world remotely, even when the value is unchanged.
				m_bRenderSkyDome = value;
				this.UpdateRemote();
			}
		}

		/// <summary>
		/// Raises SelectionChange once with empty arguments, for example after batched removals
		/// whose deselection events were held back.
		/// </summary>
		public void UpdateSelectListeners() {

			EventArgs e = new EventArgs();
			SelectionChange( this, e );
		}

		public RoadManager RoadManager {

			get { return m_kRoadManager; }
			set { m_kRoadManager = value; }
		}

		[EditPropertyAttribute( RemoteName="Terrain", Hidden=true)]
		public Terrain Terrain {

			get { return m_kTerrain; }
			set { m_kTerrain = value; }
		}

		[EditPropertyAttribute( RemoteName="SunColor", Hidden=true)]
		public ColorSingle SunColor {

			// Unlike the cloud properties, the sun and ambient setters only store the value and do
			// not call UpdateRemote.
			get { return m_kSunColor; }
			set { m_kSunColor = value; }
		}

		[EditPropertyAttribute( RemoteName="AmbientColor", Hidden=true)]
		public ColorSingle AmbientColor {

			get { return m_kAmbientColor; }
			set { m_kAmbientColor = value; }
		}

		[EditPropertyAttribute( RemoteName="CloudLayerStart", Hidden=true)]
		public float CloudLayerStart {

			get { return m_fCloudLayerStart; }
			set {
				// A start is taken only if it lies strictly between zero and the current end; with
				// an end of 1500, a start of 2000 or of 0 is silently ignored.
				if ( value > 0.0f && value < m_fCloudLayerEnd ) {
					m_fCloudLayerStart = value;
					this.UpdateRemote();
				}
			}
		}

		[EditPropertyAttribute( RemoteName="CloudLayerEnd", Hidden=true)]
		public float CloudLayerEnd {

			get { return m_fCloudLayerEnd; }
			set {
				// An end is taken only if it is above zero and above the current start; rejected
				// values leave the old end in place.
				if ( value > 0.0f && value > m_fCloudLayerStart ) {
					m_fCloudLayerEnd = value;
					this.UpdateRemote();
				}
			}
		}

		[EditPropertyAttribute( RemoteName="CloudThickness", Hidden=true)]
		public float CloudThickness  {

			get { return m_fCloudThickness; }
			set {
				// Thickness is kept within 0 to 1 inclusive; values outside that range are
				// ignored.
				if ( value >= 0.0f && value <= 1.0f ) {
					m_fCloudThickness = value;
					this.UpdateRemote();
				}
			}
		}

		public AxisControl AxisController {
			get { return m_AxisControl; }
		}

		public GridControl GridController {
			get { return m_GridControl; }
		}

		public HeightLineControl HeightLineController {
			get { return m_HeightLineControl; }
		}

		/// <summary>
		/// A live view of the table's keys; adding, removing or renaming objects while enumerating
		/// it makes the enumerator throw.
		/// </summary>
		public ICollection ObjectNames {
			get { return m_ObjectHashtable.Keys; }
		}

		/// <summary>
		/// A live view of the table's values, with the same enumeration rule as ObjectNames.
		/// </summary>
		public ICollection Objects {
			get { return m_ObjectHashtable.Values; }
		}

		/// <summary>
		/// Switching batching off flushes the queues in a fixed order: adds, removes (followed by
		/// one selection event), updates, trait-holder adds, trait-holder removes. Empty queues
		/// raise nothing. The batch lists themselves go to the handlers and are cleared right
		/// after, so a handler must not keep them.
		/// </summary>
		public bool BatchObjectActions {
			set {
				m_bBatchObjectActions = value;
				if ( !m_bBatchObjectActions ) {
					// send events
					if ( m_kAddBatch.Count > 0 ) {
						ObjectEventArgs e = new ObjectEventArgs();
						e.m_kObjects = m_kAddBatch;
						AddingObject( this, e );
						m_kAddBatch.Clear();
					}
					if ( m_kRemoveBatch.Count > 0 ) {
						ObjectEventArgs e = new ObjectEventArgs();
						e.m_kObjects = m_kRemoveBatch;
						RemovingObject( this, e );
						m_kRemoveBatch.Clear();
						// Removals made during batching deselect without an event, so this one
						// event covers all of them.
						UpdateSelectListeners();
					}
					if ( m_kUpdateBatch.Count > 0 ) {
						ObjectEventArgs e = new ObjectEventArgs();
						e.m_kObjects = m_kUpdateBatch;
						UpdatingObject( this, e );
						m_kUpdateBatch.Clear();
					}
					if ( m_kTHAddBatch.Count > 0 ) {
						TraitHolderEventArgs kArgs = new TraitHolderEventArgs();
						kArgs.TraitHolders = m_kTHAddBatch;
						AddingTraitHolder( this, kArgs );
						m_kTHAddBatch.Clear();
					}
					if ( m_kTHRemoveBatch.Count > 0 ) {
						TraitHolderEventArgs kArgs = new TraitHolderEventArgs();
						kArgs.TraitHolders = m_kTHRemoveBatch;
						RemovingTraitHolder( this, kArgs );
						m_kTHRemoveBatch.Clear();
					}
				}
			}
			get { return m_bBatchObjectActions; }
		}

		private void Object_NameChanged( object sender, NameChangeEventArgs e )
		{
			// The object is looked up by its old name, then re-added under its new one; Add throws
			// if the new name is already in use.
			GameObject obj = (GameObject) m_ObjectHashtable[ e.OldName ];
			m_ObjectHashtable.Remove( e.OldName );
			m_ObjectHashtable.Add( obj.Name, obj );

			if ( TraitHolderNameChanged != null ) {			
				TraitHolderNameEventArgs myargs = new TraitHolderNameEventArgs( (ITraitHolder)sender, e.OldName );
				TraitHolderNameChanged( this, myargs );
			}
		}

		/// <summary>
		/// Builds a linkable object when the type's category has IsWaypoint or IsTrain (IsWaypoint
		/// wins if both are present), otherwise a plain one. It gets a unique name and is added,
		/// then children listed in the type's SDX file are created, and finally a waypoint or train
		/// is linked onto a selected chain.
		/// </summary>
		public GameObject CreateObject( string name, ObjectType type, Vector3D position ) {
			
			GameObject newLinkableGameObject;
			if ( type.Category.Traits.Contains( "IsWaypoint" ) ) {
				newLinkableGameObject = new LinkableGameObject( this, "IsWaypoint" );				
			} else if ( type.Category.Traits.Contains( "IsTrain" ) ) {
				newLinkableGameObject = new LinkableGameObject( this, "IsTrain" );
			} else {

			newLinkableGameObject = new GameObject( this ); 
			}
			newLinkableGameObject.Name = MakeUniqueName( name );
			newLinkableGameObject.Type = type;
			newLinkableGameObject.Position = position;				
			AddObject( newLinkableGameObject );
			XmlDocument doc = new XmlDocument();
			int aircraftStatsAmount = 0;			
			string aircraftType = null;
			// A missing SDX file or malformed XML leaves the count at zero, so no children are
			// made; only XmlException is swallowed, and I/O errors still propagate.
			if ( File.Exists( App.TeslaDir + newLinkableGameObject.Type.SDXFile ) ) {
				try {
				doc.Load( App.TeslaDir + newLinkableGameObject.Type.SDXFile );
				XmlNode root = doc.DocumentElement;
				if ( root != null ) {
					aircraftStatsAmount = XmlHelper.GetIntValue( root, DataLabel.LaunchableObjectsStats, 0 );
					aircraftType		= XmlHelper.GetTextValue( root, DataLabel.LaunchableObjectType, "" );
				}
				} catch (XmlException) {}
			}
			// With a stats count of 3, three children of the named type are created at the
			// parent's position, each with its own unique name.
			if ( aircraftStatsAmount > 0 && aircraftType != null ) {
				for ( int i = 0; i < aircraftStatsAmount; ++i ) {
					GameObject currentLaunchableObject = new GameObject( this );
					currentLaunchableObject.Name = MakeUniqueName( aircraftType );
					currentLaunchableObject.Type = App.GameSchema.GetObjectTypeByName( aircraftType );
					currentLaunchableObject.Position = position;						
					AddObject( currentLaunchableObject );
					// Parent is set after AddObject, so the child already exists in the table and
					// on the remote side.
					currentLaunchableObject.Parent = newLinkableGameObject;	
				}
			}
			if ( newLinkableGameObject.HasTrait( "IsWaypoint" ) || newLinkableGameObject.HasTrait( "IsTrain" ) ) {				
				ProcessNewLinkableGameObject( (LinkableGameObject)newLinkableGameObject );
			}		
			return newLinkableGameObject;
		}

		/// <summary>
		/// Same as the other overload, except the object can be snapped to the ground before it is
		/// added, so the remote object is created at the snapped position; launchable children keep
		/// the unsnapped position.
		/// </summary>
		public GameObject CreateObject( string name, ObjectType type, Vector3D position, bool bSnap) {
			
			GameObject newLinkableGameObject;
			
			if ( type.Category.Traits.Contains( "IsWaypoint" ) ) {
				newLinkableGameObject = new LinkableGameObject( this, "IsWaypoint" );				
			} else if ( type.Category.Traits.Contains( "IsTrain" ) ) {
				newLinkableGameObject = new LinkableGameObject( this, "IsTrain" );
			} else {			
				newLinkableGameObject = new GameObject( this ); 
			}
				
			newLinkableGameObject.Name = MakeUniqueName( name );
			newLinkableGameObject.Type = type;
			newLinkableGameObject.Position = position;				
			
			if( bSnap )		
			{
				newLinkableGameObject.SnapVertically(); // Snaps the object to the ground			
			}

			AddObject( newLinkableGameObject );
			XmlDocument doc = new XmlDocument();
			int aircraftStatsAmount = 0;			
			string aircraftType = null;
			if ( File.Exists( App.TeslaDir + newLinkableGameObject.Type.SDXFile ) ) {
				try {
				doc.Load( App.TeslaDir + newLinkableGameObject.Type.SDXFile );
				XmlNode root = doc.DocumentElement;
				if ( root != null ) {
					aircraftStatsAmount = XmlHelper.GetIntValue( root, DataLabel.LaunchableObjectsStats, 0 );
					aircraftType		= XmlHelper.GetTextValue( root, DataLabel.LaunchableObjectType, "" );
				}
				} catch (XmlException) {}
			}
			if ( aircraftStatsAmount > 0 && aircraftType != null ) {
				for ( int i = 0; i < aircraftStatsAmount; ++i ) {
					GameObject currentLaunchableObject = new GameObject( this );
					currentLaunchableObject.Name = MakeUniqueName( aircraftType );
					currentLaunchableObject.Type = App.GameSchema.GetObjectTypeByName( aircraftType );
					currentLaunchableObject.Position = position;						
					AddObject( currentLaunchableObject );
					currentLaunchableObject.Parent = newLinkableGameObject;	
				}
			}
			if ( newLinkableGameObject.HasTrait( "IsWaypoint" ) || newLinkableGameObject.HasTrait( "IsTrain" ) ) {				
				ProcessNewLinkableGameObject( (LinkableGameObject)newLinkableGameObject );
			}		
			return newLinkableGameObject;
		}

		public string MakeUniqueName( string basename )
		{
			// Names are made unique within this world's own document, active or not.
			if ( m_kDocument != null )
			{
				return m_kDocument.GetUniqueName( basename ); 
			}
			return basename;
		}

		/// <summary>
		/// Walks the selection in order and appends the new object to the end of the first selected
		/// chain whose linking trait matches and for which GetChain returns false; later selected
		/// objects are not tried once one link is made.
		/// </summary>
		private void ProcessNewLinkableGameObject( LinkableGameObject item ) {

			if (this.SelectedObjects.Count > 0) {
				foreach( GameObject possLink in this.SelectedObjects ) {
					if ( possLink is LinkableGameObject ) {
						LinkableGameObject prevItem = (LinkableGameObject) possLink;
						ArrayList kChain;
						if ( !prevItem.GetChain( out kChain ) ) {
							LinkableGameObject goChainEnd = (LinkableGameObject) kChain[kChain.Count - 1];
							// A waypoint is never appended to a train chain or the reverse,
							// because the traits must be equal.
							if ( goChainEnd.LinkingTrait == item.LinkingTrait ) {
								goChainEnd.Next = item;
								item.Previous = goChainEnd;
								break;
							}
						}
					}
				} // end foreach
			} // end if any selected objects
		}

		public void AddObject( GameObject obj ) {

			// Throws on a duplicate name before any remote or event work is done.
			m_ObjectHashtable.Add( obj.Name, obj );
			obj.NameChanged += NameChangedHandler;

			// The remote object is created, updated twice and then queried back, in that order.
			TheGameClient.CreateRemoteObject( obj );
			TheGameClient.UpdateRemoteObject( obj ); // once to initialize all data
			TheGameClient.UpdateRemoteObject( obj ); // again to remove the model
			TheGameClient.QueryRemoteObject( obj );

			// Events are only built, or queued, when a handler is subscribed; with no subscriber
			// the object is not queued either.
			if ( AddingObject != null ) {

				if ( BatchObjectActions ) {
					m_kAddBatch.Add( obj );
				} else {
					ObjectEventArgs e = new ObjectEventArgs();
					e.m_kObjects.Add( obj );
					AddingObject( this, e );
				}
			}
			if ( AddingTraitHolder != null ) {

				if ( BatchObjectActions ) {
					m_kTHAddBatch.Add( obj );
					return;
				} 

				TraitHolderEventArgs kArgs = new TraitHolderEventArgs();
				kArgs.TraitHolders.Add( obj );
				AddingTraitHolder( this, kArgs );
			}
		}

		/// <summary>
		/// Locked objects stay unless overrideLocked is true. The object is detached from every
		/// parent's Children list, removed from the table under its current name, deselected,
		/// deleted remotely and only then announced; linkable objects clean up their links last.
		/// </summary>
		public void RemoveObject( GameObject obj, bool overrideLocked ) {

			if ( obj == null ) {
				return;
			}

			if ( obj.Locked && !overrideLocked ) {
				return;
			}

			IDictionaryEnumerator kEnum = m_ObjectHashtable.GetEnumerator();
			while( kEnum.MoveNext() ) {
				object onsider = kEnum.Value;
				GameObject thechild = onsider as GameObject;
				if ( thechild != null && thechild.Children.Contains( obj ) ) {
					thechild.Children.Remove( obj );
				}
			}
			
			m_ObjectHashtable.Remove( obj.Name );
			obj.NameChanged -= NameChangedHandler;

			if ( SelectedObjects.Contains( obj ) ) {
				// While batching, deselection is silent; the flush sends one selection event after
				// the removal event.
				DeselectObject( obj, !BatchObjectActions );
			}
			
			TheGameClient.DeleteRemoteObject( obj );

			if ( RemovingObject != null ) {

				if ( BatchObjectActions ) {
					m_kRemoveBatch.Add( obj );
				} else {
					ObjectEventArgs e = new ObjectEventArgs();
					e.m_kObjects.Add( obj );
					RemovingObject( this, e );
				}
			}
			if ( RemovingTraitHolder != null ) {

				if ( BatchObjectActions ) {
					m_kTHRemoveBatch.Add( obj );
				} else {
					TraitHolderEventArgs kArgs = new TraitHolderEventArgs();
					kArgs.TraitHolders.Add( obj );
					RemovingTraitHolder( this, kArgs );
				}
			}

			if ( obj is LinkableGameObject ) {
				((LinkableGameObject)obj).Cleanup();
			}
		}

		public void RemoveObject( string name ) {

			// Unknown names are ignored, and locked objects are never removed through this
			// overload.
			GameObject obj = (GameObject) m_ObjectHashtable[ name ];
			if ( obj != null && !obj.Locked ) {
				RemoveObject( obj, false );
			}
		}

		/// <summary>
		/// Collects the external objects first because removing them while enumerating the table
		/// would invalidate the enumerator; the override flag removes locked ones too.
		/// </summary>
		private void RemoveExternalObjects() {
			ArrayList externalObjects = new ArrayList();
			foreach( DictionaryEntry entry in m_ObjectHashtable ) {				
				GameObject gameObject = (GameObject)entry.Value;
				if ( gameObject.External ) {
					externalObjects.Add( gameObject );
				}
			}
			foreach( GameObject externalObject in externalObjects ) {
				RemoveObject( externalObject, true );
			}
		}

		public void UpdateObject( GameObject obj ) {

			// The remote update happens every time; only the event is batched or skipped.
			TheGameClient.UpdateRemoteObject( obj );

			if ( UpdatingObject != null ) {

				if ( BatchObjectActions ) {
					m_kUpdateBatch.Add( obj );
				} else {
					ObjectEventArgs e = new ObjectEventArgs();
					e.m_kObjects.Add( obj );
					UpdatingObject( this, e );
				}
			}
		}

		public GameObject GetObject( string name ) {
			return (GameObject) m_ObjectHashtable[ name ];
		}

		public GameObject CurrentSelectedObject {
			get {
				if ( m_kSelectedObjects.Count > 0 ) {
					return (GameObject) m_kSelectedObjects[0];
				} 
				return null;
			}
		}

		public IList SelectedObjects {
			get { return m_kSelectedObjects; }
		}

		public void SelectObject( GameObject kObj, bool bSendEvent ) {

			// Objects in the Sky category, filtered out, already selected or hidden are not
			// selected, and no event is raised for them.
			if ( ( kObj.Type.Category.Name != "Sky" ) && !Filtered.Filter.IsTraitHolderFiltered( kObj ) && !m_kSelectedObjects.Contains( kObj ) && !kObj.Hidden ) {
				m_kSelectedObjects.Add( kObj );
				if ( bSendEvent )
				{
					EventArgs e = new EventArgs();
					SelectionChange( this, e );
				}
			}
		}

		public void DeselectObject( GameObject kObj, bool bSendEvent ) {

			if ( m_kSelectedObjects.Contains( kObj ) ) {
				m_kSelectedObjects.Remove( kObj );
				if ( bSendEvent )
				{
				EventArgs e = new EventArgs();
				SelectionChange( this, e );
				}
			}
		}

		public void ClearSelection( bool bSendEvent ) {
			if ( m_kSelectedObjects.Count > 0 ) {
				m_kSelectedObjects.Clear();

				if ( bSendEvent )
				{
				EventArgs e = new EventArgs();
				SelectionChange( this, e );
				}
			}
		}
        
		/// <summary>
		/// Each object turns about its own axis using the untransformed kAxis, then orbits the axis
		/// controller's position around that axis turned by the controller's rotation. Batching is
		/// on for the loop so the update events go out once at the end, and the controller's
		/// position is locked meanwhile.
		/// </summary>
		public void RotateSelectedObjects( float fAngle, Vector3D kAxis ) {

			AxisController.PositionLock = true;

			Vector3D TransformedAxis = new Vector3D(kAxis);
			TransformedAxis.Multiply(AxisController.Rotation);
			TransformedAxis.Normalize();
           
			this.BatchObjectActions = true;

			//rotate them

			foreach ( GameObject obj in this.SelectedObjects ) {

				obj.Rotate( fAngle, kAxis );

                //Apply rotation around Axis controller position on the axis
                obj.RotateAroundPoint(fAngle, TransformedAxis, AxisController.Position);

				obj.Update();
			}
			this.BatchObjectActions = false;
			AxisController.PositionLock = false;
		}
   
		public void MoveSelectedObjects( Vector3D kMovement ) {
			MoveSelectedObjects( kMovement, true );
		}

		/// <summary>
		/// Children are updated after their parent moves, but their positions are not changed here.
		/// </summary>
		public void MoveSelectedObjects( Vector3D kMovement, bool bSnapVertically ) {

			foreach ( GameObject kObj in this.SelectedObjects ) {

				kObj.Position = kObj.Position + kMovement;

				if ( bSnapVertically ) {
					kObj.SnapVertically();
				}
				kObj.Update();

				foreach ( GameObject kChildObj in kObj.Children ) {
					kChildObj.Update();
				}
			}
		}



		public override TeslaCamera CreateCamera() {
			
			SLEDCamera kCamera = new SLEDCamera( this );
			// The camera is added to the base world's Cameras list before it is returned.
			Cameras.Add( kCamera );
			return kCamera;
		}

		public GameLineGroup CreateLineGroup() {
			GameLineGroup kLine = new GameLineGroup( this );
			return kLine;
		}

		public void DeleteLineGroup( GameLineGroup kGroup ) {
			kGroup.Dispose();
		}

		public float SeaLevel {

			get { return m_fSeaLevel; }
			set {
				m_fSeaLevel = value;
			}
		}


		/// <summary>
		/// Splits at the last slash or backslash; "maps/desert/land.ter" gives the file name
		/// "land.ter" and the TD file name "landterrain.td", the extension being replaced rather
		/// than kept.
		/// </summary>
		[EditPropertyAttribute( Hidden=true )]
		public string TerrainPath {

			get { return m_sTerrainPath; }
			set {

				m_sTerrainPath = value;

				int idx = m_sTerrainPath.LastIndexOf( '/' );
				int idx2 = m_sTerrainPath.LastIndexOf( '\\' );
				idx = ( idx > idx2 ) ? idx : idx2;

				m_sTerrainFilename = m_sTerrainPath.Substring( idx + 1 );

				int period = m_sTerrainFilename.LastIndexOf( '.' );
				this.m_sTerrainTDFilename = m_sTerrainFilename.Substring( 0, period );
				this.m_sTerrainTDFilename += "terrain.td";
			}
		}

		public string TerrainFilename {
			get { return m_sTerrainFilename; }
		}

		public string TerrainTDFilename {
			get { return m_sTerrainTDFilename; }
		}

		public void GetGroundHeight(ref Vector3D kResult) {
			TheGameClient.GetGroundHeight( this, ref kResult );
		}

		public bool GetGroundPoint( Vector3D kStart, Vector3D kDirection, out Vector3D result) {
			return TheGameClient.GetGroundPoint( this, kStart, kDirection, out result );
		}

		public string SuggestedName {
			get { return DataLabel.Objects; }
		}

		/// <summary>
		/// Objects marked External are left out of the mission. Each object's element is found or
		/// created by an XPath match on its Name, so existing elements are reused, and elements for
		/// names no longer in the world are then removed.
		/// </summary>
		public void Serialize( XmlNode kParent ) {

			foreach ( GameObject go in m_ObjectHashtable.Values ) {

				if ( !go.External ) {
					XmlNode kObj = XmlHelper.SafeCreateElement( kParent, DataLabel.Object + "[" + DataLabel.Name + "=" + XmlHelper.XPathLiteral( go.Name ) + "]" );
					go.Serialize( kObj );
				}
			}

			TrimExtraneousNodes( kParent );

		}

		/// <summary>
		/// Removes Object elements that have no Name or whose name matches no object in this world.
		/// </summary>
		private void TrimExtraneousNodes( XmlNode kParent ) {
			XmlNodeList kList = kParent.SelectNodes( DataLabel.Object );
			foreach ( XmlNode tempnode in kList ) {
				string name = XmlHelper.GetTextValue( tempnode, DataLabel.Name );
				if ( name != null ) {
					if ( GetObject( name ) == null ) {
						kParent.RemoveChild( tempnode );
					}
				} else {
					kParent.RemoveChild( tempnode );
				}
			}
		}

		/// <summary>
		/// Each Object element becomes an object that is unserialized, added and queued for
		/// FixupRefs; an unknown type logs a warning and the element is skipped.
		/// </summary>
		public void Unserialize( XmlNode kParent, ObjectDepot depot ) {

			XmlNodeList kList = kParent.SelectNodes( DataLabel.Object );
			foreach ( XmlNode node in kList ) {
				try {
					GameObject go = GameObject.CreateObjectFromXML( this, node );
					go.Unserialize( node, depot );
					AddObject( go );
					m_ObjectFixupList.Add( go );
				} catch ( ObjectCreationException oce ) {
					App.ErrorLog.Add( new Error( "Object " + oce.ObjectName + " has been removed from the mission because it's type '" + oce.BadTypeName + "' is unrecognized (is it in Types.xml?)", Error.SeverityType.D_Warning ) );
				}
			}
		}

		/// <summary>
		/// Runs FixupObject on every object read by Unserialize since the last call, then empties
		/// the list.
		/// </summary>
		public void FixupRefs( SLEDDoc doc, ObjectDepot depot ) {
			foreach ( GameObject tempobject in m_ObjectFixupList ) {
				tempobject.FixupObject( doc, depot );
			}
			m_ObjectFixupList.Clear();
		}

		public override void Cleanup()
		{
			// External objects are removed before the base world cleans up.
			UnloadEnvironmentFile();
            base.Cleanup();
		}
        
		public void UnloadEnvironmentFile() {
            RemoveExternalObjects();
		}

		
		/// <summary>
		/// An existing file is loaded so the elements this method does not write are kept; the
		/// handled list names the elements it owns, including ones it never writes, and is passed
		/// to RearrangeChildren. Unlike Serialize, the object list is rebuilt from all objects,
		/// external ones included. The terrain is saved whether or not the file was rewritten.
		/// </summary>
		public void SerializeEnvironmentFile( string sFilename ) {

			// A read-only file is not rewritten, but the terrain is still saved afterwards. A new
			// file starts from an empty environment.
			if ( !File.Exists( sFilename ) || ( File.GetAttributes( sFilename ) & FileAttributes.ReadOnly ) == 0 ) {
				XmlDocument doc = new XmlDocument();
				if ( File.Exists( sFilename )) {
					doc.Load( sFilename );
				} else {
					doc.AppendChild( doc.CreateElement( "Environment" ) );
				}

				StringCollection handled = new StringCollection();

				// terrain filename
				XmlHelper.SafeReplaceValue( doc.DocumentElement, DataLabel.TerrainFilename, TerrainPath );
				handled.Add( DataLabel.TerrainFilename );
				handled.Add( "TerrainFullPath" );

				// terrain effects
				XmlElement te = XmlHelper.SafeCreateElement( doc.DocumentElement, DataLabel.TerrainEffects );
				Terrain.SerializeTerrainEffectValues( te );
				handled.Add( DataLabel.TerrainEffects );
				handled.Add( DataLabel.HabitatFilename );
				handled.Add( DataLabel.VegetationFilename );

				// sea level
				XmlHelper.SafeReplaceValue( doc.DocumentElement, DataLabel.SeaLevel, SeaLevel );
				handled.Add( DataLabel.SeaLevel );

				// fog
				handled.Add( "FarPlane" );
				handled.Add( "NearFogPlane" );
				handled.Add( "FarFogPlane" );
				handled.Add( "FogColor" );

				// sun											  
				XmlElement suncolor = XmlHelper.SafeCreateElement( doc.DocumentElement, "Sun" );
				Terrain.SerializeLightingValues( suncolor );
				handled.Add( DataLabel.Sun );
				handled.Add( "Snow" );
				handled.Add( "Night" );

				XmlHelper.SafeReplaceValue( doc.DocumentElement, DataLabel.CloudLayerStart, CloudLayerStart );
				handled.Add( DataLabel.CloudLayerStart );

				XmlHelper.SafeReplaceValue( doc.DocumentElement, DataLabel.CloudLayerEnd, CloudLayerEnd );
				handled.Add( DataLabel.CloudLayerEnd );

				XmlHelper.SafeReplaceValue( doc.DocumentElement, DataLabel.CloudThickness, CloudThickness );
				handled.Add( DataLabel.CloudThickness );


				// derrived automatically.
				handled.Add( "NumObjects" );
				handled.Add( "NumSkydomes" );
				handled.Add( "NumMovableBuildings" );
				handled.Add( "RainEffect" );
				handled.Add( "LensFlare" );


				// objects
				XmlNode objectlist = doc.DocumentElement.SelectSingleNode( DataLabel.Objects );
				// The old object list is dropped and rebuilt, so objects deleted from the world do
				// not linger in the file.
				if ( objectlist != null ) {
					doc.DocumentElement.RemoveChild( objectlist );
				}
				XmlNode klist = XmlHelper.SafeCreateElement( doc.DocumentElement, DataLabel.Objects );

				foreach ( GameObject go in m_ObjectHashtable.Values ) {
					XmlNode objnode = XmlHelper.SafeCreateElement( klist, DataLabel.Object + "[" + DataLabel.Name + "=" + XmlHelper.XPathLiteral( go.Name ) + "]" );
					go.Serialize( objnode );
				}
				handled.Add( DataLabel.Objects );

				XmlHelper.RearrangeChildren( doc.DocumentElement, handled );

				doc.Save( sFilename );
			}

			EnvironmentToolbox.Instance.PrepareForSave();
			TheGameClient.SaveTerrain(this, TerrainFilename, TerrainTDFilename);
		}

		public void UnserializeEnvironmentFile( string sFilename, ObjectDepot depot ) {

			// Reads the terrain path, terrain effects and lighting, converts the terrain's sun and
			// sky colours into the world's colours, then the sea level and cloud values.
			XmlDocument doc = new XmlDocument();
			doc.Load( sFilename );
			TerrainPath = XmlHelper.GetTextValue( doc.DocumentElement, DataLabel.TerrainFilename, string.Empty );

			XmlNode te = doc.DocumentElement.SelectSingleNode( DataLabel.TerrainEffects );
			if ( te != null ) {
				Terrain.UnserializeTerrainEffectValues( te );
			}

			XmlNode suncolor = doc.DocumentElement.SelectSingleNode( DataLabel.Sun );
			Terrain.UnserializeLightingValues( suncolor );
			SunColor = (ColorSingle) (Color) Terrain.SunColor;
			// Scales byte channels into the 0 to 1 range: 255 times 0.003921569 gives about 1.0
			// and 128 gives about 0.502.
			SunColor *= 0.003921569f;

			AmbientColor = (ColorSingle) (Color) Terrain.SkyColor;
			AmbientColor *= 0.003921569f;



			SeaLevel = XmlHelper.GetFloatValue( doc.DocumentElement, DataLabel.SeaLevel );

			try {
				// End is set before start: the start setter only takes a value below the end.
				CloudLayerEnd = XmlHelper.GetFloatValue( doc.DocumentElement, DataLabel.CloudLayerEnd );
				CloudLayerStart = XmlHelper.GetFloatValue( doc.DocumentElement, DataLabel.CloudLayerStart );
				CloudThickness = XmlHelper.GetFloatValue( doc.DocumentElement, DataLabel.CloudThickness );
			} catch ( ElementNotFoundException ) {
				CloudLayerEnd = 1500.0f;
				CloudLayerStart = 500.0f;
				CloudThickness = 0.25f;
			}

		}

		/// <summary>
		/// Loads only the objects from the environment file. They are marked External unless the
		/// current document is itself an environment file, so they stay out of the mission and are
		/// removed when the environment is unloaded; Document must already be set. Unknown types
		/// log a warning, and these objects are not queued for FixupRefs.
		/// </summary>
		public void UnserializeEnvironmentObjects( string sFilename, ObjectDepot depot ) {

			XmlDocument doc = new XmlDocument();
			doc.Load( sFilename );

			// objects
			XmlNode objectlist = doc.DocumentElement.SelectSingleNode( DataLabel.Objects );
			if ( objectlist != null ) {
				XmlNodeList kList = objectlist.SelectNodes( DataLabel.Object );
				foreach ( XmlNode node in kList ) {
					try {
						GameObject go = GameObject.CreateObjectFromXML( this, node );
						go.Unserialize( node, depot );
						go.External = !Document.IsEnvironmentFile;
						AddObject( go );
					} catch ( ObjectCreationException oce ) {
						App.ErrorLog.Add( new Error( "Object " + oce.ObjectName + " from the environment file '" + m_kEnvironmentFilename + "'has an unknown type '" + oce.BadTypeName + "'.  The mission may not load properly in the game.", Error.SeverityType.D_Warning ) );
					}
				}
			}
		}
	}
}
