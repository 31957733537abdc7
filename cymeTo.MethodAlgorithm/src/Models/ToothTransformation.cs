/*
 * TransformationBase subtype adding a tooth-number string; its setter assigns only when the value
 * differs, and the matrix comes from the base.
 */
namespace cymeTo.MethodAlgorithm.Models
{
    /// <summary>
    /// 牙齿变换矩阵
    /// </summary>
    public sealed class ToothTransformation:TransformationBase
    {
        private string toothNumber;
        /// <summary>
        /// 牙齿编号
        /// </summary>
        public string ToothNumber
        {
            get { return toothNumber; }
            set
            {
                if (toothNumber!=value)
                {
                    toothNumber = value;
                }
            }
        }      

    }
}
