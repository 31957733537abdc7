/*
 * Fits a clamped B-spline curve through a list of 3D points and evaluates it. Bspline first drops
 * points whose X steps against the overall X direction, which changes the caller's list. It then
 * gives the remaining points chord-length parameters, builds a knot vector by averaging those
 * parameters, and solves for control points so the curve passes through each point at its
 * parameter. Cu and C1u evaluate the position and the unit tangent from the returned knots and
 * control points, through the Cox–de Boor evaluator calNip, and need the same degree p that built
 * them.
 */
namespace cymeTo.StaticGingiva
{
    using devDept.Geometry;
    using MathNet.Numerics.LinearAlgebra;
    using MathNet.Numerics.LinearAlgebra.Double;
    using MathNet.Numerics.LinearAlgebra.Factorization;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 关键点拟合
    /// </summary>
    public class BsplineFitting
    {
        /// <summary>
        /// 移除不符合条件的点
        /// </summary>
        static void Remove(List<Point3D> Q)
        {
            // The reference direction is the sign of the X span from the first point to the last;
            // if both share an X the sign is zero, every product below is zero, and nothing is
            // removed.
            var sign = Math.Sign(Q[Q.Count - 1].X - Q[0].X);
            // Walking backwards keeps indexes valid after RemoveAt and compares each point with
            // its current predecessor, e.g. X values 0,2,1,3 become 0,2,3 because 1 steps back
            // from 2.
            for (int i = Q.Count - 1; i >= 1; i--)
            {
                if ((Q[i].X - Q[i - 1].X) * sign < 0)
                {
                    Q.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// 根据插值 函数以及插值点获取节点向量
        /// </summary>
        /// <param name="Q">插值点</param>
        /// <param name="p">插值函数次数</param>
        /// <param name="P">求得的控制点</param>
        /// <param name="U">插值点的节点向量</param>
        public static void Bspline(List<Point3D> Q, int p, out List<double> U, out List<Point3D> P)
        {
            // Q is pruned in place, so the caller's list shrinks and n below counts only the kept
            // points.
            Remove(Q);

            //求节点向量
            U = new List<double>();
            double length = 0.0;
            int n = Q.Count - 1;
            for (int i = 1; i <= n; i++)
            {
                length += Q[i - 1].DistanceTo(Q[i]);
            }
            // Chord-length parameters: t_i is the fraction of total polyline length up to point i,
            // set to exactly 1 at the end so the last point lands on the clamped end knot.
            List<double> tempT = new List<double>();
            tempT.Add(0);
            for (int i = 1; i <= n - 1; i++)
            {
                double t = tempT[i - 1] + Q[i - 1].DistanceTo(Q[i]) / length;
                tempT.Add(t);
            }
            tempT.Add(1);

            // The clamped knot vector has p+1 zeros, n-p interior knots and p+1 ones, n+p+2 knots
            // in all, matching n+1 control points of degree p; e.g. p=3 with five points (n=4)
            // gives 0,0,0,0,(t1+t2+t3)/3,1,1,1,1.
            for (int i = 0; i <= p; i++)
            {
                U.Add(0);
            }

            // Each interior knot is the mean of p consecutive parameters t_i..t_{i+p-1}, tying the
            // knot spacing to the data spacing.
            for (int i = 1; i <= n - p; i++)
            {
                double temp = 0.0;
                for (int j = i; j <= i + p - 1; j++)
                {
                    temp += tempT[j];
                }
                temp /= p;
                U.Add(temp);
            }

            for (int i = 0; i <= p; i++)
            {
                U.Add(1);
            }


            //求控制向量P
            double[,] N = new double[n + 1, n + 1];
            for (int i = 0; i <= n; i++)
            {
                var temp = calNip(tempT[i], U, p);
                for (int j = 0; j <= n; j++)
                {
                    N[i, j] = temp[j];
                }
            }

            Matrix<double> mN = new DenseMatrix(n + 1);
            Matrix<double> mPmatrix = new DenseMatrix(n + 1, 3);

            for (int i = 0; i <= n; i++)
            {
                for (int j = 0; j <= n; j++)
                {
                    mN.At(i, j, N[i, j]);
                }
                mPmatrix.At(i, 0, Q[i].X);
                mPmatrix.At(i, 1, Q[i].Y);
                mPmatrix.At(i, 2, Q[i].Z);
            }


            // All three coordinate columns are solved at once; N is square, so the QR solve yields
            // one control point per data point.
            var mResult = mN.QR(QRMethod.Thin).Solve(mPmatrix);
            P = new List<Point3D>();
            for (int i = 0; i <= n; i++)
            {
                var p1 = new Point3D();
                p1.X = mResult.At(i, 0);
                p1.Y = mResult.At(i, 1);
                p1.Z = mResult.At(i, 2);
                P.Add(p1);
            }
        }

        /// <summary>
        /// 计算基函数的导数
        /// </summary>
        public static List<double> calNip1(double u, List<double> U, int p)
        {
            // Degree p-1 has one more basis function than degree p, so the loop below yields one
            // derivative per degree-p function.
            var p2 = calNip(u, U, p - 1);
            var p3 = new List<double>();
            for (int i = 0; i < p2.Count - 1; i++)
            {
                double temp;
                // Terms whose knot span is zero are dropped, taking 0/0 as 0 instead of dividing.
                if (U[i + p] - U[i] == 0 && U[i + p + 1] - U[i + 1] != 0)
                {
                    temp = -p / (U[i + p + 1] - U[i + 1]) * p2[i + 1];
                }
                else if (U[i + p] - U[i] != 0 && U[i + p + 1] - U[i + 1] == 0)
                {
                    temp = p / (U[i + p] - U[i]) * p2[i];
                }
                else if (U[i + p] - U[i] == 0 && U[i + p + 1] - U[i + 1] == 0)
                {
                    temp = 0;
                }
                else
                {
                    temp = p / (U[i + p] - U[i]) * p2[i] - p / (U[i + p + 1] - U[i + 1]) * p2[i + 1];
                }
                p3.Add(temp);
            }
            return p3;
        }
        /// <summary>
        /// 计算基函数N
        /// </summary>
        public static List<double> calNip(double u, List<double> U, int p)
        {
            // nip[q] holds degree-q values; each level has one entry fewer than the level below
            // it, ending with U.Count-p-1 values at degree p, one per control point.
            List<List<double>> nip = new List<List<double>>();
            int n = U.Count - 1;
            for (int q = 0; q <= p; q++)
            {
                List<double> temp = new List<double>();
                nip.Add(temp);
            }
            for (int i = 0; i <= n - 1; i++)
            {
                // Half-open spans give one nonzero degree-0 function for u inside the range; u = 1
                // matches no span, so the next branch gives it to the span ending at 1. Example
                // U=0,0,1,1, p=1, u=1: degree 0 is 0,1,0 and degree 1 is 0,1, so the curve ends on
                // the last control point.
                if (u >= U[i] & u < U[i + 1])
                {
                    nip[0].Add(1);
                }
                else if (u == 1 && U[i + 1] == 1 && U[i] != 1)
                {
                    nip[0].Add(1);
                }
                else
                {
                    nip[0].Add(0);
                }
            }

            for (int q = 1; q <= p; q++)
            {
                for (int i = 0; i <= n - q - 1; i++)
                {
                    double temp;
                    // These branches are the Cox–de Boor recurrence with any term over a
                    // zero-length span taken as 0.
                    if (U[i + q] - U[i] == 0 && U[i + q + 1] - U[i + 1] != 0)
                    {
                        temp = (U[i + q + 1] - u) / (U[i + q + 1] - U[i + 1]) * nip[q - 1][i + 1];
                    }
                    else if (U[i + q] - U[i] != 0 && U[i + q + 1] - U[i + 1] == 0)
                    {
                        temp = (u - U[i]) / (U[i + q] - U[i]) * nip[q - 1][i];
                    }
                    else if (U[i + q] - U[i] == 0 && U[i + q + 1] - U[i + 1] == 0)
                    {
                        temp = 0;
                    }
                    else
                    {
                        temp = (u - U[i]) / (U[i + q] - U[i]) * nip[q - 1][i] + (U[i + q + 1] - u) / (U[i + q + 1] - U[i + 1]) * nip[q - 1][i + 1];
                    }
                    nip[q].Add(temp);
                }
            }

            return nip[p];
        }


        /// <summary>
        ///  根据节点向量，插值点，插值函数获取插值曲线
        /// </summary>
        /// <param name="u">参数取值</param>
        /// <param name="U">插值点的节点向量</param>
        /// <param name="P">控制向量</param>
        /// <param name="p">插值函数次数</param>
        public static Point3D Cu(double u, List<double> U, List<Point3D> P, int p)
        {
            // Sums basis value times control point over P.Count terms, so U and p must be the ones
            // used to build P.
            int n = P.Count;
            //计算节点
            Point3D c = new Point3D();
            var nip = calNip(u, U, p);
            for (int i = 0; i < n; i++)
            {
                c += nip[i] * P[i];
            }
            return c;
        }

        /// <summary>
        /// 根据节点向量，插值点，插值函数获取插值曲线(导函数)
        /// </summary>
        /// <param name="u">参数取值</param>
        /// <param name="U">插值点的节点向量</param>
        /// <param name="P">控制向量</param>
        /// <param name="p">插值函数次数</param>
        public static Vector3D C1u(double u, List<double> U, List<Point3D> P, int p)
        {
            int n = P.Count;
            //计算节点
            Point3D c = new Point3D();
            // The same weighted sum as Cu, but over the basis derivatives.
            var nip1 = calNip1(u, U, p);
            for (int i = 0; i < n; i++)
            {
                c += nip1[i] * P[i];
            }
            var c1 = new Vector3D(c.X, c.Y, c.Z);
            // Normalizing discards the magnitude, so the result is a unit tangent direction, not
            // the true derivative.
            c1.Normalize();
            return c1;
        }
    }
}
