/*
 * Moves and reorients teeth along arch curves. NeighbourToothMove turns a change in one of a
 * tooth's two neighbour gaps into a translation along the curve, with 0.5 as the gap it fills
 * toward. MoveOnCurve converts each arc-length offset into an end point. ArchAdjustTeeth builds
 * one frame per tooth on each of two curves and returns the transformations between them. Apart
 * from Instance, the class holds no state.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using System;
using System.Linq;

namespace cyleLio.Core.Utilities
{
    public class ToothManager
    {
        private static ToothManager instance;

        public static ToothManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ToothManager();
                }
                return instance;
            }
        }


        /// <summary>
        /// 牙齿在牙弓线上移动
        /// </summary>
        /// <param name="t">牙齿</param>
        /// <param name="tMoved"></param>
        /// <param name="left">当前位置左散点</param>
        /// <param name="right">当期位置右散点</param>
        /// <param name="curLeft">目标状态左散点</param>
        /// <param name="curRight">目标状态右散点</param>
        /// <param name="curve">牙弓线</param>
        /// <returns></returns>
        public Transformation NeighbourToothMove(Tooth t, Tooth tMoved, double left, double right, double curLeft, double curRight, Curve curve)
        {
            Transformation newMoveTransformation = new Identity();
            bool isChangeLeft = true;
            // If left moved by no more than 0.0001, the right side is used; if right did not
            // change either, delta is 0 and the identity is returned.
            if (Math.Abs(curLeft - left) > 0.0001)
            {
                isChangeLeft = true;
            }
            else
            {
                isChangeLeft = false;
            }
            var delta = isChangeLeft ? curLeft - left : curRight - right;
            // The gap grows. The tooth is translated along the curve, with negative arc length
            // when left changed and positive otherwise.
            if (delta > 0)
            {
                //增大
                if ((isChangeLeft ? right : left) >= 0.5)
                {
                    return newMoveTransformation;
                }
                // Total shortfall of both gaps below 0.5. For example, left 0.2 and right 0.4 give
                // 0.3 + 0.1 = 0.4.
                double rest = ((0.5 - left) >= 0 ? 0.5 - left : 0) + ((0.5 - right) >= 0 ? (0.5 - right) : 0);//缺少值
                // When growth exceeds the total shortfall, the move is capped at the opposite
                // gap's shortfall.
                if (rest < delta)
                {
                    curve.ClosestPointTo(t.axis.O, out double p);
                    var origentP = curve.PointAt(p);
                    double moveDelta = isChangeLeft ? 0.5 - right : 0.5 - left;
                    if (isChangeLeft) moveDelta *= -1;
                    Point3D endP = MoveOnCurve(curve, moveDelta, origentP);
                    newMoveTransformation = new Translation(new Vector3D(origentP, endP));
                    return newMoveTransformation;
                }
                else
                {
                    // For example, left 0.1, right 0.3 and curLeft 0.3 give delta 0.2 and rest
                    // 0.6, so the move is 0.2/0.6*0.2 ≈ 0.067, negated for the left side.
                    double moveDelta = (((0.5 - (isChangeLeft ? right : left)) >= 0 ? 0.5 - (isChangeLeft ? right : left) : 0) / rest) * delta;
                    // If the opposite gap's share is zero, the right gap's share is used instead.
                    if (Math.Abs(moveDelta - 0) < 0.00001)
                    {
                        moveDelta = (((0.5 - right) >= 0 ? 0.5 - right : 0) / rest) * delta;
                    }
                    if (isChangeLeft) moveDelta *= -1;
                    curve.ClosestPointTo(t.axis.O, out double p);
                    var origentP = curve.PointAt(p);
                    Point3D endP = MoveOnCurve(curve, moveDelta, origentP);
                    newMoveTransformation = new Translation(new Vector3D(origentP, endP));
                    return newMoveTransformation;
                }
            }
            else if (delta < 0)
            {
                Transformation t1 = new Identity();
                Transformation t2 = new Identity();
                Transformation t3 = new Identity();

                //减小
                if (left > 0 && right > 0)
                {
                    double maxDelta = Math.Max(-left - right, delta);
                    double moveDelta = ((-left) / (-left - right)) * (maxDelta) * (isChangeLeft ? -1 : 1);
                    curve.ClosestPointTo(t.axis.O, out double p);
                    var origentP = curve.PointAt(p);
                    Point3D endP = MoveOnCurve(curve, moveDelta, origentP);
                    t1 = new Translation(new Vector3D(origentP, endP));
                    // Both gaps are closed now; exact zeros let the overlap stage take the rest.
                    left = 0;
                    right = 0;
                    delta = delta - maxDelta;
                }
                // Stage 2 shrinks the positive gap, or right when left is not positive, by at most
                // its size. It moves only when left > 0 and right changed, or when left ≤ 0 and
                // left changed. After stage 1 both gaps are 0, so maxDelta is 0.
                if (left * right <= 0)
                {
                    double maxDelta = Math.Max((left > 0 ? left : right) * -1, delta);
                    if (!(left > 0 && isChangeLeft))
                    {
                        if (!(left <= 0 && !isChangeLeft))
                        {
                            double moveDelta = maxDelta * (left > 0 ? 1 : -1);
                            curve.ClosestPointTo(t.axis.O, out double p);
                            var origentP = curve.PointAt(p);
                            Point3D endP = MoveOnCurve(curve, moveDelta, origentP);
                            t2 = new Translation(new Vector3D(origentP, endP));
                            if (left > 0) left += maxDelta;
                            if (right > 0) right += maxDelta;
                            delta -= maxDelta;
                        }
                    }
                }
                if (left <= 0 && right <= 0)
                {
                    // Stage 3 splits the remaining overlap. With both gaps at 0 the factor is 1 -
                    // (-0.5)/(-1) = 0.5, so the -0.2 left from the example moves the tooth 0.1
                    // when left changed, or -0.1 otherwise.
                    double moveDelta = (1 - (left - 0.5) / ((left + right) - 1)) * delta * (isChangeLeft ? -1 : 1);
                    curve.ClosestPointTo(t.axis.O, out double p);
                    var origentP = curve.PointAt(p);
                    Point3D endP = MoveOnCurve(curve, moveDelta, origentP);
                    t3 = new Translation(new Vector3D(origentP, endP));
                }
                return t3 * t2 * t1;
            }
            return newMoveTransformation;
        }


        /// <summary>
        /// 沿着牙弓线移动
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="delta"></param>
        /// <returns></returns>
        public Point3D MoveOnCurve(Curve curve, double delta, Point3D curP)
        {

            //get curr position
            ICurve subCurve = null;
            // Arc length from the curve start to the point nearest curP, plus delta, clamped to
            // [0, length], is mapped back to a point. With length 50, current 10 and delta -12,
            // the result is the curve start. A null sub-curve counts as 0.
            curve.ClosestPointTo(curP, out double p);
            curve.SubCurve(0, p, ref subCurve);
            var currLength = subCurve == null ? 0 : subCurve.Length();


            var targetLength = currLength + delta;
            if (targetLength < 0)
                targetLength = 0;
            else if (targetLength> curve.Length())
                targetLength = curve.Length();
            curve.GetParamFromLength(targetLength, ref p);
            return curve.PointAt(p);
        }



        /// <summary>
        /// 调整牙齿方向
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="curve2"></param>
        /// <param name="axises"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public Transformation[] ArchAdjustTeeth(Curve curve1, Curve curve2, LocalAxis[] axises, Plane plane)
        {

            // Each axis origin is located by parameter on curve1, and that same parameter value is
            // evaluated on curve2. The returned array is parallel to axises.
            double[] ps= new double[axises.Length];
            //计算牙根轴线在牙弓线上的位置
            for (int i = 0; i < ps.Length; i++)
            {
                curve1.ClosestPointTo(axises[i].O,out ps[i]);
            }


            //计算移动至牙弓线的变换
            Transformation[] transforms = new Transformation[ps.Length];
            for (int i = 0; i < transforms.Length; i++)
            {

                // 起始状态牙齿变换至牙弓线上的轴线
                Point3D p11 = curve1.PointAt(ps[i]);
                // Each frame uses the point on the curve, the plane's Z axis, the curve normal
                // there, and their cross product.
                Vector3D unrealAxisZ1 = plane.AxisZ;
                Vector3D stdCurveDir1 = curve1.NormalAt(ps[i]);
                Vector3D unrealAxisY1 = Vector3D.Cross(stdCurveDir1, unrealAxisZ1);
                LocalAxis axis1 = new LocalAxis(p11, unrealAxisY1, stdCurveDir1, unrealAxisZ1);


                // 目标状态牙齿变换至牙弓线上的轴线
                Point3D p22 = curve2.PointAt(ps[i]);
                Vector3D unrealAxisZ2 = plane.AxisZ;
                Vector3D stdCurveDir2 = curve2.NormalAt(ps[i]);
                // Flipping curve2's normal when it is more than 90° from curve1's keeps both
                // frames alike; otherwise the transformation would include a half-turn.
                if (Vector3D.AngleBetween(stdCurveDir1, stdCurveDir2) > Math.PI / 2)
                    stdCurveDir2 *= -1;
                Vector3D unrealAxisY2 = Vector3D.Cross(stdCurveDir2, unrealAxisZ2);
                LocalAxis axis2 = new LocalAxis(p22, unrealAxisY2, stdCurveDir2, unrealAxisZ2);


                //计算变换
                transforms[i] = LocalAxis.AxisTransformation(axis1, axis2);
            }
            return transforms;
        }
    }
}
