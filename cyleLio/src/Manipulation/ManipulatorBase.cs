/*
 * Base for an interactive handle drawn in an Eyeshot viewport and attached to a tooth block.
 * Settable state raises OnPropertyChanged so it can be data-bound, and RelativeTransformation also
 * raises TransformationChanged. A derived constructor builds ManipulatorObject, usually with
 * BuildManipulatorBlockReference. Enable then places the handle at the tooth, and the mouse
 * handlers pick it, highlight it on hover and report release. Bury removes the handle's entity and
 * its block from the viewport. ManipulatorObject must be set before Enable or OnMouseMove runs,
 * because both dereference it without a null check.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Core;
using cyleLio.Model;
using cyleLio.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using System.Drawing;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation
{
    public abstract class ManipulatorBase : ModelBase
    {
        private string name;

        /// <summary>
        /// A new GUID is generated once per instance, and Id only exposes it, so it never changes
        /// for the life of the handle.
        /// </summary>
        private string id = Guid.NewGuid().ToString();
        public string Id
        {
            get
            {
                return id;
            }
        }


        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    this.name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private ToothBlockReference target;
        public ToothBlockReference Target
        {
            get
            {
                return target;
            }
            set
            {
                if (target != value)
                {
                    target = value;
                    OnPropertyChanged("Target");
                }
            }
        }

        private ManipulatorBlockReference manipulatorObject;
        public ManipulatorBlockReference ManipulatorObject
        {
            get { return this.manipulatorObject; }
            set
            {
                if (this.manipulatorObject != value)
                {
                    this.manipulatorObject = value;
                    OnPropertyChanged("ManipulatorObject");
                }
            }
        }

        private Point3D location;
        public Point3D Location
        {
            get
            {
                // The null check allows for a location that was never set or was set to null: the
                // getter stores Point3D.Origin and returns it, so callers never receive null.
                if (this.location == null)
                {
                    this.location = Point3D.Origin;
                }

                return this.location;
            }
            set
            {
                if (this.location != value)
                {
                    this.location = value;
                    OnPropertyChanged("Location");
                }
            }
        }

        private double delta;

        /// <summary>
        /// This setter raises only PropertyChanged. DeltaChanged fires only when OnDeltaChanged is
        /// called explicitly.
        /// </summary>
        public double Delta
        {
            get
            {
                return this.delta;
            }
            set
            {
                if (this.delta != value)
                {
                    this.delta = value;
                    OnPropertyChanged("Delta");
                }
            }
        }

        private Transformation relativeTransformation;
        public Transformation RelativeTransformation
        {
            get
            {
                return relativeTransformation;
            }
            // Unlike the other setters, this one has no equality guard. Every assignment, even of
            // the same value, raises TransformationChanged and then PropertyChanged.
            set
            {
                relativeTransformation = value;
                OnTransformationChanged(value);
                OnPropertyChanged("RelativeTransformation");
            }
        }

        private Transformation absoluteTransformation;
        public Transformation AbsoluteTransformation
        {
            get
            {
                return absoluteTransformation;
            }
            // Setting this raises only PropertyChanged, not TransformationChanged.
            set
            {
                absoluteTransformation = value;
                OnPropertyChanged("AbsoluteTransformation");
            }
        }

        private Color renderColor;
        public Color RenderColor
        {
            get
            {
                return renderColor;
            }
            set
            {
                if (renderColor != value)
                {
                    renderColor = value;
                    OnPropertyChanged("RenderColor");
                }
            }
        }

        private Color hoverColor;
        public Color HoverColor
        {
            get
            {
                return hoverColor;
            }
            set
            {
                if (hoverColor != value)
                {
                    hoverColor = value;
                    OnPropertyChanged("HoverColor");
                }
            }
        }

        private ViewportLayout viewportLayout;

        public ViewportLayout ViewportLayout
        {
            get { return this.viewportLayout; }
            set
            {
                if (this.viewportLayout != value)
                {
                    this.viewportLayout = value;
                    OnPropertyChanged("ViewportLayout");
                }
            }
        }

        /// <summary>
        /// Records the block reference found by the last successful OnMouseDown.
        /// </summary>
        private ManipulatorBlockReference selectedBlockReference;

        public delegate void ManipulatorMouseUp();

        public event ManipulatorMouseUp OnManipulatorMouseUp;

        public event DeltaChangedEventHandler DeltaChanged;
        public void OnDeltaChanged(double delta)
        {
            if (DeltaChanged != null)
                DeltaChanged(this, delta);
        }

       



        public event TransformationChangedEventHander TransformationChanged;
        public void OnTransformationChanged(Transformation relativeTransformation)
        {
            if (TransformationChanged != null)
                TransformationChanged(this, new TransformationChangedEventArgs(relativeTransformation));
        }

        /// <summary>
        /// A handle on the given viewport, in the editor's yellow-green and not yet moved. The
        /// derived constructor sets its sizes (and any other colour), then builds ManipulatorObject.
        /// </summary>
        protected ManipulatorBase(ViewportLayout viewportLayout)
        {
            ViewportLayout = viewportLayout;
            RenderColor = Color.FromArgb(120, Color.YellowGreen);
            HoverColor = Color.YellowGreen;
            // These go through the setters, so RelativeTransformation also raises
            // TransformationChanged. No handler can be attached yet, so that call does nothing.
            RelativeTransformation = new Identity();
            AbsoluteTransformation = new Identity();
        }

        protected abstract ManipulatorBlockReference ManipulatorCreator();


       
        public bool IsDragOver = false;

        /// <summary>
        /// 标记Manipulator是否已经被修改了
        /// </summary>
        public bool IsModify = false;





        /// <summary>
        /// This base version uses only the tooth. It stores it as Target and then runs the
        /// parameterless Enable.
        /// </summary>
        public virtual void Enable(ManipulatorType manipulatorType, ToothBlockReference tooth, Curve curve = null)
        {
            this.Target = tooth;



            this.Enable();
        }


        public virtual void Enable()
        {
            // With no target this returns without touching Location or ManipulatorObject.
            if (this.Target == null) return;
            this.Location = Target.Position;

            // The entity is tagged with the jaw of the tooth: "Upper" when Target.Location is
            // Upper, and "Lower" for any other value.
            this.ManipulatorObject.EntityData = Target.Location == DentalUpperLowerKind.Upper ? "Upper" : "Lower";
        }


        /// <summary>
        /// The base implementation is empty, so a call has no effect unless a derived class
        /// overrides it.
        /// </summary>
        public virtual void Enable(Point3D location, Vector3D direction, int index)
        {
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public virtual void Bury()
        {
            if (this.ViewportLayout == null) return;
            if (this.ManipulatorObject == null) return;

            // The entity is removed first, then its block definition if the viewport has one under
            // that name. Invalidate then redraws without the handle.
            this.ViewportLayout.Entities.Remove(this.ManipulatorObject);

            if (this.ViewportLayout.Blocks.Keys.Contains(this.ManipulatorObject.BlockName))
            {
                this.ViewportLayout.Blocks.Remove(this.ManipulatorObject.BlockName);
            }

            this.ViewportLayout.Invalidate();
        }


        /// <summary>
        /// The entities are grouped into a new Block that is registered in blockDic under
        /// blockName. The returned reference starts with an Identity transformation and is coloured
        /// with the current RenderColor, which OnMouseMove later swaps with HoverColor.
        /// </summary>
        public ManipulatorBlockReference BuildManipulatorBlockReference(string blockName, BlockDictionary blockDic, params Entity[] entities)
        {
            Block block;
            block = new Block();
            block.Entities.AddRange(entities);
            blockDic.Add(blockName, block);
            return new ManipulatorBlockReference(new Identity(), blockName)
            {
                ColorMethod = colorMethodType.byLayer,
                Color = RenderColor
            };
        }

        /// <summary>
        /// The sign depends on the tooth number. Numbers up to 8 and from 17 to 24 flip
        /// BuccalVectorAxisX, and all others keep it. For example, Num 5 or 20 gives the negated
        /// axis, and 12 or 30 gives it unchanged.
        /// </summary>
        public Vector3D AdjustTargetBuccalVector()
        {
            int toothNum = Convert.ToInt32(Target.Num);

            if (toothNum <= 8)
            {
                return -1 * Target.BuccalVectorAxisX;
            }
            else if (toothNum >= 17 && toothNum <= 24)
            {
                return -1 * Target.BuccalVectorAxisX;
            }
            else
            {
                return 1 * Target.BuccalVectorAxisX;
            }
        }

        /// <summary>
        /// Numbers 9 to 24 flip DistalVectorAxisY, and all others keep it. For example, 3 keeps the
        /// axis and 10 negates it.
        /// </summary>
        public Vector3D AdjustTargetDistalVector()
        {
            int toothNum = Convert.ToInt32(Target.Num);

            if (toothNum >= 17 && toothNum <= 24 ||
                toothNum >= 9 && toothNum <= 16)
            {
                return -1 * Target.DistalVectorAxisY;
            }
            else
            {
                return 1 * Target.DistalVectorAxisY;
            }
        }

        /// <summary>
        /// Numbers above 16 flip ExtrusionVectorAxisZ. For example, 16 keeps the axis and 17
        /// negates it.
        /// </summary>
        public Vector3D AdjustTargetExtrusionVector()
        {
            int toothNum = Convert.ToInt32(Target.Num);
            if (toothNum > 16)
            {
                return -1 * Target.ExtrusionVectorAxisZ;
            }
            else
            {
                return 1 * Target.ExtrusionVectorAxisZ;
            }
        }




        /// <summary>
        /// A convenience overload that discards the block name returned by the full overload.
        /// </summary>
        protected virtual bool OnMouseDown(MouseButtonEventArgs e)
        {
            string tmp;
            return this.OnMouseDown(e, out tmp);
        }


        /// <summary>
        /// Returns true only when a ManipulatorBlockReference is under the cursor. The drag flags
        /// are reset before the hit test, so a miss also leaves IsDragOver and IsModify false.
        /// </summary>
        protected virtual bool OnMouseDown(MouseButtonEventArgs e, out string blockName)
        {
            int entityIndex = -1;
            ManipulatorBlockReference tmpBlockRef = null;
            IsDragOver = false;
            IsModify = false;
            blockName = string.Empty;
            entityIndex = this.ViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(e.GetPosition(this.ViewportLayout)), true);

            if (entityIndex == -1)
            {
                return false;
            }

            // This guards against an index the hit test returns that falls outside the entity
            // list.
            if (entityIndex >= this.viewportLayout.Entities.Count) return false;

            if (this.viewportLayout.Entities[entityIndex] is ManipulatorBlockReference)
            {
                tmpBlockRef = this.ViewportLayout.Entities[entityIndex] as ManipulatorBlockReference;
            }
            if (tmpBlockRef == null) return false;

            // On a hit, the viewport's interactive action mode is switched to None, so the press
            // drives the handle instead of the viewport's own mouse action.
            this.ViewportLayout.ActionMode = actionType.None;

            blockName = tmpBlockRef.BlockName;

            this.selectedBlockReference = tmpBlockRef;
            return true;
        }

        /// <summary>
        /// Hover highlighting runs only while no mouse button is held. During a drag, colours stay
        /// as they are.
        /// </summary>
        protected virtual void OnMouseMove(MouseEventArgs e)
        {
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }

            if (e.RightButton == MouseButtonState.Pressed)
            {
                return;
            }

            int entityIndex = this.ViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(e.GetPosition(this.ViewportLayout)), true);
            // When nothing is under the cursor, the handle colour is reset but the method returns
            // before Invalidate, so the change shows at the next redraw.
            if (entityIndex < 0)
            {
                this.ManipulatorObject.Color = RenderColor;
                return;
            }

            ManipulatorBlockReference tmpBlockRef = null;
            // Any manipulator block under the cursor is highlighted, including one belonging to
            // another handle. When some other entity is hit, this handle goes back to RenderColor.
            if (this.ViewportLayout.Entities[entityIndex] is ManipulatorBlockReference)
            {
                tmpBlockRef = this.ViewportLayout.Entities[entityIndex] as ManipulatorBlockReference;
            }

            if (tmpBlockRef != null)
            {
                tmpBlockRef.Color = HoverColor;
            }
            else
            {
                this.ManipulatorObject.Color = RenderColor;
            }

            this.ViewportLayout.Invalidate();
        }

        /// <summary>
        /// This releases the WPF mouse capture held by the viewport control.
        /// </summary>
        protected virtual void OnMouseUp(MouseEventArgs e)
        {
            ((UIElement)this.ViewportLayout).ReleaseMouseCapture();
        }

        /// <summary>
        /// Marks the drag as finished by setting IsDragOver, then raises OnManipulatorMouseUp when
        /// there is a subscriber.
        /// </summary>
        public void OnLeftButtonMouseUp()
        {
            this.IsDragOver = true;
            if (OnManipulatorMouseUp != null)
            {
                OnManipulatorMouseUp();
            }
        }


    }
}
