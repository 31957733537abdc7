/*
 * Defines an optimized attachment that may go only on premolars or molars, offers 3, 4 and 5 mm
 * sizes, and starts at 3 mm. Placement is gated by IsAttachableChecker, which needs the right
 * tooth type and no competing attachment, and by AttachedConditionsJudgment, which needs root
 * torque or crown tip past 2.5 degrees. GetAttachmentSizeType picks a size by arch. The static
 * GetAutoFittingTransformation overloads build an axis system and pass it to the base class's
 * UnformAttachmentMethod, which returns the placement transformation.
 */
using devDept.Geometry;

using cyleLio.Core;


using cymeTo.MethodAlgorithm;



using System;

using System.Collections.Generic;


using System.Linq;




using compatible_Axis = cymeTo.MethodAlgorithm.Axis;



using cyleLio.Common;

namespace cyleLio.Model.Attachments.Optimization
{
    /// <summary>
    /// 后牙区优化颊段扭转根控附件
    /// </summary>
    public class OverturnRootControlAttachmentBlockReference : OptimizedAttachmentBlockRef
    {
        /// <summary>
        /// Placed with the given transformation under the block name, on the tooth with the tooth's number as TargetNum.
        /// </summary>
        public OverturnRootControlAttachmentBlockReference(Transformation t, string blockName, ToothBlockReference tooth) : base(t, blockName, tooth.Num)
        {
        }

        /// <summary>
        /// 附件尺寸集合
        /// </summary>
        private readonly List<AttachmentSizeType> mAttachmentSizeType = new List<AttachmentSizeType>() { AttachmentSizeType.ThreeMillimeter, AttachmentSizeType.FourMillimeter, AttachmentSizeType.FiveMillimeter };

        /// <summary>
        /// 应该添加至哪种牙齿
        /// </summary>
        private readonly ToothType mTargetToothTypes = ToothType.PreMolar | ToothType.Molar;

        /// <summary>
        /// 当前选中的尺寸
        /// </summary>
        private AttachmentSizeType mCurrentSizeType = AttachmentSizeType.ThreeMillimeter;

        /// <summary>
        /// 当前附件的尺寸类型
        /// </summary>
        public override AttachmentSizeType CurrentSizeType
        {
            get
            {
                return mCurrentSizeType;
            }
            set
            {
                // Setting the value it already has returns before validation and raises no change
                // notification.
                if (mCurrentSizeType == value) { return; }
                // Validation goes through SizeMode, so a subclass that overrides SizeMode changes
                // which sizes are accepted. An unsupported size throws and leaves the current size
                // unchanged.
                if (!SizeMode.Contains(value))
                {
                    throw new Exception(cyleLio.Properties.Rs.GetStringValue("Unsupport_Attachment_Size_Type"));
                }
                mCurrentSizeType = value;
                OnPropertyChanged("CurrentSizeType");
            }
        }

        /// <summary>
        /// 该附件所支持的尺寸集合
        /// </summary>
        public override List<AttachmentSizeType> SizeMode
        {
            get
            {
                // This returns the field's list instance itself, so a caller that adds or removes
                // sizes through it also changes what the CurrentSizeType setter accepts.
                return mAttachmentSizeType;
            }
        }

        /// <summary>
        /// 该附件可以安放的牙齿类型
        /// </summary>
        public override ToothType TargetToothTypes
        {
            get
            {
                return mTargetToothTypes;
            }
        }

        /// <summary>
        /// 额外校验方法
        /// </summary>
        /// <param name="tooth">牙齿</param>
        /// <returns></returns>
        public override bool AttachedConditionsJudgment(ToothBlockReference tooth)
        {
            if (tooth == null) { throw new ArgumentNullException(cyleLio.Properties.Rs.GetStringValue("Empty_Tooth")); }
            // Both angles are read in radians and converted to degrees before they are compared
            // with the 2.5 degree thresholds.
            var rootTorqueAngel = tooth.RootTorqueAngle;
            var crownTipAngle = tooth.CrownTipAngle;
            // For example, a crown tip of 0.05 rad gives 0.05/π×180 ≈ 2.86°, which passes the
            // check below, while 0.04 rad gives about 2.29°, which does not.
            var crownTipAngleDegree = (crownTipAngle / Math.PI) * 180;
            var rootTorqueAngleDegree = (rootTorqueAngel / Math.PI) * 180;

            // 根扭转
            if (rootTorqueAngleDegree <= -2.5)
            {
                // Either condition alone is enough, and the bounds are inclusive, so exactly -2.5°
                // of root torque qualifies. A root torque of -0.03 rad (about -1.72°) fails here,
                // and the crown tip check then decides.
                return true;
            }
            // 冠分颊为正
            if (crownTipAngleDegree >= 2.5)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 额外的安放检测逻辑
        /// </summary>
        /// <param name="tooth">牙齿参照</param>
        /// <returns></returns>
        public override bool IsAttachableChecker(ToothBlockReference tooth)
        {
            if (tooth == null) { throw new ArgumentNullException(cyleLio.Properties.Rs.GetStringValue("Empty_Tooth")); }

            // Any standard, optimized or cutout attachment already on the tooth blocks placement.
            // Because this class derives from OptimizedAttachmentBlockRef, a second attachment of
            // this kind is rejected too. After that, the tooth's Type must share a flag with
            // PreMolar | Molar, so a tooth with neither flag is rejected.
            if (tooth.AttachmentSet.Where(item => item is Traditional.Standard.StandardAttachmentBlockRef || item is OptimizedAttachmentBlockRef || item is Traditional.Linear.CutoutBlockReference).Count() > 0)
            {
                return false;
            }
            // 确认该附件可安放的位置
            if ((TargetToothTypes & tooth.Type) == 0x0) return false;

            return true;
        }

        /// <summary>
        /// 根据实际输入，获取一个合理的附件尺寸枚举
        /// </summary>
        /// <param name="targetTooth">参照牙齿</param>
        /// <returns>目标附件尺寸枚举</returns>
        public override AttachmentSizeType GetAttachmentSizeType(ToothBlockReference targetTooth)
        {
            var location = targetTooth.Location;
            // Upper teeth get 4 mm and lower teeth 3 mm, and both sizes are in SizeMode. The
            // result is only returned and does not change CurrentSizeType.
            if (location == DentalUpperLowerKind.Upper)
            {
                return AttachmentSizeType.FourMillimeter;
            }
            if (location == DentalUpperLowerKind.Lower)
            {
                return AttachmentSizeType.ThreeMillimeter;
            }
            else
            {
                // Any location other than Upper or Lower throws rather than falling back to a
                // default size.
                throw new Exception("未定义的牙齿类型");
            }
        }

        /// <summary>
        /// 根据目标牙齿自动计算出一个合理的变换矩阵
        /// </summary>
        /// <param name="tooth">目标牙齿引用块</param>
        /// <returns>变换矩阵</returns>
        public static Transformation GetAutoFittingTransformation(ToothBlockReference tooth)
        {
            // This overload fixes the attachment's coordinate system at the world origin with the
            // unit X, Y and Z axes, then hands off to the general overload.
            Point3D attachmentOriginalPoint = Point3D.Origin;
            Vector3D attachmentAxisX = Vector3D.AxisX;
            Vector3D attachmentAxisY = Vector3D.AxisY;
            Vector3D attachmentAxisZ = Vector3D.AxisZ;
            return GetAutoFittingTransformation(tooth, attachmentOriginalPoint, attachmentAxisX, attachmentAxisY, attachmentAxisZ);
        }

        /// <summary>
        /// 根据目标牙齿自动计算出一个合理的变换矩阵
        /// </summary>
        /// <param name="tooth">目标牙齿引用块</param>
        /// <param name="attachmentOriginalPoint">附件原点</param>
        /// <param name="attachmentAxisX">附件X轴</param>
        /// <param name="attachmentAxisY">附件Y轴</param>
        /// <param name="attachmentAxisZ">附件Z轴</param>
        /// <returns>变换矩阵</returns>
        public static Transformation GetAutoFittingTransformation(ToothBlockReference tooth, Point3D attachmentOriginalPoint, Vector3D attachmentAxisX, Vector3D attachmentAxisY, Vector3D attachmentAxisZ)
        {
            // The origin and the three axes are combined into one axis object, which is the form
            // the fitting step takes.
            compatible_Axis attachmentSystem = new compatible_Axis(attachmentOriginalPoint, attachmentAxisX, attachmentAxisY, attachmentAxisZ);
            var result = FitOptimizedDeepOverbiteAccessory(tooth, attachmentSystem);
            return result;
        }


        /// <summary>
        /// 根据附件坐标系计算附件在牙齿上的变换矩阵
        /// </summary>
        /// <param name="tooth">目标牙齿引用块</param>
        /// <param name="accessoryAxis">附件坐标系</param>
        /// <returns>变换矩阵</returns>
        public static Transformation FitOptimizedDeepOverbiteAccessory(ToothBlockReference tooth, compatible_Axis accessoryAxis)
        {
            // The transformation comes entirely from the base class's shared
            // UnformAttachmentMethod, and this class adds no adjustment of its own.
            var result = OptimizedAttachmentBlockRef.UnformAttachmentMethod(tooth, accessoryAxis);
            return result;
        }
    }
}
