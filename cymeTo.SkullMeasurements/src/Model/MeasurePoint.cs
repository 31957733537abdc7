using System;
using cyleLio.Core.Model;

namespace cymeTo.SkullMeasurements.Model {
    /// <summary>
    /// 测量点
    /// </summary>
    public class MeasurePoint : ModelBase, ICloneable {
        /// <summary>
        /// Filled lazily by the Id getter, so a point keeps one identifier once it has been read.
        /// </summary>
        private String id;
        /// <summary>
        /// ID
        /// </summary>
        public String Id {
            get {
                // The id is assigned on first read, so two points never share one.
                if (String.IsNullOrEmpty(id)) {
                    id = Guid.NewGuid().ToString();
                }

                return id;
            }
        }
        /// <summary>
        /// X坐标
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// Y坐标
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MeasurePoint() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="x">初始x坐标</param>
        /// <param name="y">初始y坐标</param>
        public MeasurePoint(double x, double y) {
            X = x;
            Y = y;
        }

        /// <summary>
        /// 克隆方法
        /// </summary>
        /// <returns>克隆后的对象</returns>
        public virtual object Clone() {
            // Only X and Y are copied, so the clone gets a fresh Id on first access instead of
            // sharing the source's.
            return new MeasurePoint(X, Y);
        }
    }
}
