using cyleLio.Core;
using System;
using cymeTo.Algorithm3D;

namespace cyleLio.Model.Attachments.Optimization
{
    /// <summary>
    /// 挤压附件类型A
    /// </summary>
    public class ExtrusionAttachmentTypeABlockReference : ExtrusionAttachmentBlockReference
    {
        /// <summary>
        /// Placed with the given transformation under the block name, on the tooth with the tooth's number as TargetNum.
        /// </summary>
        public ExtrusionAttachmentTypeABlockReference(devDept.Geometry.Transformation t, string blockName, ToothBlockReference tooth) : base(t, blockName, tooth.Num)
        {
        }

        /// <summary>
        /// 目标牙齿类型
        /// </summary>
        private ToothType targetToothTypes = ToothType.标准牙;

        /// <summary>
        /// 目标牙齿类型
        /// </summary>
        public override ToothType TargetToothTypes
        {
            // The default target is standard teeth (标准牙); the value is fixed per instance and has
            // no setter.
            get { return targetToothTypes; }
        }

        /// <summary>
        /// 检查是否可以添加矫治扣
        /// <para>检查条件由当前矫治扣类型决定  </para>
        /// <para>检查通过返回true  </para>
        /// </summary>
        public bool IsAttachableChecker(ToothBlockReference tooth)
        {
            // The base rejections (null tooth, conflicting attachments) come first, so the type
            // test below never runs on a null tooth.
            if (!base.IsAttachableChecker(tooth))
                return false;

            // Tooth types are treated as flags: the check passes when the tooth shares at least
            // one flag with the targets, so a combined target value would accept several kinds.
            if ((TargetToothTypes & tooth.Type) == 0)
                return false;

            return true;
        }

    }
}
