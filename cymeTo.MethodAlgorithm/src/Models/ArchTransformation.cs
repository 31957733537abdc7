/*
 * Serializable TransformationBase subtype that records upper or lower via IsUpper and gives each
 * instance a new Guid string Id at construction.
 */
using System;
using devDept.Geometry;

namespace cymeTo.MethodAlgorithm.Models
{
    /// <summary>
    /// 牙弓变化矩阵
    /// </summary>
    [Serializable]
    public sealed class ArchTransformation:TransformationBase
    {
        public ArchTransformation()
        {
            Guid guid = Guid.NewGuid();
            id = guid.ToString();
        }

        private string id;

        /// <summary>
        /// 模型ID
        /// </summary>
        public string Id
        {
            get { return id; }
        }

        private bool isUpper;
        /// <summary>
        /// 上牙或下牙
        /// </summary>
        public bool IsUpper
        {
            get { return isUpper; }
            set { isUpper = value; }
        }

        public ArchTransformation Clone()
        {
            ArchTransformation clone = new ArchTransformation();
            // The clone keeps the source's Id instead of the fresh one its constructor made, and
            // copies TransValue through Clone, reading Identity if none was set.
            clone.id = id;
            clone.isUpper = isUpper;
            clone.TransValue = (Transformation)TransValue.Clone();
            return clone;
        }

    }
}
