using System.Drawing;
using Belief.Math3D;
using GartaRa.Tools.SLED.Tesla;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// A camera class implementation for SLED.
	/// </summary>
	public class SLEDCamera : TeslaCamera
	{
		#region Instance Fields

		// The parent world of the camera
		private GameWorld m_kWorld;

		// A hashtable that maps game objects to their screen coordinates
		private System.Collections.Hashtable m_kObjectToScreenPointMap = 
			new System.Collections.Hashtable();

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the SLEDCamera class.
		/// </summary>
		/// <param name="world">The parent world of the camera.</param>
		public SLEDCamera(GameWorld world) : base(world)
		{
			// Initialize the world
			m_kWorld = world;

			// Call the object event handler when an object is being removed from the world
			m_kWorld.RemovingObject += new ObjectEventHandler(RemoveObjectHandler);
		}

		/// <summary>
		/// Initializes a new instance of the SLEDCamera class based on another SLEDCamera.
		/// </summary>
		/// <param name="copy">An existing SLEDCamera instance.</param>
		public SLEDCamera(SLEDCamera copy) : base(copy)
		{
			// This copy does not subscribe to the world's RemovingObject event, so removed objects
			// are not dropped from its cache.
			m_kWorld = copy.World;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the parent world of the camera.
		/// </summary>
		public GameWorld World
		{
			get
			{
				return m_kWorld;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the point in this camera where an object is located.
		/// </summary>
		/// <param name="kObj">The GameObject whose position on the screen is being determined.</param>
		/// <param name="bForceCheck">A boolean value indicating whether the object's position should be checked.</param>
		/// <returns>A point representing the position of the object.</returns>
		public Point GetObjectScreenPoint(GameObject kObj, bool bForceCheck)
		{
			Point kPoint;
		

			// Screen points are cached per object; the cache is cleared whenever the camera's
			// world-to-screen mapping changes.
			object isVisibleObject = m_kObjectToScreenPointMap[kObj];
			
			// bForceCheck recomputes and overwrites a cached point, for an object that moved while
			// the camera did not.
			if (bForceCheck || isVisibleObject == null)
			{
				// Remove before Add because Hashtable.Add throws on a key already present.
				m_kObjectToScreenPointMap.Remove(kObj);
				kPoint = WorldToScreenPoint(kObj.Position);
				m_kObjectToScreenPointMap.Add(kObj, kPoint);
			}
			else
			{
				kPoint = (Point)(isVisibleObject);
			}

			return kPoint;
		}

		/// <summary>
		/// Picks the game object that resides at a location within this camera's visible frustum.
		/// </summary>
		/// <param name="x">The x-value of the point in screen coordinates.</param>
		/// <param name="y">The y-value of the point in screen coordinates.</param>
		/// <returns>A GameObject of the object that was picked.</returns>
		public GameObject Pick(int x, int y)
		{
			return ((TeslaClientSLED)TheClient).PickObject(this, x, y);
		}

		/// <summary>
		/// Clears the cached screen locations of all objects.
		/// </summary>
		public void RefreshObjectScreenPoints()
		{
			m_kObjectToScreenPointMap.Clear();
		}

		/// <summary>
		/// Called when the camera's screen is refreshed.
		/// </summary>
		protected override void OnRefreshWorldToScreen()
		{
			RefreshObjectScreenPoints();
		}

		/// <summary>
		/// Handles the RemovingObject event of the parent world.
		/// </summary>
		/// <param name="source">The source of the event.</param>
		/// <param name="e">An ObjectEventArgs indicating the object that is being removed.</param>
		public void RemoveObjectHandler(object source, ObjectEventArgs e)
		{
			// Drops removed objects from the cache so they are not kept alive by it.
			foreach(GameObject objectToRemove in e.m_kObjects)
			{
				m_kObjectToScreenPointMap.Remove(objectToRemove);
			}
		}

		/// <summary>
		/// Casts the screen ray only while the camera is above the ground under it; otherwise
		/// result is zero and false is returned.
		/// </summary>
		public bool GetGroundPoint(int x, int y, out Vector3D result)
		{
			Vector3D iniPos, dir;
			
			GetCameraRay(x, y, out iniPos, out dir);

			Vector3D pos = this.Position;

			this.World.GetGroundHeight(ref pos);

			if (pos.y < this.Position.y)
				return this.World.GetGroundPoint(iniPos, dir, out result);
			result = Vector3D.Zero;

			return false;
		}

		/// <summary>
		/// The same ground point as the overload above, reduced to its x and z.
		/// </summary>
		public bool GetGroundPoint(int x, int y, out Vector2D result)
		{
			Vector3D v;
			bool bHit = GetGroundPoint(x, y, out v);
			result = new Vector2D(v.x, v.z);
			return bHit;
		}
		#endregion
	}
}
