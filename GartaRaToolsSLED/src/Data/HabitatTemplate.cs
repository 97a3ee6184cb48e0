/*
 * Keeps one master layer and every copy made from it. Clone copies the master, marks the copy with
 * this template and records it. Fixup relinks the master and each recorded copy to this template
 * and has each copy rewire itself to the master.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatTemplate : HabitatObject
  {
    public HabitatTemplate()
    {
    }

    public HabitatLayer Clone()
    {
      HabitatLayer kLayer = m_kTemplate.Clone();
      kLayer.TemplateObject = this;
      // Recorded so Fixup can relink this copy later.
      Instances.Add(kLayer);
      return kLayer;
    }

    public override void Fixup()
    {
      // The master is fixed up before any copy is wired to it.
      m_kTemplate.Fixup();
      m_kTemplate.TemplateObject = this;
      foreach (HabitatLayer l in Instances)
      {
        l.Template = m_kTemplate;
        l.TemplateObject = this;
        l.FixupTemplate();
      }
    }

    [EditProperty(RemoteName = "Template")]
    public HabitatLayer Template
    {
      get
      {
        return m_kTemplate;
      }

      set
      {
        m_kTemplate = value;
      }
    }

    [EditProperty(RemoteName = "Instances")]
    public GenericPropertyContainer Instances
    {
      get
      {
        return m_kInstances;
      }

      set
      {
        m_kInstances = value;
      }
    }

    HabitatLayer m_kTemplate;
    GenericPropertyContainer m_kInstances;
  }
}
