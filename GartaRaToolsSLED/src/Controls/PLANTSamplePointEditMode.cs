/*
 * An editing mode for the sample points of a PLANTBranchLOD shown in a view panel. A left-button
 * drag in the Front, Top or Side view moves every selected non-root sample by the mouse step,
 * projected onto an axis plane through the dragged widget. Ctrl-click with no current widget
 * inserts a new sample after the highest-indexed selected one and places it on an axis plane
 * through the world origin. Delete removes the selected non-root samples. After each change all
 * cameras are redrawn, and the property editor follows the clicked sample.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Belief.Math3D;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Common.Controls;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	public class PLANTSamplePointEditMode : WidgetMode
	{
		/// <summary>
		/// Branch level of detail whose Samples list receives new points. It is read on mouse-down
		/// for insertion indices and for the radius of a new point.
		/// </summary>
		private PLANTBranchLOD m_kLOD = null;

		/// <summary>
		/// Property editor that is refreshed during drags and pointed at the clicked sample on
		/// mouse-down.
		/// </summary>
		private PropertyEditor m_kSampleEditor = null;

		public PLANTSamplePointEditMode()
		{
		}

		public PLANTBranchLOD LOD
		{
			get {	return m_kLOD;		}
			set {	m_kLOD = value;		}
		}

		public PropertyEditor SampleEditor
		{
			get {	return m_kSampleEditor;		}
			set {	m_kSampleEditor = value;	}
		}

		public override bool HandleMouseMove(MouseEventArgs e, Point Delta)
		{
			base.HandleMouseMove (e, Delta);

			TeslaCamera CameraToChange = RealParent.theCamera;

			// Dragging needs a current non-root widget, the left button and a non-Free view. The
			// switch below has no Free case, so no plane would exist for that view.
			if (m_kCurrentWidget != null && !((PLANTSamplePointWidget)m_kCurrentWidget).Sample.IsRootSample && CameraToChange.ViewType != ViewType.Free && e.Button == MouseButtons.Left )
			{
				Plane TranslationPlane = Plane.Zero;
				// Pick the plane that's going to move along.
				switch ( CameraToChange.ViewType )
				{
					// Each view uses the axis plane through the dragged widget's position. For
					// example, Front uses the Z axis, so the motion stays in the view plane at
					// that widget's depth.
					case ViewType.Front: TranslationPlane = new Plane( Vector3D.ZAxis, m_kCurrentWidget.Position ); break;
					case ViewType.Top: TranslationPlane = new Plane( Vector3D.YAxis, m_kCurrentWidget.Position ); break;
					case ViewType.Side: TranslationPlane = new Plane( Vector3D.XAxis, m_kCurrentWidget.Position ); break;
				}

				// Project the previous point onto the plane
				Vector3D vWorkOrigin;
				Vector3D vWorkDirection;
				// Subtracting Delta recovers the previous cursor position, so the two rays span
				// exactly one mouse step.
				CameraToChange.GetCameraRay( e.X - Delta.X, e.Y - Delta.Y, out vWorkOrigin, out vWorkDirection );
				// The ray is turned into a segment reaching a million units along its direction,
				// for the plane intersection.
				Vector3D vPreviousPoint = TranslationPlane.GetIntersection( vWorkOrigin, vWorkOrigin + vWorkDirection*1000000.0f );

				CameraToChange.GetCameraRay( e.X, e.Y, out vWorkOrigin, out vWorkDirection );
				Vector3D vCurrentPoint = TranslationPlane.GetIntersection( vWorkOrigin, vWorkOrigin + vWorkDirection * 1000000.0f );

				// Now, translate all the non-root ones.
				Vector3D vDistanceMoved = -(vPreviousPoint - vCurrentPoint );

				// Every selected widget moves by the same offset, not only the one under the
				// cursor, while root samples stay in place. Each selected item must be a
				// PLANTSamplePointWidget for this cast to succeed.
				foreach ( PLANTSamplePointWidget Widget in TeslaViewPanelWidget.SelectedList )
				{
					if ( !Widget.Sample.IsRootSample )
						Widget.Position += vDistanceMoved;
				}

				RealParent.TeslaWorld.RenderAllCameras();

				// Update the property inspector
				SampleEditor.RefreshPropertyValues();
				
			}

			return false;
		}

		public override bool HandleMouseDown(MouseEventArgs e)
		{
			// If the control key is held, we want to create a widget at this position.  Get the index
			// of the smallest (largest in index) selected sample point.  We're going to put the new
			// one before it.

			int iNewPointIndex = -1;
			// This runs before the base handler and yields one past the largest selected index, or
			// -1 with no selection. For example, selected samples at 2 and 5 give 6, so the new
			// point follows index 5. A selected sample missing from the list gives 0.
			foreach ( PLANTSamplePointWidget Widget in TeslaViewPanelWidget.SelectedList )
			{
				int iPointIndex = LOD.Samples.Children.IndexOf( Widget.Sample ) + 1;
				iNewPointIndex = iNewPointIndex < iPointIndex ? iPointIndex : iNewPointIndex;
			}

			base.HandleMouseDown (e);

			// A point is created only when the base handler left no current widget, the left
			// button is down and Ctrl is held.
			if ( m_kCurrentWidget == null && e.Button == MouseButtons.Left && ( Control.ModifierKeys & Keys.Control ) > 0 )
			{
				// The new point takes the value LOD.LastRadius reports before the new sample is
				// added.
				float fNewRadius = LOD.LastRadius;

				// Add a new one
				PLANTSamplePoint p = new PLANTSamplePoint();
				// With no selection the sample goes through AddSample; otherwise it is inserted at
				// the computed index.
				if ( iNewPointIndex == -1 )
					LOD.AddSample( p );
				else
					LOD.Samples.Insert( iNewPointIndex, p );

				p.Radius = fNewRadius;

				// Create a widget to put in it.
				PLANTSamplePointWidget Widget = new PLANTSamplePointWidget( p );
				RealParent.TeslaWorld.Widgets.Add( Widget );

				// Get the new position of the widget.
				Plane TranslationPlane = Plane.Zero;
				// Unlike dragging, placement uses an axis plane through the world origin. The Free
				// view uses the same Y-axis plane as Top.
				switch ( RealParent.theCamera.ViewType )
				{
					case ViewType.Front: TranslationPlane = new Plane( Vector3D.ZAxis, Vector3D.Zero ); break;
					case ViewType.Top: TranslationPlane = new Plane( Vector3D.YAxis, Vector3D.Zero ); break;
					case ViewType.Side: TranslationPlane = new Plane( Vector3D.XAxis, Vector3D.Zero ); break;
					case ViewType.Free: TranslationPlane = new Plane( Vector3D.YAxis, Vector3D.Zero ); break;
				}

				Vector3D vWorkOrigin;
				Vector3D vWorkDirection;
				RealParent.theCamera.GetCameraRay( e.X, e.Y, out vWorkOrigin, out vWorkDirection );
			
				Widget.Position = TranslationPlane.GetIntersection( vWorkOrigin, vWorkOrigin + vWorkDirection*1000000.0f );
				// The new widget becomes current and selected, so a drag that follows moves it
				// straight away.
				m_kCurrentWidget = Widget;
				m_kCurrentWidget.Selected = true;
				RealParent.TeslaWorld.RenderAllCameras();
				return true;
			}
			else
			{
				// Otherwise the property editor shows the clicked sample, or nothing when no
				// widget is current.
				SampleEditor.SelectedObject = m_kCurrentWidget == null ? null : ((PLANTSamplePointWidget)m_kCurrentWidget).Sample;
				RealParent.TeslaWorld.RenderAllCameras();
				return false;
			}
		}

		public override bool HandleKeyDown(KeyEventArgs e)
		{
			if ( e.KeyData == Keys.Delete )
			{
				// Loops over a copy of the selection, since each step deselects and removes
				// widgets.
				ArrayList SelectedList = new ArrayList( TeslaViewPanelWidget.SelectedList );
				foreach ( PLANTSamplePointWidget Widget in SelectedList )
				{
					if ( !Widget.Sample.IsRootSample )
					{
						Widget.Selected = false;
						RealParent.TeslaWorld.Widgets.Remove( Widget );
						// The widget leaves the world first, and then the sample's DestroyRemote
						// is called. Root samples are skipped and kept.
						Widget.Sample.DestroyRemote();
					}
				}

				RealParent.TeslaWorld.RenderAllCameras();
				return true;
			}

			return false;
		}

		public override void HandlePaint(PaintEventArgs e)
		{
			base.HandlePaint (e);

			string s = "";

			// Labels the top-left corner with the camera's view name; the Side view is shown as
			// "Right".
			switch ( RealParent.theCamera.ViewType )
			{
				case ViewType.Front: s = "Front"; break;
				case ViewType.Top: s = "Top"; break;
				case ViewType.Side: s = "Right"; break;
				case ViewType.Free: s = "Free"; break;
			}
		
			e.Graphics.DrawString( s, RealParent.Font, Brushes.White, 0, 0 );
		}

	}
}
