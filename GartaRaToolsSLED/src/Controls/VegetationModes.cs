using System;
using System.Drawing;
using System.Windows.Forms;

using Belief.Math3D;

using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Tesla;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary>
	/// Tool mode that places trees on the terrain, single clicks or painted with the left mouse button.
	/// </summary>
	public class TreePlaceSingleMode : ToolMode
	{
		HabitatVegetationLayer m_kVegetationLayer;
		TerrainVegetationBrush m_kBrush;
		/// <summary>
		/// Minimum ground distance between trees placed while painting; zero or less places a tree
		/// on every move event that changes the position.
		/// </summary>
		float m_fDensity;

		HabitatTexture m_kDummyLayer = null;
		HabitatTextureMask m_kTextureMask = null;

		/// <summary>
		/// Updated by both clicking and painting, so a paint stroke keeps the spacing from the last
		/// tree placed either way.
		/// </summary>
		Vector2D m_kLastSinglePlacement;

		/// <summary>
		/// Constructor
		/// </summary>
		public TreePlaceSingleMode()
		{
		}

		/// <summary>
		/// Accessor to RealParent.
		/// </summary>
		public TeslaViewPanelSLED RealParent
		{
			get { return (TeslaViewPanelSLED)Parent; }
		}

		public HabitatVegetationLayer VegetationLayer
		{
			get{ return m_kVegetationLayer; }
			set{ m_kVegetationLayer = value; }
		}

		public TerrainVegetationBrush Brush
		{
			get{ return m_kBrush; }
			set{ m_kBrush = value; }
		}

		public float Density
		{
			get{ return m_fDensity; }
			set{ m_fDensity = value; }
		}

		public override bool HandleMouseDown( MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left )
			{
				if( VegetationLayer != null )
				{
					Vector3D pos;
					if( !((SLEDCamera)RealParent.theCamera).GetGroundPoint( e.X, e.Y, out pos ) )
					{
						return true;
					}

					TeslaClientSLED.SLEDInstance.AddTrees( VegetationLayer, Brush, pos.x, pos.z );
					RealParent.World.RenderAllCameras();

					// Remembers the click so the drag that follows does not place a second tree at
					// the same spot.
					m_kLastSinglePlacement.x = pos.x;
					m_kLastSinglePlacement.y = pos.z;
				}

				return true;
			}

			return false;
		}

		public override bool HandleMouseMove( MouseEventArgs e, Point delta )
		{
			Vector3D pos;
			bool bOnGround = ((SLEDCamera)RealParent.theCamera).GetGroundPoint( e.X, e.Y, out pos );

			if( VegetationLayer != null )
			{
				if( Brush != null )
				{
					// The mask is non-null exactly when the preview layer exists, since both are
					// set together and cleared together.
					if( m_kTextureMask != null )
					{
						// if the dummy layer exists we are editing an existing layer so I need to 
						// update the data rather than delete it and recreate it
						m_kTextureMask.Center = new Vector2D( pos.x, pos.z );
						m_kDummyLayer.Center = new Vector2D( pos.x, pos.z );
					}
					else
					{
						// Retries the preview on each move, so a brush assigned after focus still
						// gets a preview on the next move.
						CreateDummyLayer();
					}
				}

				if ( e.Button == MouseButtons.Left )
				{
					// Painting uses the left mouse button to ignore the rotate lock caused by the
					//	middle and right mouse button.
					Vector2D curPos = new Vector2D( pos.x, pos.z );

					// add a tree if we're a certain distance away from the last placed tree
					if( bOnGround && ( curPos - m_kLastSinglePlacement ).GetMagnitude() > Density )
					{
						TeslaClientSLED.SLEDInstance.AddTrees( VegetationLayer, Brush, pos.x, pos.z );
						m_kLastSinglePlacement = curPos;
					}

					RealParent.Refresh();

					return true;
				}
				else
				{
					RealParent.Refresh();
				}
			}

			return false;
		}

		public override void HandleGotFocus()
		{
			CreateDummyLayer();
		}

		public override void HandleLostFocus()
		{
			DestroyDummyLayer();
		}

		public void CreateDummyLayer()
		{
			// Removes any earlier preview first, so repeated focus or moves never leave two
			// preview layers on the terrain.
			if( m_kDummyLayer != null )
			{
				DestroyDummyLayer();
			}

			if( Brush != null )
			{
				m_kTextureMask = new HabitatTextureMask();
				m_kTextureMask.Filename = Brush.ImagePath;
				
				// An empty texture name means the brush image gave no usable texture, so no
				// preview is built and the mask is cleared to keep the pair consistent.
				if( m_kTextureMask.TextureName != "" )
				{
					m_kTextureMask.Size = new Vector2D( Brush.WorldSizeX, Brush.WorldSizeZ );

					m_kTextureMask.CreateRemote();

					m_kDummyLayer = new HabitatTexture();
					m_kDummyLayer.Filename = Brush.ImagePath;
					m_kDummyLayer.CreateRemote();

					// The highest layer index, so the brush preview sorts above every real habitat
					// layer.
					m_kDummyLayer.Layer = int.MaxValue;
					m_kDummyLayer.Mask = m_kTextureMask;
					m_kDummyLayer.Size = new Vector2D( Brush.WorldSizeX, Brush.WorldSizeZ );

					RealParent.World.Terrain.AddLayer( m_kDummyLayer );
				}
				else
				{
					m_kTextureMask = null;
				}
			}
		}

		public void DestroyDummyLayer()
		{
			if( m_kDummyLayer != null )
			{
				// Must run before the fields are cleared, since the terrain needs the same
				// instance to remove it.
				RealParent.World.Terrain.RemoveLayer( m_kDummyLayer );
				m_kDummyLayer = null;
				m_kTextureMask = null;
			}
		}
	}

	/// <summary>
	/// Tool mode that removes trees under the brush.
	/// </summary>
	public class TreeRemoveBrushMode : ToolMode
	{
		HabitatVegetationLayer m_kVegetationLayer;
		TerrainVegetationBrush m_kBrush;

		HabitatTexture m_kDummyLayer = null;
		HabitatTextureMask m_kTextureMask = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeRemoveBrushMode()
		{
		}

		/// <summary>
		/// Accessor to RealParent.
		/// </summary>
		public TeslaViewPanelSLED RealParent
		{
			get { return (TeslaViewPanelSLED)Parent; }
		}

		public HabitatVegetationLayer VegetationLayer
		{
			get{ return m_kVegetationLayer; }
			set{ m_kVegetationLayer = value; }
		}

		public TerrainVegetationBrush Brush
		{
			get{ return m_kBrush; }
			set{ m_kBrush = value; }
		}

		public override bool HandleMouseDown( MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left )
			{
				if( VegetationLayer != null && Brush != null )
				{
					Vector3D pos;
					if( ((SLEDCamera)RealParent.theCamera).GetGroundPoint( e.X, e.Y, out pos ) )
					{
						TeslaClientSLED.SLEDInstance.RemoveTrees( VegetationLayer, Brush, pos.x, pos.z );
						RealParent.World.RenderAllCameras();
					}
				}

				return true;
			}

			return false;
		}

		public override bool HandleMouseMove( MouseEventArgs e, Point delta )
		{
			Vector3D pos;
			bool bOnGround = ((SLEDCamera)RealParent.theCamera).GetGroundPoint( e.X, e.Y, out pos );

			if( VegetationLayer != null )
			{
				if( Brush != null )
				{
					if( m_kTextureMask != null )
					{
						// if the dummy layer exists we are editing an existing layer so I need to 
						// update the data rather than delete it and recreate it
						m_kTextureMask.Center = new Vector2D( pos.x, pos.z );
						m_kDummyLayer.Center = new Vector2D( pos.x, pos.z );
					}
					else
					{
						CreateDummyLayer();
					}
				}

				if ( e.Button == MouseButtons.Left )
				{
					// Painting uses the left mouse button to ignore the rotate lock caused by the
					//	middle and right mouse button.
					if( Brush != null && bOnGround )
					{
						// Unlike placing, removal has no spacing check and runs on every move
						// while the left button is held.
						TeslaClientSLED.SLEDInstance.RemoveTrees( VegetationLayer, Brush, pos.x, pos.z );
						RealParent.Refresh();
					}
					return true;
				}
				else
				{
					RealParent.Refresh();
				}
			}

			return false;
		}

		public override void HandleGotFocus()
		{
			CreateDummyLayer();
		}

		public override void HandleLostFocus()
		{
			DestroyDummyLayer();
		}

		public void CreateDummyLayer()
		{
			if( m_kDummyLayer != null )
			{
				DestroyDummyLayer();
			}

			if( Brush != null )
			{
				m_kTextureMask = new HabitatTextureMask();
				m_kTextureMask.Filename = Brush.ImagePath;
				
				// Same empty-name rule as the tree placement preview: with no texture name, no
				// preview layer is made.
				if( m_kTextureMask.TextureName != "" )
				{
					m_kTextureMask.Size = new Vector2D( Brush.WorldSizeX, Brush.WorldSizeZ );

					m_kTextureMask.CreateRemote();

					m_kDummyLayer = new HabitatTexture();
					m_kDummyLayer.Filename = Brush.ImagePath;
					m_kDummyLayer.CreateRemote();

					m_kDummyLayer.Layer = int.MaxValue;
					m_kDummyLayer.Mask = m_kTextureMask;
					m_kDummyLayer.Size = new Vector2D( Brush.WorldSizeX, Brush.WorldSizeZ );

					RealParent.World.Terrain.AddLayer( m_kDummyLayer );
				}
				else
				{
					m_kTextureMask = null;
				}
			}
		}

		public void DestroyDummyLayer()
		{
			if( m_kDummyLayer != null )
			{
				RealParent.World.Terrain.RemoveLayer( m_kDummyLayer );
				m_kDummyLayer = null;
				m_kTextureMask = null;
			}
		}
	}

	/// <summary>
	/// Tool mode that removes all trees inside a dragged rectangle.
	/// </summary>
	public class TreeRemoveMode : ToolMode
	{
		Point m_kStartPoint;
		Point m_kEndPoint;

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeRemoveMode()
		{
		}

		/// <summary>
		/// Accessor to RealParent.
		/// </summary>
		public TeslaViewPanelSLED RealParent
		{
			get { return (TeslaViewPanelSLED)Parent; }
		}

		/// <summary>
		/// A left press starts the rectangle at the cursor.
		/// </summary>
		public override bool HandleMouseDown( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				m_kStartPoint = new Point( e.X, e.Y );
				m_kEndPoint = m_kStartPoint;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Dragging with the left button moves the rectangle's other corner to the cursor.
		/// </summary>
		public override bool HandleMouseMove( MouseEventArgs e, Point delta )
		{
			if ( e.Button == MouseButtons.Left )
			{
				m_kEndPoint = new Point( e.X, e.Y );
				RealParent.Refresh();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Handle left button release.  This operation removes the trees inside the dragged rectangle
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public override bool HandleMouseUp( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				// build the rectangle and get the width/height and world position
				Rectangle r = RectangleFromPoints( m_kStartPoint, m_kEndPoint );
				Vector3D topLeft;
				((SLEDCamera)RealParent.theCamera).GetGroundPoint( r.Left, r.Top, out topLeft );
				Vector3D bottomRight;
				((SLEDCamera)RealParent.theCamera).GetGroundPoint( r.Right, r.Bottom, out bottomRight );

				// calc width and height
				float width = Math.Abs( topLeft.x - bottomRight.x );
				float height = Math.Abs( topLeft.z - bottomRight.z );

				// iterate through the layers and find the real one to remove from
				foreach( HabitatVegetationLayer vegLayer in RealParent.World.Terrain.VegetationLayers )
				{
					vegLayer.RemoveTree( topLeft.x, topLeft.z, width, height );
				}

				RealParent.World.RenderAllCameras();

				return true;
			}

			return false;
		}

		public override void HandlePaint( PaintEventArgs e )
		{
			// The dashed rectangle is drawn only while the left button is held, so it vanishes
			// once the removal has run on release.
			if( ( Control.MouseButtons & MouseButtons.Left ) > 0 )
			{
				Pen p = new Pen( Color.Yellow );
				p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				Rectangle r = RectangleFromPoints( m_kStartPoint, m_kEndPoint );
				e.Graphics.DrawRectangle( p, r );
			}
		}
	}
}
