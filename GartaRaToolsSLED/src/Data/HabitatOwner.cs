/*
 * Owns a list of layers and announces each addition and removal through events. Removing a layer
 * also destroys its remote object and unhooks it from its template before listeners hear of it.
 * Names are looked up by exact match, and unique names are made by numbering.
 */
using System;
using System.Collections.Generic;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using Belief.Math3D;
using GartaRa.Common.TypeEditors;

using HabitatLayerCollection = GartaRa.Common.Controls.GenericPropertyContainer;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatOwner : HabitatObject
  {
    #region Event Stuff
    public void AddLayer(HabitatLayer kLayer)
    {
      // No name check is made here, so duplicate names can be added.
      m_kHabitatLayers.Add(kLayer);
      kLayer.Parent = this;

      if (ItemAdded != null)
      {
        ItemAdded(this, new HabitatEventArgs(kLayer));
      }
    }

    /// <summary>
    /// Trailing digits are stripped to form a stem, then a rising counter is appended until no
    /// layer has the name. With layers Grass1 and Grass2, asking for Grass2 tries Grass1, then
    /// Grass2, and returns Grass3. A name no layer has comes back unchanged.
    /// </summary>
    public string GetUniqueLayerName(string sName)
    {
      int i = 0;
      
      //first find our last digit.
      int iText = sName.Length - 1;
      while (iText >= 0 && Char.IsDigit(sName[iText]))
      {
        iText--;
      }

      string sNewName = sName.Substring(0, iText + 1);

      bool bFound = false;
      do
      {
        bFound = false;

        foreach (HabitatLayer l in HabitatLayers)
        {
          if (l.Name == sName)
          {
            bFound = true;
            break;
          }
        }

        if (bFound)
        {
          //append i
          sName = sNewName + (++i);
        }
      }
      while (bFound);
      

      return sName;
    }

    public void RemoveLayer(HabitatLayer kLayer)
    {
      m_kHabitatLayers.Remove(kLayer);
      kLayer.DestroyRemote();
      kLayer.UnhookTemplate();

      if (ItemRemoved != null)
      {
        ItemRemoved(this, new HabitatEventArgs(kLayer));
      }
    }

    public HabitatLayer GetLayerByName(string sName)
    {
      HabitatLayer layer = null;

      // Returns the first layer with exactly that name, or null when none matches.
      foreach (HabitatLayer l in HabitatLayers)
      {
        if (l.Name == sName)
        {
          layer = l;
          break;
        }
      }

      return layer;
    }


    public event HabitatEventHandler ItemAdded;
    public event HabitatEventHandler ItemRemoved;
    #endregion


    #region Properties
    [EditProperty(RemoteName = "HabitatLayers", Hidden = true)]
    public HabitatLayerCollection HabitatLayers
    {
      get
      {
        return m_kHabitatLayers;
      }

      set
      {
        m_kHabitatLayers = value;
      }
    }
    #endregion

    #region Fixup
    public override void Fixup()
    {
      foreach (HabitatLayer l in HabitatLayers)
      {
        l.Parent = this;
        l.Fixup();
      }
    }
    #endregion


    HabitatLayerCollection m_kHabitatLayers;
  }
}
