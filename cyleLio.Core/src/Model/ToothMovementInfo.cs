/*
 * Moves teeth along a dental arch curve. NeighbourToothMove compares a tooth's old and new contact
 * forces with its left and right neighbours, picks the side that changed, and turns that change
 * into a translation along the curve. Each such translation starts from the tooth axis origin
 * projected onto the curve and gets its end point from MoveOnCurve, which works in arc length.
 * ArchAdjustTeeth works separately: it maps each tooth frame from one arch curve to another at the
 * same curve parameter. All methods are static and share no state.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using System;

namespace cyleLio.Core.Model
{
    public class ToothMovementInfo
    {
        #region 为牙体添加移动限制

        /// <summary>
        /// 根据当前牙体位置如左右接触点变化计算需要移动的位移，从而考虑邻接面
        /// </summary>
        /// <param name="curLeft">当前点的左边力度，为(-0.5,0.5)</param>
        /// <param name="curRight">当前点的右边力度，(-0.5,0.5)</param>
        public static Transformation NeighbourToothMove(cymeTo.MethodAlgorithm.Tooth t, cymeTo.MethodAlgorithm.Tooth tMoved, double left, double right, double curLeft, double curRight, Curve curve)
        {

            // Identity is returned unchanged whenever no move applies, such as a zero change or a
            // far side already at its limit.
            Transformation resultTrans = new Identity();

            bool isCurLeftToothMoved = true;
            // A left change above 0.0001 marks the left side as moved; otherwise the change is
            // read from the right side, even if that change is also near zero.
            if (Math.Abs(curLeft - left) > 0.0001)
            {
                isCurLeftToothMoved = true;
            }
            else
            {
                isCurLeftToothMoved = false;
            }

            //当前应该移动的量，但由于不能穿过邻接面，所以需要调整
            double curDelta = isCurLeftToothMoved ? (curLeft - left) : (curRight - right);

            //当前轮位移
            if (curDelta > 0.0)
            {
                //节制条件
                if ((isCurLeftToothMoved ? right : left) >= 0.5)
                {
                    // The opposite side has no headroom left below 0.5, so the tooth is not moved.
                    return resultTrans;
                }
                //去除死区后的距离之和
                double disTo1NoP = (0.5 - left >= 0.0 ? 0.5 - left : 0.0) + (0.5 - right >= 0.0 ? 0.5 - right : 0.0);
                // Example: left 0.3 and right 0.4 give headroom 0.2 + 0.1 = 0.3. A delta of 0.35
                // exceeds it, so with the left side moved the tooth moves only by 0.5 - 0.4 = 0.1,
                // negated to -0.1 along the arc.
                if (disTo1NoP < curDelta)      //移动量超过了法向限制，则采用删除力的方式移动，最后1点过去
                {
                    double curParam;
                    curve.ClosestPointTo(t.axis.O, out curParam);
                    Point3D curPoint = curve.PointAt(curParam);
                    double delta = isCurLeftToothMoved ? (0.5 - right) : (0.5 - left);
                    if (isCurLeftToothMoved)
                    {
                        delta *= -1;
                    }
                    Point3D nextCurPoint = ToothMovementInfo.MoveOnCurve(curve, delta, curPoint);
                    resultTrans = new Translation(new Vector3D(curPoint, nextCurPoint));
                    return resultTrans;
                }
                // The delta is split in proportion to the far side's headroom. Example: left 0.2,
                // right 0.4 and the right side moved give headroom 0.3 + 0.1 = 0.4; a delta of 0.2
                // gives a move of 0.3 / 0.4 * 0.2 = 0.15. If that headroom is zero, the right share
                // is used instead.
                double curForceMove = (0.5 - (isCurLeftToothMoved ? right : left) >= 0.0 ? 0.5 - (isCurLeftToothMoved ? right : left) : 0.0) / disTo1NoP * curDelta;
                if (Math.Abs(curForceMove - 0) < 0.00001)
                {
                    curForceMove = (0.5 - right >= 0.0 ? 0.5 - right : 0.0) / disTo1NoP * curDelta;
                }
                // With the sign flipped for a left-side change, a growing left force pushes the
                // tooth toward the start of the curve.
                if (isCurLeftToothMoved)
                {
                    curForceMove *= -1;
                }
                double param;
                curve.ClosestPointTo(t.axis.O, out param);
                Point3D curP = curve.PointAt(param);
                Point3D nextMove = ToothMovementInfo.MoveOnCurve(curve, curForceMove, curP);

                resultTrans = new Translation(new Vector3D(curP, nextMove));
                return resultTrans;
            }
            else if (curDelta < 0.0)
            {
                // All three stages default to Identity, so a stage whose condition fails adds
                // nothing to the product returned at the end.
                Transformation curTrans1 = new Identity();
                Transformation curTrans2 = new Identity();
                Transformation curTrans3 = new Identity();

                #region 两边邻接面力大于零
                if (left > 0.0 && right > 0.0)
                {
                    // Example: left 0.2, right 0.3 and curDelta -0.4 give max(-0.5, -0.4) = -0.4.
                    // The left share 0.2 / 0.5 * -0.4 = -0.16 becomes 0.16 when the left side
                    // moved, and curDelta drops to 0.
                    double curLeftToothMove = Math.Max(-left - right, curDelta);

                    double curLeftForceMove = (-left / (-left - right)) * curLeftToothMove * (isCurLeftToothMoved ? -1 : 1);
                    double param;
                    curve.ClosestPointTo(t.axis.O, out param);
                    Point3D curP = curve.PointAt(param);
                    Point3D nextMove = ToothMovementInfo.MoveOnCurve(curve, curLeftForceMove, curP);

                    curTrans1 = new Translation(new Vector3D(curP, nextMove));

                    // Both forces are used up now; exact zeros let the last case take the rest.
                    left = 0.0;
                    right = 0.0;
                    curDelta = curDelta - curLeftToothMove;
                }
                #endregion
                #region 两牙邻接面一正一负，由于牙齿相互遮挡，此处的力传递存在问题
                // Runs when one force is positive and the other is not, or when either is zero,
                // which includes the state right after the previous stage.
                if (left * right <= 0.0)
                {
                    // The move is clamped so it cannot exceed the positive force: with left 0.2,
                    // right -0.1 and curDelta -0.3, it is max(-0.2, -0.3) = -0.2.
                    double xToothMove = Math.Max((left > 0.0 ? left : right) * -1.0, curDelta);

                    // Applies only when left is positive and the right side changed, or when left
                    // is not positive and the left side changed.
                    if (!(left > 0.0 && isCurLeftToothMoved) && !(left <= 0.0 && !isCurLeftToothMoved))
                    {
                        double mainForceToothMove = xToothMove * (left > 0.0 ? 1 : -1);

                        double param;
                        curve.ClosestPointTo(t.axis.O, out param);
                        Point3D curP = curve.PointAt(param);
                        Point3D nextMove = ToothMovementInfo.MoveOnCurve(curve, mainForceToothMove, curP);

                        curTrans2 = new Translation(new Vector3D(curP, nextMove));

                        // Adding the negative move reduces the positive force, and the rest of the
                        // delta goes on to the last stage: in the example, left becomes 0 and
                        // curDelta becomes -0.1.
                        if (left > 0.0)
                            left = left + xToothMove;
                        if (right > 0.0)
                            right = right + xToothMove;
                        curDelta = curDelta - xToothMove;

                    }
                }
                #endregion
                #region 两牙邻接面皆小于零，牙齿容易穿过两侧接触点，可以直接移动
                if (left <= 0.0 && right <= 0.0)
                {
                    // With both forces at zero the factor is 1 - (-0.5 / -1) = 0.5, so half of the
                    // remaining delta is applied.
                    double curForceMove = (1.0 - (left - 0.5) / (left + right - 1.0)) * curDelta * (isCurLeftToothMoved ? -1 : 1);
                    double param;
                    curve.ClosestPointTo(t.axis.O, out param);
                    Point3D curP = curve.PointAt(param);
                    Point3D nextMove = ToothMovementInfo.MoveOnCurve(curve, curForceMove, curP);
                    curTrans3 = new Translation(new Vector3D(curP, nextMove));
                }
                #endregion
                // All three are translations, so their product is the sum of the staged offsets.
                return curTrans3 * curTrans2 * curTrans1;
            }
            else
            {
                return resultTrans;
            }

        }
        #endregion
        /// <summary>
        /// Walks delta in arc length from the projection of curP onto the curve, and treats a null
        /// sub-curve as length zero. Example: on a curve 50 long, a point 10 from the start with
        /// delta -15 gives -5, which is clamped to 0 and returns the curve start.
        /// </summary>
        public static Point3D MoveOnCurve(Curve curve, double delta, Point3D curP)
        {
            ICurve subCurve = null;
            double curInt;
            curve.ClosestPointTo(curP, out
             curInt);
            curve.SubCurve(0, curInt, ref subCurve);
            double curLength;
            if (subCurve is null)
            {
                curLength = 0;
            }
            else
            {
                curLength = subCurve.Length();
            }
            //将定位点与测量点投影到牙弓线上，并求取定位点距离牙弓线起始点的弧长$a$;
            double nextLength = curLength + delta;
            //修正该弧长，使得$0<=a_2<=L$,其中L是牙弓线的总长，则通过弧长$a_1'$计算参数值$t_2'$，并计算测量点在移动后对应的位置
            if (nextLength < 0)
            {
                nextLength = 0;
            }
            else if (nextLength > curve.Length())
            {
                nextLength = curve.Length();
            }
            curve.GetParamFromLength(nextLength, ref curInt);
            return curve.PointAt(curInt);
        }



        #region 求取牙体移动矩阵
        /// <summary>
        /// 求取源牙弓线上顶点坐标将要移动到目标牙弓线上的位置，目前假设上下颌弓的结构相似，其顶点均匀
        /// </summary>
        public static Transformation[] ArchAdjustTeeth(Curve curve1, Curve curve2, LocalAxis[] axises, Plane plane)
        {
            // Parameters are taken on curve1 only and reused on curve2, so the mapping depends on
            // both curves having comparable parameterizations.
            double[] archIntParams = new double[axises.Length];

            //求取源位置
            for (int i = 0; i < archIntParams.Length; i++)
            {
                curve1.ClosestPointTo(axises[i].O, out archIntParams[i]);
            }
            //求取目标位置
            Transformation[] teethMoveMatrix = new Transformation[archIntParams.Length];

            for (int i = 0; i < teethMoveMatrix.Length; i++)
            {
                Point3D point1 = curve1.PointAt(archIntParams[i]);
                Vector3D yAxis1 = plane.AxisZ;
                Vector3D zAxis1 = curve1.NormalAt(archIntParams[i]);
                Vector3D xAxis1 = Vector3D.Cross(zAxis1, yAxis1);
                LocalAxis locAxis1 = new LocalAxis(point1, xAxis1, zAxis1, yAxis1);

                Point3D point2 = curve2.PointAt(archIntParams[i]);
                Vector3D yAxis2 = plane.AxisZ;
                Vector3D zAxis2 = curve2.NormalAt(archIntParams[i]);
                // The curve2 normal is reversed if it points more than 90 degrees away from
                // curve1's, which keeps both frames facing the same side.
                if (Vector3D.AngleBetween(zAxis1, zAxis2) > Math.PI / 2)
                {
                    zAxis2 = -1 * zAxis2;
                }
                Vector3D xAxis2 = Vector3D.Cross(zAxis2, yAxis2);
                LocalAxis locAxis2 = new LocalAxis(point2, xAxis2, zAxis2, yAxis2);

                // The result array runs parallel to axises: entry i maps tooth i's frame on curve1
                // to its frame on curve2.
                teethMoveMatrix[i] = LocalAxis.AxisTransformation(locAxis1, locAxis2);
            }

            return teethMoveMatrix;
        }
        #endregion
    }
}
