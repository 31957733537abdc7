/*
 * Provides an abstract base for a manipulator shown in an Eyeshot viewport as a block reference
 * named by manipulatorName. Derived classes build that geometry in CreateGeometry, which Enable
 * calls, and Cancel removes the block definition through ClearGeometry. Assigning
 * TargetTransformation stores the value, pushes it onto the block reference found in the
 * viewport's entities, and raises a change notification. UpdateGeometry reapplies the stored
 * transformation. The ViewportLayout property must be set before the transformation setter,
 * UpdateGeometry or ClearGeometry run. Four small EventArgs classes carry a delta amount or a
 * start or completed flag.
 */
using System;
using System.Linq;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Core.Model;

namespace cyleLio.Manipulation
{
    /// <summary>
    /// 操作器基类
    /// </summary>
    public abstract class temp : ModelBase
    {
        /// <summary>
        /// One name links the lookup in ManipulatorObject with the block removal in ClearGeometry,
        /// so both must keep using it.
        /// </summary>
        protected const string manipulatorName = "Manipulator";

        private ViewportLayout viewportLayout;

        /// <summary>
        /// Starts null. The getter replaces null with an Identity on first read.
        /// </summary>
        private Transformation transformation;

        private Material material;

        private Material backMaterial;

        private BlockReference manipulatorObject;

        protected abstract void CreateGeometry();

        protected ViewportLayout ViewportLayout
        {
            get { return this.viewportLayout; }
            set { this.viewportLayout = value; }
        }

        public Transformation TargetTransformation
        {
            get
            {
                // Before any assignment, the first read creates an Identity and keeps it, so later
                // reads return that same instance rather than a new one each time.
                if (this.transformation == null)
                {
                    this.transformation = new Identity();
                }

                return this.transformation;
            }
            set
            {
                // Assigning an equal value does nothing, so it neither touches the block nor
                // raises a notification.
                if (this.transformation != value)
                {
                    this.transformation = value;

                    //同步到驱动
                    this.ManipulatorObject.Transformation = this.transformation;

                    // Raised only after the block reference has taken the new transformation.
                    this.OnPropertyChanged(nameof(this.TargetTransformation));
                }
            }
        }

        public Material Material
        {
            get
            {
                return this.material;
            }
            set
            {
                if (this.material != value)
                {
                    this.material = value;

                    this.OnPropertyChanged(nameof(this.Material));
                }
            }
        }

        public Material BackMaterial
        {
            get
            {
                return this.backMaterial;
            }
            set
            {
                if (this.backMaterial != value)
                {
                    this.backMaterial = value;

                    this.OnPropertyChanged(nameof(this.BackMaterial));
                }
            }
        }

        public BlockReference ManipulatorObject
        {
            get
            {
                // The viewport's entities are searched on every read. Single throws when no
                // BlockReference or more than one has the manipulator name, and the result is null
                // only when ViewportLayout is null.
                var blockReference = this.ViewportLayout?.Entities.Single(br => br is BlockReference && (br as BlockReference).BlockName == manipulatorName) as BlockReference;
                if (blockReference != null)
                {
                    blockReference.ColorMethod = colorMethodType.byLayer; // 多个模型颜色混乱问题
                }
                return blockReference;
            }
            set
            {
                // Only this setter uses the field. The getter above does not read it.
                if (this.manipulatorObject != value)
                {
                    this.manipulatorObject = value;
                    this.OnPropertyChanged(nameof(this.ManipulatorObject));
                }
            }
        }

        protected temp()
        {

        }

        /// <summary>
        /// Base behaviour only builds the geometry through CreateGeometry.
        /// </summary>
        public virtual void Enable(ViewportLayout viewportLayout)
        {
            this.CreateGeometry();
        }

        /// <summary>
        /// 操作器取消
        /// </summary>
        public virtual void Cancel()
        {
            // Removes the block through the overridable ClearGeometry, so derived cleanup runs
            // too.
            this.ClearGeometry();
        }

        /// <summary>
        /// A null ViewportLayout makes ManipulatorObject null here, which throws.
        /// </summary>
        public virtual void UpdateGeometry()
        {
            // Sets the block to the target transformation, so repeated calls leave it at the same
            // pose.
            this.ManipulatorObject.Transformation = this.TargetTransformation;
        }

        protected virtual void ClearGeometry()
        {
            // This uses the field directly and throws if ViewportLayout was never set. It removes
            // the block definition by name, not the entity.
            this.viewportLayout.Blocks.Remove(manipulatorName);
        }

        #region 鼠标事件处理

        /// <summary>
        /// Empty hooks, so derived classes override only the mouse phases they handle.
        /// </summary>
        protected virtual void OnMouseMove(MouseEventArgs e)
        {

        }

        protected virtual void OnMouseDown(MouseEventArgs e)
        {

        }

        protected virtual void OnMouseUp(MouseEventArgs e)
        {

        }
        #endregion
    }

    /// <summary>
    /// 进度改变参数
    /// </summary>
    public class DeltaChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 初始化新的实例
        /// </summary>
        /// <param name="delta"></param>
        public DeltaChangedEventArgs(double delta)
        {
            // The delta is stored as given, with no range check.
            this.Delta = delta;
        }

        /// <summary>
        /// 变化量
        /// </summary>
        public double Delta { get; set; }
    }

    /// <summary>
    /// 变更提交参数
    /// </summary>
    public class DeltaSubmittedEventArgs : EventArgs
    {
        /// <summary>
        /// 初始化新的实例
        /// </summary>
        /// <param name="delta"></param>
        public DeltaSubmittedEventArgs(double delta)
        {
            // This delta is the amount committed when a change ends, as opposed to the running
            // value in DeltaChangedEventArgs.
            this.Delta = delta;
        }
        /// <summary>
        /// 提交的变化量
        /// </summary>
        public double Delta { get; set; }
    }

    /// <summary>
    /// 开始变更参数
    /// </summary>
    public class DeltaStartEventArgs : EventArgs
    {
        /// <summary>
        /// 初始化新的实例
        /// </summary>
        /// <param name="isStart"></param>
        public DeltaStartEventArgs(bool isStart)
        {
            // The flag is stored as passed, so one args type can report both start and not
            // started.
            this.IsStart = isStart;
        }
        /// <summary>
        /// 是否开始
        /// </summary>
        public bool IsStart { get; set; }
    }

    /// <summary>
    /// 完成变更参数
    /// </summary>
    public class DeltaCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 初始化新的实例
        /// </summary>
        /// <param name="completed"></param>
        public DeltaCompletedEventArgs(bool completed)
        {
            // The flag is stored unchanged, so false can report a change that did not complete.
            this.IsCompleted = completed;
        }

        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsCompleted { get; set; }
    }
}
