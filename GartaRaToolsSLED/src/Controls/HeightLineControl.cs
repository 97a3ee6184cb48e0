/*
 * Draws a red vertical line for each world object, from height 0 up to the object's position, all
 * in one line group. World add, remove and update events keep an object-to-line map in step, and
 * the group is updated once after each batch.
 */
using System.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;

using Belief.Math3D;

namespace GartaRa.Tools.SLED.Controls
{
	/// summary description for HeightLineControl.
	public class HeightLineControl
	{
		private GameLineGroup				m_kLineGroup;
		private GameWorld					m_kWorld;
		/// <summary>
		/// Adding an object already in the map throws, and Update skips objects that are not in it.
		/// </summary>
		private Hashtable					m_kObjectToLineMap;
        public GameWorld World
        {
            get {return m_kWorld;}
        }

		public HeightLineControl(GameWorld kWorld)
		{
            m_kWorld = kWorld;
			m_kObjectToLineMap = new Hashtable();

			// Create line group to store lines
			m_kLineGroup = World.CreateLineGroup();

			// Add event handlers for objects
            World.AddingObject += new ObjectEventHandler(OnWorldAdd);
            World.RemovingObject += new ObjectEventHandler(OnWorldRemove);
            World.UpdatingObject += new ObjectEventHandler(OnObjectUpdate);
		}

		public void OnWorldAdd(object source, ObjectEventArgs e)
		{
			foreach (GameObject kObj in e.m_kObjects)
            {
                // Created with zero endpoints; Update places it before the group refresh.
                GameLine kLine = m_kLineGroup.AddLine(new Vector3D(0, 0, 0), new Vector3D(0,0,0), new Color4(255, 0, 0, 255), new Color4(255, 0, 0, 255));

				m_kObjectToLineMap.Add(kObj, kLine);

				Update(kObj);
			}

			m_kLineGroup.Update();
		}

		public void OnWorldRemove(object source, ObjectEventArgs e)
		{
			foreach (GameObject kObj in e.m_kObjects) 
			{
                GameLine kLine = (GameLine)m_kObjectToLineMap[kObj];
				m_kLineGroup.DeleteLine(kLine);
				m_kObjectToLineMap.Remove(kObj);
			}

			m_kLineGroup.Update();
		}

		public void OnObjectUpdate(object source, ObjectEventArgs e)
		{
            foreach (GameObject kObj in e.m_kObjects) 
			{
				Update(kObj);
			}

			m_kLineGroup.Update();
		}

        protected void Update(GameObject kObj)
		{
            GameLine pkLine = (GameLine)m_kObjectToLineMap[kObj];
            if (pkLine != null)
            {
                Vector3D vStart = kObj.Position;
                Vector3D vEnd = kObj.Position;
                // Start drops to y 0 at the object's x/z, so the line length equals the object's
                // height.
                vStart.y = 0;
                pkLine.Start = vStart;
                pkLine.End = vEnd;
                // make sure the line is updated when called with this function
                pkLine.Update();
			}
		}
	}

}
