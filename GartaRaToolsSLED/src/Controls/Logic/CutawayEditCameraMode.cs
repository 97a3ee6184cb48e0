/*
 * Drives a view panel's camera for cutaway editing and reports its position to the dialog.
 * Middle-mouse drag pans the camera, or rotates it when Ctrl is held, and the wheel zooms. After
 * each rotation, pan or perspective zoom, the distance and angles are sent through UpdateStatus.
 * Angles are measured against Forward around Center. Setting LockedObjectView to true snapshots
 * the placement angles and distance, then blocks panning and zooming; from then on the dialog gets
 * those fixed values plus the camera's current viewing direction. m_fUnits is set by wheel zoom
 * and added, doubled, to the reported distance.
 */
using System;
using Belief.Math3D;

using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Dialogs.Logic;

namespace GartaRa.Tools.SLED.Controls.Logic {
    public class CutawayEditCameraMode : BasicCameraMode {
        #region Private Data
        /// <summary>
        /// Receives every status update; it is assigned in the constructor and used without a null
        /// check.
        /// </summary>
        CutawayEditDlg m_kDlg = null;

        /// <summary>
        /// Reference direction for both horizontal angles; only its XZ projection is used, so its y
        /// component and length do not matter.
        /// </summary>
        Vector3D m_kForward;
        public Vector3D Forward {
            get {
                return m_kForward;
            }
            set {
                m_kForward = value;
            }
        }

        Vector3D m_kUp;
        public Vector3D Up {
            get {
                return m_kUp;
            }
            set {
                m_kUp = value;
            }
        }

        protected bool m_bLockedObjectView = false;
        /// <summary>
        /// Set this to true to indicate you want the camera mode
        /// to update the statusbar as a point of view
        /// </summary>
        public bool LockedObjectView {
            get {
                return m_bLockedObjectView;
            }
            set {
                m_bLockedObjectView = value;
                // Snapshot taken on locking: the two placement angles are stored, and
                // CalculatePlacementVert also refreshes m_fDist, so the locked status keeps
                // reporting this distance.
                if ( m_bLockedObjectView ) {
                    m_iPlacementHoriz = CalculatePlacementHoriz();
                    m_iPlacementVert = CalculatePlacementVert();
                    UpdateStatusBar( m_fUnits );
                }
            }
        }

        /// <summary>
        /// Placement angles stored when the view is locked; only the locked branch of
        /// UpdateStatusBar reads them.
        /// </summary>
        protected int m_iPlacementHoriz = 0;
        protected int m_iPlacementVert = 0;
        /// <summary>
        /// Camera-to-Center distance, written only by CalculatePlacementVert.
        /// </summary>
        protected float m_fDist = 0;
        /// <summary>
        /// Current wheel step size, starting at 10 until the first perspective zoom replaces it.
        /// </summary>
        protected float m_fUnits = 10;

        protected bool m_bDropandWatch;
        public bool DropandWatch {
            get {
                return m_bDropandWatch;
            }
            set {
                m_bDropandWatch = value;
            }
        }

        #endregion

        /// <summary>
        /// The dialog is told the distance and angles whenever the camera moves.
        /// </summary>
        public CutawayEditCameraMode( TeslaViewPanel kParent, CutawayEditDlg kDlg ) : base( kParent ) {
            m_kDlg = kDlg;
        }

        #region Public Members
        /// <summary>
        /// calculates the horizontal orientation of the camera in regards to the xz plane
        /// </summary>
        private int CalculatePlacementHoriz() {
            // Returns 0 to 359 degrees around the vertical axis between the Center-to-camera
            // offset and Forward, both flattened onto XZ. Acos gives 0 to 180, and the
            // cross-product sign folds the other side into 180 to 360. Example: a camera exactly
            // opposite Forward gives a dot of -1, so 180. If either flattened vector has zero
            // length, the result is 0.
            Vector3D vOrigin = Center;
            Vector3D vCam = RealParent.theCamera.Position - vOrigin;
            vCam.y = 0;

            Vector3D vObj = this.Forward;
            vObj.y = 0;

            double fValue = 0;
            if ( ( vCam.GetMagnitude() != 0 ) && ( vObj.GetMagnitude() != 0 ) ) {
                vCam.Normalize();
                vObj.Normalize();
                fValue = Math.Acos( Vector3D.Dot( vCam, vObj ) );
                fValue = Math3D.RadToDeg( fValue );

                //Determine the sign
                if ( Vector3D.Cross( vCam, vObj ).y < 0 ) {
                    fValue = 360 - fValue;
                }
            }

            return (int)fValue;
        }

        /// <summary>
        /// calculates the angle of the camera in regards to the xz plane
        /// </summary>
        private int CalculatePlacementVert() {
            // Elevation of the camera above Center as asin(height / distance). Example: distance
            // 10 and height 5 give asin(0.5) = 30 degrees. It also stores that distance in m_fDist
            // as a side effect.
            Vector3D vOrigin = Center;
            Vector3D vCam = RealParent.theCamera.Position - vOrigin;

            m_fDist = vCam.GetMagnitude();
            double fValue = Math.Asin( vCam.y / m_fDist );
            fValue = Math3D.RadToDeg( fValue );
            return (int)fValue;
        }

        private int CalculateCameraHoriz() {
            // Same measurement as CalculatePlacementHoriz, but for the direction the camera faces
            // (its rotation's Z vector) rather than where it sits.
            Vector3D vCam = RealParent.theCamera.Rotation.ZVector;
            vCam.y = 0;

            Vector3D vObj = this.Forward;
            vObj.y = 0;

            double fValue = 0;
            if ( ( vCam.GetMagnitude() != 0 ) && ( vObj.GetMagnitude() != 0 ) ) {
                vCam.Normalize();
                vObj.Normalize();
                fValue = Math.Acos( Vector3D.Dot( vCam, vObj ) );
                fValue = Math3D.RadToDeg( fValue );

                //Determine the sign
                if ( Vector3D.Cross( vCam, vObj ).y < 0 ) {
                    fValue = 360 - fValue;
                }
            }

            return (int)fValue;
        }

        private int CalculateCameraVert() {
            // Pitch of the viewing direction as atan(|y| / horizontal length), negated when y is
            // positive. Example: Z vector (0,1,1) gives atan(1) = 45, reported as -45. A
            // straight-up or straight-down direction has no horizontal part and yields 0.
            Vector3D vCam = RealParent.theCamera.Rotation.ZVector;
            Vector3D vCamXZ = vCam;
            vCamXZ.y = 0;

            double fValue = 0;
            if ( ( vCam.GetMagnitude() != 0 ) && ( vCamXZ.GetMagnitude() != 0 ) ) {

                fValue = Math.Atan( Math.Abs( vCam.y ) / vCamXZ.GetMagnitude() );
                fValue = Math3D.RadToDeg( fValue );

                if ( vCam.y > 0 ) {
                    fValue = -fValue;
                }
            }

            return (int)fValue;
        }

        /// <summary>
        /// Reported distance is m_fDist plus twice fOffSet, truncated; for example 95.6 + 2 * 10
        /// gives 115. Unlocked, placement is recomputed and the view-direction angles are 0; the
        /// vertical placement is negated unless DropandWatch is set.
        /// </summary>
        public void UpdateStatusBar( float fOffSet ) {
            int iPlacementHoriz;
            int iPlacementVert;
            if ( ! m_bLockedObjectView ) {
                iPlacementHoriz = CalculatePlacementHoriz();
                iPlacementVert = CalculatePlacementVert();

                if ( !m_bDropandWatch ) {
                    m_kDlg.UpdateStatus( (int)( m_fDist + ( 2 * fOffSet ) ), iPlacementHoriz, -iPlacementVert, 0, 0 );
                } else {
                    m_kDlg.UpdateStatus( (int)( m_fDist + ( 2 * fOffSet ) ), iPlacementHoriz, iPlacementVert, 0, 0 );
                }
            } else {
                //Do Viewfrom Horiz and Vert

                //get the roation of the camera
                int iDirHoriz = CalculateCameraHoriz();
                int iDirVert = CalculateCameraVert();

                // Locked branch: m_fDist is not recomputed here, so distance and placement stay as
                // captured when locking, while only the direction angles follow the camera.
                m_kDlg.UpdateStatus( (int)( m_fDist + ( 2 * fOffSet ) ), m_iPlacementHoriz, -m_iPlacementVert, iDirHoriz, iDirVert );
            }
        }

        /// <summary>
        /// true reports with the current wheel step as offset; false reports the bare distance.
        /// </summary>
        public void UpdateStatusBar( bool bOffset ) {
            if ( bOffset ) {
                UpdateStatusBar( m_fUnits );
            } else {
                UpdateStatusBar();
            }
        }

        public void UpdateStatusBar() {
            int iPlacementHoriz;
            int iPlacementVert;
            if ( ! m_bLockedObjectView ) {
                iPlacementHoriz = CalculatePlacementHoriz();
                iPlacementVert = CalculatePlacementVert();

                if ( !m_bDropandWatch ) {
                    m_kDlg.UpdateStatus( (int)( m_fDist ), iPlacementHoriz, -iPlacementVert, 0, 0 );
                } else {
                    m_kDlg.UpdateStatus( (int)( m_fDist ), iPlacementHoriz, iPlacementVert, 0, 0 );
                }
            } else {
                //Do Viewfrom Horiz and Vert

                //get the roation of the camera
                int iDirHoriz = CalculateCameraHoriz();
                int iDirVert = CalculateCameraVert();

                m_kDlg.UpdateStatus( (int)( m_fDist ), m_iPlacementHoriz, -m_iPlacementVert, iDirHoriz, iDirVert );
            }
        }

        public override bool HandleMouseMove( System.Windows.Forms.MouseEventArgs e, System.Drawing.Point Delta ) {
            TeslaCamera kCamera = RealParent.theCamera;
            if ( kCamera != null ) {
                bool bRet = false;

                // Only the middle button is handled; it returns true whenever a camera exists,
                // even if locks prevent any movement.
                switch ( e.Button ) {
                    case System.Windows.Forms.MouseButtons.Middle: {
                            // Drag is measured as a fraction of the panel, so a full-width drag
                            // turns the camera 2π radians.
                            float fXPerc = Delta.X / (float)RealParent.Width;
                            float fYPerc = Delta.Y / (float)RealParent.Height;
                            if ( ( System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control ) == System.Windows.Forms.Keys.Control ) {
                                if ( false == kCamera.LockedToPlane ) {
                                    // Unlocked, the camera orbits Center; locked, it turns in
                                    // place about its own position, which leaves the snapshot
                                    // placement unchanged.
                                    if ( !LockedObjectView ) {
                                        kCamera.RotateAroundPoint( (float)( -2 * Math.PI * fXPerc ), Vector3D.YAxis, this.Center );
                                        kCamera.RotateAroundPoint( (float)( 2 * Math.PI * fYPerc ), kCamera.Right, Center );
                                    } else {
                                        kCamera.RotateAroundPoint( (float)( -2 * Math.PI * fXPerc ), Vector3D.YAxis, kCamera.Position );
                                        kCamera.RotateAroundPoint( (float)( 2 * Math.PI * fYPerc ), kCamera.Right, kCamera.Position );
                                    }

                                    UpdateStatusBar( m_fUnits );

                                    kCamera.Update();
                                }
                            } else {
                                //Disallow if camera is locked
                                if ( !LockedObjectView ) {
                                    // Panning drags the scene across a pivot plane: the front, top
                                    // and right views use the matching axis plane through the
                                    // origin, and perspective uses the plane through Center facing
                                    // the camera. Any other view type keeps Plane.Zero.
                                    Plane plPivot = Plane.Zero;
                                    switch ( kCamera.ViewType ) {
                                        case ViewType.Front:
                                            plPivot = new Plane( Vector3D.ZAxis, Vector3D.Zero );
                                            break;
                                        case ViewType.Top:
                                            plPivot = new Plane( Vector3D.YAxis, Vector3D.Zero );
                                            break;
                                        case ViewType.Right:
                                            plPivot = new Plane( Vector3D.XAxis, Vector3D.Zero );
                                            break;
                                        case ViewType.Perspective:
                                            plPivot = new Plane( kCamera.Direction, Center );
                                            break;
                                    }

                                    Vector3D vOrigin, vForward;
                                    // Rays from the previous cursor position (current minus Delta)
                                    // and the current one are intersected with the plane. Moving
                                    // the camera by their difference keeps the grabbed point under
                                    // the cursor.
                                    kCamera.GetCameraRay( e.X - Delta.X, e.Y - Delta.Y, out vOrigin, out vForward );
                                    Vector3D kVector1 = plPivot.GetIntersection( vOrigin, vOrigin + ( vForward * 1000000.0f ) );

                                    kCamera.GetCameraRay( e.X, e.Y, out vOrigin, out vForward );
                                    Vector3D kVector2 = plPivot.GetIntersection( vOrigin, vOrigin + ( vForward * 1000000.0f ) );

                                    kCamera.Position += ( kVector1 - kVector2 );

                                    UpdateStatusBar( m_fUnits );

                                    kCamera.Update();
                                }
                            }

                            bRet = true;
                            break;
                        }
                }

                return bRet;
            }
            return false;
        }

        public override bool HandleMouseWheel( System.Windows.Forms.MouseEventArgs e ) {
            //Offset camera for statusbar purpose

            if ( LockedObjectView ) {
                return true;
            }

            TeslaCamera kCamera = RealParent.theCamera;
            if ( null != kCamera ) {
                if ( !kCamera.ParallelProjection ) {
                    // Each notch moves one step whatever its magnitude.
                    float fDir = e.Delta / 120.0f;
                    fDir = ( fDir > 0.0f ) ? 1.0f : -1.0f; //Don't want to move 3 times the amount when we have a top view

                    //Find the CenterPOint
                    Vector3D vCenter = Center;
                    Vector3D vCent = vCenter - kCamera.Position;

                    float fValue = vCent.GetMagnitude();
                    // Clamping to 1 keeps Log10 non-negative, so the step is at least 1.
                    if ( fValue < 1 ) {
                        fValue = 1;
                    }

                    // Step is the power of ten at or below the distance, capped at 1000; for
                    // example, a distance of 250 gives 100.
                    float fUnits = (float)Math.Pow( 10, Math.Floor( Math.Log10( fValue ) ) );
                    if ( fUnits > 1000 ) {
                        fUnits = 1000;
                    }

                    float fDist = fValue + ( fDir * fUnits );
                    // Zooming in across a power of ten shrinks the step. Example: distance 100,
                    // step 100, gives 0; Log10(0) yields a check value of 0, so the step becomes
                    // 10 and the new distance is 90.
                    if ( fDir < 0 ) {
                        //Going in - do the ten thing again
                        if ( (float)Math.Abs( fDist ) < fValue ) {
                            //logic to see if the distance is going crossing a trigger
                            float fCheckUnits = (float)Math.Pow( 10, Math.Floor( Math.Log10( fDist ) ) );
                            if ( fCheckUnits < fUnits ) {
                                //We have hit the threshold and need to move faster
                                fUnits /= 10;
                                fDist = fValue + ( fDir * fUnits );
                            }
                        }
                    }

                    Vector3D vNewPos = kCamera.Position;

                    // The camera is placed on the line through Center opposite its viewing
                    // direction, so any sideways offset from Center is dropped.
                    vNewPos = vCenter + kCamera.Direction * -fDist;

                    kCamera.Position = vNewPos;
                    //Scroll toward the point
                    m_fUnits = fUnits;

                    UpdateStatusBar( m_fUnits );

                    kCamera.Update();
                } else {
                    float fDir = e.Delta / 120.0f;
                    fDir = ( fDir > 0.0f ) ? 1.0f : -1.0f; //Don't want to move 3 times the amount when we have a top view
                    // Orthographic zoom changes the view width by 1, or by 0.1 once it is below 1
                    // or would drop below 1. Example: 1.5 zoomed in becomes 1.4, not 0.5.
                    if ( ( kCamera.ViewWindow.x < 1.0f ) || ( kCamera.ViewWindow.x + fDir < 1.0f ) ) {
                        fDir *= 0.1f;
                    }

                    float fZoom = kCamera.ViewWindow.x + fDir;
                    fZoom = ( fZoom < 0.1f ) ? 0.1f : fZoom;

                    // The width is floored at 0.1 and the height is kept at three quarters of it;
                    // this branch sends no status update.
                    kCamera.ViewWindow = new Vector2D( fZoom, fZoom * 0.75f );
                    kCamera.Update();
                }
            }

            return true;
        }
        #endregion
    }
}
