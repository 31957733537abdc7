/*
 * Static helpers that fit meshes and points onto an Arch, push neighbouring meshes apart along it,
 * build or resize ArchSimulate, ArchBata and ArchDraw arches, and measure arch widths at a height.
 * The fitting methods work on clones and copied points. They apply each step to those copies and
 * return the product of all steps as one Transformation for the caller to apply. The iterative
 * fitters alternate a fit to the arch (translate onto it, then rotate) with a translation that
 * corrects a measured distance, because each correction moves the mesh off the arch again; they
 * stop on tolerance or after 30 passes. Arch construction searches the a and b coefficients of
 * ArchSimulate by sampling and bisection against a target length, point or point set. The public
 * static factor is state shared by every caller of Scale.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace cymeTo.Algorithm3D.Model
{
    public class UtilArch
    {
        /// <summary>
        /// Running product of every nonzero factor_ passed to either Scale overload; one value for
        /// all callers, and nothing in this class resets it. GetDiastema declares a local factor
        /// that hides this field.
        /// </summary>
        public static double factor = 1;

        /// <summary>
        /// Scales the curve in place about the axis origin and returns the same instance. A factor_
        /// of 0 is treated as no change, leaving both the curve and factor untouched. Example:
        /// calls with 2 and then 0.5 leave factor at 1.
        /// </summary>
        public static Curve Scale(Curve curve, LocalAxis axis, double factor_)
        {
            if (factor_ == 0)
            {
                return curve;
            }
            factor *= factor_;
            curve.Scale(axis.O, factor_);
            return curve;
        }

        /// <summary>
        /// Same as the overload above, but scales about the explicit point o.
        /// </summary>
        public static Curve Scale(Curve curve, Point3D o, double factor_)
        {
            if (factor_ == 0)
            {
                return curve;
            }
            factor *= factor_;
            curve.Scale(o, factor_);
            return curve;
        }

        /// <summary>
        /// Samples the arch symmetrically from xValue down to -xValue at the given step and returns
        /// a degree-2 Curve built from those points, or null when fewer than two points come back.
        /// When bByXValue is true, maxValue is used directly as the x extent; otherwise it is first
        /// converted through CalcX.
        /// </summary>
        public static Curve GetArchCurve(Arch arch, double maxValue = 50, double step = 0.1, bool bByXValue = false)
        {
            double xValue = 0;
            if (!bByXValue)
            {
                // For an ArchBata whose maxValue has the same sign as D, maxValue is replaced by D
                // - maxValue before conversion. Example: D = 40 and maxValue = 10 give CalcX(30);
                // maxValue = 50 gives -10, whose sign differs from D, so xValue becomes |W/2| + 1
                // instead.
                if (arch.Type == ArchType.ArchBata && maxValue * ((ArchBata)arch).D > 0)
                {
                    maxValue = ((ArchBata)arch).D - maxValue;
                    if (maxValue * ((ArchBata)arch).D < 0)
                    {
                        xValue = Math.Abs(((ArchBata)arch).W / 2) + 1;
                    }
                    else
                    {
                        xValue = arch.CalcX(maxValue);
                    }
                }
                else
                {
                    xValue = arch.CalcX(maxValue);
                }
            }
            // Covers the bByXValue path, where xValue is still 0, as well as a CalcX result of 0
            // or NaN; in each case maxValue itself becomes the x extent.
            if (xValue == 0 || double.IsNaN(xValue))
            {
                xValue = maxValue;
            }
            List<Point3D> pts = arch.GetPoints(xValue, xValue * -1, step);
            if (pts == null || pts.Count <= 1)
            {
                return null;
            }

            return new Curve(2, pts);
        }

        /// <summary>
        /// Pure translation that carries p to its closest point on the arch; the ToothFitArch
        /// overloads that call it supply the rotation.
        /// </summary>
        public static Transformation PointFitArch(Arch arch, Point3D p)
        {
            Point3D t = arch.ClosestPointTo(p);
            Vector3D v = new Vector3D(p, t);

            return new Translation(v);
        }

        /// <summary>
        /// Routes through the archPt overload with no target point and no second point, so p is
        /// snapped to its closest arch point and oriented by the arch normal there.
        /// </summary>
        public static Transformation ToothFitArch(Arch arch, Vector3D v, Point3D p, bool bForward)
        {
            return ToothFitArch(arch, (Point3D)null, v, p, bForward);
        }

        /// <summary>
        /// Mesh fit with a single reference point; forwards to the iterative overload with p2 null.
        /// </summary>
        public static Transformation ToothFitArch(Arch arch, Vector3D v, Point3D p, Mesh tooth, bool bForward, double minDis = 0, double maxDis = 0.001)
        {
            return ToothFitArch(arch, v, p, null, tooth, bForward, minDis, maxDis);
        }

        /// <summary>
        /// One-point fit that places p at archPt, or snaps it to the arch when archPt is null; the
        /// second point is passed as null.
        /// </summary>
        public static Transformation ToothFitArch(Arch arch, Point3D archPt, Vector3D v, Point3D p, bool bForward)
        {
            return ToothFitArch(arch, archPt, v, p, null, bForward);
        }

        /// <summary>
        /// Two-point fit in which p1 is snapped to its closest arch point.
        /// </summary>
        public static Transformation ToothFitArch(Arch arch, Vector3D v, Point3D p1, Point3D p2, bool bForward)
        {
            return ToothFitArch(arch, null, v, p1, p2, bForward);
        }

        /// <summary>
        /// Fits the mesh to the arch, then slides it along the arch x axis until its extreme local
        /// x lies in [minDis, maxDis]: the smallest x when bForward is true, the largest otherwise.
        /// p1, p2, v and the mesh are copied first and every step is applied to the copies, so only
        /// the accumulated Transformation is returned. The loop makes at most 30 passes. tooth must
        /// not be null because it is cloned.
        /// </summary>
        public static Transformation ToothFitArch(Arch arch, Vector3D v, Point3D p1, Point3D p2, Mesh tooth, bool bForward, double minDis = 0, double maxDis = 0.001)
        {
            var p10 = new Point3D(p1.X, p1.Y, p1.Z);
            var p20 = p2 != null ? new Point3D(p2.X, p2.Y, p2.Z) : null;
            var v0 = new Vector3D(v.X, v.Y, v.Z);
            v0.Normalize();

            Mesh tooth1 = (Mesh)tooth.Clone();
            double dis11 = double.MaxValue;
            double dis21 = double.MinValue;
            Transformation transform2 = null;
            int count = 0;
            do
            {
                // Each pass begins with a fresh fit, because the slide at the end of the previous
                // pass moved the copies off the arch.
                Transformation trans = p20 != null ? ToothFitArch(arch, v0, p10, p20, bForward) : ToothFitArch(arch, v0, p10, bForward);
                // New steps are multiplied on the left of the running product, matching the order
                // in which they were applied to the copies.
                transform2 = transform2 == null ? trans : trans * transform2;

                if (trans != null)
                {
                    p10.TransformBy(trans);
                    if (p20 != null)
                    {
                        p20.TransformBy(trans);
                    }
                    v0.TransformBy(trans);
                    tooth1.TransformBy(trans);
                }

                dis11 = double.MaxValue;
                dis21 = double.MinValue;
                // Extreme x of the fitted mesh, measured in the arch's local frame.
                for (int i = 0; i < tooth1.Vertices.Length; i++)
                {
                    Point3D p0 = arch.Axis.GlobalToLocal(tooth1.Vertices[i]);
                    if (p0.X < dis11)
                    {
                        dis11 = p0.X;
                    }
                    if (p0.X > dis21)
                    {
                        dis21 = p0.X;
                    }
                }

                // The slide puts the chosen extreme exactly at minDis. Example: bForward, minDis =
                // 0 and a smallest local x of 2.5 give dis = -2.5, a shift of 2.5 against xAxis.
                // When the test passes, the loop exits right after a fit, so the returned
                // transform ends with a fit step and not a slide.
                double dis = 0;
                if (bForward)
                {
                    if (dis11 <= maxDis && dis11 >= minDis)
                    {
                        break;
                    }
                    dis = -(dis11 - minDis);
                }
                else
                {
                    if (dis21 <= maxDis && dis21 >= minDis)
                    {
                        break;
                    }
                    dis = -(dis21 - minDis);
                }

                var trans0 = new Transformation();
                trans0.Translation(arch.Axis.xAxis * dis);

                transform2 = transform2 == null ? trans0 : trans0 * transform2;
                p10.TransformBy(trans0);
                if (p20 != null)
                {
                    p20.TransformBy(trans0);
                }
                v0.TransformBy(trans0);
                tooth1.TransformBy(trans0);
                count++;
            } while (count < 30);

            if (transform2 == null)
            {
                return new Identity();
            }
            return transform2;
        }

        /// <summary>
        /// Rigid fit in three stages on copies of the inputs. First p1 is translated onto the arch:
        /// to archPt when given, else to its closest arch point. Next it is rotated about that
        /// point so the part lies along the arch. Last, a flip is corrected and the original tilt
        /// of v against the arch z axis is restored. Steps are composed into finalTrans in the
        /// order applied.
        /// </summary>
        public static Transformation ToothFitArch(Arch arch, Point3D archPt, Vector3D v, Point3D p1, Point3D p2, bool bForward)
        {
            Transformation finalTrans = null;

            // v1 is a side reference taken before any motion: the cross product of v with p1→p2
            // when p2 exists, else the cross product of arch z with v. Its copy v11 follows the
            // rotations so that a flip can be detected later.
            var v1 = p2 != null ? Vector3D.Cross(v, new Vector3D(p1, p2)) : Vector3D.Cross(arch.Axis.zAxis, v);
            v1.Normalize();
            Point3D p10 = new Point3D(p1.X, p1.Y, p1.Z);
            var p20 = p2 != null ? new Point3D(p2.X, p2.Y, p2.Z) : null;

            Vector3D v0 = new Vector3D(v.X, v.Y, v.Z);
            v0.Normalize();

            Vector3D v11 = new Vector3D(v1.X, v1.Y, v1.Z);
            v11.Normalize();
            // Tilt of v against the arch z axis before fitting; the last stage rotates v0 back to
            // this angle.
            double d = Vector3D.AngleBetween(v0, arch.Axis.zAxis);
            Transformation trans = new Transformation();
            if (archPt != null)
            {
                trans.Translation(new Vector3D(p10, archPt));
            }
            else
            {
                trans = PointFitArch(arch, p10);
            }
            p10.TransformBy(trans);
            if (p2 != null)
            {
                p20.TransformBy(trans);
            }

            v0.TransformBy(trans);
            v11.TransformBy(trans);
            finalTrans = finalTrans != null ? trans * finalTrans : trans;
            if (p20 != null)
            {
                // Two-point case. It finds the arch point whose arc distance from the placed p1
                // equals |p1p2|, on the side chosen by bForward. It then rotates p1→p2 about p1
                // onto the direction toward that point, so the segment becomes a chord of the
                // arch.
                Point3D p = arch.GetPointByLength(p10, p1.DistanceTo(p2), !bForward);
                var v21 = new Vector3D(p10, p20);
                var v22 = new Vector3D(p10, p);
                v21.Normalize();
                v22.Normalize();
                Transformation trans1 = new Transformation();
                trans1.Rotation(v21, v22, p10);
                v11.TransformBy(trans1);
                p20.TransformBy(trans1);
                v0.TransformBy(trans1);
                finalTrans = finalTrans != null ? trans1 * finalTrans : trans1;
            }
            else
            {
                // One-point case. The arch normal at p1 and v0 are each projected into the arch's
                // xy plane: origin + vector is projected and the vector back from the origin is
                // taken. Each projection is flipped if needed so its dot with yAxis is not
                // positive. The projection of v0 is then rotated onto the projection of the
                // normal, about p1.
                Plane planeOJI = new Plane(arch.Axis.O, arch.Axis.xAxis, arch.Axis.yAxis);
                Vector3D v23 = new Vector3D(planeOJI.Origin, planeOJI.PointAt(planeOJI.Project(planeOJI.Origin + arch.NormalAt(p10))));

                v23.Normalize();
                if (Vector3D.Dot(arch.Axis.yAxis, v23) > 0)
                {
                    v23 *= -1;
                }

                Vector3D v24 = new Vector3D(planeOJI.Origin, planeOJI.PointAt(planeOJI.Project(planeOJI.Origin + v0)));
                v24.Normalize();
                if (Vector3D.Dot(arch.Axis.yAxis, v24) > 0)
                {
                    v24 *= -1;
                }
                Transformation trans1 = new Transformation();
                trans1.Rotation(v24, v23, p10);

                v11.TransformBy(trans1);
                v0.TransformBy(trans1);
                finalTrans = finalTrans != null ? trans1 * finalTrans : trans1;
            }


            // A negative dot means the rotations turned the side reference over. A half turn
            // undoes this: about p1→p2 through the midpoint of the two points, or about z × v0
            // through p1.
            if (Vector3D.Dot(v1, v11) < 0)
            {
                Vector3D vr = p2 != null ? new Vector3D(p10, p20) : Vector3D.Cross(arch.Axis.zAxis, v0);
                vr.Normalize();
                Point3D ro = p2 != null ? (p10 + p20) / 2 : p10;
                Transformation trans1 = new Transformation();
                trans1.Rotation(Math.PI, vr, ro);
                v0.TransformBy(trans1);
                finalTrans = finalTrans != null ? trans1 * finalTrans : trans1;
            }

            // angle12 is the tilt still to restore. AngleBetween carries no sign, so the first
            // rotation may go the wrong way; the check after it then applies -2·angle12, which
            // cancels the first turn and turns by angle12 the other way. Example: d = 0.3 and
            // current 0.1 give +0.2; if the angle is then still not 0.3, a -0.4 rotation follows.
            // Differences within 1e-5 are ignored.
            double dis = Vector3D.AngleBetween(v0, arch.Axis.zAxis);
            double angle12 = d - dis;
            if (Math.Abs(angle12) > 0.00001)
            {
                Transformation trans1 = new Transformation();
                Vector3D vr = Vector3D.Cross(arch.Axis.zAxis, v0);
                Point3D ro = p2 != null ? (p10 + p20) / 2 : p10;
                trans1.Rotation(angle12, vr, ro);

                v0.TransformBy(trans1);

                finalTrans = finalTrans != null ? trans1 * finalTrans : trans1;

                dis = d - Vector3D.AngleBetween(v0, arch.Axis.zAxis);
                if (Math.Abs(dis) > 0.00001)
                {
                    Transformation trans2 = new Transformation();
                    trans2.Rotation(angle12 * -2, vr, ro);
                    finalTrans = finalTrans != null ? trans2 * finalTrans : trans2;
                }
            }


            if (finalTrans == null)
            {
                return new Identity();
            }
            return finalTrans;
        }

        /// <summary>
        /// Single-point variant of the collision fit further down; p22 is passed as null.
        /// </summary>
        public static Transformation DeleCollisionAndFitArch(Arch arch, Mesh tooth1, int t1, Mesh tooth2, int t2, Vector3D v2, Point3D p2, bool bForward, double minDis = 0, double maxDis = 0.001)
        {
            return DeleCollisionAndFitArch(arch, tooth1, t1, tooth2, t2, v2, p2, null, bForward, minDis, maxDis);
        }
        /// <summary>
        /// 牙齿1不变，牙齿二的变化
        /// </summary>
        public static Transformation DeleCollisionAndFitArch(Arch arch, Tooth tooth1, Tooth tooth2)
        {
            Tooth tooth21 = (Tooth)tooth2.Clone();
            Transformation final = null;
            // Makes five passes of push-apart, snap and rotate on a clone of tooth2, then one last
            // push without refitting, so the returned transform ends with the collision
            // correction. A null last push keeps the accumulated product as it is.
            for (int i = 0; i < 5; i++)
            {
                Transformation trans1 = DeleCollisionInArch(arch, tooth1, tooth21);
                tooth21.TransformBy(trans1);
                final = final == null ? trans1 : trans1 * final;
            }

            Transformation trans = DeleCollision(arch, tooth1, tooth21);
            if (trans != null)
            {
                final = trans * final;
            }
            return final;
        }

        /// <summary>
        /// Translates tooth2 by minus the signed gap along vec, bringing the closest matched vertex
        /// pair to zero separation. Example: a gap of 0.3 moves tooth2 0.3 toward tooth1; an
        /// overlap of -0.4 moves it 0.4 away. Returns null when the gap is exactly 0 or cannot be
        /// measured (NaN), and callers must handle that.
        /// </summary>
        public static Transformation DeleCollision(Arch arch, Tooth tooth1, Tooth tooth2)
        {
            double dis = GetCollosion(arch, tooth1, tooth2, out Vector3D vec);
            if (dis == 0 || double.IsNaN(dis))
            {
                return null;
            }
            return new Translation((vec * dis * -1));
        }

        /// <summary>
        /// One separate-and-refit step on a clone of tooth2: collision push, translation of
        /// archPoint onto the arch, then rotation of tongueToLip onto the arch normal. Each step is
        /// applied to the clone before the next is computed, because each is measured from the
        /// moved clone. The product is returned in the same order, and the caller's tooth2 is not
        /// moved.
        /// </summary>
        public static Transformation DeleCollisionInArch(Arch arch, Tooth tooth1, Tooth tooth2)
        {
            Tooth tooth21 = (Tooth)tooth2.Clone();
            Transformation trans1 = DeleCollision(arch, tooth1, tooth21);
            if (trans1 != null)
            {
                tooth21.TransformBy(trans1);
            }
            Transformation trans2 = PointFitArch(arch, tooth21.archPoint);
            tooth21.TransformBy(trans2);
            Transformation trans3 = ToothFitArch(arch, tooth21);
            tooth21.TransformBy(trans3);
            if (trans1 != null)
            {
                return trans3 * trans2 * trans1;
            }
            else
            {
                return trans3 * trans2;
            }
        }

        /// <summary>
        /// Rotation about archPoint that turns the tongueToLip direction, projected into the arch's
        /// xy plane, onto the arch normal at archPoint. v31 is the sign of yAxis along which CalcY
        /// increases from x = 0 to x = 1, and the normal is flipped so it never has a positive dot
        /// with v31.
        /// </summary>
        public static Transformation ToothFitArch(Arch arch, Tooth tooth)
        {
            Vector3D v31 = arch.CalcY(0) < arch.CalcY(1) ? arch.Axis.yAxis : arch.Axis.yAxis * -1;
            Vector3D v21 = arch.NormalAt(tooth.archPoint);
            if (Vector3D.Dot(v31, v21) > 0)
            {
                v21 *= -1;
            }

            Plane planeOJI = new Plane(arch.Axis.O, arch.Axis.xAxis, arch.Axis.yAxis);
            Vector3D v22 = new Vector3D(planeOJI.Origin, planeOJI.PointAt(planeOJI.Project(planeOJI.Origin + tooth.tongueToLip)));
            v22.Normalize();
            Transformation trans = new Transformation();
            trans.Rotation(v22, v21, tooth.archPoint);
            return trans;
        }

        /// <summary>
        /// Fits tooth2 to the arch, then slides it along the line between the two mesh centres
        /// until its signed gap to tooth1 lies in [minDis, maxDis], for at most 30 passes. tooth1
        /// is only read. tooth2, v2 and the points are copied, and the accumulated Transformation
        /// is returned.
        /// </summary>
        public static Transformation DeleCollisionAndFitArch(Arch arch, Mesh tooth1, int t1, Mesh tooth2, int t2, Vector3D v2, Point3D p21, Point3D p22, bool bForward, double minDis = 0, double maxDis = 0.001)
        {
            Mesh tooth22 = (Mesh)tooth2.Clone();

            var v21 = new Vector3D(v2.X, v2.Y, v2.Z);
            Point3D p10 = new Point3D(p21.X, p21.Y, p21.Z);
            var p20 = p22 != null ? new Point3D(p22.X, p22.Y, p22.Z) : null;

            Transformation final = null;
            int count = 0;
            double dis = 1;
            do
            {
                Transformation trans = p20 != null ? ToothFitArch(arch, v21, p10, p20, bForward) : ToothFitArch(arch, v21, p10, bForward);
                tooth22.TransformBy(trans);
                v21.TransformBy(trans);
                p10.TransformBy(trans);
                if (p20 != null)
                {
                    p20.TransformBy(trans);
                }
                final = final == null ? trans : trans * final;

                Vector3D vec;
                // The mesh with the lower index is always passed first to GetCollosion. When the
                // order is swapped, vec is negated so that it still points from tooth1 toward
                // tooth22, and the translation below keeps one sign rule.
                if (t1 < t2)
                {
                    dis = GetCollosion(arch, tooth1, tooth22, out vec);
                }
                else
                {
                    dis = GetCollosion(arch, tooth22, tooth1, out vec);
                    vec *= -1;
                }


                // Stopping on NaN covers the case where no gap can be measured, such as when no
                // vertex pairs are found.
                if ((dis <= maxDis && dis >= minDis) || double.IsNaN(dis))
                {
                    break;
                }

                // Moves the gap to minDis. Example: minDis = 0.05 and dis = -0.2 give a shift of
                // 0.25 along vec, away from tooth1. The next pass refits, because this shift takes
                // the mesh off the arch.
                var trans_chazhi = new Transformation();
                trans_chazhi.Translation(vec * (dis - minDis) * -1);
                tooth22.TransformBy(trans_chazhi);
                v21.TransformBy(trans_chazhi);
                p10.TransformBy(trans_chazhi);
                if (p20 != null)
                {
                    p20.TransformBy(trans_chazhi);
                }
                final = final == null ? trans_chazhi : trans_chazhi * final;

                count++;
            } while (count < 30);

            if (final == null)
            {
                return new Identity();
            }

            return final;
        }

        /// <summary>
        /// 获取如果两者进行碰撞检查下轮廓线之间的最小距离
        /// </summary>
        private static double GetCollosion(Arch arch, Mesh tooth1, Mesh tooth2, out Vector3D vec)
        {
            // Mesh centres are plain averages of all vertices.
            Point3D center1 = new Point3D();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                center1 += tooth1.Vertices[i];
            }
            center1 /= tooth1.Vertices.Length;

            Point3D center2 = new Point3D();
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                center2 += tooth2.Vertices[i];
            }
            center2 /= tooth2.Vertices.Length;

            // The projection plane is the arch's own xy plane when IsUpper is null; otherwise it
            // is entry 0 of IODataBuffer.Instance.PlaneList for true and entry 1 for false.
            Plane whoPlane;
            if (arch.IsUpper == null)
            {
                whoPlane = new Plane(arch.Axis.O, arch.Axis.xAxis, arch.Axis.yAxis);
            }
            else if (arch.IsUpper.Value)
            {
                whoPlane = IODataBuffer.Instance.PlaneList[0];
            }
            else
            {
                whoPlane = IODataBuffer.Instance.PlaneList[1];
            }

            // vec is the unit direction from tooth1's projected centre to tooth2's, so the gap is
            // measured within that plane rather than along the full 3D line between centres.
            vec = new Vector3D(whoPlane.PointAt(whoPlane.Project(center1)), whoPlane.PointAt(whoPlane.Project(center2)));
            vec.Normalize();

            double min = GetDiastema(tooth1, tooth2, vec);
            if (double.IsNaN(min))
            {
                return double.NaN;
            }
            return min;
        }

        /// <summary>
        /// Returns the smallest signed separation along vec over matched vertex pairs: positive is
        /// a gap, negative an overlap. Returns NaN for null meshes, a null or zero vec, or when no
        /// pair is found.
        /// </summary>
        private static double GetDiastema(Mesh tooth1, Mesh tooth2, Vector3D vec)
        {
            double factor = 0.2;
            if (tooth1 == null || tooth2 == null || vec == null || vec == Point3D.Origin)
            {
                return double.NaN;
            }
            Point3D center1 = new Point3D();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                center1 += tooth1.Vertices[i];
            }
            center1 /= tooth1.Vertices.Length;

            Point3D center2 = new Point3D();
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                center2 += tooth2.Vertices[i];
            }
            center2 /= tooth2.Vertices.Length;

            // plane1 faces tooth2 and plane2 faces tooth1. Only vertices with a positive
            // DistanceTo from their own plane are kept, so only the facing halves are compared.
            Plane plane1 = new Plane(center1, vec);
            Plane plane2 = new Plane(center2, vec * -1);


            List<int> ind1 = new List<int>();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                if (tooth1.Vertices[i].DistanceTo(plane1) > 0)
                {
                    ind1.Add(i);
                }
            }

            List<int> ind2 = new List<int>();
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                if (tooth2.Vertices[i].DistanceTo(plane2) > 0)
                {
                    ind2.Add(i);
                }
            }

            // Both vertex sets are projected onto plane1 so they share one 2D frame. Each point is
            // passed through NormalizePointDouble with 0.2, and a tooth2 vertex is paired only
            // with tooth1 vertices whose result is an equal key. tooth2 vertices with no matching
            // key are dropped.
            Dictionary<Point2D, List<List<int>>> dic = new Dictionary<Point2D, List<List<int>>>();

            for (int i = 0; i < ind1.Count; i++)
            {
                Point2D p1 = plane1.Project(tooth1.Vertices[ind1[i]]);
                p1 = CommonMethod.NormalizePointDouble(p1, factor);

                if (!dic.ContainsKey(p1))
                {
                    dic.Add(p1, new List<List<int>>() { new List<int>(), new List<int>() });
                }

                dic[p1][0].Add(ind1[i]);
            }

            for (int i = 0; i < ind2.Count; i++)
            {
                Point2D p2 = plane1.Project(tooth2.Vertices[ind2[i]]);
                p2 = CommonMethod.NormalizePointDouble(p2, factor);

                if (dic.ContainsKey(p2))
                {
                    dic[p2][1].Add(ind2[i]);
                }
            }

            List<double> listDis = new List<double>();
            foreach (var key in dic.Keys)
            {
                var l1 = dic[key][0];
                var l2 = dic[key][1];

                // For each tooth1 vertex, the partner is the tooth2 vertex whose connecting
                // direction is closest to parallel with vec, in either sense. The angle is folded
                // into [0, π/2] for that choice only.
                for (int i = 0; i < l1.Count; i++)
                {
                    double minAngle = double.MaxValue;
                    double dis = double.NaN;

                    for (int j = 0; j < l2.Count; j++)
                    {
                        Vector3D v = new Vector3D(tooth1.Vertices[l1[i]], tooth2.Vertices[l2[j]]);
                        double length = v.Length;
                        v.Normalize();
                        double angle = Vector3D.AngleBetween(vec, v);
                        if (angle > Math.PI - angle)
                        {
                            angle = Math.PI - angle;
                        }

                        if (angle < minAngle)
                        {
                            minAngle = angle;
                            // The cosine uses the unfolded angle, so the value keeps its sign.
                            // Example: a pair 0.5 apart along +vec gives 0.5, and one along -vec
                            // gives -0.5.
                            dis = (length) * Math.Cos(Vector3D.AngleBetween(v, vec));
                        }
                    }

                    if (!double.IsNaN(dis))
                    {
                        listDis.Add(dis);
                    }
                }
            }

            if (listDis.Count == 0)
            {
                return double.NaN;
            }

            // Sorting ascending makes element 0 the minimum, so a single overlapping pair
            // outweighs any number of gaps.
            listDis.Sort();
            return listDis[0];
        }

        /// <summary>
        /// Returns an arch whose length between the symmetric points (±x, y), taken from point,
        /// matches lenSource within 1e-3. That is the arch itself when it already matches, null
        /// when the chord 2|x| exceeds lenSource, and otherwise a new ArchSimulate. It shifts the
        /// origin along y, and once a quartic-only and a quadratic-only candidate bracket the
        /// length, it bisects between them.
        /// </summary>
        public static Arch ModifyArch(Arch arch, Point3D point, double lenSource)
        {
            Point2D point0 = (Point2D)arch.GlobalToLocal(point);
            double xValue = point0.X;
            double yValue = point0.Y;

            double epslon = 1e-3;

            double len = arch.Length(arch.LocalToGlobal(new Point3D(xValue, yValue, 0)), arch.LocalToGlobal(new Point3D(-xValue, yValue, 0)));
            if (Math.Abs(len - lenSource) < epslon)
            {
                return arch;
            }

            // Since arc length between two points is never less than their chord, a chord longer
            // than lenSource cannot be matched.
            if (Math.Abs(xValue * 2) > lenSource)
            {
                return null;
            }

            bool lenBiggerSource = len > lenSource;

            double ypy = arch.CalcY(0);
            bool above = ypy > yValue;
            Vector3D xAxis = arch.Axis.xAxis;
            Vector3D yAxis = above ? arch.Axis.yAxis * -1 : arch.Axis.yAxis;//为了保证向上弯曲
            Vector3D zAxis = Vector3D.Cross(xAxis, yAxis);
            double yValueBefore = above ? ypy * -1 : ypy;

            // The first origin shift goes one unit past the vertex height. Its sign depends on
            // whether the current length is too long or too short, and yValue is re-expressed
            // relative to the shifted origin.
            double yValueChange = lenBiggerSource ? yValueBefore + 1 : yValueBefore - 1;
            yValue = above ? -yValue - yValueChange : yValue - yValueChange;
            int i = 0;
            Point3D newOrigin;

            double a;
            double b;
            Arch test1;
            Arch test2;
            double len0;
            do
            {
                newOrigin = arch.LocalToGlobal(new Point3D(0, above ? -yValueChange : yValueChange, 0));
                // a = yValue/x⁴ and b = yValue/x² are the values for which a·x⁴ alone and b·x²
                // alone equal yValue; test1 uses only a and test2 only b. Example: x = 20 and
                // yValue = 10 give a = 6.25e-5 and b = 0.025.
                a = yValue / Math.Pow(xValue, 4);
                b = yValue / Math.Pow(xValue, 2);
                test1 = new ArchSimulate(a, 0, newOrigin, xAxis, yAxis, zAxis);
                test2 = new ArchSimulate(0, b, newOrigin, xAxis, yAxis, zAxis);

                len0 = test1.Length(test1.LocalToGlobal(new Point3D(xValue, yValue, 0)), test1.LocalToGlobal(new Point3D(-xValue, yValue, 0)));
                double lenTest2 = test2.Length(test2.LocalToGlobal(new Point3D(xValue, yValue, 0)), test2.LocalToGlobal(new Point3D(-xValue, yValue, 0)));

                if (Math.Abs(len0 - lenSource) < epslon)
                {
                    return test1;
                }
                if (Math.Abs(lenTest2 - lenSource) < epslon)
                {
                    return test2;
                }

                // When the quartic-only candidate is too long and the quadratic-only one too
                // short, a is bisected in [0, a] with b = (yValue − a·x⁴)/x², keeping a·x⁴ + b·x²
                // = yValue. A result that is too short raises the lower bound. There are up to 101
                // trials, and the candidate closest to lenSource is returned even without a hit.
                if (len0 > lenSource && lenTest2 < lenSource)
                {
                    double _min = 0;
                    double _max = a;
                    i = 0;
                    var _final = Math.Abs(len0 - lenSource) < Math.Abs(lenTest2 - lenSource) ? test1 : test2;
                    double _minDisToSource = Math.Abs(len0 - lenSource) < Math.Abs(lenTest2 - lenSource) ? Math.Abs(len0 - lenSource) : Math.Abs(lenTest2 - lenSource);
                    do
                    {
                        a = (_min + _max) / 2;
                        b = (yValue - a * Math.Pow(xValue, 4)) / Math.Pow(xValue, 2);
                        var _test = new ArchSimulate(a, b, newOrigin, xAxis, yAxis, zAxis);
                        double _lenTest = _test.Length(_test.LocalToGlobal(new Point3D(xValue, yValue, 0)), _test.LocalToGlobal(new Point3D(-xValue, yValue, 0)));
                        if (Math.Abs(_lenTest - lenSource) < epslon)
                        {
                            return _test;
                        }

                        if (_lenTest < lenSource)
                        {
                            _min = a;
                        }
                        else
                        {
                            _max = a;
                        }

                        if (Math.Abs(_lenTest - lenSource) < _minDisToSource)
                        {
                            _final = _test;
                            _minDisToSource = Math.Abs(_lenTest - lenSource);
                        }

                        i++;
                    } while (i <= 100);

                    return _final;
                }

                // Otherwise the origin shift changes. It keeps stepping one unit while the
                // quartic-only length stays on the starting side of lenSource, and halves back
                // toward the previous shift once it has crossed.
                if (lenBiggerSource)
                {
                    if (len0 < lenSource)
                    {
                        yValue += (yValueChange - yValueBefore) / 2;
                        yValueChange = (yValueChange + yValueBefore) / 2;
                    }
                    else
                    {
                        yValueBefore = yValueChange;
                        yValueChange++;
                        yValue--;
                    }
                }
                else
                {
                    if (len0 < lenSource)
                    {
                        yValueBefore = yValueChange;
                        yValueChange--;
                        yValue++;
                    }
                    else
                    {
                        yValue += (yValueChange - yValueBefore) / 2;
                        yValueChange = (yValueChange + yValueBefore) / 2;
                    }
                }

                i++;
            } while (i <= 100);

            // After 101 passes, the quartic-only candidate is returned if it is shorter than
            // lenSource, else the quadratic-only one.
            if (len0 < lenSource)
            {
                return test1;
            }

            return test2;
        }

        /// <summary>
        /// Builds an ArchSimulate through p2, a curve sample and a computed midpoint. Its frame has
        /// x along p1→p2, turned to agree with axis.xAxis, and y = axis z × x. It also adds four
        /// Joint markers to view.Entities: blue at p1, red at p2, green at the curve sample and
        /// yellow at the computed midpoint.
        /// </summary>
        public static Arch BuildArch(Point3D p1, Point3D p2, Curve curve, LocalAxis axis, ViewportLayout view)
        {
            Vector3D v1 = new Vector3D(p1, p2);
            v1.Normalize();
            if (Vector3D.Dot(v1, axis.xAxis) < 0)
            {
                v1 *= -1;
            }
            Vector3D v3 = Vector3D.Cross(axis.zAxis, v1);

            Point3D mid = curve.PointAt(0.5);
            Vector3D v4 = Vector3D.Cross(v1, v3);
            LocalAxis localAxis = new LocalAxis(mid, v1, v3, axis.zAxis);
            // newMid is the chord midpoint moved along v3 by p1's local y in a frame centred on
            // the curve's point at parameter 0.5.
            var newMid = (p1 + p2) / 2 + v3 * ((Point2D)localAxis.GlobalToLocal(p1)).Y;
            double minDis = 0;
            // The out values of ClosestPointTo are curve parameters, not distances; newMid1 is
            // sampled halfway between p2's parameter and 0.5.
            curve.ClosestPointTo(p1, out minDis);
            double maxDis = 0;
            curve.ClosestPointTo(p2, out maxDis);
            double testDis = (maxDis + 0.5) / 2;
            var newMid1 = curve.PointAt(testDis);

            view.Entities.Add(new Joint(p1, 2, 1), 0, Color.Blue);
            view.Entities.Add(new Joint(p2, 2, 1), 0, Color.Red);
            view.Entities.Add(new Joint(newMid1, 2, 1), 0, Color.Green);
            view.Entities.Add(new Joint(newMid, 2, 1), 0, Color.Yellow);

            LocalAxis temp = new LocalAxis(newMid, v1, v3, v4);
            temp.GlobalToLocal(p1);
            temp.GlobalToLocal(p2);
            temp.GlobalToLocal(newMid1);

            var res = new ArchSimulate(p2, newMid1, newMid, v1, v3, v4);

            return res;
        }

        /// <summary>
        /// Searches 15 ArchSimulate candidates through p1's local point for the one passing closest
        /// to a sampled point of curve. The frame keeps axis.zAxis and turns y to point from axis.O
        /// toward the chord midpoint.
        /// </summary>
        public static Arch BuildArch(Point3D p1, Point3D p2, Curve curve, LocalAxis axis)
        {
            Vector3D v1 = new Vector3D(p1, p2);
            v1.Normalize();
            Vector3D v3 = Vector3D.Cross(axis.zAxis, v1);
            var oriO1 = axis.O;

            Vector3D v2 = new Vector3D(oriO1, (p1 + p2) / 2);
            if (Vector3D.Dot(v3, v2) < 0)
            {
                v3 *= -1;
            }

            Vector3D v3_2 = new Vector3D(axis.zAxis.X, axis.zAxis.Y, axis.zAxis.Z);
            v1 = Vector3D.Cross(v3, v3_2);

            LocalAxis localAxis = new LocalAxis(oriO1, v1, v3, v3_2);

            // The origin is moved onto the line through the chord midpoint along v3, offset by
            // p1's local y, so x0 and y0 below are p1's coordinates in that frame.
            localAxis = new LocalAxis((p1 + p2) / 2 - v3 * ((Point2D)localAxis.GlobalToLocal(p1)).Y, v1, v3, v3_2);

            double minDis = 0;
            curve.ClosestPointTo(p1, out minDis);
            double maxDis = 0;
            curve.ClosestPointTo(p2, out maxDis);
            // Curve parameter a quarter of the way from p1's parameter toward p2's: (t1 + (t1 +
            // t2)/2)/2. Example: t1 = 0.2 and t2 = 0.6 give 0.3.
            double testDis = (minDis + (minDis + maxDis) / 2) / 2;
            var newMid2 = curve.PointAt(testDis);

            double x0 = ((Point2D)localAxis.GlobalToLocal(p1)).X;
            double y0 = ((Point2D)localAxis.GlobalToLocal(p1)).Y;

            double a1 = y0 / Math.Pow(x0, 4);

            // a runs from 0 to y0/x0⁴ in 14 equal steps, with b chosen each time so that a·x0⁴ +
            // b·x0² = y0. Example: a1 = 1.4e-4 gives a step of 1e-5. The strict < keeps the
            // earliest candidate on ties.
            int count = 15;
            double step = a1 / (count - 1);
            Arch final = null;
            double minLen = double.MaxValue;
            for(int i = 0; i < count; i++)
            {
                double a0 = step * i;
                double b0 = (y0 - a0 * Math.Pow(x0, 4)) / Math.Pow(x0, 2);
                Arch test = new ArchSimulate(a0, b0, localAxis);
                double len = test.ClosestPointTo(newMid2).DistanceTo(newMid2);
                if(len < minLen)
                {
                    minLen = len;
                    final = test;
                }
            }

            return final;
        }

        /// <summary>
        /// Builds the frame from p1, p2 and p3 as the previous overload does from axis.O, with y
        /// pointing from p3 toward the chord midpoint and x0 half the chord length, then hands the
        /// length search to BuildArchSimulate.
        /// </summary>
        public static Arch BuildArch(Point3D p1, Point3D p2, Point3D p3, double lenSource, LocalAxis axis)
        {
            Vector3D v1 = new Vector3D(p1, p2);
            double x0 = v1.Length / 2;
            v1.Normalize();
            Vector3D v3 = Vector3D.Cross(axis.zAxis, v1);

            Vector3D v2 = new Vector3D(p3, (p1 + p2) / 2);
            if (Vector3D.Dot(v3, v2) < 0)
            {
                v3 *= -1;
            }
            Vector3D v3_2 = new Vector3D(axis.zAxis.X, axis.zAxis.Y, axis.zAxis.Z);
            v1 = Vector3D.Cross(v3, v3_2);
            LocalAxis localAxis = new LocalAxis(p3, v1, v3, axis.zAxis);

            localAxis = new LocalAxis((p1 + p2) / 2 - v3 * ((Point2D)localAxis.GlobalToLocal(p1)).Y, v1, v3, v3_2);
            double y0 = ((Point2D)localAxis.GlobalToLocal(p1)).Y;

            return BuildArchSimulate(x0, y0, lenSource, localAxis);
        }

        /// <summary>
        /// Finds the ArchSimulate through (±x, y) whose length between those points is lenSource
        /// within 0.001. It checks the quartic-only and quadratic-only candidates first, then
        /// bisects a only when they bracket the target with the quartic one longer. Returns null
        /// when nothing meets the tolerance; unlike ModifyArch it keeps no best result so far.
        /// </summary>
        private static Arch BuildArchSimulate(double x, double y, double lenSource, LocalAxis axis)
        {
            double epslon = 0.001;
            double a = y / Math.Pow(x, 4);
            double b = y / Math.Pow(x, 2);

            Arch test1 = new ArchSimulate(a, 0, axis);
            Arch test2 = new ArchSimulate(0, b, axis);

            double len1 = test1.Length(test1.LocalToGlobal(new Point3D(x, y, 0)), test1.LocalToGlobal(new Point3D(-x, y, 0)));
            double len2 = test2.Length(test2.LocalToGlobal(new Point3D(x, y, 0)), test2.LocalToGlobal(new Point3D(-x, y, 0)));

            if (Math.Abs(len1 - lenSource) < epslon)
            {
                return test1;
            }

            if (Math.Abs(len2 - lenSource) < epslon)
            {
                return test2;
            }

            if (len1 > lenSource && len2 < lenSource)
            {
                double _min = 0;
                double _max = a;
                int i = 0;
                do
                {
                    a = (_min + _max) / 2;
                    b = (y - a * Math.Pow(x, 4)) / Math.Pow(x, 2);
                    var _test = new ArchSimulate(a, b, axis);
                    double _lenTest = _test.Length(_test.LocalToGlobal(new Point3D(x, y, 0)), _test.LocalToGlobal(new Point3D(-x, y, 0)));

                    if (Math.Abs(_lenTest - lenSource) < epslon)
                    {
                        return _test;
                    }

                    if (_lenTest < lenSource)
                    {
                        _min = a;
                    }
                    else
                    {
                        _max = a;
                    }
                    i++;
                } while (i <= 100);
            }

            return null;
        }

        /// <summary>
        /// Chooses the rotation of axis about its z axis through its origin, within ±20°, that
        /// minimises the summed distance from the Polist points to the arch built through p1 and
        /// p2. It then builds the arch in that rotated frame. A null or empty Polist skips the
        /// search.
        /// </summary>
        public static Arch BuildArchSimulate(Point3D p1, Point3D p2, LocalAxis axis, List<Point3D> Polist)
        {
            if (Polist == null || Polist.Count == 0)
            {
                return BuildArchSimulate(p1, p2, axis, epslon: 1e-10);
            }
            double res = 20;
            int counts = 20;

            var axis0 = LocalAxis.DeepClone(axis);

            Transformation trans1 = new Transformation();
            // axis0 starts at -20°, so the angles sampled below, 0 to 40° in 2° steps over 21
            // samples, cover -20° to +20° relative to axis.
            trans1.Rotation(res * -1 / 180 * Math.PI, axis0.zAxis, axis0.O);

            axis0.TransformBy(trans1);

            int final_count = -1;
            double min_distance = double.MaxValue;
            //遍历
            for(int i = 0; i < counts + 1; i++)
            {
                trans1 = new Transformation();
                trans1 = new Rotation(i * res * 2 / counts / 180 * Math.PI, axis0.zAxis, axis0.O);

                var axis1 = LocalAxis.DeepClone(axis0);
                axis1.TransformBy(trans1);

                double dis = GetDis(p1, p2, axis1, Polist);

                if(dis < min_distance)
                {
                    min_distance = dis;
                    final_count = i;
                }
            }

            //二分法求最小值
            int k = 0;
            double res1 = -1;
            // The refinement brackets one coarse step on either side of the best sample, clamped
            // to [0, 40]. Example: best sample 7 gives 12° to 16°. Each of 21 rounds compares the
            // two ends, stores the better one in res1 and moves the other end to the midpoint;
            // ties go to the lower end.
            double lastJian = final_count - 1 >= 0 ? (final_count - 1) * (res * 2 / counts) : 0;
            double lastJia = final_count + 1 > counts ? res * 2 : (final_count + 1) * (res * 2 / counts);
            do
            {
                trans1 = new Transformation();
                trans1 = new Rotation(lastJian / 180 * Math.PI, axis0.zAxis, axis0.O);
                var axis1 = LocalAxis.DeepClone(axis0);
                axis1.TransformBy(trans1);
                var dis1 = GetDis(p1, p2, axis1, Polist);

                trans1 = new Transformation();
                trans1 = new Rotation(lastJia / 180 * Math.PI, axis0.zAxis, axis0.O);
                var axis2 = LocalAxis.DeepClone(axis0);
                axis2.TransformBy(trans1);
                var dis2 = GetDis(p1, p2, axis2, Polist);

                if(dis1 <= dis2)
                {
                    res1 = lastJian;
                    lastJia = (lastJian + lastJia) / 2;
                }
                else
                {
                    res1 = lastJia;
                    lastJian = (lastJian + lastJia) / 2;
                }
                k++;
            } while (k <= 20);

            trans1 = new Transformation();
            trans1 = new Rotation(res1 / 180 * Math.PI, axis0.zAxis, axis0.O);
            var axis_final = LocalAxis.DeepClone(axis0);
            axis_final.TransformBy(trans1);

            return BuildArchSimulate(p1, p2, axis_final, epslon: 1e-10);
        }

        /// <summary>
        /// Score for one frame: the sum of distances from each Polist point to its closest point on
        /// the arch built in that frame.
        /// </summary>
        private static double GetDis(Point3D p1, Point3D p2, LocalAxis axis, List<Point3D> Polist)
        {
            var arch0 = BuildArchSimulate(p1, p2, axis, epslon: 1e-10);

            double res = 0;
            for(int i=0;i<Polist.Count;i++)
            {
                var dis0 = arch0.ClosestPointTo(Polist[i]);
                res += Math.Abs(Polist[i].DistanceTo(dis0));
            }
            return res;
        }

        /// <summary>
        /// Finds the ArchSimulate through p1 whose x at p2's local height m equals the absolute
        /// local x of p2 within epslon. The quadratic-only and quartic-only candidates through p1
        /// bound the search and are swapped if needed so that len1 ≤ len2. A target z outside
        /// [len1, len2] returns the nearer bound unrefined.
        /// </summary>
        public static Arch BuildArchSimulate(Point3D p1, Point3D p2, LocalAxis axis, double epslon = 1e-10)
        {
            LocalAxis axis1 = (LocalAxis)axis.Clone();
            Point2D pp = (Point2D)axis1.GlobalToLocal(p1);
            double x = pp.X;
            double y = pp.Y;

            Point2D pp2 = (Point2D)axis1.GlobalToLocal(p2);
            double z = Math.Abs(pp2.X);
            double m = pp2.Y;

            double min = 0;
            double max = y / Math.Pow(x, 4);

            Arch test1 = new ArchSimulate(0, y / Math.Pow(x, 2), axis1);
            Arch test2 = new ArchSimulate(max, 0, axis1);

            double len1 = test1.CalcX(m);
            double len2 = test2.CalcX(m);
            if (len1 > len2)
            {
                test1 = new ArchSimulate(max, 0, axis1);
                test2 = new ArchSimulate(0, y / Math.Pow(x, 2), axis1);
                min = max;
                max = 0;
                double _temp = len1;
                len1 = len2;
                len2 = _temp;
            }

            if (len1 >= z)
            {
                return test1;
            }
            if (len2 <= z)
            {
                return test2;
            }

            Arch final = null;
            double finalLen = 0;
            int i = 0;

            // Bisection on a, with b = (y − a·x⁴)/x². Whichever side still contains z takes the
            // midpoint as its new end. After 101 trials without a hit, the end whose CalcX(m) is
            // closer to z is returned.
            do
            {
                double a = (min + max) / 2;
                double b = (y - a * Math.Pow(x, 4)) / Math.Pow(x, 2);

                final = new ArchSimulate(a, b, axis1);
                finalLen = final.CalcX(m);

                if (Math.Abs(finalLen - z) < epslon)
                {
                    break;
                }

                if (len1 < z && z < finalLen)
                {
                    test2 = final;
                    len2 = finalLen;
                    max = a;
                }
                else if (finalLen < z && z < len2)
                {
                    test1 = final;
                    len1 = finalLen;
                    min = a;
                }

                i++;
            } while (i <= 100);

            if (Math.Abs(finalLen - z) < epslon)
            {
                return final;
            }

            if (Math.Abs(len1 - z) < Math.Abs(len2 - z))
            {
                return test1;
            }
            else
            {
                return test2;
            }
        }

        /// <summary>
        /// Width of the arch at the height of the midpoint between the two points' closest arch
        /// points. ArchDraw curves are measured by intersecting a line with a polyline; other types
        /// use CalcX and return 2x, with end points placed on the arch plane.
        /// </summary>
        public static double GetHorizontalLength(Arch arch, Point3D pt1, Point3D pt2, out Point3D p1, out Point3D p2)
        {
            if (arch.Type == ArchType.ArchDraw)
            {
                Curve curve = ((ArchDraw)arch).curve;
                // The curve is sampled at 100 parameters, respaced through CreatePointsByLength,
                // and each result is snapped back onto the curve so that the polyline follows it.
                int count = 100;
                double step = 1.0 / (count - 1);
                List<Point3D> pts = new List<Point3D>();
                for (int i = 0; i < count; i++)
                {
                    pts.Add(curve.PointAt(i * step));
                }
                pts = CommonMethod.CreatePointsByLength(pts, count).Keys.ToList();
                for (int i = 0; i < pts.Count; i++)
                {
                    curve.ClosestPointTo(pts[i], out double t);
                    pts[i] = curve.PointAt(t);
                }

                Point3D p = arch.GlobalToLocal((arch.ClosestPointTo(pt1) + arch.ClosestPointTo(pt2)) / 2);
                p = new Point3D(p.X, p.Y, 0);
                p = arch.LocalToGlobal(p);
                // A line of half-length 30 along the arch x axis through the height point; the
                // first two intersections with the polyline segments give p1 and p2. Fewer than
                // two intersections returns 0, with p1 possibly set and p2 null.
                Line line = new Line(p - arch.Axis.xAxis * 30, p + arch.Axis.xAxis * 30);

                List<Line> lines = new List<Line>();
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    lines.Add(new Line(pts[i], pts[i + 1]));
                }

                p1 = null;
                p2 = null;
                for (int i = 0; i < lines.Count; i++)
                {
                    Point3D interP;
                    if (CommonMethod.IsLineInter(line, lines[i], out interP, true))
                    {
                        if (p1 == null)
                        {
                            p1 = interP;
                        }
                        else
                        {
                            p2 = interP;
                        }
                    }
                    if (p1 != null && p2 != null)
                    {
                        break;
                    }
                }
                if (p1 == null || p2 == null)
                {
                    return 0;
                }
                return p1.DistanceTo(p2);
            }
            else
            {
                // Example: CalcX returning 18 places p1 and p2 at local x = -18 and 18 and gives a
                // width of 36.
                Point3D p = arch.GlobalToLocal((arch.ClosestPointTo(pt1) + arch.ClosestPointTo(pt2)) / 2);
                double x = arch.CalcX(p.Y);
                Plane plane = new Plane(arch.Axis.O, arch.Axis.xAxis, arch.Axis.yAxis);
                p1 = plane.PointAt(new Point2D(-x, arch.CalcY(x)));
                p2 = plane.PointAt(new Point2D(x, arch.CalcY(x)));
                return x * 2;
            }
        }

        /// <summary>
        /// heightNumber picks Height3, Height4 or Height6, and any other value reads Height6. A negative
        /// stored height means it has not been set yet; it is then taken from the points and
        /// written back to the arch.
        /// </summary>
        public static double GetHorizontalLength(Arch arch, Point3D pt1, Point3D pt2, out Point3D p1, out Point3D p2, int heightNumber)
        {
            double yHeight = heightNumber == 4 ? arch.Height4 : (heightNumber == 3 ? arch.Height3 : arch.Height6);
            if (arch.Type == ArchType.ArchDraw)
            {
                Curve curve = ((ArchDraw)arch).curve;
                int count = 100;
                double step = 1.0 / (count - 1);
                List<Point3D> pts = new List<Point3D>();
                for (int i = 0; i < count; i++)
                {
                    pts.Add(curve.PointAt(i * step));
                }
                pts = CommonMethod.CreatePointsByLength(pts, count).Keys.ToList();
                for (int i = 0; i < pts.Count; i++)
                {
                    curve.ClosestPointTo(pts[i], out double t);
                    pts[i] = curve.PointAt(t);
                }

                Point3D p;
                // A stored height is used at local x = 0. A first measurement is centred at the
                // midpoint's own local x and written back before the width is taken, so this call
                // changes the arch. For a heightNumber other than 3, 4 or 6, nothing is written
                // back.
                if (yHeight < 0)
                {
                    p = arch.GlobalToLocal((arch.ClosestPointTo(pt1) + arch.ClosestPointTo(pt2)) / 2);
                    p = new Point3D(p.X, p.Y, 0);
                    if (heightNumber == 3)
                    {
                        arch.Height3 = p.Y;
                    }
                    if (heightNumber == 4)
                    {
                        arch.Height4 = p.Y;
                    }
                    if (heightNumber == 6)
                    {
                        arch.Height6 = p.Y;
                    }
                }
                else
                {
                    p = new Point3D(0, yHeight, 0);
                }

                p = arch.LocalToGlobal(p);
                Line line = new Line(p - arch.Axis.xAxis * 30, p + arch.Axis.xAxis * 30);

                List<Line> lines = new List<Line>();
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    lines.Add(new Line(pts[i], pts[i + 1]));
                }

                p1 = null;
                p2 = null;
                for (int i = 0; i < lines.Count; i++)
                {
                    Point3D interP;
                    if (CommonMethod.IsLineInter(line, lines[i], out interP, true))
                    {
                        if (p1 == null)
                        {
                            p1 = interP;
                        }
                        else
                        {
                            p2 = interP;
                        }
                    }
                    if (p1 != null && p2 != null)
                    {
                        break;
                    }
                }
                if (p1 == null || p2 == null)
                {
                    return 0;
                }
                return p1.DistanceTo(p2);
            }
            else
            {
                double x;
                // Same write-back rule for CalcX-based arches; stored and freshly measured heights
                // go into CalcX the same way.
                if (yHeight < 0)
                {
                    Point3D p = arch.GlobalToLocal((arch.ClosestPointTo(pt1) + arch.ClosestPointTo(pt2)) / 2);
                    x = arch.CalcX(p.Y);
                    if (heightNumber == 3)
                    {
                        arch.Height3 = p.Y;
                    }
                    if (heightNumber == 4)
                    {
                        arch.Height4 = p.Y;
                    }
                    if (heightNumber == 6)
                    {
                        arch.Height6 = p.Y;
                    }
                }
                else
                {
                    x = arch.CalcX(yHeight);
                }

                Plane plane = new Plane(arch.Axis.O, arch.Axis.xAxis, arch.Axis.yAxis);
                p1 = plane.PointAt(new Point2D(-x, arch.CalcY(x)));
                p2 = plane.PointAt(new Point2D(x, arch.CalcY(x)));
                return x * 2;
            }
        }

        /// <summary>
        /// Width at a given local y height. A height of 0 or below returns 0 with both points null.
        /// The ArchDraw line is always centred at local x = 0.
        /// </summary>
        public static double GetWidthByHeight(Arch arch, double height, out Point3D p1, out Point3D p2)
        {
            if (height <= 0)
            {
                p1 = null;
                p2 = null;
                return 0;
            }
            if (arch.Type == ArchType.ArchDraw)
            {
                Curve curve = ((ArchDraw)arch).curve;
                int count = 100;
                double step = 1.0 / (count - 1);
                List<Point3D> pts = new List<Point3D>();
                for (int i = 0; i < count; i++)
                {
                    pts.Add(curve.PointAt(i * step));
                }
                pts = CommonMethod.CreatePointsByLength(pts, count).Keys.ToList();
                for (int i = 0; i < pts.Count; i++)
                {
                    curve.ClosestPointTo(pts[i], out double t);
                    pts[i] = curve.PointAt(t);
                }

                Point3D p;
                p = new Point3D(0, height, 0);

                p = arch.LocalToGlobal(p);
                Line line = new Line(p - arch.Axis.xAxis * 30, p + arch.Axis.xAxis * 30);

                List<Line> lines = new List<Line>();
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    lines.Add(new Line(pts[i], pts[i + 1]));
                }

                p1 = null;
                p2 = null;
                for (int i = 0; i < lines.Count; i++)
                {
                    Point3D interP;
                    if (CommonMethod.IsLineInter(line, lines[i], out interP, true))
                    {
                        if (p1 == null)
                        {
                            p1 = interP;
                        }
                        else
                        {
                            p2 = interP;
                        }
                    }
                    if (p1 != null && p2 != null)
                    {
                        break;
                    }
                }
                if (p1 == null || p2 == null)
                {
                    return 0;
                }
                return p1.DistanceTo(p2);
            }
            else
            {
                double x;

                x = arch.CalcX(height);

                Plane plane = new Plane(arch.Axis.O, arch.Axis.xAxis, arch.Axis.yAxis);
                p1 = plane.PointAt(new Point2D(-x, arch.CalcY(x)));
                p2 = plane.PointAt(new Point2D(x, arch.CalcY(x)));
                return x * 2;
            }
        }

        /// <summary>
        /// Returns a new arch offset by extendDis and rebuilt from a few moved points in the given
        /// axis. An extendDis of 0 returns arch.Clone(), and any type other than the three handled
        /// returns null.
        /// </summary>
        public static Arch ExtendToothArch(Arch arch, LocalAxis axis, double extendDis)
        {
            if (extendDis == 0)
            {
                return arch.Clone();
            }

            Curve curve = GetArchCurve(arch, 50, 0.1);
            if (arch.Type == ArchType.ArchSimulate)
            {
                // dir1 points away from the curve's end point along the x axis, so the start point
                // moves outward by extendDis. The point at parameter 0.25 moves along the normal,
                // turned to have a non-negative x component. BuildArchSimulate then fits an arch
                // through both points.
                Vector3D dir1 = Vector3D.Dot(new Vector3D(curve.StartPoint, curve.EndPoint), arch.Axis.xAxis) < 0 ? arch.Axis.xAxis : arch.Axis.xAxis * -1;
                Point3D sp = curve.StartPoint + dir1 * extendDis;

                double r = 0.25;
                Vector3D normal = curve.NormalAt(r);
                if (Vector3D.Dot(normal, arch.Axis.xAxis) < 0)
                {
                    normal *= -1;
                }
                Point3D p = curve.PointAt(r) + normal * extendDis;
                return BuildArchSimulate(sp, p, axis, 1e-10);
            }
            else if (arch.Type == ArchType.ArchBata)
            {
                // Three moved points define the new ArchBata: the point at W/2 moves along +x, the
                // point at 0 along +y, and the point at W/4 along the curve normal turned toward
                // +x.
                Point3D sp = arch.PointAt(((ArchBata)(arch as Arch)).W / 2) + arch.Axis.xAxis * extendDis;
                Point3D ep = arch.PointAt(0) + arch.Axis.yAxis * extendDis;
                Point3D mid = arch.PointAt(((ArchBata)(arch as Arch)).W / 4);
                curve.ClosestPointTo(mid, out double r);
                Vector3D normal = curve.NormalAt(r);
                if (Vector3D.Dot(normal, arch.Axis.xAxis) < 0)
                {
                    normal *= -1;
                }
                Point3D extendMid = curve.PointAt(r) + normal * extendDis;
                return new ArchBata(sp, ep, extendMid, axis);
            }
            else if (arch.Type == ArchType.ArchDraw)
            {
                // Each control point is snapped to the curve and moved along the curve normal at
                // that parameter, with no turning of the normal, and the moved points define the
                // new ArchDraw.
                curve = ((ArchDraw)arch).curve;
                List<Point3D> pts = new List<Point3D>();
                for (int i = 0; i < curve.ControlPoints.Length; i++)
                {
                    curve.ClosestPointTo(curve.ControlPoints[i], out double t);
                    pts.Add(curve.PointAt(t) + curve.NormalAt(t) * extendDis);
                }
                return new ArchDraw(pts, axis);
            }

            return null;
        }
    }
}
