/*
 * Base for viewport manipulators: it holds each handle's identity, its block-reference geometry,
 * drag origin, last delta, transformations and colors, and its setters report changes through
 * OnPropertyChanged. Setting RelativeTransformation also raises TransformationChanged with the
 * current delta. Subclasses build their geometry through ManipulatorCreator and
 * BuildManipulatorBlockReference and attach it in Enable. In their mouse handlers they call
 * OnMouseDown to hit-test and suspend the viewport's action mode, OnMouseMove for hover colors,
 * and OnMouseUp to restore the action mode. Bury removes the geometry, its named block and any
 * rotation-center Joint tagged with Name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System.Diagnostics;
using System.Drawing;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using devDept.Graphics;


namespace cyleLio.Core.Model
{
    /// <summary>
    /// 刀具管理
    /// </summary>
    public abstract class ManipulatorBase : ModelBase, IDisposable
    {
        #region Properties
        /// <summary>
        /// A new GUID string for each instance, fixed for the instance's lifetime.
        /// </summary>
        private string id = Guid.NewGuid().ToString();
        private string name;
        private ManipulatorBlockReference manipulatorObject;
        private Point3D location;
        private double delta;
        /// <summary>
        /// OnMouseDown clears this flag; subclasses set it once a drag actually changes something.
        /// </summary>
        public bool IsModify = false;
        /// <summary>
        /// OnMouseDown clears this flag and OnLeftButtonMouseUp sets it again, so it is false only
        /// between a hit mouse-down and the end of that drag.
        /// </summary>
        public bool IsDragOver = true;
        private Transformation relativeTransformation;
        private Transformation absoluteTransformation;
        private Color renderColor;
        private Color hoverColor;
        private ViewportLayout viewportLayout;

        public string Id
        {
            get { return id; }
        }
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public ManipulatorBlockReference ManipulatorObject
        {
            get { return manipulatorObject; }
            set
            {
                if (manipulatorObject != value)
                {
                    manipulatorObject = value;
                    OnPropertyChanged("ManipulatorObject");
                }
            }
        }

        /// <summary>
        /// 拖拽刀具起始点
        /// </summary>
        public Point3D Location
        {
            get
            {
                // Reading Location before it is assigned yields the origin and stores it.
                if (location == null)
                    location = Point3D.Origin;
                return location;
            }
            set
            {
                if (location != value)
                {
                    location = value;
                    OnPropertyChanged("Location");
                }
            }
        }

        public double Delta
        {
            get { return delta; }
            set
            {
                if (delta != value)
                {
                    delta = value;
                    OnPropertyChanged("Delta");
                }
            }
        }

        /// <summary>
        /// 相对变化矩阵
        /// </summary>
        public Transformation RelativeTransformation
        {
            get { return relativeTransformation; }
            set
            {
                if (relativeTransformation != value)
                {
                    relativeTransformation = value;
                    // TransformationChanged fires before PropertyChanged and carries the stored
                    // delta, so a caller that wants a matching delta must set Delta first.
                    OnTransformationChanged(value, delta);
                    OnPropertyChanged("RelativeTransformation");
                }
            }
        }
        /// <summary>
        /// 绝对变化矩阵
        /// </summary>
        public Transformation AbsoluteTransformation
        {
            get { return absoluteTransformation; }
            set
            {
                if (absoluteTransformation != value)
                {
                    absoluteTransformation = value;
                    OnPropertyChanged("AbsoluteTransformation");
                }
            }
        }




        public Color RenderColor
        {
            get { return renderColor; }
            set
            {
                if (renderColor != value)
                {
                    renderColor = value;
                    OnPropertyChanged("RenderColor");
                }
            }
        }

        public Color HoverColor
        {
            get { return hoverColor; }
            set
            {
                if (hoverColor != value)
                {
                    hoverColor = value;
                    OnPropertyChanged("HoverColor");

                }
            }
        }

        public ViewportLayout ViewportLayout
        {
            get { return viewportLayout; }
            set
            {
                if (viewportLayout != value)
                {
                    viewportLayout = value;
                    OnPropertyChanged("ViewportLayout");
                }
            }
        }
        #endregion

        #region event 
        public event ManipulatorMouseUp OnManipulatorMouseUp;
        public delegate void ManipulatorMouseUp();

        public event DeltaChangedEventHandler DeltaChanged;

        /// <summary>
        /// Raises DeltaChanged with a new args object for the given value; with no subscribers
        /// nothing happens.
        /// </summary>
        public void OnDeltaChanged(double delta)
        {
            if (DeltaChanged != null)
            {
                DeltaChanged(this, new DeltaChangedEventArgs(delta));
            }
        }

        public event TransformationChangedEventHander TransformationChanged;

        public void OnTransformationChanged(Transformation relativeTransformation, double delta)
        {
            if (TransformationChanged != null)
            {
                TransformationChanged(this, new TransformationChangedEventArgs(relativeTransformation, delta));
            }
        }
        #endregion

        protected abstract ManipulatorBlockReference ManipulatorCreator();

        /// <summary>
        ///  使用这个刀具
        /// </summary>
        public abstract void Enable();

        /// <summary>
        /// 使用这个刀具
        /// </summary>
        /// <param name="manipulatorType"></param>
        public virtual void Enable(ToothManipulatorType manipulatorType)
        {
            // The base ignores the manipulator type and simply calls the parameterless Enable.
            Enable();
        }

        /// <summary>
        ///  使用这个刀具
        /// </summary>
        /// <param name="point"></param>
        public virtual void Enable(Point3D point)
        {
            // The base ignores the point and simply calls the parameterless Enable.
            Enable();
        }

        /// <summary>
        ///  埋起这个刀具
        /// </summary>
        public virtual void Bury()
        {
            // Does nothing unless both the viewport and the geometry exist.
            if (ViewportLayout == null || ManipulatorObject == null)
                return;
            ViewportLayout.Entities.Remove(ManipulatorObject);
            // Finds the first Joint whose EntityData text equals Name, which is the marker that
            // AddRotatCenterToWorkAccident adds.
            var item = viewportLayout.Entities.FirstOrDefault(i => { return (i is Joint) && ((i.EntityData).ToString().Equals(Name));
            });
            if (item != null)
            {
                viewportLayout.Entities.Remove(item);
            }
            // Removing the block definition frees the Name key, so a later
            // BuildManipulatorBlockReference under the same name can add it again.
            if (ViewportLayout.Blocks.Keys.Contains(Name))
            {
                ViewportLayout.Blocks.Remove(Name);
            }
            ViewportLayout.Invalidate();
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        public virtual void RegisterEvents()
        {
            // Copies HoverColor into RenderColor, so later resets to RenderColor keep the hover
            // color until UnregisterEvents runs.
            RenderColor = HoverColor;
            ManipulatorObject.Color = HoverColor;
        }

        /// <summary>
        /// 卸载事件
        /// </summary>
        public virtual void UnregisterEvents()
        {
            // Resets RenderColor to a translucent yellow-green with alpha 70, not to the color
            // passed to the constructor.
            RenderColor = System.Drawing.Color.FromArgb(70, System.Drawing.Color.YellowGreen);
            ManipulatorObject.Color = RenderColor;
        }

        protected virtual bool OnMouseDown(MouseButtonEventArgs e)
        {
            String blockName;
            return OnMouseDown(e, out blockName);
        }


        /// <summary>
        /// MouseDown响应事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual bool OnMouseDown(MouseButtonEventArgs e, out String blockName)
        {
            // Both flags are cleared on every press, even when the hit test then fails.
            IsDragOver = false;
            IsModify = false;
            blockName = string.Empty;
            var index = ViewportLayout.GetEntityUnderMouseCursor(e.GetPosition(ViewportLayout).ConvertPoint(), true);
            // A negative index means nothing is under the cursor, and an index past the end of the
            // entity list is rejected as well, so only a valid entity is read.
            if (index == -1)
                return false;
            if (index >= ViewportLayout.Entities.Count)
                return false;
            ManipulatorBlockReference manipulatorBr = null;
            // Any ManipulatorBlockReference under the cursor is accepted, not only this instance's
            // ManipulatorObject.
            if (ViewportLayout.Entities[index] is ManipulatorBlockReference)
            {
                manipulatorBr = ViewportLayout.Entities[index] as ManipulatorBlockReference;
            }
            if (manipulatorBr == null)
                return false;
            // Saves the viewport's action mode and switches it to None, so the viewport's own
            // mouse actions stay idle during the drag; OnMouseUp restores it.
            _actionTypeTemp = ViewportLayout.ActionMode;
            ViewportLayout.ActionMode = actionType.None;
            blockName = manipulatorBr.BlockName;
            _tempManipulator = manipulatorBr;
            // The hit reference is not selectable during the drag and becomes selectable again in
            // OnMouseUp.
            _tempManipulator.Selectable = false;
            return true;
        }

        protected virtual void OnMouseMove(MouseEventArgs e)
        {
            // Hover colors change only while no mouse button is pressed.
            if (e.MiddleButton == MouseButtonState.Pressed || e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
                return;
            var index = ViewportLayout.GetEntityUnderMouseCursor(e.GetPosition(viewportLayout).ConvertPoint(), true);
            if (index < 0)
            {
                ManipulatorObject.Color = RenderColor;
                return;
            }
            var selectedItem = ViewportLayout.Entities[index] as ManipulatorBlockReference;
            if (selectedItem != null)
            {
                // Highlights whichever manipulator is hovered; when the cursor is over something
                // else or over nothing, this instance's own object goes back to RenderColor.
                selectedItem.Color = HoverColor;
          
            }
            if (selectedItem == null)
            {
                ManipulatorObject.Color = RenderColor;
            }
            ViewportLayout.Invalidate();
        }

        /// <summary>
        /// MouseUp响应事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnMouseUp(MouseEventArgs e)
        {
            // Restores the action mode only when one was saved as something other than None, then
            // clears the saved value so a second mouse-up doesn't restore it again.
            if (_actionTypeTemp != actionType.None)
            {
                ViewportLayout.ActionMode = _actionTypeTemp;
                _actionTypeTemp = actionType.None;
            }
            ViewportLayout.ReleaseMouseCapture();
            // Raising and then lowering the zoom factor by one leaves the zoom where it was.
            ViewportLayout.Camera.ZoomFactor++;
            ViewportLayout.Camera.ZoomFactor--;
            if (_tempManipulator != null)
            {
                _tempManipulator.Selectable = true;
                _tempManipulator = null;
            }
        }

        #region method
        /// <summary>
        /// 构造拾取区
        /// </summary>
        /// <param name="blockName"></param>
        /// <param name="blockDic"></param>
        /// <param name="entities"></param>
        public ManipulatorBlockReference BuildManipulatorBlockReference(string blockName, BlockDictionary blockDic, params Entity[] entities)
        {
            // Registers the entities as a block under blockName and returns an identity-placed
            // reference to it, colored by object with the current renderColor, so RenderColor must
            // be set before this is called.
            var blockOne = new Block();
            blockOne.Entities.AddRange(entities);
            blockDic.Add(blockName, blockOne);
            return new ManipulatorBlockReference(new Identity(), blockName) { ColorMethod = colorMethodType.byObject, Color = renderColor };
        }
        #endregion

        #region private
        /// <summary>
        /// Reference made unselectable by OnMouseDown, kept so that OnMouseUp can make it
        /// selectable again.
        /// </summary>
        private ManipulatorBlockReference _tempManipulator;
        private ManipulatorBlockReference _oldHoverManipulator;
        /// <summary>
        /// Action mode saved by OnMouseDown and restored by OnMouseUp.
        /// </summary>
        private actionType _actionTypeTemp;
        #endregion
        protected ManipulatorBase()
        {

        }

        public void Dispose()
        {
            if (Debugger.IsAttached) Debugger.Break();
        }


        /// <summary>
        /// 刀具使用完，再次鼠标左键弹起
        /// </summary>
        public void OnLeftButtonMouseUp()
        {
            // Marks the drag as finished before the mouse-up event is raised, so handlers already
            // see IsDragOver as true.
            IsDragOver = true;
            if (OnManipulatorMouseUp != null)
                OnManipulatorMouseUp();
        }

        /// <summary>
        /// 旋转中心加入workAccident
        /// </summary>
        public void AddRotatCenterToWorkAccident()
        {
            try
            {
                // Adds a red Joint at Location, with its EntityData set to Name so that Bury can
                // find and remove it.
                Joint bp = new Joint(Location, 0.2, 1);
                bp.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byObject;
                bp.Color = Color.Red;
                bp.EntityData = Name;
                viewportLayout.Entities.Add(bp);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }
    }
}
