/*
 * Holds four level-of-detail settings, each exposed to the edit panel under its own remote name.
 * Every setter stores the value and calls UpdateRemote right away, so each single edit is pushed
 * on its own.
 */
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
  /// <summary>
  /// attributes available are :
  /// Use AutoLOD for Cull (AutoLODCull)
  /// MaxLOD for CullRange (MaxLOD)
  /// MinLOD for CullRange (MinLOD)
  /// </summary>
  public class HabitatMipRaster : GenericPropertyHolder
  {
    public HabitatMipRaster()
    {
    }

    #region Editable
    [EditProperty(RemoteName = "AutoLODCull")]
    public bool AutoLODCull
    {
      get { return m_bAutoLODCull; }
      set { m_bAutoLODCull = value; UpdateRemote(); }
    }

    [EditProperty(RemoteName = "MaxLOD")]
    public int MaxLOD
    {
      get { return m_iMaxLOD; }
      set { m_iMaxLOD = value; UpdateRemote(); }
    }

    [EditProperty(RemoteName = "MinLOD")]
    public int MinLOD
    {
      get { return m_iMinLOD; }
      set { m_iMinLOD = value; UpdateRemote(); }
    }

    [EditProperty(RemoteName = "FadeinDeltaLOD")]
    public int FadeinDeltaLOD
    {
      get { return m_iFadeinDeltaLOD; }
      set { m_iFadeinDeltaLOD = value; UpdateRemote(); }
    }
    #endregion

    #region Data Members
    /// <summary>
    /// Until set, auto cull is off and every level field is zero.
    /// </summary>
    bool m_bAutoLODCull;
    int m_iMaxLOD;
    int m_iMinLOD;
    int m_iFadeinDeltaLOD;
    #endregion
  }
}
