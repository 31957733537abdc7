/*
 * Serializable holder for one Transformation whose getter replaces a null field with a new
 * Identity, so reading TransValue never yields null, even after null was assigned.
 */
using devDept.Geometry;
using System;

namespace cymeTo.MethodAlgorithm.Models
{
    /// <summary>
    /// 变换矩阵基类
    /// </summary>
    [Serializable]
    public class TransformationBase
    {
        private Transformation transValue;
        /// <summary>
        /// 变换矩阵
        /// </summary>
        public Transformation TransValue
        {
            get
            {
                if (transValue == null)
                {
                    transValue = new Identity();
                }
                return transValue;
            }
            set
            {
                if (transValue!=value)
                {
                    transValue = value;
                }
            }
        }
    }

}
