/*
 * Camera mode for the plant editor's view panels. On each paint it draws the base view, then
 * writes a white label at the top-left corner. The label gives the view name, the name of the
 * object being shown ("Root" for the plant itself) and how far the camera is from the world
 * origin, e.g. "Top - Root - 25".
 */
using GartaRa.Common.Controls.ViewPanel;
using System.Windows.Forms;
using System.Drawing;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
    public class PLANTCameraMode : BasicCameraMode
    {
         public PLANTCameraMode(TeslaViewPanel kParent)
            : base(kParent)
        {
        }

        public PLANTCameraMode()
            : base()
        {
        }

        public override void HandlePaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.HandlePaint(e);
            // Stays empty for any view type not listed, so the label then starts with the object
            // part.
            string OverallUI = "";
            switch (RealParent.theCamera.ViewType)
            {
                case ViewType.FRONT:
                    OverallUI = "Front";
                    break;
                case ViewType.TOP:
                    OverallUI = "Top";
                    break;
                case ViewType.SIDE:
                    OverallUI = "Right";
                    break;
                case ViewType.NORMAL:
                    OverallUI = "Free";
                    break;
            }
            if (RealParent.RenderObject is GartaRa.Tools.SLED.Data.PLANTObject)
            {
                // A PLANTPlant is labelled "Root" instead of by name; other PLANTObjects show
                // their Name. Render objects of any other type add no object part.
                if (RealParent.RenderObject is GartaRa.Tools.SLED.Data.PLANTPlant)
                {
                    OverallUI += " - Root";
                }
                else
                {
                    OverallUI += " - " + (RealParent.RenderObject as PLANTObject).Name;
                }
            }
            // The magnitude of the camera position, i.e. its distance from the origin, is printed
            // unformatted as a float.
            OverallUI += " - " + RealParent.theCamera.Position.GetMagnitude();
            e.Graphics.DrawString(OverallUI, RealParent.Font, Brushes.White, 0, 0);
        }
    }

}
