/*
 * Builds closed boundary rings for a jaw from a lingual and a buccal JawBoundary, after moving
 * both into a plane-aligned frame. The constructor transforms each side with the given axis and
 * runs PlaneAxis on those points to get axis2. It then applies axis2 to both sides, and these
 * steps must run in this order. WholeBoundary reads the alter1zPoints this leaves on each boundary
 * and builds three height layers. Each layer is joined by generated arcs and mapped back through
 * axis2 and then axis1. The other public methods join the two sides' stored point lists.
 */
using System;
using devDept.Geometry;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using cymeTo.Outsource.MeshAlgorithm;
namespace cymeTo.StaticGingiva
{
    /// <summary>
    /// 整个牙齿/牙板轮廓的类
    /// </summary>
    public class EntireJawBoundary
    {

        
        LocalAxis axis1, axis2;//变换轴。axis1由PCA算法得出，axis2为上下颌平面的z轴法向量 
        double minY;//用于记录整个patch中最小的y值
        /// <summary>
        /// Index 0 holds the lingual side and index 1 the buccal side; WholeBoundary and the point
        /// accessors depend on this order.
        /// </summary>
        JawBoundary[] boundaries;//存储子牙齿（或牙板）的边界

        public EntireJawBoundary(LingualJawBoundary b1,BuccalJawBoundary b2,LocalAxis axis)
        {
            boundaries = new JawBoundary[2];
            boundaries[0] = b1;
            boundaries[1] = b2;
            // axis1 is taken from the caller as given, and WholeBoundary later uses it as the
            // outermost inverse transform.
            this.axis1 = axis;
            List<NormalPoint> b1ps, b2ps;//记录两个子边界在首次变换后的点集

            b1ps = b1.Alter1Points(axis1);
            b2ps = b2.Alter1Points(axis1);
            //寻找上下颌平面的法向量，使最大程度包围已有边界点
            axis2 = PlaneAxis(b1ps, b2ps, out minY);

            // axis2 must be found from the first-transformed points before the second transform is
            // applied to either side.
            b1.Alter2Points(axis2);
            b2.Alter2Points(axis2);
        }
        /// <summary>
        /// 主成分分析，用于求取一组点的主轴方向
        /// </summary>
        /// <param name="points">需要分析的点集</param>
        /// <param name="boundary">依序排列的边界点集</param>
        /// <returns>主轴方向</returns>
        public static LocalAxis PCAAxis(List<Point3D> points, List<Point3D> boundary)
        {
            // The centroid is divided by points.Count and the covariance by Count-1, so at least
            // two points are needed; boundary must also be non-empty.
            Point3D adjuster = new Point3D();//点集的重心
            
            //求点集重心
            foreach(Point3D p in points)
            {
                adjuster += p;
            }
            adjuster /= points.Count;
            // Only X and Y feed the covariance, so the frame rotates about the fixed global Z axis
            // passed to every LocalAxis built here.
            double varxx, varxy, varyy;
            varxx = varxy = varyy = 0;
            //采样点与重心线之差与他们本身做内积，由内积与数据量即求出数据的方差与协方差
            for(int i = 0; i < points.Count;i++)
            {
                double dx = points[i].X - adjuster.X;
                double dy = points[i].Y - adjuster.Y;
                varxx += dx * dx;
                varxy += dx * dy;
                varyy += dy * dy;
            }
            //除以（数据量-1）得到样本方差与协方差
            varxx /= (points.Count - 1);
            varxy /= (points.Count - 1);
            varyy /= (points.Count - 1);

            //奇异值分解
            DenseMatrix VC = new DenseMatrix(2);
            VC.At(0, 0, varxx);
            VC.At(1, 0, varxy);
            VC.At(0, 1, varxy);
            VC.At(1, 1, varyy);
            // For this symmetric 2x2 covariance the SVD's U columns are its principal directions,
            // ordered by falling singular value, so column 0 is the direction of largest spread.
            Matrix<double> svd_u = VC.Svd(true).U;

            Vector3D xNormal = new Vector3D(svd_u.At(0, 0), svd_u.At(1, 0), 0);
            Vector3D yNormal = new Vector3D(svd_u.At(0, 1), svd_u.At(1, 1), 0);

            xNormal.Normalize();
            yNormal.Normalize();

            // This provisional frame exists only so the boundary endpoints can be expressed in PCA
            // coordinates for the swap test below.
            LocalAxis axis = new LocalAxis(adjuster, xNormal, yNormal, new Vector3D(0, 0, 1));

            //调整y轴方向与x，y与抽样点的关系，此处原理:数据按边界点的顺时针排列，在坐标转换之后，x轴方向的离散度会大于y轴方向
            Point3D local1 = axis.GlobalToLocal(boundary[0]);
            Point3D localLast = axis.GlobalToLocal(boundary[boundary.Count - 1]);
            // If the ends of the ordered boundary differ more along local Y than local X, the axes
            // are swapped. For example, local ends at (-10,2) and (10,3) give |dx|=20 > |dy|=1, so
            // nothing is swapped.
            if(Math.Abs(local1.X - localLast.X) < Math.Abs(local1.Y - localLast.Y))
            {
                Vector3D temp = xNormal;
                xNormal = yNormal;
                yNormal = temp;
                axis = new LocalAxis(adjuster, xNormal, yNormal, new Vector3D(0, 0, 1));
            }
            //检查坐标系的旋转方向
            local1 = boundary[0];
            Point3D localMid = boundary[boundary.Count / 2];
            // If y points more than 90 degrees away from the boundary's middle, y is negated; x is
            // left unchanged.
            if(Vector3D.AngleBetween(yNormal, new Vector3D(local1, localMid)) > Math.PI / 2)
            {
                yNormal = -1 * yNormal;
            }
            //转换后的坐标系
            axis = new LocalAxis(adjuster, xNormal, yNormal, new Vector3D(0, 0, 1));

            return axis;
        }

        /// <summary>
        /// 计算上下颌平面主轴
        /// </summary>
        /// <param name="lps">舌侧边界点集</param>
        /// <param name="bps">唇侧边界点集</param>
        /// <param name="miny">循环计算所的最小y值</param>
        /// <returns></returns>
        public LocalAxis PlaneAxis(List<NormalPoint> lps, List<NormalPoint> bps, out double miny)
        {
            //记录所有属于此边界的点
            List<Point3D> points = new List<Point3D>();
            // Only the lingual points are passed as the ordered boundary, so PCAAxis takes its
            // orientation from the lingual side while the covariance uses both sides.
            List<Point3D> bps1 = new List<Point3D>();
            foreach (NormalPoint p in lps)
            {
                points.Add(p.Point);
                bps1.Add(p.Point);
            }
            foreach (NormalPoint p in bps)
            {
                points.Add(p.Point);
            }
            LocalAxis axis = PCAAxis(points, bps1);
            // miny is the smallest local Y over both sides in the final PCA frame.
            miny = double.MaxValue;
            foreach (Point3D p in points)
            {
                //用于循环算出最小y值
                double ytemp = axis.GlobalToLocal(p).Y;
                if (ytemp < miny)
                {
                    miny = ytemp;
                }
            }

            return axis;
        }
        /// <summary>
        /// 合并各个补全点集
        /// </summary>
        /// <param name="zmid">中段数据的z差值</param>
        /// <param name="zup">上段数据的z差值</param>
        /// <returns>返回三个对齐数据点集</returns>
        public List<NormalPoint>[] WholeBoundary(double zmid, double zup)
        {
            // Despite its name, zdown ends up as the largest Z over both sides. With no points it
            // stays double.MinValue.
            double zdown = double.MinValue;
            //取所有边界点中z的最大值作为基准
            foreach (JawBoundary jb in boundaries)
            {
                foreach (NormalPoint p in jb.alter1zPoints)
                {
                    if (p.Z > zdown)
                    {
                        zdown = p.Z;
                    }
                }
            }
            //上下颌中段数据关键点
            double zmidline = zdown + zmid;
            //上下颌上段数据关键点
            double zhighline = zdown + zup;
            //分别获取下中上三段的数据
            List<NormalPoint>[] lingualLayers = new List<NormalPoint>[]{boundaries[0].FittingPoint1(),boundaries[0].FittingPoint2(zmidline),boundaries[0].FittingPoint3(zhighline)};
            List<NormalPoint>[] buccalLayers = new List<NormalPoint>[]{boundaries[1].FittingPoint1(),boundaries[1].FittingPoint2(zmidline),boundaries[1].FittingPoint3(zhighline)};
            //用于调整两段数据的边界点排列顺序，保证构造串圆弧属于整个数据细节
            for(int i = 0;i<3;i++)
            {
                // Each call may reverse the buccal layer in place so that its first point is the
                // one nearest the end of the lingual layer.
                AdjustBoundaryDict(lingualLayers[i], buccalLayers[i]);
            }   
            
            List<NormalPoint>[] temp = new List<NormalPoint>[3];
            //构造串圆弧
            for(int i = 0;i<3;i++)
            {
                temp[i] = new List<NormalPoint>();
                temp[i].AddRange(lingualLayers[i]);
                // Each ring runs lingual, then an arc to the buccal start, then buccal, then an
                // arc back to the lingual start. This indexing needs every layer to be non-empty.
                temp[i].AddRange(SemiCircle(lingualLayers[i][lingualLayers[i].Count - 1], buccalLayers[i][0]));
                temp[i].AddRange(buccalLayers[i]);
                temp[i].AddRange(SemiCircle(buccalLayers[i][buccalLayers[i].Count - 1], lingualLayers[i][0]));

            }
            //把坐标系转变回初始坐标系
            foreach(List<NormalPoint> ls in temp)
            {
                foreach(NormalPoint p in ls)
                {
                    // The inverses are applied in the opposite order from the constructor, axis2
                    // first and then axis1, and each point is overwritten in place.
                    p.Point = axis1.LocalToGlobal(axis2.LocalToGlobal(p.Point));
                    p.Normal = axis1.LocalToGlobal(axis2.LocalToGlobal(p.Normal));
                }
            }
            

            return temp;
        }
        /// <summary>
        /// 构造两个边界点之间的串圆弧
        /// </summary>
        /// <param name="np1">起点边界点</param>
        /// <param name="np2">终点边界点</param>
        /// <returns>返回等角度间距的补全点</returns>
        private List<NormalPoint> SemiCircle(NormalPoint np1, NormalPoint np2)
        {
            Point3D p1 = np1.Point;
            Point3D p2 = np2.Point;
            // The arc is a half circle centred on the midpoint with radius half the distance
            // between the points, so t=0 would land on p1 and t=pi on p2.
            Point3D tempMidPoint = (p1 + p2) / 2;//找到两点中点
            //构造以中点为原点的局部坐标系
            Vector3D xNormal = new Vector3D(tempMidPoint, p1);
            double midlen = xNormal.Length;
            xNormal.Normalize();
            Vector3D yNormal = new Vector3D(xNormal.Y, -1 * xNormal.X, 0);
            // The y axis is forced to a non-positive global Y component, so every arc bulges
            // toward negative Y in this frame.
            if (yNormal.Y > 0)
            {
                yNormal = -1 * yNormal;
            }
            LocalAxis axis = new LocalAxis(tempMidPoint, xNormal, yNormal, new Vector3D(0, 0, 1));

            double eachangle = Math.PI / 40;
            List<NormalPoint> midPoints = new List<NormalPoint>();

            //利用极坐标法等角度构造补全点
            for (double t = eachangle; t <= Math.PI - eachangle; t += eachangle)
            {
                double tempx = Math.Cos(t);
                double tempy = Math.Sin(t);
                Point3D temp = axis.LocalToGlobal(new Point3D(tempx * midlen, tempy * midlen, 0));
                // The normal is the unit radial direction at each sample, pointing away from the
                // centre.
                Vector3D normal = axis.LocalToGlobal(new Vector3D(tempx, tempy, 0));
                double k = t / Math.PI;
                // The circle's own Z is replaced by an interpolation between the endpoint heights.
                // At t=pi/2 the weight is about 0.486, so the height is close to halfway.
                double keyk = ZWeight(k) * ( np2.Z - np1.Z ) + np1.Z;
                temp.Z = keyk;
                normal.Normalize();
                midPoints.Add(new NormalPoint(temp, normal));
            }

            return midPoints;
        }
        /// <summary>
        /// 极坐标系弧上各个点Z值贡献权重
        /// </summary>
        /// <param name="a">权重因子，在[0,1]之间</param>
        /// <returns>Z值贡献权重</returns>
        private double ZWeight(double a)
        {
            // The weights run from 0.01573 at a=0 to about 0.99133 at a=1, so the ends come close
            // to, but do not exactly match, np1.Z and np2.Z.
            return 0.2914 * Math.Pow(a, 4) - 4.13 * Math.Pow(a, 3) + 5.755 * Math.Pow(a, 2) - 0.9408 * Math.Pow(a, 1) + 0.01573;
        }
        /// <summary>
        /// 调整两段局部边界数据的顺序，使两端数据节点相连接的点更紧密
        /// </summary>
        /// <param name="nps1">第一个局部边界数据集</param>
        /// <param name="nps2">第二个局部边界数据集</param>
        private void AdjustBoundaryDict(List<NormalPoint> nps1, List<NormalPoint> nps2)
        {
            //只需将第二份数据反序一次
            if (nps1[nps1.Count - 1].DistanceTo(nps2[0]) > nps1[nps1.Count - 1].DistanceTo(nps2[nps2.Count - 1]))
            {
                nps2.Reverse();
            }

        }

        public List<NormalPoint> ProjuctPoints()
        {
            // The two lists are joined as stored, with no reordering.
            List<NormalPoint> temp = new List<NormalPoint>(boundaries[0].alter2Points);
            temp.AddRange(boundaries[1].alter2Points);
            return temp;
        }

        public List<NormalPoint> OriginalPoints()
        {
            List<NormalPoint> temp = new List<NormalPoint>(boundaries[0].originalPoints);
            List<NormalPoint> buccalPoints = new List<NormalPoint>(boundaries[1].originalPoints);
            // If the buccal last point is nearer the lingual end than the lingual start, the
            // buccal copy is reversed. Because copies are used, the boundaries' own lists are not
            // changed.
            if(temp[0].DistanceTo(buccalPoints[buccalPoints.Count - 1]) > temp[temp.Count - 1].DistanceTo(buccalPoints[buccalPoints.Count - 1]))
            {
                buccalPoints.Reverse();
            }
            temp.AddRange(buccalPoints);
            return temp;
        }

        public List<NormalPoint> Alter1Points()
        {
            List<NormalPoint> temp = new List<NormalPoint>(boundaries[0].alter1zPoints);
            temp.AddRange(boundaries[1].alter1zPoints);
            return temp;
        }
    }
}
