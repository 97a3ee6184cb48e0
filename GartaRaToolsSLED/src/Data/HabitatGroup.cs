/*
 * Keeps a set of textures numbered by Layer from zero up, and can act as a linked copy of another
 * group. A copy subscribes to its template's add and remove events. A texture added to the
 * template is cloned into the copy, and a removed one is matched by Layer number and removed too.
 * Clone builds such a copy, FixupTemplate wires it, UnhookTemplate undoes the wiring, and the
 * preview draws the textures in Layer order.
 */
using System;
using System.Collections.Generic;
using GartaRa.Common.Controls;
using Belief.Math3D;
using GartaRa.Common.TypeEditors;
using System.Drawing;

using HabitatTextureLayers = GartaRa.Common.Controls.GenericPropertyContainer;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatGroup : HabitatLayer
  {
    public HabitatGroup()
    {
      m_kMask = null;

      m_kHandleTemplateLayerAdded = new HabitatEventHandler(HandleTemplateLayerAdded);
      m_kHandleTemplateLayerRemoved = new HabitatEventHandler(HandleTemplateLayerRemoved);
    }

    #region Events
    public event HabitatEventHandler LayerAdded;
    public event HabitatEventHandler LayerRemoved;
    #endregion

    #region Properties
    [EditProperty(RemoteName = "Layers", Hidden = true)]
    public HabitatTextureLayers Layers
    {
      get
      {
        return m_kLayers;
      }

      set 
      {
        m_kLayers = value; 
      }
    }

    public int TextureCount
    {
      get
      {
        return Layers.Count;
      }
    }

    //get the layer type for this obj
    public override HabitatLayer.HabitatType LayerType
    {
      get
      {
        // A binary mask gives BINARYMASK, any other mask gives TEXTUREMASK, and no mask gives
        // GLOBAL.
        if (Mask != null)
        {
          if (Mask is HabitatBinaryMask)
          {
            //return the mask type ...
            return HabitatLayer.HabitatType.BINARYMASK;
          }

          return HabitatLayer.HabitatType.TEXTUREMASK;
        }

        return HabitatLayer.HabitatType.GLOBAL;
      }
    }
    #endregion

    public override HabitatLayer Clone()
    {
      HabitatGroup kNewLayer = new HabitatGroup();
      kNewLayer.CreateRemote();
      kNewLayer.QueryRemote();

      kNewLayer.Name = Name;
      foreach (HabitatTexture kTex in Layers)
      {
        // Cloned textures go straight into Layers rather than through AddLayer, so no LayerAdded
        // event is raised and no remote object is created for them here.
        HabitatTexture kNew = (HabitatTexture)kTex.Clone();
        kNew.Parent = kNewLayer;
        kNewLayer.Layers.Add(kNew);
      }

      // Linking comes last so FixupTemplate sees the full list. It subscribes the copy to this
      // group's events and links each cloned texture that has no template to this group's texture
      // with the same Layer number.
      kNewLayer.Template = this;
      kNewLayer.FixupTemplate();

      return kNewLayer;
    }

    public bool Equals(HabitatGroup g)
    {
      // Textures are paired by Layer number, not by position in the container, and compared with
      // their own Equals.
      if (g.TextureCount == TextureCount)
      {
        for (int i = 0; i < TextureCount; ++i)
        {
          if (!g.GetLayer(i).Equals(GetLayer(i)))
          {
            return false;
          }
        }
        return true;
      }
      return false;
    }

    public void AddLayer(HabitatTexture t)
    {
      t.CreateRemote();

      // The new texture takes the current count as its number, so with Layers 0, 1 and 2 it
      // becomes Layer 3.
      t.Layer = TextureCount;
      Layers.Add(t);
      t.Parent = this;
      if (LayerAdded != null)
      {
        LayerAdded(this, new HabitatEventArgs(t));
      }
    }

    public HabitatTexture GetLayer(int iLayer)
    {
      HabitatTexture kTexture = null;
      foreach (HabitatTexture kTex in Layers)
      {
        if (kTex.Layer == iLayer)
        {
          kTexture = kTex;
        }
      }
      return kTexture;
    }

    public void RemoveLayer(HabitatTexture t)
    {
      Layers.Remove(t);
      t.DestroyRemote();
      t.UnhookTemplate();

      // Raised before renumbering, so handlers in linked copies can still find their matching
      // texture by the removed texture's Layer number.
      if (LayerRemoved != null)
      {
        LayerRemoved(this, new HabitatEventArgs(t));
      }

      //update our layer count
      for (int i = t.Layer + 1; i <= Layers.Count; ++i)
      {
        // With Layers 0 to 3 and Layer 1 removed, the count is now 3, so i runs from 2 to 3 and
        // those textures become 1 and 2, closing the gap.
        HabitatTexture kLayer = GetLayer(i);
        kLayer.Layer--;
      }
    }

    public override void Fixup()
    {
      foreach (HabitatTexture t in Layers)
      {
        t.Parent = this;
        t.Fixup();
      }
    }

    public override void FixupTemplate()
    {
      HabitatGroup kTemplate = (HabitatGroup)Template;
      kTemplate.LayerAdded += m_kHandleTemplateLayerAdded;
      kTemplate.LayerRemoved += m_kHandleTemplateLayerRemoved;

      // Only textures without a template are linked, each to the template texture with the same
      // Layer number.
      foreach (HabitatTexture t in Layers)
      {
        if (t.Template == null)
        {
          t.Template = kTemplate.GetLayer(t.Layer);
          t.FixupTemplate();
        }
      }
    }


    public override void UnhookTemplate()
    {
      if (Template != null)
      {
        HabitatGroup kTemplate = (HabitatGroup)Template;
        kTemplate.LayerAdded -= m_kHandleTemplateLayerAdded;
        kTemplate.LayerRemoved -= m_kHandleTemplateLayerRemoved;

        foreach (HabitatTexture t in Layers)
        {
          t.UnhookTemplate();
        }
      }
    }

    #region Callback
    void HandleTemplateLayerAdded(object source, HabitatEventArgs e)
    {
      HabitatTexture kTex = (HabitatTexture)e.Object;

      // The clone goes through AddLayer, which creates its remote object, numbers it after the
      // current last layer and raises this group's own LayerAdded.
      HabitatTexture kNewLayer = (HabitatTexture)kTex.Clone();
      AddLayer(kNewLayer);
    }

    void HandleTemplateLayerRemoved(object source, HabitatEventArgs e)
    {
      // The local texture with the removed one's Layer number is treated as its copy and removed,
      // which also renumbers the rest.
      HabitatTexture kTex = (HabitatTexture)e.Object;
      
      //look up our clone
      HabitatTexture kLayer = GetLayer(kTex.Layer);

      RemoveLayer(kLayer);
      
    }
    #endregion

    public override void DrawHabitatPreview(Graphics g, int x, int y)
    {
      //render the texture...
      for (int i = 0; i < TextureCount; ++i)
      {
        //get the next texture...
        HabitatTexture kTexture = GetLayer(i);

        // Every texture is drawn into the same 64 by 64 square at x, y, so higher layers cover
        // lower ones. Textures without an image are skipped.
        if (kTexture.Texture != null)
        {
          g.DrawImage(kTexture.Texture, x, y, 64, 64);
        }
      }
    }
  
    static int ms_iGroupCount = 0;

    HabitatEventHandler m_kHandleTemplateLayerAdded;
    HabitatEventHandler m_kHandleTemplateLayerRemoved;

    HabitatTextureLayers m_kLayers = null;
  }
}
