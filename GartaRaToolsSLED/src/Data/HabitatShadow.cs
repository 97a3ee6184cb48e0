/*
 * A texture layer that reports itself as a shadow and holds a container of associated objects. The
 * edit panel reads and writes that container under the remote name AssociatedObjects, and setting
 * it does not call Update.
 */
using GartaRa.Common.Controls;
using Belief.Math3D;
using GartaRa.Common.TypeEditors;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatShadow : HabitatTexture
  {
    public HabitatShadow() : base()
    {
    }

    //get the layer type for this obj
    public override HabitatLayer.HabitatType LayerType
    {
      get
      {
        return HabitatLayer.HabitatType.SHADOW;
      }
    }

    [EditProperty(RemoteName = "AssociatedObjects")]
    public GenericPropertyContainer AssociatedObjects
    {
      get { return m_kAssociatedObjects; }
      set { m_kAssociatedObjects = value; }
    }

    GenericPropertyContainer m_kAssociatedObjects;
  }
}
