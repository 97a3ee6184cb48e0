using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Design; 

using Belief.Math3D;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

using GartaRa.Tools.SLED;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Tools.SLED.Tesla.TextureSets;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// A common base class for an object intended to inhabit a GameWorld.  By default it wraps a trait set and a
	/// set of Cartesian coordinates, but can be overridden to add additional modeling data.
	/// </summary>
	public class GameObject : SLEDPropertyHolder, ITraitHolder, INameable
	{
		private int m_kID = 0;
		/// <summary>
		/// A unique ID assigned to this object.
		/// </summary>
		public int ID
		{
			get { return m_kID; }
			set { m_kID = value; }
		}

		private string m_sParentName = null;
		[EditPropertyAttribute( Hidden=true )]
		public string ParentName
		{
			get
			{
				return m_sParentName;
			}

			set
			{
				m_sParentName = value;
			}
		}


		////////////////////////////////////////////
		//
		// The data I don't use
		//
		////////////////////////////////////////////
		private float m_fRadius = -1;

		[EditPropertyAttribute(RemoteName="Radius", ReadOnly=true)]
		public float Radius
		{
			get
			{
				return m_fRadius;
			}

			set
			{
				m_fRadius = value;
				// RadiusSquared is only recomputed here, so assigning m_fRadius directly leaves it
				// stale. A radius of 3 stores 9.
				m_fRadiusSquared = m_fRadius * m_fRadius;
			}
		}

		private float m_fRadiusSquared;
		public float RadiusSquared
		{
			get
			{
				return m_fRadiusSquared;
			}
		}
		
		int m_iLastHPIdx  = 0;
		[EditPropertyAttribute( RemoteName="LastHPIdx", Hidden=true )]
		public int LastHPIdx
		{
			get
			{
				return m_iLastHPIdx;
			}

			set
			{
				m_iLastHPIdx = value;
			}
		}
		
		Vector3D m_HPTranslate;
		[EditPropertyAttribute( RemoteName="HPTranslate", ReadOnly=true, Hidden=true )]
		public  Vector3D HPTranslate
		{
			get
			{
				return m_HPTranslate;
			}

			set
			{
				m_HPTranslate = value;
			}
		}

		Matrix m_HPRotation;
		[EditPropertyAttribute( RemoteName="HPRotation", ReadOnly=true, Hidden=true )]
		public Matrix HPRotation
		{
			get
			{
				return m_HPRotation;
			}

			set
			{
				m_HPRotation = value;
			}
		}
		
		float m_fLODDistance0;
		[EditPropertyAttribute( RemoteName="LODDistance0", ReadOnly=true, Hidden=true )]
		public float LODDistance0
		{
			get
			{
				return m_fLODDistance0;
			}

			set
			{
				m_fLODDistance0 = value;
			}
		}
		
		float m_fLODDistance1;
		[EditPropertyAttribute( RemoteName="LODDistance1", ReadOnly=true, Hidden=true )]
		public float LODDistance1 
		{
			get
			{
				return m_fLODDistance1;
			}

			set
			{
				m_fLODDistance1 = value;
			}
		}
	
		float m_fLODDistance2;
		[EditPropertyAttribute( RemoteName="LODDistance2", ReadOnly=true, Hidden=true )]
		public  float  LODDistance2
		{
			get
			{
				return m_fLODDistance2;
			}

			set
			{
				m_fLODDistance2 = value;
			}
		}
		
		float m_fLODDistance3;
		[EditPropertyAttribute( RemoteName="LODDistance3", ReadOnly=true, Hidden=true )]
		public  float 	LODDistance3
		{
			get
			{
				return m_fLODDistance3;
			}

			set
			{
				m_fLODDistance3 = value;
			}
		}
		
		float m_fLODDistance4;
		[EditPropertyAttribute( RemoteName="LODDistance4", ReadOnly=true, Hidden=true )]
		public float 	LODDistance4
		{
			get
			{
				return m_fLODDistance4;
			}

			set
			{
				m_fLODDistance4 = value;
			}
		}

		string m_sModelFileName = String.Empty;
		[EditPropertyAttribute( RemoteName="ModelFileName", ReadOnly=true, Hidden=true )]
		public string ModelFileName
		{
			get
			{
				return m_sModelFileName;
			}

			set
			{
				m_sModelFileName = value;
			}
		}
		
		bool m_bImportant = false;
		[EditPropertyAttribute]
		public bool Important
		{
			get
			{
				return m_bImportant;
			}

			set
			{
				m_bImportant = value;
			}
		}

		bool m_bPlayerObject = false;
		/// <summary>
		/// This should be an option on the context menu.
		/// </summary>
		public bool PlayerObject
		{
			get
			{
				return m_bPlayerObject;
			}

			set
			{
				m_bPlayerObject = value;
			}
		}

		////////////////////////////////////////////
		//
		// The important data
		//
		////////////////////////////////////////////
		public event NameChangeEventHandler NameChanged;
		string m_sName;
		/// <summary>
		/// My name.  This is the one editable from the UI and actually sets the unique name.
		/// </summary>
		[EditPropertyAttribute( DisplayName="Name", RemoteName="Name")]
		public string UserName
		{
			get
			{
				return m_sName;
			}

			set
			{
				// Comparing against Name skips the rename entirely when the value is unchanged, so
				// NameChanged is not raised for a no-op edit.
				if ( !this.Name.Equals( value ) )
				{
					if (MainForm.ActiveSLEDDoc != null )
					{
						// GetUniqueName may return a different string than the one typed, so
						// UserName can end up unlike the value assigned.
						Name = MainForm.ActiveSLEDDoc.GetUniqueName( value ); // this will call setName.
					}
					else
					{
						Name = value;
					}
				}
			}
		}

		/// <summary>
		/// The unique name of the object
		/// </summary>
		public string Name
		{
			get
			{
				return m_sName;
			}

			set
			{
				// A locked or external object keeps its old name silently, and no NameChanged
				// event is raised.
				if ( !Locked )
				{
					string sOldName = this.m_sName;
					this.m_sName = value;

					// Handlers receive the previous name so that lookups keyed by name can be
					// moved to the new one.
					if ( NameChanged != null )
					{
						NameChanged(this, new NameChangeEventArgs(this, sOldName));
					}
				}
			}
		}

		/// <summary>
		/// Return INameable.Name.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// This defines all properties for the object.
		/// </summary>
		ObjectType m_Type = null;
		public ObjectType Type
		{
			get
			{
				return m_Type;
			}

			set
			{
				m_Type = value;
			}
		}

		[EditPropertyAttribute( RemoteName="Type" )]
		public string TypeName
		{
			get
			{
				return this.Type.Name;
			}

			set
			{
				ObjectType kType = App.GameSchema.GetObjectTypeByName(value);
				if (kType != null)
				{
					this.Type = kType;
					this.Update();
				}
			}
		}

		ITraitHolder m_Parent = null;
		[EditPropertyAttribute(EditorArgs=new object[] {"IsObject"} )]
		[DefaultValueAttribute(null)]
		public ITraitHolder Parent
		{
			get
			{
				return m_Parent;
			}

			set
			{
				// An object cannot become its own parent. A deeper cycle through another object is
				// not checked here.
				if( value != null && value.Equals( this ) )
					return;

				// A player object keeps whatever parent it has, including none, and assignments
				// are ignored.
				if( PlayerObject )
					return;

				// The old parent drops this object before the new one adds it, so an object is
				// listed as a child of at most one parent set through this property.
				if ( m_Parent != null && m_Parent is GameObject )
				{
					GameObject kParent = m_Parent as GameObject;
					kParent.Children.Remove( this );
				}

				m_Parent = value;

				if ( m_Parent != null && m_Parent is GameObject )
				{
					GameObject kParent = m_Parent as GameObject;
					kParent.Children.Add( this );
				}

			}
		}

		int m_iTeam = 1;
		[EditPropertyAttribute]
		[DefaultValueAttribute(1)]
		public int Team
		{
			get
			{
				return m_iTeam;
			}
			set
			{
				m_iTeam = value;
				// Team is clamped to the range 1 to 4. For example, 0 becomes 1 and 7 becomes 4.
				if( m_iTeam < 1 )
				{
					m_iTeam = 1;
				}

				if( m_iTeam > 4 )
				{
					m_iTeam = 4;
				}
			}
		}

		string m_sTextureSet = "";
		[EditPropertyAttribute( Editor=typeof(TextureSetEditor), Hidden=true )]
		[DefaultValueAttribute("")]
		public string TextureSet
		{
			get
			{
				return m_sTextureSet;
			}

			set
			{
				m_sTextureSet = value;
			}
		}

		/// <summary>
		/// Implemented from ITraitHolder.  Specifies all of an object's traits; derived from its defintion.
		/// </summary>
		/// <returns></returns>
		public IEnumerable GetTraits()
		{
			// The schema's trait list is cloned so that adding IsObject does not alter the type
			// shared by every object of that type.
			ArrayList kTraits = (ArrayList) m_Type.Traits.Clone();
			// Objects are a neat abstraction to create constraints on placement
			kTraits.Add( "IsObject" );
			return kTraits;
		}

		/// <summary>
		/// Implemented from ITraitHolder.  Return true if a classification string is defined for this object.
		/// </summary>
		public bool HasTrait( string TraitName )
		{
			// IsObject is answered here because it is never stored in the type's traits.
			if( TraitName == "IsObject" )
			{
				return true;
			}

			return m_Type.Traits.Contains( TraitName );
		}

		Transform m_Transform;
		/// <summary>
		/// A Transform containing Position and Orientation.
		/// </summary>
		public Transform Transform
		{
			get	{ return m_Transform; }
		}

		[EditPropertyAttribute( RemoteName="Rotation", Hidden=true )]
		public Matrix Rotation
		{
			get
			{
				return m_Transform.Rotation;
			}

			set
			{
				if( !this.Locked )
				{
					m_Transform.Rotation = value;
				}
			}
		}

		[EditPropertyAttribute( RemoteName="Position", Hidden=true )]
		public Vector3D Position
		{
			get
			{
				return m_Transform.Position;
			}

			set
			{
				if( !this.Locked )
				{
					// The offset is taken before the position is overwritten. Moving from (10,0,5)
					// to (12,0,5) gives a delta of (2,0,0), and each child is shifted by the same
					// amount.
					Vector3D delta = new Vector3D( value );
					delta.Subtract( m_Transform.Position );

					m_Transform.Position = value;

					// we need to move our children too
					foreach( GameObject kChild in Children )
					{
						Vector3D newPos = new Vector3D( kChild.Position );
						newPos.Add( delta );
						// Each child goes through this same setter, so grandchildren move too. A
						// locked child stays put while its unlocked descendants still shift.
						kChild.Position = newPos;
					}
					MainForm.RefreshPropertyEditor();
				}
				
			}
		}

		/// <summary>
		/// During the SnapVertically() call, X and Z coordinates are held constant, and the Y coordinate
		/// is snapped to the ground.
		/// </summary>
		bool m_bSnapToGround = false;
		/// <summary>
		/// When true, the Y coordinate will snap to the ground.
		/// </summary>
		[EditPropertyAttribute(RemoteName="SnapToGround")]
		public bool SnapToGround
		{
			get
			{
				return m_bSnapToGround;
			}

			set
			{
				m_bSnapToGround = value;
			}
		}

		[EditPropertyAttribute]
		public float X
		{
			get
			{
				return m_Transform.Position.x;
			}
			set
			{
				// Writing the transform directly bypasses Locked and does not move children,
				// unlike the Position setter.
				m_Transform.Position.x = value;
				SnapVertically();
				Update();
			}
		}
		[EditPropertyAttribute]
		public float Y
		{
			get
			{				
				// Y is shown relative to sea level. With a sea level of 100, a stored height of
				// 130 reads as 30.
				return m_Transform.Position.y - World.SeaLevel;
			}
			set
			{
				// Values above 50000 are ignored without error, and the stored height stays
				// unchanged.
				if( value <= 50000 ) // heh, this function can get crazy...
				{
					m_Transform.Position.y = value + World.SeaLevel;
					Update();
				}
			}
		}
		[EditPropertyAttribute]
		public float Z
		{
			get
			{
				return m_Transform.Position.z;
			}
			set
			{
				m_Transform.Position.z = value;
				SnapVertically();
				Update();
			}
		}

		GameWorld m_kWorld;
		/// <summary>
		/// The world this object exists in.
		/// </summary>
		public  GameWorld World
		{
			get	{ return m_kWorld; }
		}

		bool m_bHidden = false;
		/// <summary>
		/// Determines if an object is rendered
		/// </summary>
		[EditPropertyAttribute( RemoteName="Hidden", Hidden=true )]
		public virtual bool Hidden
		{
			get
			{
				return m_bHidden;
			}
			set
			{
				m_bHidden = value;

				// A hidden object may not stay selected, so it is dropped from the selection as
				// soon as it is hidden.
				if( this.m_bHidden && this.World.SelectedObjects.Contains( this ) )
				{
					this.World.DeselectObject( this, true );
				}
			}
		}

		bool m_bLocked = false;
		/// <summary>
		/// Determines if an object can be changed/selected/edited
		/// </summary>
		[EditPropertyAttribute]
		public bool Locked
		{
			get
			{
				// External objects always report as locked, whatever m_bLocked holds.
				return m_bLocked || m_bExternal;
			}
			set
			{
				m_bLocked = value;
			}
		}

		bool m_bExternal = false;
		/// <summary>
		/// Determines if an object is part of the external environment and cannot be changed/selected/edited.
		/// </summary>
		[EditPropertyAttribute( DisplayName="Environment", ReadOnly=true )]
		public bool External
		{
			get
			{
				return m_bExternal;
			}

			set
			{
				m_bExternal = value;
			}
		}

		/// <summary>
		/// An identifier for the object in shadow space.  Not guaranteed to be accurate.  Use with
		/// GameShadowDatabase.
		/// </summary>
		string m_sShadowName = null;
		public string ShadowName
		{
			get
			{
				return m_sShadowName;
			}

			set
			{
				m_sShadowName = value;
			}
		}

		ArrayList m_kChildrenObjects = new ArrayList();
		public ArrayList Children
		{
			get
			{
				return m_kChildrenObjects;
			}
		}


		public GameObject(GameWorld kWorld)
		{
			m_kWorld = kWorld;
			this.Type = null;
			this.Name = "";
			this.ID = -1;
			m_Transform = new Transform();
			m_fRadius = -1;
			m_bHidden = false;
			m_bLocked = false;
			m_bExternal = false;
			m_bSnapToGround = false;
		}

		/// <summary>
		/// Called via derived object when one of the attributes is updated.
		/// </summary>
		public virtual void SnapVertically()
		{
			// Only root objects snap; children keep their offset from the parent instead.
			if( Parent == null )
			{
				if( HasTrait("IsLockedToGround") || m_bSnapToGround )
				{
					Vector3D kPosition = Position;
					World.GetGroundHeight( ref kPosition );
					// Assigning through Position means a snap also moves children and is skipped
					// when the object is locked.
					Position = kPosition;
				}

				if( HasTrait("IsLockedToSea") )
				{
					Vector3D kPosition = new Vector3D( Position );
					kPosition.y = World.SeaLevel;
					Position = kPosition;
				}
			}
		} 

		/// <summary>
		/// Called via a derived object when an explicit translation is requested.
		/// </summary>
		public virtual void Update()
		{
			World.UpdateObject( this );
		}

		/// <summary>
		/// Rotates a game object relative to their current orientation (as a delta)
		/// </summary>
		/// <param name="kAxis"></param>
		/// <param name="fAngle"></param>
		public void Rotate( float fAngle, Vector3D kAxis )
		{
			if( !Locked )
			{
				Quaternion q = Quaternion.CreateQuaternion();
				q.FromAngleAxis(fAngle, kAxis);
				Matrix rotMat = q.ToRotationMatrix();
				// The delta is multiplied onto the current rotation, so repeated calls accumulate.
				m_Transform.Rotation.Multiply( rotMat );
			}
		} //Rotate()

		public void RotateAroundPoint( float angle, Vector3D axis, Vector3D point )
		{
			if( !Locked )
			{
				// The position is moved into the pivot's frame, rotated, then moved back.
				// Orientation is left unchanged.
				m_Transform.Position = m_Transform.Position - point;
				Quaternion q = Quaternion.CreateQuaternion();
				q.FromAngleAxis(angle, axis);
				Matrix rotMat = q.ToRotationMatrix();
				m_Transform.Position.Multiply( rotMat );
				m_Transform.Position = m_Transform.Position + point;
			}
		}

		////////////////////////////////////////////////
		//
		// Serialization functions
		//
		////////////////////////////////////////////////
		protected virtual StringCollection GetNodeOrder()
		{
			StringCollection kOrder = new StringCollection();
			kOrder.Add( DataLabel.Name );
			kOrder.Add( DataLabel.Type );
			kOrder.Add( DataLabel.ParentObject );
			kOrder.Add( DataLabel.Transform );
			kOrder.Add( DataLabel.Team );
			kOrder.Add( DataLabel.Important );
			kOrder.Add( DataLabel.TextureSet );
			kOrder.Add( DataLabel.CustomProperties );
			kOrder.Add( DataLabel.ShadowName );
			return kOrder;
		}

		/// <summary>
		/// Serialize this object into XML form.  This function creates the prototypical base of a SLD file.  Override
		/// Serialize() and GetNodeOrder() to extend.
		/// </summary>
		public virtual void Serialize( XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, Name );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Type, Type.Name );
			if( this.Parent != null )
			{
				XmlHelper.SafeReplaceValue( kParent, DataLabel.ParentObject, this.Parent.Name );
			}
			else
			{
				XmlHelper.SafeReplaceValue( kParent, DataLabel.ParentObject, "" );
			}

			// SafeCreateElement is used so an existing Transform node is reused on resave rather
			// than duplicated.
			m_Transform.Serialize( XmlHelper.SafeCreateElement( kParent, DataLabel.Transform ) );

			XmlHelper.SafeReplaceValue( kParent, DataLabel.SnapToGround, SnapToGround );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Team, Team );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Important, Important );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.TextureSet, TextureSet );

			SerializeCustomProperties( XmlHelper.SafeCreateElement( kParent, DataLabel.CustomProperties ) );

			// ShadowName may be null here, in which case the stored value reflects whatever
			// SafeReplaceValue does with null.
			XmlHelper.SafeReplaceValue( kParent, "ShadowName", ShadowName );

			// Nodes are reordered at the end so the file layout does not depend on the order the
			// values were written above.
			StringCollection kOrder = GetNodeOrder();
			XmlHelper.RearrangeChildren( kParent, kOrder );
		}

		/// <summary>
		/// Creates an empty object of the class matching the type named in the XML node.  Call
		/// Unserialize() on it to fill it in.
		/// </summary>
		public static GameObject CreateObjectFromXML( GameWorld world, XmlNode kParent )
		{
			string sName = XmlHelper.GetTextValue( kParent, DataLabel.Name );
			string sTypeName = XmlHelper.GetTextValue( kParent, DataLabel.Type );

			ObjectType kType = App.GameSchema.GetObjectTypeByName( sTypeName );
			if( kType == null )
			{
				// An unknown type name stops the load for this object, with its name and type in
				// the exception.
				throw new ObjectCreationException( sName, sTypeName );
			}

			GameObject kTempObject = null;
			
			// IsWaypoint is checked before IsTrain, so a type with both traits becomes a waypoint
			// link object.
			if(kType.Traits.Contains("IsWaypoint"))
			{
				kTempObject = new LinkableGameObject(world, "IsWaypoint");
			}
			else if(kType.Traits.Contains("IsTrain"))
			{
				kTempObject = new LinkableGameObject(world, "IsTrain");
			}
			else
			{
				kTempObject = new GameObject(world);
			}
			// Only the class is chosen here; name, type and transform are still unset until
			// Unserialize runs.
			return kTempObject;
		}

		public virtual void Unserialize( XmlNode kParent, ObjectDepot depot )
		{
			// The parent name is stashed in the depot instead of resolved now, because the parent
			// may not have been loaded yet.
			ObjectDepot objectDepot = depot.PushWrite();

			string sName = XmlHelper.GetTextValue( kParent, DataLabel.Name );
			string sTypeName = XmlHelper.GetTextValue( kParent, DataLabel.Type );

			if( sName == null || sTypeName == null )
			{
				throw new XmlException( "Error reading save file.", new Exception() );
			}

			Name = sName;

			Type = App.GameSchema.GetObjectTypeByName( sTypeName );
			if( Type == null )
			{
				// A type missing from the schema leaves the object half loaded, with a name but no
				// transform or other values read.
				return;
			}

			objectDepot[DataLabel.ParentObject] = XmlHelper.GetTextValue( kParent, DataLabel.ParentObject, "" );

			XmlNode transform = kParent.SelectSingleNode( DataLabel.Transform );
			if( transform == null )
			{
				throw new XmlException( "Error reading save file.", new Exception() );
			}
			m_Transform.Unserialize( transform );

			SnapToGround = XmlHelper.GetBoolValue( kParent, DataLabel.SnapToGround, false );
			// Team goes through its setter, so an out-of-range value in the file is clamped to 1
			// to 4.
			Team = XmlHelper.GetIntValue( kParent, DataLabel.Team, 1 );
			Important = XmlHelper.GetBoolValue( kParent, DataLabel.Important, false );
			// If the node is absent, the current texture set is kept as the default.
			TextureSet = XmlHelper.GetTextValue( kParent, DataLabel.TextureSet, TextureSet );

			try
			{
				XmlNode node = XmlHelper.SafeSelectElement( kParent, DataLabel.CustomProperties );
				UnserializeCustomProperties( node );
			}
			catch( ElementNotFoundException )
			{
				// no custom properties; we don't care
			}

			//Now deal with objects that were selected by the shadow to have a shadow name
			ShadowName = XmlHelper.GetTextValue( kParent, "ShadowName", null);
		}

		/// <summary>
		/// This function is guaranteed to be called after all objects are around, resolving the linkages.
		/// </summary>
		public virtual void FixupObject( SLEDDoc doc, ObjectDepot depot )
		{
			ObjectDepot objectDepot = depot.PushRead();

			string s = (string)objectDepot[DataLabel.ParentObject];
			// An empty name means the object was saved without a parent, so Parent stays null.
			if ( s != null && s != "" )
			{
				// If no holder has this name, Parent is set to null, as the code in the Parent
				// setter accepts.
				Parent = doc.GetTraitHolderByName( s );
			}

		}
	}
}
