using cyleLio.Core.Model;

namespace cyleLio.Model
{
    /// <summary>
    /// 附件基类引用
    /// </summary>
    public class AttachmentBaseRef : AttachmentBase
    {
        /// <summary>
        /// 引用
        /// </summary>
        public AttachmentBase Ref { get; set; }
    }
}
