using System;
using System.Diagnostics;
using devDept.Geometry;
using cymeTo.MethodAlgorithm.Models;

namespace cymeTo.MethodAlgorithm.Method
{
    /// <summary>
    /// 功能单元
    /// Moves teeth from the input in IODataBuffer and writes one transformation per moved tooth
    /// to IODataBuffer.TransList, indexed like ToothList. MethodInvoker calls its public methods
    /// by name with method type 1.
    /// </summary>
    public class Function
    {
        private static Function instance;
        /// <summary>
        /// 单例
        /// </summary>
        public static Function Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Function();
                }
                return instance;
            }
        }

        private Function()
        {
        }

        /// <summary>
        /// 计算超时时限，与整牙弓间隙计算的取消时限相同
        /// </summary>
        private static readonly TimeSpan overtime = TimeSpan.FromSeconds(20);

        /// <summary>
        /// 上一次计算是否超时
        /// </summary>
        public bool IsCalculatingOvertime { get; private set; }

        /// <summary>
        /// 上牙弓深度调整，步长取InputDoubleList[0]，正值扩弓
        /// </summary>
        public void AdjustUpperArcDepth()
        {
            AdjustArc(true, false);
        }

        /// <summary>
        /// 上牙弓宽度调整
        /// </summary>
        public void AdjustUpperArcWidth()
        {
            AdjustArc(true, true);
        }

        /// <summary>
        /// 下牙弓深度调整
        /// </summary>
        public void AdjustLowerArcDepth()
        {
            AdjustArc(false, false);
        }

        /// <summary>
        /// 下牙弓宽度调整
        /// </summary>
        public void AdjustLowerArcWidth()
        {
            AdjustArc(false, true);
        }

        /// <summary>
        /// 调整牙齿位置：使两颗相邻牙之间的间隙量等于目标值
        /// InputToothIndexs holds the two ToothList positions and InputDoubleList[0] the target
        /// gap as Measurement.GetDiastema measures it: positive is space, negative is overlap
        /// (IPR), 0 closes the contact. Both teeth move along the mesial-distal direction in the
        /// jaw plane, each by half of the change, so the gap measured afterwards is the target.
        /// </summary>
        public void 調整牙坯位置()
        {
            Stopwatch watch = Stopwatch.StartNew();
            IsCalculatingOvertime = false;
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 2 || buffer.InputDoubleList.Count < 1)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index1 = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];
            if (index1 >= teeth.Length || index1 < 0 || index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引超出索引范围");
            }
            if (teeth[index1] == null || teeth[index2] == null)
            {
                throw new ArgumentException("目标牙齿为空");
            }
            Plane plane = buffer.PlaneList.Count > (index1 < 16 ? 0 : 1) ? buffer.PlaneList[index1 < 16 ? 0 : 1] : null;
            if (plane == null)
            {
                throw new ArgumentException("目标颌面为空");
            }
            // Same direction as Measurement.GetDiastema(): centroid to centroid, flattened onto the
            // jaw plane, from the first tooth toward the second.
            Point3D center1 = Centroid(teeth[index1]);
            Point3D center2 = Centroid(teeth[index2]);
            Vector3D vec = new Vector3D(plane.PointAt(plane.Project(center1)), plane.PointAt(plane.Project(center2)));
            vec.Normalize();
            double gap = Measurement.Instance.GetDiastema(teeth[index1], teeth[index2], vec);
            if (double.IsNaN(gap))
            {
                throw new ArgumentException("两牙之间没有相对的面");
            }
            double half = (buffer.InputDoubleList[0] - gap) / 2;

            ToothTransformation[] transList = new ToothTransformation[teeth.Length];
            transList[index1] = new ToothTransformation()
            {
                ToothNumber = teeth[index1].number,
                TransValue = new Translation(vec * -half)
            };
            transList[index2] = new ToothTransformation()
            {
                ToothNumber = teeth[index2].number,
                TransValue = new Translation(vec * half)
            };
            buffer.TransList = transList;
            IsCalculatingOvertime = watch.Elapsed > overtime;
        }

        private static Point3D Centroid(Tooth tooth)
        {
            Point3D center = new Point3D();
            for (int i = 0; i < tooth.Vertices.Length; i++)
            {
                center += tooth.Vertices[i];
            }
            return center / tooth.Vertices.Length;
        }

        /// <summary>
        /// The arc fitted by Measurement.GetArc (ArcList: upper at 0, lower at 1) is y = D*(1-(2x/W)^2)^E
        /// in its local axes. Scaling local x by (W+step)/W, or local y by (D±step)/D, keeps that
        /// form, so every point of the arc lands on the widened or deepened arc. Each tooth of the
        /// jaw is translated by the move of its FA point: molars at x = ±W/2 move ±step/2 in width,
        /// incisors at y = D move step in depth.
        /// </summary>
        private void AdjustArc(bool upper, bool width)
        {
            Stopwatch watch = Stopwatch.StartNew();
            IsCalculatingOvertime = false;
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.ArcList.Count < 2)
            {
                throw new ArgumentException("目标牙弓为空");
            }
            if (buffer.InputDoubleList.Count < 1)
            {
                throw new ArgumentException("输入参数缺失");
            }
            Arc arc = buffer.ArcList[upper ? 0 : 1];
            if (arc == null)
            {
                throw new ArgumentException("目标牙弓为空");
            }
            double step = buffer.InputDoubleList[0];
            double size = width ? arc.width : arc.depth;
            // The depth axis may point either way, so the step is taken along the sign of D.
            double newSize = size + (size < 0 ? -step : step);
            if (double.IsNaN(size) || size == 0 || newSize * size <= 0)
            {
                throw new ArgumentException("牙弓调整量超出范围");
            }
            double scale = newSize / size;

            ToothTransformation[] transList = new ToothTransformation[teeth.Length];
            int first = upper ? 0 : 16;
            for (int i = first; i < first + 16 && i < teeth.Length; i++)
            {
                Tooth tooth = teeth[i];
                if (tooth == null || !tooth.featurePoints.ContainsKey(FeaturePoints.FacialAxisPoint))
                {
                    continue;
                }
                Point3D local = arc.GlobalToLocal(tooth.Vertices[tooth.featurePoints[FeaturePoints.FacialAxisPoint]]);
                Vector3D move = width ? new Vector3D(local.X * (scale - 1), 0, 0) : new Vector3D(0, local.Y * (scale - 1), 0);
                transList[i] = new ToothTransformation()
                {
                    ToothNumber = tooth.number,
                    TransValue = new Translation(arc.LocalToGlobal(move))
                };
            }
            buffer.TransList = transList;
            IsCalculatingOvertime = watch.Elapsed > overtime;
        }
    }
}
