/*
 * Keeps the roads of one GameWorld and raises RoadAdded and RoadRemoved. AddRoad sets the road's
 * Parent, creates and queries its remote counterpart, and registers it as a terrain layer.
 * AddRemoteRoad only sets the Parent, lists the road and raises the event. RemoveRoad, also called
 * by Road.RemoveCurve once a road has no curves, unlists the road and removes its terrain layer.
 */
using System;
using System.Collections;

namespace GartaRa.Tools.SLED.Data
{
    public class RoadManagerEventArgs : EventArgs
    {
        private Road m_kRoad;

        public RoadManagerEventArgs(Road r)
        {
            m_kRoad = r;
        }

        public Road Road
        {
            get { return m_kRoad; }
            set { m_kRoad = value; }
        }
    }
	
	public class RoadManager
	{
        public event RoadManagerEventHandler RoadAdded;
        public event RoadManagerEventHandler RoadRemoved;

		private	ArrayList	m_kRoadArray;
		private	GameWorld	m_kWorld;

		public RoadManager(GameWorld kWorld)
		{
			m_kWorld		= kWorld;
			m_kRoadArray	= new ArrayList();
		}

        public ICollection Roads
        {
            get
            {
                return m_kRoadArray;
            }
        }

		public GameWorld World {
            get	{ return m_kWorld; }
        }

        public void AddRoad(Road kRoad)
        {
            // Parent is set first, because Road.Fixup and RemoveCurve reach the world and the
            // manager through it.
            kRoad.Parent = this;
            m_kRoadArray.Add(kRoad);
            // Handlers run before CreateRemote and the terrain registration, so the road they
            // receive has no remote counterpart yet.
            if (RoadAdded != null)
                RoadAdded(this, new RoadManagerEventArgs(kRoad));

            kRoad.CreateRemote();
            kRoad.QueryRemote();
            World.Terrain.AddLayer(kRoad);
        }

        public void AddRemoteRoad(Road kRoad)
        {
            kRoad.Parent = this;
            m_kRoadArray.Add(kRoad);
            if (RoadAdded != null)
                RoadAdded(this, new RoadManagerEventArgs(kRoad));
        }

		public void RemoveRoad(Road kRoad)
		{
			// A road that is not in the list is ignored by Remove, but the event and the layer
			// removal still run.
			m_kRoadArray.Remove(kRoad);
            if(RoadRemoved != null)
                RoadRemoved(this, new RoadManagerEventArgs(kRoad) );
			World.Terrain.RemoveLayer(kRoad);
		}
	}
}
