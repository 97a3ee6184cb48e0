/*
 * Drives a separate server process over a TCP socket: each public operation builds a TeslaRequest,
 * writes its arguments in a fixed binary layout and sends it, and most commands then block in
 * RecieveAck for a header-plus-payload reply. Local IPropertyHolder objects are paired with
 * server-side integer IDs through two hashtables, and an object with no entry counts as ID -1.
 * Property values travel as remote-name/value pairs whose set follows the property lists fetched
 * by UpdatePropertyHolderTypeTable on connect. DisableCommunications is raised while objects are
 * built or added from server data, so CreateRemoteObject or AddToRemoteContainer calls reached
 * during that work return early.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Belief.Math3D;
using GartaRa.Common.Utils;

using GartaRa.Common.Controls;

namespace GartaRa.Common.Controls.ViewPanel
{
	public class TeslaClient
	{
		/// <summary>
		/// Fixed width in bytes of each string field read by ReadString. WriteString uses the same
		/// 128 as a literal, so the two must change together.
		/// </summary>
		private static int MAX_NAME_SIZE = 128;

		/// <summary>
		/// Layout of the reply header. RecieveAck reads its Marshal size first, which is 8 bytes
		/// for two ints with the default sequential layout, and then reads iPayloadSize more bytes.
		/// </summary>
		private struct AckHeader
		{
			public int iCommand;
			public int iPayloadSize;
		}

		Socket m_kConnection;
		IPEndPoint m_kEnd;
		private string m_sBaseDir;
		/// <summary>
		/// Every constructor call overwrites this, so Instance returns the most recently created
		/// client unless it is set explicitly.
		/// </summary>
		private static TeslaClient m_kInstance = null;

		public static TeslaClient Instance
		{
			get
			{
				return m_kInstance;
			}
			set
			{
                m_kInstance = value;
			}
		}

		/// <summary>
		/// While true, CreateRemoteObject, DeleteRemoteObject, UpdateRemoteObject,
		/// QueryRemoteObject, FlushEffects and the container add/remove methods return without
		/// sending anything. Render, the file commands and the other requests ignore it.
		/// </summary>
		public bool DisableCommunications = false;

		public TeslaClient( string sBaseDir )
		{
			m_kInstance = this;
			m_kConnection = new System.Net.Sockets.Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
			m_kEnd = new IPEndPoint( IPAddress.Parse("127.0.0.1"), 1337 );
			m_sBaseDir = sBaseDir;
			
			// The constructor returns only after Connect succeeds and the remote type table has
			// been read.
			this.Connect();
		}

		/// <summary>
		/// If the first attempt fails, the server executable is started from the base directory and
		/// Connect is retried in a loop until the socket reports Connected. The 100 ms sleep runs
		/// only after a successful attempt.
		/// </summary>
		public void Connect()
		{
			try
			{
				m_kConnection.Connect( m_kEnd );
			}
			catch ( SocketException )
			{
				// The base directory is concatenated without a separator, so it must end with one.
				String sEXE = m_sBaseDir + "Tesla_pt.exe";
				String sParam = "-Embedding";
				System.Diagnostics.Process.Start( sEXE, sParam );

				while ( !m_kConnection.Connected )
				{
					try
					{
						m_kConnection.Connect( m_kEnd );
						System.Threading.Thread.Sleep( 100 );
					}
					catch( SocketException )
					{

					}
				}
			}

			// This runs after every successful connect, so the server's property lists are
			// registered before any UpdateRemoteObject call needs them.
			this.UpdatePropertyHolderTypeTable();
		}

		/// <summary>
		/// Sends the camera's remote ID, or -1 if it is unregistered, and the pixel coordinates. It
		/// then reads two Vector3D values from the reply in order: ray start, then direction.
		/// </summary>
		public void GetCameraRay( TeslaCamera kCam, int x, int y, out Vector3D Start, out Vector3D Dir )
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.CAMERARAY);
			kReq.Writer.Write( this.GetIDFromObject(kCam) );
			kReq.Writer.Write(x);
			kReq.Writer.Write(y);
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );
			
			Start = new Vector3D();
			Start.ImportBinary( kResp.Reader );
			Dir = new Vector3D();
			Dir.ImportBinary( kResp.Reader );
		}

		/// <summary>
		/// Blocks until the server replies; the reply payload is ignored.
		/// </summary>
		public void Render( IPropertyHolder kHolder, TeslaCamera kCamera )
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.RENDER);
			kReq.Writer.Write( this.GetIDFromObject( kHolder ) );
			kReq.Writer.Write( this.GetIDFromObject( kCamera ) );
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );
		}

		/// <summary>
		/// No reply is read here. Replies are matched to requests only by order, so any reply the
		/// server sent for this command would be taken by the next RecieveAck.
		/// </summary>
		public void AdvanceTime( float fDeltaTime )
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.ADVANCE_TIME);
			kReq.Writer.Write( fDeltaTime );
			this.SendRequest( kReq );
		}

		public void SetNightTime( bool bMode )
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.SET_NIGHT_TIME);
			kReq.Writer.Write( bMode );
			this.SendRequest( kReq );
		}

		/// <summary>
		/// The key uses the fixed 128-byte field and the value is length-prefixed, so only the
		/// value may be longer than 128 characters. As with AdvanceTime, no reply is awaited.
		/// </summary>
		public void SetString( string key, string value )
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.SET_STRING);
			this.WriteString( kReq.Writer, key );
			this.WriteLongString( kReq.Writer, value );
			this.SendRequest( kReq );
		}

		public void SaveTerrainFile( IPropertyHolder kObj, String sFile )
		{
			SaveTerrainFile( kObj, sFile, false );
		}

		/// <summary>
		/// Payload order is remote ID, file-object flag, then the 128-byte file name. The
		/// two-argument overload sends false for the flag.
		/// </summary>
		public void SaveTerrainFile( IPropertyHolder kObj, String sFile, bool bIsFileObject )
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.SAVE_TERRAIN_FILE);
			kReq.Writer.Write( this.GetIDFromObject( kObj ) );
			kReq.Writer.Write( bIsFileObject );
			this.WriteString(kReq.Writer, sFile );
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );
		}

		public void SavePlantFile( IPropertyHolder kObj, String sFile )
		{
			SavePlantFile( kObj, sFile, false );
		}

		/// <summary>
		/// Same payload layout and blocking reply as SaveTerrainFile, under a different command.
		/// </summary>
		public void SavePlantFile( IPropertyHolder kObj, String sFile, bool bIsFileObject )
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.SAVE_PLANT_FILE);
			kReq.Writer.Write( this.GetIDFromObject( kObj ) );
			kReq.Writer.Write( bIsFileObject );
			this.WriteString(kReq.Writer, sFile );
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );
		}

		public IPropertyHolder LoadTerrainFile( String sFile )
		{
			return this.LoadTerrainFile( sFile, true );
		}

		/// <summary>
		/// The reply carries an object ID and a remote type name, and -1 means nothing was loaded,
		/// so null is returned. Otherwise a local object is built and mapped to that ID, then
		/// filled by a QUERY_OBJECT round trip. Null is also returned if no local object could be
		/// constructed.
		/// </summary>
		public IPropertyHolder LoadTerrainFile( String sFile, bool bSetAsCurrent )
		{
			
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.LOAD_TERRAIN_FILE);
			this.WriteString( kReq.Writer, sFile );
			kReq.Writer.Write( bSetAsCurrent );
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );

			int iObjectID = kResp.Reader.ReadInt32();
			String sTypeName = this.ReadString( kResp.Reader );

			if ( iObjectID != -1 )
			{
				IPropertyHolder kObj = this.CreateObjectFromRemoteType( iObjectID, sTypeName );
				if ( kObj != null )
				{
					this.QueryRemoteObject( kObj );
				}
				return kObj;
			}

			return null;
		}

		public void ExecuteUIFrame( IPropertyHolder p, float fTime )
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.EXECUTE_UI_FRAME);
			kReq.Writer.Write( this.GetIDFromObject( p ) );
			kReq.Writer.Write( fTime );
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );
		}

		/// <summary>
		/// Writes the extra data the server needs for types that depend on other remote objects. A
		/// camera sends its world's ID and its Owner's Handle cast to int; a line sends its group's
		/// world ID and the group's ID; a line group sends its world ID. Any other type writes
		/// nothing, giving an empty block. Parents that are not yet registered are written as -1.
		/// </summary>
		protected virtual void WriteCreationInfoForObject( BinaryWriter kCreationWrite, IPropertyHolder localObject )
		{
			if ( localObject is TeslaCamera )
			{
				kCreationWrite.Write( this.GetIDFromObject(((TeslaCamera)localObject).TeslaWorld) );
				kCreationWrite.Write( (int)((TeslaCamera)localObject).Owner.Handle );
			}
			else if ( localObject is TeslaLine )
			{
				kCreationWrite.Write( this.GetIDFromObject(((TeslaLine)localObject).Parent.World) );
				kCreationWrite.Write( this.GetIDFromObject(((TeslaLine)localObject).Parent) );				
			}
			else if ( localObject is TeslaLineGroup )
			{
				kCreationWrite.Write( this.GetIDFromObject(((TeslaLineGroup)localObject).World) );
			}
		} 

		/// <summary>
		/// Creation info goes into a separate buffer first so its byte length can be sent ahead of
		/// it. The payload is the 128-byte remote type name, that length, then the bytes. An object
		/// that already has an ID, or any object while communications are disabled, is not created
		/// again.
		/// </summary>
		public void CreateRemoteObject( IPropertyHolder localObject )
		{
			if ( this.DisableCommunications == true || this.GetIDFromObject( localObject ) > -1 )
				return;

			MemoryStream kCreationBuffer = new MemoryStream();
			BinaryWriter kCreationWrite = new BinaryWriter( kCreationBuffer );
        
			this.WriteCreationInfoForObject( kCreationWrite, localObject );

			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.CREATE_OBJECT);
			this.WriteString( kReq.Writer, RemoteTypeRegistry.GetRemoteTypeFromType( localObject.GetType() ) );
			// Position equals the bytes written because the stream is only appended to. GetBuffer
			// can return a larger array, so the explicit count keeps the padding out of the
			// request.
			kReq.Writer.Write( (int)kCreationBuffer.Position );
			kReq.Writer.Write( kCreationBuffer.GetBuffer(), 0, (int)kCreationBuffer.Position );			
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );

			int iObjectID = kResp.Reader.ReadInt32();

			this.AddObjectToIDMapping( localObject, iObjectID );
		}

		public String GetRemoteObjectType( int iID )
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.GET_OBJECT_TYPE);
			kReq.Writer.Write( iID );
			this.SendRequest(kReq);

			TeslaResponse kResp;
			this.RecieveAck( out kResp );

			String sTypeName = this.ReadString( kResp.Reader );

			return sTypeName;
		}

		/// <summary>
		/// Only registered objects are deleted, and no reply is read. The local mapping is dropped
		/// right after sending, so later calls treat the object as ID -1.
		/// </summary>
		public void DeleteRemoteObject( IPropertyHolder kTarget )
		{
			if ( this.DisableCommunications == true )
				return;

			if ( this.GetIDFromObject( kTarget ) > -1 )
			{
				TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.DELETE_OBJECT);
				kReq.Writer.Write( this.GetIDFromObject(kTarget) );
				this.SendRequest( kReq );
				
				this.RemoveObjectToIDMapping( kTarget );
			}
		}

		/// <summary>
		/// Only UpdateRemoteObject goes through this hook. CreateRemoteObject and QueryRemoteObject
		/// call RemoteTypeRegistry directly, so an override changes which property list is sent but
		/// not the creation type name.
		/// </summary>
		protected virtual String GetRemoteNameFromType( Type type )
		{
            return RemoteTypeRegistry.GetRemoteTypeFromType(type);
		}

		/// <summary>
		/// Makes two passes over the same property list. The first pass counts the entries that
		/// will be written so the count can precede them, and the second writes the name/value
		/// pairs. The counting condition and the writing condition must stay equivalent, or the
		/// server will read the wrong number of pairs.
		/// </summary>
		public void UpdateRemoteObject( IPropertyHolder kObj )
		{
			if ( this.DisableCommunications == true )
				return;

			int iID = this.GetIDFromObject( kObj );
			if ( iID == -1 )
				return;

			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.UPDATE_OBJECT);

			String sTypeName = GetRemoteNameFromType( kObj.GetType() );

			RemotePropertyList kList = RemotePropertyList.GetRemotePropertyList( sTypeName );

			int iNumProperties = 0;

			foreach ( DictionaryEntry kEntry in kList.PropertyNameToTypeMap )
			{
				RemoteProperty kProp = kObj.PropertySet.FindPropertyByRemoteName( (String)kEntry.Key );

				if ( kProp == null )
				{
					// Every property the server declares for this type must exist locally. A
					// missing one throws before anything is sent.
					throw new ArgumentException( "The passed property holder did not have the '" +  kEntry.Key + "' property that is expected remotely", "kObj" );
				}

				// Example: a null Vector3D without RemoteNull is skipped and not counted. A null
				// String is counted and sent empty. A null property with RemoteNull is counted and
				// sent as -1 by WriteBasicType.
				if ( (kProp.Type == typeof(String))||(kProp.Value != null)||(kProp.RemoteNull) )
					iNumProperties++;
			}

			kReq.Writer.Write( iID );
			kReq.Writer.Write( iNumProperties );

			foreach ( DictionaryEntry kEntry in kList.PropertyNameToTypeMap )
			{
				RemoteProperty kProp = kObj.PropertySet.FindPropertyByRemoteName( (String)kEntry.Key );

				if ( kProp == null )
				{
					throw new ArgumentException( "The passed property holder did not have the '" +  kEntry.Key + "' property that is expected remotely", "kObj" );
				}

                // A null string is sent as an empty 128-byte field rather than the -1 that
                // WriteBasicType writes for null.
                if ( (kProp.Value == null) && ( kProp.Type == typeof(String) ) )
                {
                    this.WriteString( kReq.Writer, kProp.RemoteName );
                    this.WriteString( kReq.Writer, String.Empty );
                }
                else if ( (kProp.Value != null) || (kProp.RemoteNull) )
				{
					this.WriteString( kReq.Writer, kProp.RemoteName );
					this.WriteBasicType( kReq.Writer, kProp.Value );
				}
			}

			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );
		}

		/// <summary>
		/// Reply layout: for containers, a child count and child IDs come first; then a property
		/// count and name/value pairs follow. SuspendUpdate stays true while the values are applied
		/// and is cleared after OnObjectQueried.
		/// </summary>
		public void QueryRemoteObject( IPropertyHolder kTarget )
		{
			if ( this.DisableCommunications == true )
				return;

			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.QUERY_OBJECT);
			kReq.Writer.Write( this.GetIDFromObject( kTarget ) );
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );

			kTarget.SuspendUpdate = true;

			if( kTarget is IPropertyContainer )
			{
				IPropertyContainer C = (IPropertyContainer)kTarget;

				// The whole reply is already buffered in kResp, so recursive queries for unknown
				// children can send their own requests without disturbing this reader. An empty
				// type name makes CreateObjectFromRemoteType ask the server for the child's type.
				int iNumChildren = kResp.Reader.ReadInt32();
				for( int i = 0; i < iNumChildren; ++i )
				{
					int iID = kResp.Reader.ReadInt32();
					IPropertyHolder kObj = this.GetObjectFromID( iID );

					if ( kObj == null )
					{
						kObj = this.CreateObjectFromRemoteType( iID, String.Empty );
						this.QueryRemoteObject( kObj );
					}

					if ( !C.Children.Contains( kObj ) )
					{
						// Communications are off during Add, so an AddToRemoteContainer call
						// reached from it returns early. Communications are switched back on
						// unconditionally afterwards.
						this.DisableCommunications = true;
						C.Add( (IPropertyContained)kObj );
						this.DisableCommunications = false;
					}
				}
			}

			int iNumKeys = kResp.Reader.ReadInt32();

			PropertySet kSet = kTarget.PropertySet;

			for( int i = 0; i < iNumKeys; ++i )
			{
				String sPropName = this.ReadString( kResp.Reader );

				RemoteProperty localProp = kSet.FindPropertyByRemoteName( sPropName );

				if ( localProp != null )
				{
					// The local property type decides how many bytes the value takes. The branches
					// mirror the encodings in WriteBasicType.
					Type t = localProp.Type;
					
					if ( t == typeof(int) )
					{
						int val = kResp.Reader.ReadInt32();
						kSet.SetPropertyByRemoteName( sPropName, val );
					}
					else if ( t == typeof(float) )
					{
						float val = kResp.Reader.ReadSingle();
						kSet.SetPropertyByRemoteName( sPropName, val );
					}
					else if ( t == typeof(bool) )
					{
						bool val = kResp.Reader.ReadBoolean();
						kSet.SetPropertyByRemoteName( sPropName, val );
					}
					else if ( t == typeof(String) )
					{
						String val = this.ReadString( kResp.Reader );
						kSet.SetPropertyByRemoteName( sPropName, val );
					}
					else if ( t == typeof(Matrix) )
					{
						Matrix val = new Matrix();
						val.ImportBinary( kResp.Reader );
						kSet.SetPropertyByRemoteName( sPropName, val );
					}
					else if ( t == typeof(Vector3D) )
					{
						Vector3D val = new Vector3D();
						val.ImportBinary( kResp.Reader );
						kSet.SetPropertyByRemoteName( sPropName, val );
					}
					else if ( t == typeof(Vector2D) )
					{
						Vector2D val = new Vector2D();
						val.ImportBinary( kResp.Reader );
						kSet.SetPropertyByRemoteName( sPropName, val );
					}
					else if ( t == typeof(Color4) )
					{
						Color4 val = new Color4();
						val.ImportBinary( kResp.Reader );
						kSet.SetPropertyByRemoteName( sPropName, val );
					}
					else if ( t == typeof(ColorSingle) )
					{
						ColorSingle val = new ColorSingle();
						val.ImportBinary( kResp.Reader );
						kSet.SetPropertyByRemoteName( sPropName, val );
					}
					else if ( t == null )
					{
						// When the local type is null, a 4-byte value is read and discarded so the
						// reader stays aligned with the next name.
						kResp.Reader.ReadInt32();
					}
					else 
					{
						// Property holder references arrive as remote IDs. -1 becomes null; a
						// known ID reuses the mapped object; an unknown ID creates and queries a
						// local object of the property's remote type.
						if ( t.GetInterface( "GartaRa.Common.Controls.IPropertyHolder" ) != null )
						{
							int iRemoteID = kResp.Reader.ReadInt32();
							IPropertyHolder obj = this.GetObjectFromID( iRemoteID );
							if ( ( iRemoteID != -1 ) && ( obj == null ) )
							{
								obj = this.CreateObjectFromRemoteType( iRemoteID, RemoteTypeRegistry.GetRemoteTypeFromType( t ) );
								if ( obj != null )
								{
									this.QueryRemoteObject( obj );
								}
							}
							kSet.SetPropertyByRemoteName( sPropName, obj );
						}
					}	
				}
			}


			kTarget.OnObjectQueried();

			kTarget.SuspendUpdate = false;
		}

		public void FlushEffects( )
		{
			if ( this.DisableCommunications == true )
				return;

			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.FLUSH_EFFECTS);
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );
		}

		/// <summary>
		/// Reads the server's object table of ID and type-name pairs and creates local objects only
		/// for IDs that are not yet mapped. Querying waits until all of them exist, so references
		/// between them resolve to the new objects instead of creating duplicates.
		/// </summary>
		public void SynchronizeWithGame()
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.REQUEST_OBJECT_TABLE);
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );

			ArrayList kObjects = new ArrayList();
			int iNumObjects = kResp.Reader.ReadInt32();
			for( int i = 0; i < iNumObjects; ++i )
			{
				int iObjId = kResp.Reader.ReadInt32();
				String sName = this.ReadString( kResp.Reader );

				if ( this.GetObjectFromID( iObjId ) == null )
				{
					IPropertyHolder kObj = this.CreateObjectFromRemoteType( iObjId, sName );
					if ( kObj != null )
						kObjects.Add( kObj );
				}
			}

			foreach( IPropertyHolder kObj in kObjects )
			{
				this.QueryRemoteObject( kObj );
			}
		}

		/// <summary>
		/// Resolves a local type from the name, asking the server via GET_OBJECT_TYPE when the name
		/// is unknown or empty, and falls back to GenericPropertyContained. A public static
		/// parameterless CreateRemoteInstance takes priority over a public parameterless
		/// constructor. If neither exists, null is returned and nothing is mapped.
		/// </summary>
		protected IPropertyHolder CreateObjectFromRemoteType( int iID, String sTypeName )
		{
			Type T = RemoteTypeRegistry.GetTypeFromRemoteType( sTypeName );

			if ( T == null )
			{
				String sRemoteTypeName = this.GetRemoteObjectType( iID );
				T = RemoteTypeRegistry.GetTypeFromRemoteType( sRemoteTypeName );
				if ( T == null )
					T = typeof(GenericPropertyContained);
			}

			// Communications are off while constructing, so a constructor that calls
			// CreateRemoteObject does not create a second server object. The server's ID is mapped
			// afterwards.
			this.DisableCommunications = true;

			IPropertyHolder kObj = null;

			System.Reflection.MethodInfo info = T.GetMethod( "CreateRemoteInstance" );

			if (( info != null )&&( info.IsStatic == true )&&( info.GetParameters().GetLength(0) == 0 ))
			{
				kObj = (IPropertyHolder)info.Invoke(null, null);
			}
			else
			{
				Type[] kParams = new Type[0];
				System.Reflection.ConstructorInfo kConstructor = T.GetConstructor( kParams );
				if (kConstructor != null)
				{
					kObj = (IPropertyHolder)kConstructor.Invoke( null );
				}
			}

			this.DisableCommunications = false;

			if ( kObj != null )
			{
				this.AddObjectToIDMapping( kObj, iID );
			}

			return kObj;
		}

		/// <summary>
		/// Both objects must already be registered, otherwise nothing is sent. index is passed
		/// through unchanged.
		/// </summary>
		public void AddToRemoteContainer( IPropertyHolder kContainer, IPropertyHolder kContainee, int index )
		{
			if ( this.DisableCommunications == true )
				return;

			if ( ( this.GetIDFromObject( kContainer ) != -1 )&&( this.GetIDFromObject( kContainee ) != -1 ) )
			{
				TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.ADD_CHILD);
				kReq.Writer.Write( this.GetIDFromObject( kContainer ) );
				kReq.Writer.Write( this.GetIDFromObject( kContainee ) );
				kReq.Writer.Write( index );
				this.SendRequest( kReq );

				TeslaResponse kResp;
				this.RecieveAck( out kResp );
			}
		}

		public void RemoveFromRemoteContainer( IPropertyHolder kContainer, IPropertyHolder kContainee )
		{
			if ( this.DisableCommunications == true )
				return;

			if ( ( this.GetIDFromObject( kContainer ) != -1 )&&( this.GetIDFromObject( kContainee ) != -1 ) )
			{
				TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.REMOVE_CHILD);
				kReq.Writer.Write( this.GetIDFromObject( kContainer ) );
				kReq.Writer.Write( this.GetIDFromObject( kContainee ) );
				this.SendRequest( kReq );

				TeslaResponse kResp;
				this.RecieveAck( out kResp );
			}
		}

		/// <summary>
		/// These are inverse views of one pairing, written together by AddObjectToIDMapping and
		/// cleared together by RemoveObjectToIDMapping.
		/// </summary>
		Hashtable m_kIDToObjectMap = new Hashtable();
		Hashtable m_kObjectToIDMap = new Hashtable();

		public void AddObjectToIDMapping( IPropertyHolder obj, int id )
		{
			m_kIDToObjectMap[id] = obj;
			m_kObjectToIDMap[obj] = id;
		}

		public void RemoveObjectToIDMapping( IPropertyHolder obj )
		{
			// The ID must be looked up before the object entry is removed, otherwise the lookup
			// would return -1.
			m_kIDToObjectMap.Remove( this.GetIDFromObject(obj) );
			m_kObjectToIDMap.Remove( obj );
		}

		protected IPropertyHolder GetObjectFromID( int iID )
		{
			return (IPropertyHolder)m_kIDToObjectMap[iID];
		}

		/// <summary>
		/// Returns -1 for null or for an unregistered object. That value is sent on the wire as "no
		/// object".
		/// </summary>
		protected int GetIDFromObject( IPropertyHolder o )
		{
			if ( o == null )
				return -1;

			Object val = m_kObjectToIDMap[o];
			if ( val == null )
				return -1;

			return (int)val; 
		}

		public bool IsObjectRemote( IPropertyHolder o )
		{
			return ( this.GetIDFromObject( o ) > -1 );
		}

		/// <summary>
		/// Returns the live values collection of the ID map, so it reflects later additions and
		/// removals.
		/// </summary>
		public ICollection Objects
		{
			get
			{
				return m_kIDToObjectMap.Values;
			}
		}

		/// <summary>
		/// Reply: a type count, then for each type its 128-byte name, an int that is read and
		/// ignored, a property count, and pairs of 128-byte property name and property type name.
		/// Each property type name is resolved through RemoteTypeRegistry.
		/// </summary>
		public void UpdatePropertyHolderTypeTable()
		{
			TeslaRequest kReq = new TeslaRequest(TeslaRequest.CommandId.REQUEST_TYPE_TABLE);
			this.SendRequest( kReq );

			TeslaResponse kResp;
			this.RecieveAck( out kResp );

			int iNumPropertyHolderTypes = kResp.Reader.ReadInt32();

			for( int i = 0; i < iNumPropertyHolderTypes; ++i )
			{
				String sTypeName = this.ReadString( kResp.Reader );

				RemotePropertyList kPropList = new RemotePropertyList( sTypeName );

				kResp.Reader.ReadInt32();
						
				int iNumProperties = kResp.Reader.ReadInt32();
				for( int j = 0; j < iNumProperties; ++j )
				{
					String sPropName = this.ReadString( kResp.Reader );
					String sPropType = this.ReadString( kResp.Reader );

					kPropList.AddProperty( sPropName, RemoteTypeRegistry.GetTypeFromRemoteType( sPropType ) );
				}
			}
		}

		/// <summary>
		/// Strings are written as 128-byte fields, null as -1, and property holders as their ID (-1
		/// if unregistered). The math and colour types use their own ExportBinary. Any other type
		/// throws.
		/// </summary>
		protected void WriteBasicType( BinaryWriter kWrite, Object o )
		{
			if ( o is String )
			{
				this.WriteString(kWrite, (String)o);
			}
			else if ( o == null )
			{
				kWrite.Write( -1 );
			}
			else if ( o is IPropertyHolder )
			{
				kWrite.Write( this.GetIDFromObject( (IPropertyHolder)o ) );
			}
			else if ( ( o is int )||( o.GetType().IsEnum ) )
			{
				// Unboxing with (int) succeeds for an enum only if the enum's underlying type is
				// int.
				kWrite.Write( (int)o );
			}
			else if ( o is float )
			{
				kWrite.Write ( (float)o );
			}
			else if ( o is bool )
			{
				kWrite.Write( (bool)o );
			}
			else if ( o is Color4 )
			{
				((Color4)o).ExportBinary( kWrite );
			}
			else if ( o is ColorSingle )
			{
				((ColorSingle)o).ExportBinary( kWrite );
			}
			else if ( o is Vector3D )
			{
				((Vector3D)o).ExportBinary( kWrite );
			}
			else if ( o is Vector2D )
			{
				((Vector2D)o).ExportBinary( kWrite );
			}
			else if ( o is Matrix )
			{
				Matrix mat = (Matrix)o;
				mat.ExportBinary( kWrite );
			}
			else
			{
				throw new Exception("Invalid type");
			}
		}

		/// <summary>
		/// Always consumes exactly 128 bytes and decodes up to the first zero byte. For example,
		/// bytes 'A','B',0 followed by anything give "AB". A field with no zero yields all 128
		/// characters.
		/// </summary>
		protected String ReadString( BinaryReader kRead )
		{
			byte[] data = kRead.ReadBytes( MAX_NAME_SIZE );

			int length = 0;
			foreach ( byte myByte in data )
			{
				if ( myByte == 0 )
					break;
				length++;
			}

			return System.Text.Encoding.ASCII.GetString( data, 0, length );
		}

		/// <summary>
		/// Writes exactly 128 zero-padded bytes. s must be non-null and at most 128 characters,
		/// because GetBytes throws when the text does not fit. A 128-character string has no
		/// terminator, which ReadString handles by taking the whole field.
		/// </summary>
		protected void WriteString( BinaryWriter kWrite, String s )
		{
			byte[] data = new byte[128];

			System.Text.Encoding.ASCII.GetBytes( s, 0, s.Length, data, 0 );

			kWrite.Write( data );
		}

		/// <summary>
		/// Writes an int length prefix followed by the ASCII bytes, with no padding. For ASCII, the
		/// character count equals the byte count.
		/// </summary>
		protected void WriteLongString( BinaryWriter kWrite, String s )
		{
			byte[] data = new byte[s.Length];

			System.Text.Encoding.ASCII.GetBytes( s, 0, s.Length, data, 0 );

			kWrite.Write( s.Length );
			kWrite.Write( data );
		}

		protected void SendRequest( TeslaRequest request )
		{
			byte[] message = request.ConstructMessage();
			m_kConnection.Send( message );
		}

		/// <summary>
		/// Reads the fixed-size header, then loops until iPayloadSize bytes have arrived, since one
		/// Receive may return fewer. A zero payload gives an empty buffer, and iCommand is passed
		/// on unchecked.
		/// </summary>
		protected void RecieveAck( out TeslaResponse kResponse )
		{
			int iSize = Marshal.SizeOf( typeof(AckHeader) );
			byte[] data = new byte[iSize];
			int iReceived = m_kConnection.Receive( data );

			AckHeader kHeader = (AckHeader)TeslaRequest.CopyBufferToStruct( typeof(AckHeader), ref data, 0 );

			int iCommand = kHeader.iCommand;

			byte[] message = new byte[kHeader.iPayloadSize];
			if ( kHeader.iPayloadSize > 0 )
			{
				int iTotalReceived = 0;
				while( iTotalReceived < kHeader.iPayloadSize )
				{
					iTotalReceived += m_kConnection.Receive( message, iTotalReceived, kHeader.iPayloadSize - iTotalReceived, SocketFlags.None );
				}
			}

			kResponse = new TeslaResponse( iCommand, message );
		}

        /// <summary>
        /// The local maps are cleared before the server is told, so every previously mapped object
        /// counts as unregistered from here on.
        /// </summary>
        public void Cleanup()
        {
            this.m_kIDToObjectMap.Clear();
            this.m_kObjectToIDMap.Clear();

            TeslaRequest cRequest = new TeslaRequest(TeslaRequest.CommandId.CLEANUP);
            this.m_kConnection.Send(cRequest.ConstructMessage());

            TeslaResponse kResponse;
            this.RecieveAck(out kResponse);
        }

        /// <summary>
        /// No reply is awaited before the socket is closed.
        /// </summary>
        public void Shutdown()
        {
            TeslaRequest cRequest = new TeslaRequest(TeslaRequest.CommandId.SHUTDOWN);
            this.m_kConnection.Send(cRequest.ConstructMessage());

            this.m_kConnection.Close();
        }
    }
}
