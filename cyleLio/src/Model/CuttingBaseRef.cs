using cyleLio.Core.Model;

namespace cyleLio.Model
{
    /// <summary>
    /// 切割模型基类引用
    /// </summary>
    public class CuttingBaseRef : CuttingBase
    {
        /// <summary>
        /// 引用
        /// </summary>
        public CuttingBase Ref { get; set; }
    }
}
