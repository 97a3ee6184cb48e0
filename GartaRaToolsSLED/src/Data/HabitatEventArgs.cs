/*
 * Carries the one HabitatObject an event is about, fixed when the arguments are built.
 */
using System;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatEventArgs
  {
    private HabitatObject m_kObject;

    public HabitatEventArgs( HabitatObject g )
    {
      m_kObject = g;
    }

    public HabitatObject Object
    {
      get
      {
        return m_kObject;
      }
    }
  }
}
