/*
 * Base for manipulating a tooth model in an Eyeshot viewport. It holds the target, its colors,
 * position and a pending delta, and raises a property-change notification whenever one of them
 * changes. Host code forwards mouse events through CheckMouseDown, CheckMouseMove and
 * CheckMouseUp. A press starts a manipulation only on the "Tooth" block reference. The moves and
 * the release are passed on only while that manipulation runs. Subclasses change Delta as the
 * mouse moves, and SubmitDelta reports the accumulated value before zeroing it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Drawing;
using Eyeshot = devDept.Eyeshot;
using Entities = devDept.Eyeshot.Entities;
namespace cyleLio.Manipulation
{
    public abstract class ToothManipulatorBase : temp
    {
        /// <summary>
        /// Set by OnMouseDown and cleared by OnMouseUp. It gates whether moves and releases are
        /// forwarded, so a drag continues only after a press on the tooth.
        /// </summary>
        protected bool _isManipulating;
        private bool _isHover;

        private cyleLio.Core.Model.ToothBase _target;
        public cyleLio.Core.Model.ToothBase Target
        {
            get
            {
                return _target;
            }
            set
            {
                if (_target != value)
                {
                    _target = value;
                    OnPropertyChanged("Target");
                }
            }
        }

        private Color color = Color.FromArgb(244, 244, 244);
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;
                    OnPropertyChanged("Color");
                }
            }
        }

        private Color _colorHover = Color.Black;
        public Color ColorHover
        {
            get
            {
                return _colorHover;
            }
            set
            {
                if (_colorHover != value)
                {
                    _colorHover = value;
                    OnPropertyChanged("ColorHover");
                }
            }
        }


        private devDept.Geometry.Point3D _position;
        public devDept.Geometry.Point3D Position
        {
            get
            {
                return _position;
            }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        /// <summary>
        /// Running offset of the current manipulation. Every real change raises DeltaChanged before
        /// the "Delta" property notification.
        /// </summary>
        private double _delta;
        public double Delta
        {
            get
            {
                return _delta;
            }
            set
            {
                if (_delta != value)
                {
                    _delta = value;
                    OnDeltaChanged(_delta);
                    OnPropertyChanged("Delta");
                }
            }
        }

        protected void OnDeltaChanged(double delta)
        {
            if (DeltaChanged != null)
            {
                DeltaChanged(this, delta);
            }
        }

        protected void OnDeltaSubmitted(double delta)
        {
            if (DeltaSubmitted != null)
            {
                DeltaSubmitted(this, new DeltaSubmittedEventArgs(delta));
            }
        }

        /// <summary>
        /// Reports the current Delta and then zeroes it. Zeroing a non-zero Delta raises
        /// DeltaChanged again with 0. If Delta is already 0, DeltaSubmitted still fires with 0, but
        /// no change events do.
        /// </summary>
        protected virtual void SubmitDelta()
        {
            OnDeltaSubmitted(Delta);
            Delta = 0;
        }

        /// <summary>
        /// For example, SubmitDelta(2.5) from 0 raises DeltaChanged(2.5), then DeltaSubmitted(2.5),
        /// then DeltaChanged(0).
        /// </summary>
        public void SubmitDelta(double delta)
        {
            Delta = delta;
            SubmitDelta();
        }


        public override void Enable(Eyeshot.ViewportLayout viewportLayout)
        {
            base.Enable(viewportLayout);
        }

        /// <summary>
        /// Only clears Target. The manipulating flag and Delta keep their values.
        /// </summary>
        public override void Cancel()
        {
            Target = null;
        }

        protected void UpdateGeometryColor()
        { 
            // Single requires exactly one block reference named "Tooth" among the viewport
            // entities and throws otherwise.
            Entities.BlockReference geometry = (Entities.BlockReference)ViewportLayout.Entities.Single(br =>
                br is Entities.BlockReference && (br as Entities.BlockReference).BlockName.Equals("Tooth"));
            if (geometry != null)
            {
                geometry.Color = _isHover ? ColorHover : Color;
                ViewportLayout.Invalidate();
            }
        }

        /// <summary>
        /// Empty here, so subclasses override it to turn mouse motion into Delta changes.
        /// </summary>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        { 
        }

        protected override void OnMouseDown(System.Windows.Input.MouseEventArgs e)
        {
            _isManipulating = true;
            if (DeltaStart != null)
            {
                DeltaStart(this, new DeltaStartEventArgs(_isManipulating));
            }
            // Capturing keeps move and up events coming to the viewport even when the cursor
            // leaves it mid-drag.
            ViewportLayout.CaptureMouse();
        }
        protected override void OnMouseUp(System.Windows.Input.MouseEventArgs e)
        {
            _isManipulating = false;
            if (DeltaCompleted != null)
            {
                DeltaCompleted(this, new DeltaCompletedEventArgs(_isManipulating));
            }
            // Releases the capture taken in OnMouseDown.
            ViewportLayout.ReleaseMouseCapture();
        }
        
        public void CheckMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            if (_isManipulating)
            {
                OnMouseMove(e);
                // Marking the event handled keeps routed-event handlers that skip handled events
                // from also reacting to the drag.
                e.Handled = true;
            }
        }

        public void CheckMouseDown(System.Windows.Input.MouseEventArgs e)
        {
            // Hit-tests the viewport at the mouse position. A negative index is treated as nothing
            // under the cursor.
            int entityUnderCusor = ViewportLayout.GetEntityUnderMouseCursor(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), true);
            if (entityUnderCusor >= 0)
            {
                Entities.BlockReference br = ViewportLayout.Entities[entityUnderCusor] as Entities.BlockReference;

                // Presses on other entities, or on empty space, are left unhandled so normal
                // viewport interaction continues.
                if ((br != null) && (br.BlockName == "Tooth"))
                {
                    OnMouseDown(e);
                    e.Handled = true;
                }
            }
        }

    
        public void CheckMouseUp(System.Windows.Input.MouseEventArgs e)
        {
            // Without this check, a release that did not end a manipulation would raise
            // DeltaCompleted and release a capture never taken.
            if (_isManipulating)
            {
                OnMouseUp(e);
                e.Handled = true;
            }
        }

        public event DeltaChangedEventHandler DeltaChanged;
        public event DeltaSubmittedEventHandler DeltaSubmitted;
        public event DeltaStartHandler DeltaStart;
        public event DeltaCompletedHandler DeltaCompleted;
    }


}
