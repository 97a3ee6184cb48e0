/*
 * Shows a HabitatGroup's layers in an owner-drawn list kept sorted by Layer, binds the selected
 * layer to a property editor, and for flip layers opens an extra panel for editing its frames.
 * Layers are added and removed through the template's AddLayer and RemoveLayer, and TextureBox
 * follows through LayerAdded and LayerRemoved handlers that are attached in the constructor and
 * detached in HabitatEditDialog_Closed. Reordering layers swaps Layer numbers and then re-sorts
 * the list. Frame edits change the selected flip layer's FrameContainer and FrameList together so
 * that their indices match. Most edits end with MainForm.RefreshActiveView.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Belief.Math3D;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
    /// <summary>
    /// Edits a HabitatGroup's layer stack in place. Changes go straight to the template and the
    /// active view, with no cancel step.
    /// </summary>
    public class HabitatEditDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button AddButton;
        private System.Windows.Forms.Button RemoveButton;
        private GartaRa.Common.Controls.PropertyEditor TextureProperties;
        private System.Windows.Forms.ListBox TextureBox;
                
        /// <summary>
        /// The group being edited. It is set once in the constructor, and every handler reads and
        /// changes layers through it.
        /// </summary>
        HabitatGroup m_kTemplate = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel PreviewBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button MoveUp;
        private System.Windows.Forms.Button MoveDown;
        /// <summary>
        /// Opened from AddButton's mouse down. Its eight layer items share three click handlers,
        /// and each handler picks a layer type by comparing the sender with these fields.
        /// </summary>
        private System.Windows.Forms.ContextMenu AddContextMenu;
        private System.Windows.Forms.MenuItem AddTextureLayerCM;
        private System.Windows.Forms.MenuItem AddUVAnimatedLayerCM;
        private System.Windows.Forms.MenuItem AddFlipAnimatedLayerCM;
        /// <summary>
        /// Hidden at first and shown only while a flip layer is selected in TextureBox. The form's
        /// width grows and shrinks by this panel's width as it is toggled.
        /// </summary>
        private System.Windows.Forms.GroupBox RasterGroupBox;
        private System.Windows.Forms.Button AddFlipRaster;
        private System.Windows.Forms.Button RemvoeFlipRaster;
        /// <summary>
        /// Holds the Frame objects of the selected flip layer, in FrameContainer order, and is
        /// cleared on every TextureBox selection change.
        /// </summary>
        private System.Windows.Forms.ListBox FrameList;
        private System.Windows.Forms.Button MoveRasterDown;
        private System.Windows.Forms.Button MoveRasterUp;
        private System.Windows.Forms.MenuItem SpecularSubMenu;
        private System.Windows.Forms.MenuItem AddSpecularUVAnimatedLayerCM;
        private System.Windows.Forms.MenuItem AddSpecularFlipAnimatedLayerCM;
        private System.Windows.Forms.MenuItem AddSpecularTextureLayerCM;
        private System.Windows.Forms.MenuItem AddUVFlipAnimatedLayerCM;
        private System.Windows.Forms.MenuItem AddSpecularUVFlipAnimatedLayerCM;

        HabitatEventHandler m_kLayerAddedEventHandler;
        HabitatEventHandler m_kLayerRemovedEventHandler;
    
        public HabitatEditDialog(HabitatGroup t)
        {

            // The controls must exist before AddTextureToList below uses TextureBox.
            InitializeComponent();

            m_kTemplate = t;

            // The handlers are kept in fields so the same instances can be unsubscribed in
            // HabitatEditDialog_Closed.
            this.m_kLayerAddedEventHandler = new HabitatEventHandler(HandleLayerAdded);
            this.m_kLayerRemovedEventHandler = new HabitatEventHandler(HandleLayerRemoved);

            // The list follows the template's LayerAdded and LayerRemoved events. The add and
            // remove buttons rely on this to update TextureBox.
            m_kTemplate.LayerAdded += m_kLayerAddedEventHandler;
            m_kTemplate.LayerRemoved += m_kLayerRemovedEventHandler;

            // Each layer goes through AddTextureToList, so TextureBox ends up ordered by Layer
            // whatever order Layers holds them in.
            foreach (HabitatTexture b in m_kTemplate.Layers)
            {
                AddTextureToList(b);
            }

            this.Text = "Edit Habitat: " + t.Name;
        }

        /// <summary>
        /// Keeps TextureBox sorted by ascending Layer. The scan runs from the end and inserts after
        /// the last item with a strictly smaller Layer, so a new item goes ahead of any items with
        /// an equal Layer. For example, with Layers [1,3,5] and t.Layer 4, the scan skips 5, stops
        /// at 3 and inserts at index 2, giving [1,3,4,5].
        /// </summary>
        void AddTextureToList(HabitatTexture t)
        {
            bool bInserted = false;
            // With equal Layers, for example [1,3,3] and a new item with Layer 3, the scan passes
            // both 3s, stops at 1 and inserts at index 1.
            for (int i = TextureBox.Items.Count - 1; i >= 0; i--)
            {
                HabitatTexture k = (HabitatTexture)TextureBox.Items[i];
                if (t.Layer > k.Layer)
                {
                    TextureBox.Items.Insert(i + 1, t);
                    bInserted = true;
                    break;
                }
            }

            // Reached when the list is empty or every existing Layer is greater than or equal to
            // t.Layer.
            if (!bInserted)
                TextureBox.Items.Insert(0, t);

            // Refresh makes the owner-drawn rows repaint through OnTextureListDraw.
            TextureBox.Refresh();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HabitatEditDialog));
            this.TextureProperties = new GartaRa.Common.Controls.PropertyEditor();
            this.AddButton = new System.Windows.Forms.Button();
            this.RemoveButton = new System.Windows.Forms.Button();
            this.TextureBox = new System.Windows.Forms.ListBox();
            this.PreviewBox = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.MoveUp = new System.Windows.Forms.Button();
            this.MoveDown = new System.Windows.Forms.Button();
            this.AddContextMenu = new System.Windows.Forms.ContextMenu();
            this.AddTextureLayerCM = new System.Windows.Forms.MenuItem();
            this.AddUVAnimatedLayerCM = new System.Windows.Forms.MenuItem();
            this.AddFlipAnimatedLayerCM = new System.Windows.Forms.MenuItem();
            this.SpecularSubMenu = new System.Windows.Forms.MenuItem();
            this.AddSpecularTextureLayerCM = new System.Windows.Forms.MenuItem();
            this.AddSpecularUVAnimatedLayerCM = new System.Windows.Forms.MenuItem();
            this.AddSpecularFlipAnimatedLayerCM = new System.Windows.Forms.MenuItem();
            this.RasterGroupBox = new System.Windows.Forms.GroupBox();
            this.FrameList = new System.Windows.Forms.ListBox();
            this.AddFlipRaster = new System.Windows.Forms.Button();
            this.RemvoeFlipRaster = new System.Windows.Forms.Button();
            this.MoveRasterDown = new System.Windows.Forms.Button();
            this.MoveRasterUp = new System.Windows.Forms.Button();
            this.AddUVFlipAnimatedLayerCM = new System.Windows.Forms.MenuItem();
            this.AddSpecularUVFlipAnimatedLayerCM = new System.Windows.Forms.MenuItem();
            this.RasterGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // TextureProperties
            // 
            this.TextureProperties.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.TextureProperties.IsBindVectorControls = false;
            this.TextureProperties.Location = new System.Drawing.Point(112, 96);
            this.TextureProperties.Name = "TextureProperties";
            this.TextureProperties.SelectedObject = null;
            this.TextureProperties.Size = new System.Drawing.Size(240, 216);
            this.TextureProperties.TabIndex = 0;
            this.TextureProperties.ObjectChanged += new System.EventHandler(this.TextureProperties_ObjectChanged);
            // 
            // AddButton
            // 
            this.AddButton.Location = new System.Drawing.Point(240, 24);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(96, 23);
            this.AddButton.TabIndex = 1;
            this.AddButton.Text = "Add -->";
            this.AddButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AddButton_MouseDown);
            // 
            // RemoveButton
            // 
            this.RemoveButton.Location = new System.Drawing.Point(240, 56);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(96, 23);
            this.RemoveButton.TabIndex = 2;
            this.RemoveButton.Text = "Remove";
            this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // TextureBox
            // 
            this.TextureBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.TextureBox.ItemHeight = 66;
            this.TextureBox.Location = new System.Drawing.Point(8, 48);
            this.TextureBox.Name = "TextureBox";
            this.TextureBox.Size = new System.Drawing.Size(96, 268);
            this.TextureBox.TabIndex = 3;
            this.TextureBox.DoubleClick += new System.EventHandler(this.TextureBox_DoubleClick);
            this.TextureBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnTextureListDraw);
            this.TextureBox.SelectedIndexChanged += new System.EventHandler(this.TextureBox_SelectedIndexChanged);
            // 
            // PreviewBox
            // 
            this.PreviewBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PreviewBox.Location = new System.Drawing.Point(120, 24);
            this.PreviewBox.Name = "PreviewBox";
            this.PreviewBox.Size = new System.Drawing.Size(64, 64);
            this.PreviewBox.TabIndex = 4;
            this.PreviewBox.Paint += new System.Windows.Forms.PaintEventHandler(this.PreviewBox_Paint);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(120, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.TabIndex = 5;
            this.label1.Text = "Preview:";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(120, 320);
            this.button1.Name = "button1";
            this.button1.TabIndex = 6;
            this.button1.Text = "Ok";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // MoveUp
            // 
            this.MoveUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("MoveUp.Image")));
            this.MoveUp.Location = new System.Drawing.Point(56, 8);
            this.MoveUp.Name = "MoveUp";
            this.MoveUp.Size = new System.Drawing.Size(32, 32);
            this.MoveUp.TabIndex = 8;
            this.MoveUp.Click += new System.EventHandler(this.MoveUp_Click);
            // 
            // MoveDown
            // 
            this.MoveDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("MoveDown.Image")));
            this.MoveDown.Location = new System.Drawing.Point(16, 8);
            this.MoveDown.Name = "MoveDown";
            this.MoveDown.Size = new System.Drawing.Size(32, 32);
            this.MoveDown.TabIndex = 7;
            this.MoveDown.Click += new System.EventHandler(this.MoveDown_Click);
            // 
            // AddContextMenu
            // 
            this.AddContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                            this.AddTextureLayerCM,
                                                                                            this.AddUVAnimatedLayerCM,
                                                                                            this.AddFlipAnimatedLayerCM,
                                                                                            this.AddUVFlipAnimatedLayerCM,
                                                                                            this.SpecularSubMenu});
            // 
            // AddTextureLayerCM
            // 
            this.AddTextureLayerCM.Index = 0;
            this.AddTextureLayerCM.Text = "Texture Layer";
            this.AddTextureLayerCM.Click += new System.EventHandler(this.AddTextureLayerCM_Click);
            // 
            // AddUVAnimatedLayerCM
            // 
            this.AddUVAnimatedLayerCM.Index = 1;
            this.AddUVAnimatedLayerCM.Text = "UV Animated Layer";
            this.AddUVAnimatedLayerCM.Click += new System.EventHandler(this.AddUVAnimatedLayerCM_Click);
            // 
            // AddFlipAnimatedLayerCM
            // 
            this.AddFlipAnimatedLayerCM.Index = 2;
            this.AddFlipAnimatedLayerCM.Text = "Flip Animated Layer";
            this.AddFlipAnimatedLayerCM.Click += new System.EventHandler(this.AddFlipAnimatedLayerCM_Click);
            // 
            // SpecularSubMenu
            // 
            this.SpecularSubMenu.Index = 4;
            this.SpecularSubMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                             this.AddSpecularTextureLayerCM,
                                                                                             this.AddSpecularUVAnimatedLayerCM,
                                                                                             this.AddSpecularFlipAnimatedLayerCM,
                                                                                             this.AddSpecularUVFlipAnimatedLayerCM});
            this.SpecularSubMenu.Text = "Specular Layers";
            // 
            // AddSpecularTextureLayerCM
            // 
            this.AddSpecularTextureLayerCM.Index = 0;
            this.AddSpecularTextureLayerCM.Text = "Specular Texture Layer";
            this.AddSpecularTextureLayerCM.Click += new System.EventHandler(this.AddTextureLayerCM_Click);
            // 
            // AddSpecularUVAnimatedLayerCM
            // 
            this.AddSpecularUVAnimatedLayerCM.Index = 1;
            this.AddSpecularUVAnimatedLayerCM.Text = "Specular UV Animated Layer";
            this.AddSpecularUVAnimatedLayerCM.Click += new System.EventHandler(this.AddUVAnimatedLayerCM_Click);
            // 
            // AddSpecularFlipAnimatedLayerCM
            // 
            this.AddSpecularFlipAnimatedLayerCM.Index = 2;
            this.AddSpecularFlipAnimatedLayerCM.Text = "Specular Flip Animated Layer";
            this.AddSpecularFlipAnimatedLayerCM.Click += new System.EventHandler(this.AddFlipAnimatedLayerCM_Click);
            // 
            // RasterGroupBox
            // 
            this.RasterGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.FrameList,
                                                                                         this.AddFlipRaster,
                                                                                         this.RemvoeFlipRaster,
                                                                                         this.MoveRasterDown,
                                                                                         this.MoveRasterUp});
            this.RasterGroupBox.Location = new System.Drawing.Point(360, 24);
            this.RasterGroupBox.Name = "RasterGroupBox";
            this.RasterGroupBox.Size = new System.Drawing.Size(112, 288);
            this.RasterGroupBox.TabIndex = 9;
            this.RasterGroupBox.TabStop = false;
            this.RasterGroupBox.Text = "Edit Frames";
            this.RasterGroupBox.Visible = false;
            // 
            // FrameList
            // 
            this.FrameList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.FrameList.ItemHeight = 66;
            this.FrameList.Location = new System.Drawing.Point(8, 64);
            this.FrameList.Name = "FrameList";
            this.FrameList.Size = new System.Drawing.Size(96, 136);
            this.FrameList.TabIndex = 3;
            this.FrameList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.FrameList_DrawItem);
            // 
            // AddFlipRaster
            // 
            this.AddFlipRaster.Location = new System.Drawing.Point(8, 216);
            this.AddFlipRaster.Name = "AddFlipRaster";
            this.AddFlipRaster.Size = new System.Drawing.Size(96, 24);
            this.AddFlipRaster.TabIndex = 1;
            this.AddFlipRaster.Text = "Add Frame...";
            this.AddFlipRaster.Click += new System.EventHandler(this.AddFlipRaster_Click);
            // 
            // RemvoeFlipRaster
            // 
            this.RemvoeFlipRaster.Location = new System.Drawing.Point(8, 248);
            this.RemvoeFlipRaster.Name = "RemvoeFlipRaster";
            this.RemvoeFlipRaster.Size = new System.Drawing.Size(96, 24);
            this.RemvoeFlipRaster.TabIndex = 1;
            this.RemvoeFlipRaster.Text = "Remove Frame";
            this.RemvoeFlipRaster.Click += new System.EventHandler(this.RemvoeFlipRaster_Click);
            // 
            // MoveRasterDown
            // 
            this.MoveRasterDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("MoveRasterDown.Image")));
            this.MoveRasterDown.Location = new System.Drawing.Point(16, 16);
            this.MoveRasterDown.Name = "MoveRasterDown";
            this.MoveRasterDown.Size = new System.Drawing.Size(32, 32);
            this.MoveRasterDown.TabIndex = 7;
            this.MoveRasterDown.Click += new System.EventHandler(this.MoveRasterDown_Click);
            // 
            // MoveRasterUp
            // 
            this.MoveRasterUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("MoveRasterUp.Image")));
            this.MoveRasterUp.Location = new System.Drawing.Point(64, 16);
            this.MoveRasterUp.Name = "MoveRasterUp";
            this.MoveRasterUp.Size = new System.Drawing.Size(32, 32);
            this.MoveRasterUp.TabIndex = 8;
            this.MoveRasterUp.Click += new System.EventHandler(this.MoveRasterUp_Click);
            // 
            // AddUVFlipAnimatedLayerCM
            // 
            this.AddUVFlipAnimatedLayerCM.Index = 3;
            this.AddUVFlipAnimatedLayerCM.Text = "UV && Flip Animated Layer";
            this.AddUVFlipAnimatedLayerCM.Click += new System.EventHandler(this.AddFlipAnimatedLayerCM_Click);
            // 
            // AddSpecularUVFlipAnimatedLayerCM
            // 
            this.AddSpecularUVFlipAnimatedLayerCM.Index = 3;
            this.AddSpecularUVFlipAnimatedLayerCM.Text = "Specular UV && Flip Animated Layer";
            this.AddSpecularUVFlipAnimatedLayerCM.Click += new System.EventHandler(this.AddFlipAnimatedLayerCM_Click);
            // 
            // HabitatEditDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(354, 349);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.RasterGroupBox,
                                                                          this.MoveUp,
                                                                          this.MoveDown,
                                                                          this.button1,
                                                                          this.label1,
                                                                          this.PreviewBox,
                                                                          this.TextureBox,
                                                                          this.RemoveButton,
                                                                          this.AddButton,
                                                                          this.TextureProperties});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "HabitatEditDialog";
            this.Text = "Edit Habitat";
            this.Closed += new System.EventHandler(this.HabitatEditDialog_Closed);
            this.RasterGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

		/// <summary>
		/// Draws one 66-pixel TextureBox row. Layers with no Texture that are not flip layers get
		/// only the background and focus rectangle.
		/// </summary>
		private void OnTextureListDraw(object sender, System.Windows.Forms.DrawItemEventArgs e) 
		{
            // Index is -1 when there is nothing to draw, for example when the list is empty.
            if (e.Index >= 0)
            {
                e.DrawBackground();
                e.DrawFocusRectangle();

                // The cast holds because TextureBox is filled only through AddTextureToList.
                HabitatTexture t = (HabitatTexture)TextureBox.Items[e.Index];
                // Flip layers are shown as a labelled box rather than an image. Other layers are
                // drawn at 64x64, inset one pixel inside the 66-pixel row.
                if (t is HabitatFlipRasterTexture)
                {
                    e.Graphics.DrawRectangle(Pens.Black, e.Bounds.Left, e.Bounds.Top, 66, 66);
                    e.Graphics.DrawString("FLIP", TextureBox.Font, Brushes.Black, e.Bounds.Left + 1, e.Bounds.Top + 33);
                }
                else if (t.Texture != null)
                    e.Graphics.DrawImage(t.Texture, e.Bounds.Left + 1, e.Bounds.Top + 1, 64, 64);
            }
		}

        private void RemoveButton_Click(object sender, System.EventArgs e)
        {
			// With no selection the template is left as it is, but the active view is still
			// refreshed below.
			if (TextureBox.SelectedItem != null)
            {
                // The list entry itself is removed by HandleLayerRemoved when the template raises
                // LayerRemoved.
                m_kTemplate.RemoveLayer((HabitatTexture)TextureBox.SelectedItem);
                TextureBox.Refresh();
            }
           
            MainForm.RefreshActiveView();
        }

        /// <summary>
        /// Binds the selected layer to the property editor and opens or closes the frame panel. For
        /// example, with the 112-pixel panel, picking a flip layer while the panel is hidden widens
        /// the form by 112, and picking any other layer or clearing the selection narrows it by 112
        /// again.
        /// </summary>
        private void TextureBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // A null selection also clears the property editor.
            TextureProperties.SelectedObject = TextureBox.SelectedItem;

            // Frames from the previously selected layer are always dropped before the new layer's
            // frames are listed.
            FrameList.Items.Clear();
            if (TextureBox.SelectedItem != null)
            {
                if (TextureBox.SelectedItem is HabitatFlipRasterTexture)
                {
                    // The width change is tied to the visibility flip, so the form grows or
                    // shrinks by the panel width only once per toggle.
                    if (!this.RasterGroupBox.Visible)
                    {
                        RasterGroupBox.Visible = true;
                        Width += RasterGroupBox.Width;
                    }
                    // Frames are listed in FrameContainer order, which the frame move buttons keep
                    // in step with FrameList.
                    foreach (HabitatFlipRasterTexture.Frame f in ((HabitatFlipRasterTexture)TextureBox.SelectedItem).FrameContainer)
                        FrameList.Items.Add(f);
                }
                else
                {
                    if (RasterGroupBox.Visible)
                    {
                        RasterGroupBox.Visible = false;
                        Width -= RasterGroupBox.Width;
                    }
                }
            }
            else if (RasterGroupBox.Visible)
            {
                RasterGroupBox.Visible = false;
                Width -= RasterGroupBox.Width;
            }
        }

        private void PreviewBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The template draws its own preview into the 64x64 panel, starting from the top-left
            // corner.
            m_kTemplate.DrawHabitatPreview(e.Graphics, 0, 0);
        }

        /// <summary>
        /// Close raises Closed, where HabitatEditDialog_Closed detaches the template handlers.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs for every layer the template adds, including those added by this dialog's menu
        /// handlers, and inserts it at its sorted place.
        /// </summary>
        private void HandleLayerAdded(object source, HabitatEventArgs e)
        {
            AddTextureToList((HabitatTexture)e.Object);
        }

        private void HandleLayerRemoved(object source, HabitatEventArgs e)
        {
            // The template passes the removed layer as e.Object, and it is matched against the
            // same object held in TextureBox.
            TextureBox.Items.Remove(e.Object);
        }

        /// <summary>
        /// Moves the selected layer one row down, to the next higher Layer. For example, with
        /// Layers [1,3,5] and the 3 selected, the swap gives it 5 and its neighbour 3. After the
        /// remove, the list is [1,3], and reinsertion puts it at index 2. When both Layers are
        /// equal, the swap changes nothing and reinsertion puts the item back at its old index.
        /// </summary>
        private void MoveDown_Click(object sender, System.EventArgs e)
        {
            // A selection is needed, with at least one row after it.
            if (TextureBox.Items.Count > 1 && TextureBox.SelectedItem != null && TextureBox.SelectedIndex < TextureBox.Items.Count - 1)
            {
                HabitatTexture Tex = (HabitatTexture)TextureBox.SelectedItem;
                HabitatTexture Tex2 = (HabitatTexture)TextureBox.Items[TextureBox.SelectedIndex + 1];

                // Swapping the Layer numbers is what actually reorders the layers. The remove and
                // reinsert below only re-sorts the list to match.
                int i = Tex.Layer;
                Tex.Layer = Tex2.Layer;
                Tex2.Layer = i;

                TextureBox.Items.Remove(Tex);
                AddTextureToList(Tex);
                // Removing the item clears its selection, so it is selected again to allow
                // repeated moves.
                TextureBox.SelectedItem = Tex;

                MainForm.RefreshActiveView();
            }
        }

        /// <summary>
        /// Moves the selected layer one row up by swapping Layers with the row above. For example,
        /// with [1,3,5] and the 3 selected, it takes Layer 1, and reinsertion puts it at index 0.
        /// With two equal Layers the selected item still moves, because AddTextureToList inserts it
        /// ahead of its equal neighbour.
        /// </summary>
        private void MoveUp_Click(object sender, System.EventArgs e)
        {
            // A selection is needed that is not already the first row.
            if (TextureBox.Items.Count > 1 && TextureBox.SelectedItem != null && TextureBox.SelectedIndex > 0)
            {
                HabitatTexture Tex = (HabitatTexture)TextureBox.SelectedItem;
                HabitatTexture Tex2 = (HabitatTexture)TextureBox.Items[TextureBox.SelectedIndex - 1];

                int i = Tex.Layer;
                Tex.Layer = Tex2.Layer;
                Tex2.Layer = i;

                TextureBox.Items.Remove(Tex);
                AddTextureToList(Tex);
                TextureBox.SelectedItem = Tex;

                MainForm.RefreshActiveView();
            }
        }

        /// <summary>
        /// Runs however the form is closed, whether through the Ok button or the window frame.
        /// </summary>
        private void HabitatEditDialog_Closed(object sender, System.EventArgs e)
        
        {
            // Detaching stops the template from calling into this dialog's controls after it has
            // closed.
            m_kTemplate.LayerAdded -= m_kLayerAddedEventHandler;
            m_kTemplate.LayerRemoved -= m_kLayerRemovedEventHandler;
        }

        private void TextureProperties_ObjectChanged(object sender, System.EventArgs e)
		{
            MainForm.RefreshActiveView();
            // The view is refreshed first, then the editor re-reads the values, since an edit may
            // change other properties.
            TextureProperties.RefreshPropertyValues();
        }

        private void AddButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The menu opens at the button's top-right corner on mouse down, not on click.
            AddContextMenu.Show(this, new Point(AddButton.Right, AddButton.Top));
        }

        /// <summary>
        /// Asks for an image file with no filter and creates a plain or specular texture layer from
        /// it. Every layer added here starts with a Size of (100,100).
        /// </summary>
        private void AddTextureLayerCM_Click(object sender, System.EventArgs e)
        {
            string lastpath = System.IO.Directory.GetCurrentDirectory();
            OpenFileDialog OFD = new OpenFileDialog();

            DialogResult D = OFD.ShowDialog(this);
            // The file dialog can change the process working directory, so it is put back before
            // anything else resolves relative paths.
            System.IO.Directory.SetCurrentDirectory(lastpath);

            if (D == DialogResult.OK)
            {
                // The plain and specular menu items share this handler, and the sender decides
                // which type is created.
                HabitatTexture NewLayer = sender == AddSpecularTextureLayerCM ? new HabitatSpecularTexture() : new HabitatTexture();

                // Only the file name is stored on the layer here. The layer itself handles loading
                // from it.
                NewLayer.Filename = OFD.FileName;
                NewLayer.Size = new Vector2D(100,100);
                // AddLayer raises LayerAdded, which places the new layer in TextureBox through
                // HandleLayerAdded.
                m_kTemplate.AddLayer(NewLayer);
                TextureBox.Refresh();

                MainForm.RefreshActiveView();
            }
        }

        /// <summary>
        /// Does the same as AddTextureLayerCM_Click but creates animated layer types, which are
        /// then tuned through the property editor once the layer is selected.
        /// </summary>
        private void AddUVAnimatedLayerCM_Click(object sender, System.EventArgs e)
        {
            string lastpath = System.IO.Directory.GetCurrentDirectory();
            OpenFileDialog OFD = new OpenFileDialog();

            DialogResult D = OFD.ShowDialog(this);
            System.IO.Directory.SetCurrentDirectory(lastpath);

            if (D == DialogResult.OK)
            {
                // The plain and specular UV items share this handler, and the sender picks the
                // animated type.
                HabitatAnimatedTexture NewLayer = sender == AddSpecularUVAnimatedLayerCM ? new HabitatSpecularAnimatedTexture() : new HabitatAnimatedTexture();
                NewLayer.Filename = OFD.FileName;
                NewLayer.Size = new Vector2D(100, 100);
                m_kTemplate.AddLayer(NewLayer);
                TextureBox.Refresh();

                MainForm.RefreshActiveView();
            }
        }

        /// <summary>
        /// Adds a flip layer with no frames. Unlike the other add handlers, it does not refresh
        /// TextureBox or the active view.
        /// </summary>
        private void AddFlipAnimatedLayerCM_Click(object sender, System.EventArgs e)
        {
            // Four menu items share this handler, and the sender picks the flip subclass. No file
            // is asked for here because frames are added afterwards in the Edit Frames panel. If
            // the sender matches none of the items, nothing is added.
            HabitatFlipRasterTexture newLayer = null;

            if (sender == AddSpecularFlipAnimatedLayerCM)
                newLayer = new HabitatSpecularFlipRasterTexture();
            else if (sender == AddUVFlipAnimatedLayerCM)
                newLayer = new HabitatAnimatedFlipRasterTexture();
            else if (sender == AddSpecularUVFlipAnimatedLayerCM)
                newLayer = new HabitatAnimatedSpecularFlipRasterTexture();
            else if (sender == AddFlipAnimatedLayerCM)
                newLayer = new HabitatFlipRasterTexture();

            if (newLayer != null)
            {
                newLayer.Size = new Vector2D(100, 100);
                m_kTemplate.AddLayer(newLayer);
            }
        }

        /// <summary>
        /// Draws one 66-pixel FrameList row in the same layout as OnTextureListDraw. Frames with no
        /// Texture get only the background.
        /// </summary>
        private void FrameList_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
                if (e.Index >= 0)
                {
                    e.DrawBackground();
                    e.DrawFocusRectangle();

                    HabitatFlipRasterTexture.Frame t = (HabitatFlipRasterTexture.Frame)FrameList.Items[e.Index];
                    if (t.Texture != null)
                        e.Graphics.DrawImage(t.Texture, e.Bounds.Left + 1, e.Bounds.Top + 1, 64, 64);
                }
        }

        /// <summary>
        /// Adds a frame to the selected flip layer. This relies on TextureBox holding a
        /// HabitatFlipRasterTexture, which is the case while the Edit Frames panel is visible.
        /// </summary>
        private void AddFlipRaster_Click(object sender, System.EventArgs e)
        {
            string lastpath = System.IO.Directory.GetCurrentDirectory();
            OpenFileDialog OFD = new OpenFileDialog();
            // Only files ending in .png or .pna are offered.
            OFD.Filter = "PNG Files (*.png, *.pna)|*.png;*.pna";

            DialogResult D = OFD.ShowDialog(this);
            System.IO.Directory.SetCurrentDirectory(lastpath);

            if (D == DialogResult.OK)
            {
                // The new frame is added to the selected flip layer and then appended to
                // FrameList.
                HabitatFlipRasterTexture.Frame NewFrame = new HabitatFlipRasterTexture.Frame();

                NewFrame.Filename = OFD.FileName;
                // CreateRemote is called after Filename is set and before the frame is handed to
                // the layer.
                NewFrame.CreateRemote();
                ((HabitatFlipRasterTexture)TextureBox.SelectedItem).AddFrame(NewFrame);

                // The new frame is appended at the end of FrameList, matching where the layer is
                // expected to place it.
                FrameList.Items.Add(NewFrame);
                FrameList.Refresh();

                MainForm.RefreshActiveView();
            }
        }

        /// <summary>
        /// Needs a frame selected in FrameList. The cast of TextureBox.SelectedItem relies on the
        /// panel being shown only for flip layers.
        /// </summary>
        private void RemvoeFlipRaster_Click(object sender, System.EventArgs e)
        {
            if (FrameList.SelectedItem != null)
            {
                // The frame is removed from the layer first and then from the list, so both stay
                // in step.
                HabitatFlipRasterTexture.Frame f = (HabitatFlipRasterTexture.Frame)FrameList.SelectedItem;
                ((HabitatFlipRasterTexture)TextureBox.SelectedItem).RemoveFrame(f);
                FrameList.Items.Remove(f);
                FrameList.Refresh();

                MainForm.RefreshActiveView();
            }
        }

        /// <summary>
        /// Moves the selected frame one place later. FrameContainer and FrameList get the same
        /// remove and insert, so the frame sits at the same index in both.
        /// </summary>
        private void MoveRasterDown_Click(object sender, System.EventArgs e)
        {
            // The last frame cannot move down, and nothing happens when no frame is selected.
            if (FrameList.SelectedItem != null && FrameList.SelectedIndex < FrameList.Items.Count - 1)
            {
                // The target index is taken before removal. With frames [A,B,C] and B selected,
                // index 2 is stored, removal leaves [A,C], and inserting at 2 gives [A,C,B].
                int newIndex = FrameList.SelectedIndex + 1;
                HabitatFlipRasterTexture.Frame curFrame = (HabitatFlipRasterTexture.Frame)FrameList.SelectedItem;

                ((HabitatFlipRasterTexture)TextureBox.SelectedItem).FrameContainer.Remove(curFrame);
                FrameList.Items.Remove(curFrame);

                ((HabitatFlipRasterTexture)TextureBox.SelectedItem).FrameContainer.Insert(newIndex, curFrame);
                FrameList.Items.Insert(newIndex, curFrame);
                // Removing the frame cleared its selection, so it is selected again to allow
                // repeated moves.
                FrameList.SelectedItem = curFrame;
                FrameList.Refresh();
                MainForm.RefreshActiveView();
            }
        }

        /// <summary>
        /// Moves the selected frame one place earlier, using the same paired remove and insert on
        /// FrameContainer and FrameList.
        /// </summary>
        private void MoveRasterUp_Click(object sender, System.EventArgs e)
        {
            // The first frame cannot move up.
            if (FrameList.SelectedItem != null && FrameList.SelectedIndex > 0)
            {
                // With [A,B,C] and B selected, index 0 is stored, removal leaves [A,C], and
                // inserting at 0 gives [B,A,C].
                int newIndex = FrameList.SelectedIndex - 1;
                HabitatFlipRasterTexture.Frame curFrame = (HabitatFlipRasterTexture.Frame)FrameList.SelectedItem;

                ((HabitatFlipRasterTexture)TextureBox.SelectedItem).FrameContainer.Remove(curFrame);
                FrameList.Items.Remove(curFrame);

                ((HabitatFlipRasterTexture)TextureBox.SelectedItem).FrameContainer.Insert(newIndex, curFrame);
                FrameList.Items.Insert(newIndex, curFrame);
                FrameList.SelectedItem = curFrame;
                FrameList.Refresh();
                MainForm.RefreshActiveView();
            }
        }

        /// <summary>
        /// Opens the selected layer's Texture in a modal TexturePreview owned by this dialog, so
        /// the layer list cannot change until the preview closes.
        /// </summary>
        private void TextureBox_DoubleClick(object sender, System.EventArgs e)
        {
            if (TextureBox.SelectedItem != null)
            {
                HabitatTexture t = (HabitatTexture)TextureBox.SelectedItem;
                TexturePreview p = new TexturePreview(t.Texture);
                p.ShowDialog(this);
            }
        }

	}
}
