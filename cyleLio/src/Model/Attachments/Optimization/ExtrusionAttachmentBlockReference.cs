/*
 * Defines an attachment for teeth being extruded, which keeps a chosen size type limited to a
 * supported list, decides whether a tooth qualifies, and computes a placement transformation.
 * Placement goes from the parameterless-axis overload, which supplies the world origin and axes,
 * to the axis overload, which packs an Axis and passes it through
 * FitOptimizedDeepOverbiteAccessory to UnformAttachmentMethod. Qualification has two independent
 * checks: AttachedConditionsJudgment looks only at the tooth's extrusion amount, and
 * IsAttachableChecker looks only at attachments already on the tooth.
 */
using cyleLio.Core;
using cymeTo.MethodAlgorithm;
using System;
using System.Linq;
using devDept.Geometry;
using cyleLio.Model.Attachments.Traditional.Linear;
using cyleLio.Model.Attachments.Traditional.Standard;

namespace cyleLio.Model.Attachments.Optimization
{
   
    /// <summary>
    /// 挤压矫治扣
    /// </summary>
    public class ExtrusionAttachmentBlockReference : OptimizedAttachmentBlockRef
    {
        /// <summary>
        /// Placed with the given transformation under the block name, on the tooth with the tooth number as TargetNum.
        /// </summary>
        public ExtrusionAttachmentBlockReference(Transformation t, string blockName, string targetNum) : base(t, blockName, targetNum)
        {
        }

        /// <summary>
        /// 当前附件支持的矫治扣类型
        /// </summary>
        private System.Collections.Generic.List<cyleLio.Common.AttachmentSizeType> sizeMode;

        /// <summary>
        /// 当前矫治扣尺寸类型
        /// </summary>
        private cyleLio.Common.AttachmentSizeType currentSizeType;

        /// <summary>
        /// 当前附件支持的矫治扣类型
        /// </summary>
        public override cyleLio.Common.AttachmentSizeType CurrentSizeType
        {
            get { return currentSizeType; }
            set
            {
                // This equality test runs before SizeMode is checked, so assigning the current
                // value returns quietly even when no sizes are supported, and raises no change
                // notification.
                if (currentSizeType == value)
                    return;
                // A null or empty supported list rejects every new value, rather than accepting
                // anything.
                if (SizeMode == null || SizeMode.Count == 0)
                    throw new Exception("没有设置支持尺寸信息。");

                if (SizeMode.Contains(value))
                    currentSizeType = value;
                else
                    throw new Exception("当前附件不支持该尺寸类型。"); ;

                // Reached only after a successful change; unsupported values throw above, so
                // listeners never see a rejected size.
                OnPropertyChanged("CurrentSizeType");
            }
        }

        /// <summary>
        /// 当前附件支持的矫治扣类型
        /// </summary>
        public override System.Collections.Generic.List<cyleLio.Common.AttachmentSizeType> SizeMode
        {
            get { return this.sizeMode; }
        }

        /// <summary>
        /// 判断牙齿是否满足安装条件
        /// <para>当前牙齿的挤压量>=0.5可以附着，否则不能,该条件是拉伸类型的矫治扣特有的。 </para>
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        public override bool AttachedConditionsJudgment(ToothBlockReference tooth)
        {
            if (tooth == null)
                throw new ArgumentNullException("当前牙齿对象为空");
            // The threshold is inclusive: an ExtrusionDelta of 0.5 qualifies, while 0.49 does not.
            if (tooth.ExtrusionDelta < 0.5)
                return false;

            return true;
        }

        /// <summary>
        /// 获取最佳矫治扣安装姿态
        /// </summary>
        /// <param name="tooth">牙齿定位信息</param>
        /// <param name="attachmentAxisX">拉伸方向向量</param>
        /// <param name="attachmentAxisY">拉伸方向向量</param>
        /// <param name="attachmentAxisZ">动态参考文件可能存在旋转，因此需要轴矢量，可能不用</param>
        /// <param name="attachmentOriginalPoint">拉伸原点</param>
        /// <returns></returns>
        public static Transformation GetAutoFittingTransformation(ToothBlockReference tooth, Point3D attachmentOriginalPoint,Vector3D attachmentAxisX,Vector3D attachmentAxisY,Vector3D attachmentAxisZ)
        {
            // The three vectors and the origin are taken as given, with no normalisation or
            // orthogonality check here.
            Axis attachAxis = new Axis(attachmentOriginalPoint, attachmentAxisX, attachmentAxisY, attachmentAxisZ);
            return FitOptimizedDeepOverbiteAccessory(tooth, attachAxis);
        }

        /// <summary>
        /// 获取最佳矫治扣安装姿态
        /// </summary>
        /// <param name="tooth">牙齿定位信息</param>
        /// <returns></returns>
        public static Transformation GetAutoFittingTransformation(ToothBlockReference tooth)
        {
            // Uses the world origin and the X, Y and Z unit axes, so the attachment frame starts
            // aligned with the global frame.
            return GetAutoFittingTransformation(tooth, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY,Vector3D.AxisZ);
        }

        /// <summary>
        /// 进行当前附件的矫治扣位置计算
        /// <paranum>输入参数增加了矫治扣的朝向向量和延伸方向(深覆合和开覆合的矫治扣朝向，为方便计算，这里写死，是什么轴向，以及它的Y轴的向量方向......)
        /// </paranum>
        /// </summary>
        /// <param name = "tooth">矫治扣附着的牙齿对象</param>
        /// <param name = "accessoryAxis">附件的轴向信息</param>
        /// <returns></returns>
        public static Transformation FitOptimizedDeepOverbiteAccessory(ToothBlockReference tooth, Axis accessoryAxis)
        {
            // Passes the tooth and axis through unchanged; any difference between placement entry
            // points must come from the arguments built by the callers.
            return UnformAttachmentMethod(tooth, accessoryAxis);
        }

        /// <summary>
        /// 牙齿对象是否满足矫治条件(不用考虑挤压点的高度)
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        public override bool IsAttachableChecker(ToothBlockReference tooth)
        {
            if (tooth == null)
                throw new ArgumentNullException("当前牙齿对象为空");
            // Any existing standard, optimized or cutout attachment blocks the tooth. Extrusion
            // attachments derive from OptimizedAttachmentBlockRef, so a second extrusion
            // attachment on the same tooth is refused too.
            if (tooth.AttachmentSet.Count> 0 &&
                tooth.AttachmentSet.Where(item => item is StandardAttachmentBlockRef || item is OptimizedAttachmentBlockRef || item is CutoutBlockReference).Count() > 0)
                return false;

            // An empty attachment set reaches this line, so a bare tooth passes regardless of its
            // ExtrusionDelta.
            return true;
        }
    }
}
