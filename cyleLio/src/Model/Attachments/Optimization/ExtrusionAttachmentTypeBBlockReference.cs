using cyleLio.Core;
using System;

namespace cyleLio.Model.Attachments.Optimization
{

    /// <summary>
    /// 挤压附件类型B
    /// </summary>
    public class ExtrusionAttachmentTypeBBlockReference : ExtrusionAttachmentBlockReference
    {
        /// <summary>
        /// Placed with the given transformation under the block name, on the tooth with the tooth's number as TargetNum.
        /// </summary>
        public ExtrusionAttachmentTypeBBlockReference(devDept.Geometry.Transformation t, string blockName, ToothBlockReference tooth) : base(t, blockName, tooth.Num)
        {
        }


        /// <summary>
        /// 目标牙齿类型
        /// </summary>
        private ToothType targetToothTypes =ToothType.乳牙;

        /// <summary>
        /// 目标牙齿类型
        /// </summary>
        public override ToothType TargetToothTypes
        {
            // The default target is primary teeth (乳牙); this is the only difference from type A.
            get { return targetToothTypes; }
        }
        
        /// <summary>
        /// 检查是否可以添加矫治扣
        /// <para>检查条件由当前矫治扣类型决定  </para>
        /// <para>检查通过返回true  </para>
        /// </summary>
        public bool IsAttachableChecker(ToothBlockReference tooth)
        {
            if (!base.IsAttachableChecker(tooth))
                return false;

            // Flag test against the tooth's type; with the default target only primary teeth (乳牙)
            // pass, and a zero target rejects every tooth.
            if ((TargetToothTypes & tooth.Type) == 0)
                return false;

            return true;
        }

    }

}
