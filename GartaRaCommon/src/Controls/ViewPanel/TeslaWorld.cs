/*
 * Represents a world mirrored as a remote object through a client, created on construction and
 * deleted by Cleanup, together with the cameras made through it and a widget list that WidgetMode
 * draws and hit-tests. Cleanup deletes every camera remotely before the world itself and empties
 * the camera list.
 */
namespace GartaRa.Common.Controls.ViewPanel
{
    using System.Collections;

    public class TeslaWorld : GenericPropertyHolder
    {
        public IList Cameras
        {
            get { return m_CameraList; }
        }

        public TeslaClient theClient
        {
            get { return m_theClient; }
        }

        private ArrayList m_CameraList = new ArrayList();
        private TeslaClient m_theClient = null;
        private ArrayList m_kWidgets = new ArrayList();

        public TeslaWorld(TeslaClient client)
        {
            m_theClient = client;
            // Runs after the field initializers, so the lists exist when the client receives this
            // object, but a subclass constructor body has not yet run.
            theClient.CreateRemoteObject(this);
        }

        public virtual void Cleanup()
        {
            foreach (TeslaCamera camera in m_CameraList)
            {
                theClient.DeleteRemoteObject(camera);
            }
            m_CameraList.Clear();
            theClient.DeleteRemoteObject(this);

        }

        public virtual TeslaCamera CreateCamera()
        {
            TeslaCamera kTempCam = new TeslaCamera(this);
            m_CameraList.Add(kTempCam);
            return kTempCam;
        }

        public void RenderAllCameras()
        {
            foreach (TeslaCamera cam in Cameras)
            {
                cam.Render();
            }
        }

        public TeslaLineGroup CreateLineGroup()
        {
            TeslaLineGroup kLineGroup = new TeslaLineGroup(this);
            return kLineGroup;
        }

        public void DeleteLineGroup(TeslaLineGroup kGroup)
        {
            kGroup.Dispose();
        }

        public System.Collections.IList Widgets
        {
            get { return m_kWidgets; }
        }

    }
}
