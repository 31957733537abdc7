/*
 * Builds gingiva surfaces for a dental arch from tooth meshes, and rebuilds part of them when one
 * tooth moves. GenerateGingiva fits a base plane beyond the teeth. For each gap between
 * neighbouring teeth it sweeps half-ellipse cross-sections around one shared pivot and reshapes
 * every section whose chord crosses the projected tooth boundaries. It then pins the two end
 * columns to fitted curves, smooths the sections and triangulates each gap's run into one
 * GingivaPart. The sections, their states, run start indices, pivot, plane and curves stay in
 * fields, so GenerateGingiva must run before UpdateGingiva on the same instance. UpdateGingiva
 * sweeps only the gaps beside the moved tooth, splices the new sections in, shifts the run indices
 * and returns the rebuilt gap indices.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using cyleLio.Core.Common;
using cymeTo.DynamicGingival.Model;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Curve = devDept.Eyeshot.Entities.Curve;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using cymeTo.Algorithm3D;

namespace cymeTo.DynamicGingival.GenerateGingiva
{
    /// <summary>
    /// Holds the state that GenerateGingiva writes and UpdateGingiva reads back: the section lists,
    /// their states, the run start indices, the pivot, the base plane and the two end curves. The
    /// isUpperWorker value given at construction is only copied onto the parts it returns.
    /// </summary>
    public class GingivaWorkerGingivaParts
    {
        /// <summary>
        /// Pairs a point on the sweep arc with the arc's tangent there; the tangent is used as the
        /// in-plane direction that each cross-section is built around. DistanceTo compares only the
        /// points and ignores the vectors.
        /// </summary>
        private struct PointVector
        {
            public Point3D point;
            public Vector3D vector;
            public PointVector(Point3D p,Vector3D v)
            {
                point = p;
                vector = v;
            }
            public double DistanceTo(PointVector pv)
            {
                return (point.DistanceTo(pv.point));
            }
        };
        /// <summary>
        /// Role of each of the points in a cross-section. Smoothing pulls outerPoint and undefined
        /// points 80% of the way toward their neighbours in the adjacent sections and leaves
        /// cutPoint and innerPoint where they are. A section stays all undefined when its chord met
        /// fewer than two boundary crossings.
        /// </summary>
        private enum State
        {
            cutPoint,
            innerPoint,
            outerPoint,
            undefined
        }
        static double offset = 0.05;
        /// <summary>
        /// Number of points in every cross-section. Column 0 and column pointNumPerSlice - 1 are
        /// the two ends of the half-ellipse, and the curve fitting, the closing triangles and the
        /// end caps index them directly, so every section must keep this length.
        /// </summary>
        static int pointNumPerSlice = 30;
        /// <summary>
        /// Number of points meant for the straight middle part of a reshaped section; it sets
        /// flatPositionIndex to (30 - 10) / 2 = 10.
        /// </summary>
        static int innerPointNum = 10;
        /// <summary>
        /// Angle between kept sections, 2 degrees. The sweep advances k by anglePerStep /
        /// anglePerDetectStep, which is ten in exact arithmetic and is truncated by the int cast.
        /// </summary>
        static double anglePerStep = Math.PI / 90;
        /// <summary>
        /// Angular resolution of the sweep, 0.2 degrees. CurveInterpolation emits one candidate
        /// position per step, and k indexes those candidates.
        /// </summary>
        static double anglePerDetectStep = Math.PI / 900;
        public static List<List<int>> upperBounds;
        public static List<List<int>> lowerBounds;
        /// <summary>
        /// Extra distance added when the first and last sweep end points are pushed out to the
        /// farthest boundary vertex of the end teeth; zero puts them exactly at that extent.
        /// </summary>
        const double edgeAllowance = 0.0;
        
        /// <summary>
        /// Base plane of the gingiva, lying past the teeth along the averaged negated tooth z axis.
        /// GenerateGingiva sets it and finally swaps its in-plane axes. UpdateGingiva projects with
        /// it, so its origin and normal must stay as GenerateGingiva left them.
        /// </summary>
        public Plane plane;

        /// <summary>
        /// Start index in gingivaArcPoints of each gap's run of sections, followed by the total
        /// count. Run g spans breakPoints[g] up to but not including breakPoints[g + 1]. Every run
        /// after the first begins with the previous run's last section again, so three runs of 12
        /// entries read 0, 12, 24, 36.
        /// </summary>
        private List<int> breakPoints;
        /// <summary>
        /// Cross-sections in sweep order, each a list of pointNumPerSlice points. At a run boundary
        /// the same list object appears twice, so an edit made through one entry, such as smoothing
        /// or curve snapping, shows in both.
        /// </summary>
        private List<List<Point3D>> gingivaArcPoints;
        /// <summary>
        /// States parallel to gingivaArcPoints, one list per section and one State per point; every
        /// insert and removal must touch both lists at the same index.
        /// </summary>
        private List<List<State>> gingivaArcPointsState;
        /// <summary>
        /// Pivot the sweep arcs turn around. It lies on plane, outside the arch, on the side away
        /// from its middle tooth.
        /// </summary>
        private Point3D modelCenter;
        /// <summary>
        /// Cubic least-squares curves through the last column and column 0 of all sections, fitted
        /// once by GenerateGingiva. UpdateGingiva only snaps new end points onto them and does not
        /// refit them.
        /// </summary>
        private Curve lingualCurve, buccalCurve;

        /// <summary>
        /// Nullable side flag set by the constructor and copied unchanged into IsUpper of every
        /// part either method returns.
        /// </summary>
        private bool? isUpperWorker;

        /// <summary>
        /// Wraps each tooth in a ComputableMesh and stores its Bound indices as one list per tooth,
        /// in the order of teeth. The indices refer to that tooth's vertex array. Later code reads
        /// consecutive entries, wrapping from last to first, as the edges of a closed boundary
        /// loop.
        /// </summary>
        public void CalcBounds(List<Mesh> teeth)
        {
            List<ComputableMesh> meshes = new List<ComputableMesh>();
            for (int i = 0; i < teeth.Count; i++)
            {
                meshes.Add(new ComputableMesh(teeth[i]));
            }
            bounds = new List<List<int>>();
            for (int i = 0; i < meshes.Count; i++)
            {
                bounds.Add(meshes[i].Bound.ToList());
            }
        }
       
        /// <summary>
        /// Per-tooth boundary vertex indices. GenerateGingiva recomputes them only when this is
        /// null or empty, so a list given through SetBounds must match the teeth in count, order
        /// and vertex numbering.
        /// </summary>
        private List<List<int>> bounds = new List<List<int>>();
        /// <summary>
        /// Returns the field itself, so a caller that edits the returned lists changes what later
        /// generation uses.
        /// </summary>
        public List<List<int>> GetBounds()
        {
            return bounds;
        }
        /// <summary>
        /// Replaces the stored bounds without checking them; the next GenerateGingiva call uses
        /// them as given.
        /// </summary>
        public void SetBounds(List<List<int>> bounds)
        {
            this.bounds = bounds;
        }
        public GingivaWorkerGingivaParts() : this(null)
        {
        }
        /// <summary>
        /// Only the section lists are created here. breakPoints, plane, the pivot and the curves
        /// get values in GenerateGingiva, which UpdateGingiva depends on.
        /// </summary>
        public GingivaWorkerGingivaParts(bool? isUpper = null)
        {
            isUpperWorker = isUpper;
            gingivaArcPoints = new List<List<Point3D>>();
            gingivaArcPointsState = new List<List<State>>();
        }
        /// <summary>
        /// Samples an arc around center in steps of offset radians, from direction v1 at radius r1
        /// to direction v2 at radius r2, with the radius varying linearly with the swept angle.
        /// Each sample carries the tangent axis × v. AngleBetween is unsigned and the fixed
        /// rotation turns in its positive sense about axis. Example: r1 = 10, r2 = 14, a 0.6 degree
        /// span and 0.2 degree steps give radii 10, 11.33 and 12.67, and then the exact end point
        /// at 14 is appended.
        /// </summary>
        private List<PointVector> CurveInterpolation(double r1, Vector3D v1, double r2, Vector3D v2, Point3D center, Vector3D axis,
            double offset = Math.PI / 360)
        {
            List<PointVector> result = new List<PointVector>();
            // p only fixes the direction; its distance from center drops out when v is normalized
            // below.
            Point3D p = center + v1;
            double angle = Vector3D.AngleBetween(v1, v2);
            Transformation transformation = new Transformation();
            transformation.Rotation(offset, axis, center);
            // The tolerance stops the loop before a sample that would only land on the end
            // direction through rounding, since the exact end point is added afterwards.
            for (double now = 0; angle - now > 0.00001; now += offset)
            {
                double t = now / angle;
                double r = r1 * (1 - t) + r2 * t;
                if (now != 0)
                {
                    p.TransformBy(transformation);
                }
                Vector3D v = new Vector3D(center, p);
                v.Normalize();
                result.Add(new PointVector(center + (v * r), Vector3D.Cross(axis, v)));
            }
            // The loop stops short of the end, so the exact end point is appended. If the last
            // sample is closer to it than half the mean spacing of the earlier samples, that
            // sample is dropped first so the final step is not much shorter than the rest. A mean
            // spacing of 2 gives a limit of 1.
            if (result[result.Count - 1].point != center + v2 * r2)
            {
                double distance = 0;
                for (int i = 0; i < result.Count - 2; i++)
                {
                    distance += result[i].DistanceTo(result[i + 1]);
                }
                distance /= (result.Count - 2);
                distance /= 2;
                PointVector lastPoint = new PointVector(center + v2 * r2, Vector3D.Cross(axis, v2));
                if (result[result.Count - 1].DistanceTo(lastPoint) < distance)
                {
                    result.RemoveAt(result.Count - 1);
                }
                result.Add(lastPoint);
            }
            return result;
        }
        /// <summary>
        /// Reads tooth and axes_ by the same index, so they must match in count and arch order. At
        /// least two teeth are needed, because the tooth frames, the pivot and the end caps each
        /// read a neighbour. Returns one part per run, numbered by run, and leaves the sections,
        /// states, break points, pivot, plane and curves in the fields for UpdateGingiva.
        /// </summary>
        public List<GingivaPart> GenerateGingiva(bool isUpper, List<Mesh> tooth, List<LocalAxis> axes_)
        {
            {
                // Bounds are computed only when none exist, so bounds from SetBounds or from an
                // earlier call are reused as they are.
                if (bounds == null || bounds.Count == 0)
                {
                    CalcBounds(tooth);
                }
                // Number of smoothing passes: the counter below starts at -1 and the loop stops
                // when it reaches this value, giving passes 0 to 4. breakPoints is reset to start
                // at 0, and each gap that adds sections appends its run's end.
                int detectLimit = 5;
                //进度跟踪变量
                breakPoints = new List<int>() { 0 }; ;
                List<ComputableMesh> meshes = new List<ComputableMesh>();
                for (int i = 0; i < tooth.Count; i++)
                {
                    meshes.Add(new ComputableMesh(tooth[i]));
                }
                double allowance = 3;
                // 根据壳碰撞进度计算切面
                //第1步:计算一个平均Z方向
                Vector3D rZ = new Vector3D();
                // Each tooth z axis is normalized before it is negated and summed, so every tooth
                // weighs equally in the average direction rZ.
                for (int i = 0; i < axes_.Count; i++)
                {
                    axes_[i].xAxis.Normalize();
                    axes_[i].yAxis.Normalize();
                    axes_[i].zAxis.Normalize();
                    rZ += axes_[i].zAxis * -1;
                }
                rZ.Normalize();
                //第2步:计算一个平均扩散平面
                List<Point3D> allPoints = new List<Point3D>();
                for (int i = 0; i < meshes.Count; i++)
                {
                    for (int j = 0; j < bounds[i].Count; j++)
                    {
                        allPoints.Add(meshes[i].Vertices[bounds[i][j]]);
                    }
                }
                // The plane is fitted through the boundary vertices of all teeth, not through the
                // whole meshes. It is flipped when needed so its normal lies within 90 degrees of
                // rZ, because the translation below and the orientation of every section depend on
                // that sign.
                Plane fitPlane = Utility.FitPlane(allPoints);
                if (Vector3D.AngleBetween(rZ, fitPlane.AxisZ) > Math.PI / 2)
                {
                    fitPlane.Flip();
                }
                // maxDistance is the largest DistanceTo value over every vertex of every tooth.
                // Moving the plane by that plus allowance = 3 along its normal leaves every vertex
                // at least 3 units on the plane's negative side.
                double maxDistance = double.MinValue;
                for (int i = 0; i < meshes.Count; i++)
                {
                    for (int j = 0; j < meshes[i].Vertices.Length; j++)
                    {
                        if (meshes[i].Vertices[j].DistanceTo(fitPlane) > maxDistance)
                        {
                            maxDistance = (meshes[i].Vertices[j].DistanceTo(fitPlane));
                        }
                    }
                }
                fitPlane.Translate(fitPlane.AxisZ * (maxDistance + allowance));
                plane = fitPlane;
                // 查找所有切面探测起点
                // 第4步:将切面沿法Z轴平移一定距离,生成第5步的第一个底面底面
                List<Tooth> list = new List<Tooth>();
                Point3D[] points = new Point3D[tooth.Count];
                Point3D center = new Point3D();
                Vector3D[] xAxis = new Vector3D[tooth.Count];
                Vector3D[] yAxis = new Vector3D[tooth.Count];
                Vector3D[] zAxis = new Vector3D[tooth.Count];
                // Each tooth's centroid is the plain average of its mesh vertices.
                for (int i = 0; i < tooth.Count; i++)
                {
                    Point3D c = new Point3D();
                    for (int j = 0; j < tooth[i].Vertices.Length; j++)
                    {
                        c = c + tooth[i].Vertices[j];
                    }
                    c /= tooth[i].Vertices.Length;
                    points[i] = c;
                    center += points[i];
                }
                center /= points.Length;
                // Tooth frames: x runs from this centroid to the next one, except for the last
                // tooth, which uses the direction from the previous centroid. z comes from axes_,
                // y = z × x, and x is rebuilt as y × z so all three axes are perpendicular even
                // when the centroid direction is not perpendicular to z.
                for (int i = 0; i < tooth.Count; i++)
                {
                    // get I
                    if (i == tooth.Count - 1)
                    {
                        xAxis[i] = new Vector3D(points[i - 1], points[i]);
                    }
                    else
                    {
                        xAxis[i] = new Vector3D(points[i], points[i + 1]);
                    }
                    xAxis[i].Normalize();
                    // get K
                    zAxis[i] = axes_[i].zAxis;
                    // get J
                    yAxis[i] = Vector3D.Cross(zAxis[i], xAxis[i]);
                    yAxis[i].Normalize();
                    // 再根据Z,J轴修正X轴的方向
                    xAxis[i] = Vector3D.Cross(yAxis[i], zAxis[i]);
                    list.Add(new Tooth(tooth[i], points[i], xAxis[i], yAxis[i], zAxis[i]));
                }
                // 计算每个圆弧切面的范围和宽度
                List<List<Point3D>> gingivaArcPoints = new List<List<Point3D>>();
                List<List<State>> gingivaArcPointsState = new List<List<State>>();
                List<List<Point2D>> OldProjOfBounds = new List<List<Point2D>>();// 切面生成的平面点集
                Dictionary<Point2D, Point3D> hashProjectBack = new Dictionary<Point2D, Point3D>();// 1.5 记录投影回原始点字典
                Point3D[] centerArray = new Point3D[list.Count];
                double[] arcHeight = new double[list.Count];
                double[] arcWidth = new double[list.Count];
                // For each tooth, measures how far its boundary spreads along its y axis, projects
                // the boundary onto plane and sets a section center and size. hashProjectBack maps
                // each projected 2D point back to its 3D vertex; the first vertex to claim a 2D
                // key keeps it.
                for (int i = 0; i < list.Count; i++)
                {
                    // 1.本地切面上的边缘点的平面投影
                    Plane plane_i = new Plane(list[i].axis.yAxis);
                    // 2.我们以沿Y轴最近的一个点为0点画一圈,记录每个点到这个平面的切面上的距离的hashSet;
                    HashSet<double> hashVertexSet = new HashSet<double>();
                    // Distances of the boundary vertices to a plane with normal y. Repeated values
                    // collapse in the set, and only the smallest and the largest are used, as the
                    // boundary's extent along y.
                    for (int j = 0; j < bounds[i].Count; j++)
                    {
                        if (!(hashVertexSet.Contains(list[i].cmesh.Vertices[bounds[i][j]].DistanceTo(plane_i))))
                        {
                            hashVertexSet.Add(list[i].cmesh.Vertices[bounds[i][j]].DistanceTo(plane_i));
                        }
                    }
                    // 3.用于计算切面高度
                    List<double> list_interval = hashVertexSet.ToList();
                    list_interval.Sort();
                    // 4.整理投影
                    List<Point2D> arcProjectionOfBounds = new List<Point2D>();
                    centerArray[i] = new Point3D();
                    for (int j = 0; j < bounds[i].Count; j++)
                    {
                        Point2D point_j = plane.Project(list[i].cmesh.Vertices[bounds[i][j]]);
                        centerArray[i] += list[i].cmesh.Vertices[bounds[i][j]];
                        arcProjectionOfBounds.Add(point_j);
                        if (!(hashProjectBack.ContainsKey(point_j)))
                        {
                            hashProjectBack.Add(point_j, list[i].cmesh.Vertices[bounds[i][j]]);
                        }
                    }
                    // Moves plane_i halfway between the nearest and farthest boundary distance, so
                    // the boundary centroid projected onto it sits midway across the tooth along
                    // y.
                    plane_i.Translate(plane_i.AxisZ * (list_interval[0] + list_interval[list_interval.Count - 1]) / 2);
                    OldProjOfBounds.Add(arcProjectionOfBounds);
                    centerArray[i] /= bounds[i].Count;
                    centerArray[i] = plane_i.PointAt(plane_i.Project(centerArray[i]));
                    list[i].axis = new LocalAxis(centerArray[i], list[i].axis.xAxis, list[i].axis.yAxis, list[i].axis.zAxis);
                    // Height is the center's distance to the base plane and width the boundary's
                    // extent along y, both enlarged by 20% so the sections start outside the tooth
                    // boundary. An extent of 8 and a distance of 10 give a width of 9.6 and a
                    // height of 12.
                    arcHeight[i] = Math.Abs(centerArray[i].DistanceTo(plane));
                    arcWidth[i] = Math.Abs(list_interval[0] - list_interval[list_interval.Count-1]);
                    arcHeight[i] *= 1.2;
                    arcWidth[i] *= 1.2;
                }
                // 计算牙齿列空间弯曲点
                Point3D loopCenter = (list[0].axis.O + list[list.Count - 1].axis.O) / 2.0;
                Vector3D outVector = Vector3D.Cross(new Vector3D(list[0].axis.O, list[list.Count - 1].axis.O), plane.AxisZ);
                outVector.Normalize();
                // change direction
                if (Vector3D.Dot(outVector, new Vector3D(loopCenter, list[list.Count / 2].axis.O)) > 0)
                {
                    outVector *= -1;
                }
                Plane outPlane = new Plane(loopCenter, outVector);
                double distanceToOut = double.MinValue;
                for (int i = 0; i < list.Count; i++)
                {
                    // Only the first and last teeth set the push distance; the inner teeth are
                    // skipped.
                    if (i == 0 || i == list.Count - 1)
                    {
                        foreach (var item in list[i].cmesh.Vertices)
                        {
                            var d = item.DistanceTo(outPlane);
                            if (d > distanceToOut)
                                distanceToOut = d;
                        }
                    }
                }
                loopCenter = outPlane.Origin + outVector * distanceToOut;
                loopCenter = plane.PointAt(plane.Project(loopCenter));
                // coonect slices
                for (int i = 0; i < list.Count - 1; i++)
                {  
                    // Each gap between tooth i and tooth i + 1 gets one run of sections. They are
                    // swept along an arc around loopCenter from the projected center of one tooth
                    // to that of the next.
                    Point3D spc = plane.PointAt(plane.Project(list[i].axis.O));
                    // The first gap starts further out. spc moves away from tooth 1 by the largest
                    // projection of tooth 0's boundary onto that direction, so the run covers the
                    // whole first tooth. The last gap extends edc the same way past the last
                    // tooth.
                    if (i == 0)
                    {
                        // 以每个切面的左侧端点为起点切割(扩大切割范围
                        Vector3D negativeRotateVector = new Vector3D(plane.PointAt(plane.Project(list[i + 1].axis.O)), plane.PointAt(plane.Project(list[i].axis.O)));
                        negativeRotateVector.Normalize();
                        double maxDot = double.MinValue;
                        for (int j = 0; j < bounds[i].Count; j++)
                        {
                            Vector3D dotVector = new Vector3D(plane.PointAt(plane.Project(list[i].axis.O)), plane.PointAt(plane.Project(list[i].cmesh.Vertices[bounds[i][j]])));
                            if (Vector3D.Dot(negativeRotateVector, dotVector) > maxDot)
                            {
                                maxDot = Vector3D.Dot(negativeRotateVector, dotVector);
                            }
                        }
                        spc += negativeRotateVector * (maxDot + edgeAllowance);
                    }
                    Point3D edc = plane.PointAt(plane.Project(list[i + 1].axis.O));
                    if (i == list.Count - 2)
                    {
                        // 以每个切面的右侧端点为起点切割(扩大切割范围
                        Vector3D positiveRotateVector = new Vector3D(plane.PointAt(plane.Project(list[i].axis.O)), plane.PointAt(plane.Project(list[i + 1].axis.O)));
                        positiveRotateVector.Normalize();
                        double maxDot = double.MinValue;
                        for (int j = 0; j < bounds[i + 1].Count; j++)
                        {
                            Vector3D dotVector = new Vector3D(plane.PointAt(plane.Project(list[i + 1].axis.O)), plane.PointAt(plane.Project(list[i + 1].cmesh.Vertices[bounds[i + 1][j]])));
                            if (Vector3D.Dot(positiveRotateVector, dotVector) > maxDot)
                            {
                                maxDot = Vector3D.Dot(positiveRotateVector, dotVector);
                            }
                        }
                        edc += positiveRotateVector * (maxDot + edgeAllowance);
                    }
                    Vector3D tv = new Vector3D(loopCenter, spc);
                    Vector3D nv = new Vector3D(loopCenter, edc);
                    double t = tv.Length;
                    double n = nv.Length;
                    tv.Normalize();
                    nv.Normalize();
                    // Candidate section positions every 0.2 degrees along the arc. Each holds a
                    // point on plane and the arc's tangent there, which becomes the direction the
                    // section faces.
                    List<PointVector> interpolationPoints = CurveInterpolation(t, tv, n, nv, loopCenter, plane.AxisZ, anglePerDetectStep);
                    Vector3D dotv = new Vector3D(spc, edc);
                    double dn = dotv.Length;
                    dotv.Normalize();
                    double detect = 0;
                    // dn is overwritten with the index of the last candidate, so detect / dn below
                    // runs from 0 at tooth i to 1 at tooth i + 1.
                    dn = 1 * (interpolationPoints.Count - 1);
                    // From the second gap on, the previous run's last section list is added again
                    // as this run's first entry. It is the same object, so the two runs share
                    // exact vertices and their meshes meet without a gap.
                    if (gingivaArcPoints.Count > 0)
                    {
                        gingivaArcPoints.Add(gingivaArcPoints[gingivaArcPoints.Count - 1]);
                    }
                    if (gingivaArcPointsState.Count > 0)
                    {
                        gingivaArcPointsState.Add(gingivaArcPointsState[gingivaArcPointsState.Count - 1]);
                    }
                    // k starts at 1 when a shared section already stands at this gap's start, so
                    // candidate 0 is not built twice; the first gap starts at k = 0.
                    int k = 0;
                    if (gingivaArcPoints.Count > 0)
                    {
                        k = 1;
                    }
                    // lastSliceCrossing: -1 means no slice yet in this gap. 0 means the last slice crossed
                    // fewer than two boundary edges, and 1 means it crossed at least two. crossingChangePending
                    // marks a pending change between those cases.
                    int lastSliceCrossing = -1;
                    bool crossingChangePending = false;
                    // Each pass builds one section at candidate k. A kept section advances k; a
                    // change in crossing count repeats the same k through continue.
                    while (k <= interpolationPoints.Count - 1)
                    {
                        detect = 1 * k;
                        List<State> states = new List<State>();
                        List<Point3D> framePoints = new List<Point3D>();
                        // Section frame: its y axis points against the base plane's normal, back
                        // toward the teeth, and its x axis lies in plane across the arch. A
                        // section point (a, b) therefore sits a across the arch and b from the
                        // base plane toward the teeth.
                        Vector3D y = plane.AxisZ * -1;
                        Vector3D x = interpolationPoints[k].vector;
                        Vector3D z = Vector3D.Cross(x, y);
                        Plane section = new Plane(interpolationPoints[k].point, z, y);
                        Vector3D nextVector = new Vector3D(plane.PointAt(plane.Project(list[i].axis.O)), plane.PointAt(plane.Project(list[i + 1].axis.O)));
                        nextVector.Normalize();
                        // Width and height blend linearly from tooth i to tooth i + 1: at k = 25
                        // of dn = 50, widths 9.6 and 12 give 10.8. The width is then divided by
                        // the cosine of the angle between the tangent and the line from tooth i to
                        // tooth i + 1, so a 30 degree angle makes the section about 15.5% wider.
                        double sliceWidth = arcWidth[i] + (arcWidth[i + 1] - arcWidth[i]) * detect / (dn);
                        double sliceHeight = arcHeight[i] + (arcHeight[i + 1] - arcHeight[i]) * detect / (dn);
                        sliceWidth /= (Math.Cos(Vector3D.AngleBetween(x, nextVector)));
                        Point2D[] framePointsIn2D;
                        Dictionary<double, Point2D> intersectionPointsIn2D;
                        // frame PointSet <T axis>
                        for (int j = 0; j < pointNumPerSlice; j++)
                        {
                            // Half-ellipse of 30 points. j = 0 sits at (-w/2, 0), j = 29 at (+w/2,
                            // 0) and the top at height sliceHeight. The angle step is PI/29.
                            double _x = Math.Cos(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (j)) * sliceWidth / 2;
                            double _y = Math.Sin(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (j)) * sliceHeight;
                            Point2D fp = new Point2D(_x, _y);
                            framePoints.Add(section.PointAt(fp));
                            states.Add(State.undefined);
                        }
                        // start project framepoints
                        framePointsIn2D = new Point2D[framePoints.Count];
                        for (int j = 0; j < framePoints.Count; j++)
                        {
                            framePointsIn2D[j] = plane.Project(framePoints[j]);
                        }
                        // 使用distance为键，因为应该要求排序的，使用dictionary
                        intersectionPointsIn2D = new Dictionary<double, Point2D>();
                        // Widening loop: the chord is intersected with every edge of the projected
                        // boundary loop of tooth i, then of tooth i + 1. If an edge misses the
                        // chord but meets the chord extended by its own length at each end, the
                        // width grows by 10%, the frame is rebuilt and the tests restart. The loop
                        // ends on the first full pass with no such edge.
                        while (true)
                        {
                            bool sliceWidened = false; // controll mark
                            // check intersect
                            Segment2D line = new Segment2D(framePointsIn2D[0], framePointsIn2D[framePointsIn2D.Length - 1]);
                            intersectionPointsIn2D = new Dictionary<double, Point2D>();
                            // i index is different in this time
                            for (int j = 0; j < OldProjOfBounds[i].Count; j++)
                            {
                                // seg right beside the arc
                                Segment2D seg = new Segment2D(OldProjOfBounds[i][j], OldProjOfBounds[i][(j + 1) % OldProjOfBounds[i].Count]);
                                Point2D isPoint = null;
                                Segment2D.IntersectionAndT(line, seg, out isPoint);
                                // find intersectPoint, t
                                if (isPoint != null)
                                {
                                    // Crossings are keyed by their distance from the chord's
                                    // start, so sorting the keys orders them along the chord; a
                                    // second crossing at exactly the same distance is dropped.
                                    if (!(intersectionPointsIn2D.ContainsKey(isPoint.DistanceTo(framePointsIn2D[0]))))
                                    {
                                        intersectionPointsIn2D.Add(isPoint.DistanceTo(framePointsIn2D[0]), isPoint);
                                        // calc 3d points
                                        double t_store = (isPoint.DistanceTo(OldProjOfBounds[i][j])) / (OldProjOfBounds[i][j].DistanceTo(OldProjOfBounds[i][(j + 1) % OldProjOfBounds[i].Count]));
                                        // The crossing's 3D point takes its fraction along the
                                        // projected edge and applies it to the 3D edge. A crossing
                                        // 1.5 along a projected edge of length 6 gives the point a
                                        // quarter of the way between the two boundary vertices.
                                        Point3D p3_1 = list[i].cmesh.Vertices[bounds[i][j]] + t_store * (list[i].cmesh.Vertices[bounds[i][(j + 1) % OldProjOfBounds[i].Count]] - list[i].cmesh.Vertices[bounds[i][j]]);
                                        if (!(hashProjectBack.ContainsKey(isPoint)))
                                        {
                                            hashProjectBack.Add(isPoint, p3_1);
                                        }
                                    }
                                }
                                else
                                {
                                    // P0 + (P0 - P1) and P1 + (P1 - P0) form a segment three times
                                    // the chord's length around the same center, used only to
                                    // decide whether the section is too narrow.
                                    Segment2D.IntersectionAndT(new Segment2D(line.P0 + new Vector2D(line.P1, line.P0), line.P1 + new Vector2D(line.P0, line.P1)), seg, out isPoint);
                                    if (isPoint != null)
                                    {
                                        // a_2d toooo big
                                        /////////////////////////// 当控制线上任意一点没有与原弧线相交时候 扩展 x 轴控制区域，因为扩展了x轴是好的，但是扩展y轴则会导致交错         
                                        sliceWidth *= 1.1;
                                        for (int z_ = 0; z_ < pointNumPerSlice; z_++)
                                        {
                                            double _x = Math.Cos(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (z_)) * sliceWidth / 2;
                                            double _y = Math.Sin(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (z_)) * sliceHeight;
                                            Point2D fp = new Point2D(_x, _y);
                                            framePoints[z_] = section.PointAt(fp);
                                        }
                                        framePointsIn2D = new Point2D[framePoints.Count];
                                        for (int z_ = 0; z_ < framePoints.Count; z_++)
                                        {
                                            framePointsIn2D[z_] = plane.Project(framePoints[z_]);
                                        }
                                        sliceWidened = true;
                                        break;
                                    }
                                }
                            }
                            // 配合上一个判定，当控制线段数目完备时候一定不需要重新扩展
                            if (!sliceWidened)
                            {
                                // Tooth i + 1 is tested only after a full pass over tooth i found
                                // no reason to widen, and its crossings go into the same
                                // dictionary.
                                for (int j = 0; j < OldProjOfBounds[i + 1].Count; j++)
                                {
                                    // seg right beside the arc
                                    Segment2D seg = new Segment2D(OldProjOfBounds[i + 1][j], OldProjOfBounds[i + 1][(j + 1) % OldProjOfBounds[i + 1].Count]);
                                    Point2D isPoint = null;
                                    Segment2D.IntersectionAndT(line, seg, out isPoint);
                                    // find intersectPoint, t
                                    if (isPoint != null)
                                    {
                                        if (!(intersectionPointsIn2D.ContainsKey(isPoint.DistanceTo(framePointsIn2D[0]))))
                                        {
                                            intersectionPointsIn2D.Add(isPoint.DistanceTo(framePointsIn2D[0]), isPoint);
                                            double t_store = (isPoint.DistanceTo(OldProjOfBounds[i + 1][j])) / (OldProjOfBounds[i + 1][j].DistanceTo(OldProjOfBounds[i + 1][(j + 1) % OldProjOfBounds[i + 1].Count]));
                                            Point3D tgtp3 = list[i + 1].cmesh.Vertices[bounds[i + 1][j]] + t_store * (list[i + 1].cmesh.Vertices[bounds[i + 1][(j + 1) % OldProjOfBounds[i + 1].Count]] - list[i + 1].cmesh.Vertices[bounds[i + 1][j]]);
                                            if (!(hashProjectBack.ContainsKey(isPoint)))
                                            {
                                                hashProjectBack.Add(isPoint, tgtp3);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Segment2D.IntersectionAndT(new Segment2D(line.P0 + new Vector2D(line.P1, line.P0), line.P1 + new Vector2D(line.P0, line.P1)), seg, out isPoint);
                                        if (isPoint != null)
                                        {
                                            // a_2d toooo big
                                            /////////////////////////// 当控制线上任意一点没有与原弧线相交时候 扩展 x 轴控制区域，因为扩展了x轴是好的，但是扩展y轴则会导致交错         
                                            sliceWidth *= 1.1;
                                            for (int z_ = 0; z_ < pointNumPerSlice; z_++)
                                            {
                                                double _x = Math.Cos(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (z_)) * sliceWidth / 2;
                                                double _y = Math.Sin(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (z_)) * sliceHeight;
                                                Point2D fp = new Point2D(_x, _y);
                                                framePoints[z_] = section.PointAt(fp);
                                            }
                                            framePointsIn2D = new Point2D[framePoints.Count];
                                            for (int z_ = 0; z_ < framePoints.Count; z_++)
                                            {
                                                framePointsIn2D[z_] = plane.Project(framePoints[z_]);
                                            }
                                            sliceWidened = true;
                                            break;
                                        }
                                    }
                                }
                                // 当两列曲线均没有相交点的时候我们退出最内层的循环
                                if (!sliceWidened)
                                {
                                    // Neither tooth asked for widening, so the crossings collected
                                    // in this pass are final for this candidate.
                                    break;
                                }
                            }
                        }
                        // After sorting, dl[0] is the crossing nearest the chord end at column 0
                        // and the last entry the one nearest the other end.
                        List<double> dl = intersectionPointsIn2D.Keys.ToList();
                        dl.Sort();
                        // Two or more crossings mean the chord spans tooth boundary, and the
                        // section is reshaped to reach the outermost crossings; fewer keep the
                        // plain half-ellipse.
                        if (dl.Count >= 2)
                        {
                            // lastSliceCrossing == -1 begin of smallest unit
                            // lastSliceCrossing == 0 in smallest unit
                            // lastSliceCrossing == 1 end of smallest unit & begin the other smallest unit
                            if (lastSliceCrossing == -1)
                            {
                                lastSliceCrossing = 1;
                            }
                            // A switch from the fewer-than-two case does not take effect at once.
                            // continue keeps k, so this candidate is evaluated again with the same
                            // inputs. The first repeat only sets crossingChangePending, the second
                            // clears it and records 1, and the third builds the section, after
                            // which k takes the normal stride.
                            if (lastSliceCrossing == 0)
                            {
                                if(crossingChangePending)
                                {
                                    crossingChangePending = false;
                                    lastSliceCrossing = 1;
                                }
                                else
                                {
                                    crossingChangePending = true;
                                }
                                
                                    continue;
                            }
                            
                            // The 3D points behind the nearest and farthest crossings come back
                            // through hashProjectBack, and the reshaped section's cut points are
                            // aimed at them.
                            Point3D spoint3D = hashProjectBack[intersectionPointsIn2D[dl[0]]];
                            Point3D ldpoint3D = hashProjectBack[intersectionPointsIn2D[dl[dl.Count - 1]]];
                            Vector3D pv = new Vector3D(section.Origin, spoint3D);
                            pv.Normalize();
                            // px is the angle from the section's negative x axis to the nearest
                            // crossing and py the angle from its positive x axis to the farthest.
                            // p2y and p2x are their distances from the section origin, and these
                            // four values shape the two curved flanks.
                            double px = Vector3D.AngleBetween(section.AxisX * -1, pv);
                            pv = new Vector3D(section.Origin, ldpoint3D);
                            pv.Normalize();
                            double py = Vector3D.AngleBetween(section.AxisX, pv);
                            double p2y = section.Origin.DistanceTo(spoint3D);
                            double p2x = section.Origin.DistanceTo(ldpoint3D);
                            // With 30 points and 10 inner points this is 10: columns 0 to 9 form
                            // the left flank and the right flank starts at column 19.
                            int flatPositionIndex = (pointNumPerSlice - innerPointNum) / 2; // value can change to flat insert position
                            // 为了防止切割到两边的部分,进行缩进,踏平弧线的状态
                            sliceWidth /= 2;
                            // sliceWidth is halved to a semi-axis. The left flank steps the angle
                            // down from 180 degrees by px / 9 per point while the radius blends
                            // from the ellipse at j = 0 to p2y at j = 9. That puts column 9, the
                            // cutPoint, at the nearest crossing's angle and distance; columns 0 to
                            // 8 are outerPoint.
                            for (int j = 0; j < flatPositionIndex; j++)
                            {
                                double _x = Math.Cos(Math.PI - (px) / (flatPositionIndex - 1) * (j)) * (sliceWidth * (1 - ((1.0) * j) / (flatPositionIndex - 1)) + p2y * ((1.0 * j) / (flatPositionIndex - 1)));
                                double _y = Math.Sin(Math.PI - (px) / (flatPositionIndex - 1) * (j)) * (sliceHeight * (1 - ((1.0) * j) / (flatPositionIndex - 1)) + p2y * ((1.0 * j) / (flatPositionIndex - 1)));
                                framePoints[j] = section.PointAt(new Point2D(_x, _y));
                                states[j] = (j == flatPositionIndex - 1) ? State.cutPoint : State.outerPoint;
                            }
                            // The right flank mirrors the left with m = 29 - j, running from 0 at
                            // column 29 to 10 at column 19. The angle steps by py / 9 from the
                            // positive x axis and the radius blends toward p2x. Column 19 is the
                            // cutPoint.
                            for (int j = pointNumPerSlice - 1 - flatPositionIndex; j < pointNumPerSlice; j++)
                            {
                                double _x = Math.Cos(py / (flatPositionIndex - 1) * (pointNumPerSlice - 1 - j)) * (sliceWidth * (1 - ((1.0) * (pointNumPerSlice - 1 - j)) / (flatPositionIndex - 1)) + p2x * ((1.0 * (pointNumPerSlice - 1 - j)) / (flatPositionIndex - 1)));
                                double _y = Math.Sin(py / (flatPositionIndex - 1) * (pointNumPerSlice - 1 - j)) * (sliceHeight * (1 - ((1.0) * (pointNumPerSlice - 1 - j)) / (flatPositionIndex - 1)) + p2x * ((1.0 * (pointNumPerSlice - 1 - j)) / (flatPositionIndex - 1)));
                                framePoints[j] = section.PointAt(new Point2D(_x, _y));
                                states[j] = (j == pointNumPerSlice - 1 - flatPositionIndex) ? State.cutPoint : State.outerPoint;
                            }
                            // Columns 10 to 18 lie on the straight segment from column 9 toward
                            // column 19, spaced one ninth of it apart. They are marked innerPoint
                            // so smoothing keeps this flat part fixed.
                            for (int j = flatPositionIndex; j < pointNumPerSlice - 1 - flatPositionIndex; j++)
                            {
                                framePoints[j] = framePoints[flatPositionIndex - 1] + (framePoints[pointNumPerSlice - 1 - flatPositionIndex] - framePoints[flatPositionIndex - 1]) / (pointNumPerSlice - flatPositionIndex * 2 - 1) * (j - flatPositionIndex);
                                states[j] = State.innerPoint;
                            }
                        }
                        else
                        {
                            // With fewer than two crossings the section keeps its half-ellipse and
                            // undefined states. A switch from the two-crossing case is delayed the
                            // same way, repeating k until lastSliceCrossing becomes 0.
                            if (lastSliceCrossing == -1)
                            {
                                lastSliceCrossing = 0;
                            }
                            if (lastSliceCrossing == 1)
                            {
                                if (crossingChangePending)
                                {
                                    crossingChangePending = false;
                                    lastSliceCrossing = 0;   
                                }
                                else
                                {
                                    crossingChangePending = true;
                                }
                                continue;
                            }
                        }
                        // Section and states go in at the same index, which keeps the two lists
                        // parallel.
                        gingivaArcPoints.Add(framePoints);
                        gingivaArcPointsState.Add(states);
                        // Reaching the last candidate closes the run and records its end index.
                        if (k == interpolationPoints.Count - 1)
                        {
                            breakPoints.Add(gingivaArcPoints.Count);
                            break;
                        }
                        // With no change pending, k takes the normal stride of about ten
                        // candidates, 2 degrees. A stride can step past the last candidate; the
                        // loop then ends with no section at edc.
                        if (crossingChangePending)
                        {
                            k++;
                        }
                        else
                        {
                            k += (int)(anglePerStep / anglePerDetectStep);
                        }
                    }
                    // Records the run's end when the loop ended by overshooting. If the gap added
                    // no section, no entry is added.
                    if (breakPoints[breakPoints.Count - 1] != gingivaArcPoints.Count)
                    {
                        breakPoints.Add(gingivaArcPoints.Count);
                    }
                }
                {
                    // Flattens the first section into an end cap. A plane through its first point,
                    // with its normal pointing from tooth 1's boundary center toward tooth 0's, is
                    // pushed out by the largest DistanceTo value among the section's points, and
                    // every point is projected onto it.
                    var firstPoints = gingivaArcPoints[0];
                    Vector3D firstVector = new Vector3D(plane.PointAt(plane.Project(centerArray[1])), plane.PointAt(plane.Project(centerArray[0])));
                    firstVector.Normalize();
                    Plane firstPlane = new Plane(firstPoints[0], firstVector);
                    double firstDistance = double.MinValue;
                    for (int i = 0; i < firstPoints.Count; i++)
                    {
                        if (firstPoints[i].DistanceTo(firstPlane) > firstDistance)
                        {
                            firstDistance = firstPoints[i].DistanceTo(firstPlane);
                        }
                    }
                    firstPlane.Translate(firstPlane.AxisZ * firstDistance);
                    for (int i = 0; i < firstPoints.Count; i++)
                    {
                        firstPoints[i] = firstPlane.PointAt(firstPlane.Project(firstPoints[i]));
                    }

                    // Same for the very last section, with the normal pointing from the
                    // second-last tooth's boundary center toward the last one's.
                    var lastPoints = gingivaArcPoints[gingivaArcPoints.Count - 1];
                    Vector3D lastVector = new Vector3D(plane.PointAt(plane.Project(centerArray[centerArray.Length - 2])), plane.PointAt(plane.Project(centerArray[centerArray.Length - 1])));
                    lastVector.Normalize();
                    Plane lastPlane = new Plane(lastPoints[0], lastVector);
                    double lastDistance = double.MinValue;
                    for (int i = 0; i < lastPoints.Count; i++)
                    {
                        if (lastPoints[i].DistanceTo(lastPlane) > lastDistance)
                        {
                            lastDistance = lastPoints[i].DistanceTo(lastPlane);
                        }
                    }
                    lastPlane.Translate(lastPlane.AxisZ * lastDistance);
                    for (int i = 0; i < lastPoints.Count; i++)
                    {
                        lastPoints[i] = lastPlane.PointAt(lastPlane.Project(lastPoints[i]));
                    }
                }
                //restrict in curve
                var cc_lingual = RestrictInCurve(gingivaArcPoints, pointNumPerSlice - 1);
                // The last column of every section, shared duplicates included, was just fitted
                // with a cubic curve, and each point is replaced by its closest curve point. That
                // curve is kept as lingualCurve; column 0 is treated the same way below and gives
                // buccalCurve.
                for (int i = 0; i < cc_lingual.Item1.Count; i++)
                {
                    gingivaArcPoints[i][pointNumPerSlice - 1] = cc_lingual.Item1[i];
                }
                lingualCurve = cc_lingual.Item2;
                var cc_buccal = RestrictInCurve(gingivaArcPoints, 0);
                for (int i = 0; i < cc_buccal.Item1.Count; i++)
                {
                    gingivaArcPoints[i][0] = cc_buccal.Item1[i];
                }
                buccalCurve = cc_buccal.Item2;
                // Five smoothing passes over every column and over every section except the first
                // and last. outerPoint and undefined points move 80% of the way to the midpoint of
                // their neighbours in the previous and next section, so a point at 0 with
                // neighbours averaging 10 goes to 8. The update is in place, so the previous
                // neighbour has already moved in the same pass.
                int curtime = -1;
                while (true)
                {
                    if ((++curtime) == detectLimit)
                    {
                        break;
                    }
                    for (int y = 0; y < pointNumPerSlice; y++)
                    {
                        // start and end don't change
                        for (int x = 1; x < gingivaArcPoints.Count - 1; x++)
                        {
                            double rate = 0.0;
                            int forward = x + 1;
                            int backward = x - 1;
                            switch (gingivaArcPointsState[x][y])
                            {
                                case State.cutPoint:
                                    break;
                                case State.innerPoint:
                                    break;
                                case State.outerPoint:
                                    rate = 0.8;
                                    break;
                                case State.undefined:
                                    rate = 0.8;
                                    break;
                                default:
                                    break;
                            }
                            // Shared sections are one object listed twice, so they are smoothed
                            // once from each position in every pass.
                            Point3D middle = (gingivaArcPoints[forward][y] + gingivaArcPoints[backward][y]) / 2;
                            gingivaArcPoints[x][y] = (1 - rate) * gingivaArcPoints[x][y] + rate * middle;
                        }
                    }
                }
                // Any point whose DistanceTo(plane) is positive is replaced by its projection onto
                // plane.
                for (int i = 0; i < gingivaArcPoints.Count; i++)
                {
                    for (int j = 0; j < gingivaArcPoints[i].Count; j++)
                    {
                        if (gingivaArcPoints[i][j].DistanceTo(plane) > 0)
                        {
                            gingivaArcPoints[i][j] = plane.PointAt(plane.Project(gingivaArcPoints[i][j]));
                        }
                    }
                }
                /*--------------RE---MESH--------------------*/
                Dictionary<Point3D, int> dicFinal = new Dictionary<Point3D, int>();
                // One mesh per run. dicFinal is cleared per run and numbers the points in
                // first-seen order, so each mesh has its own vertex indices and points that
                // compare equal as keys become one vertex.
                Mesh[] meshes_new = new Mesh[breakPoints.Count - 1];
                for (int k = 0; k < breakPoints.Count - 1; k++)
                {
                    int start = breakPoints[k];
                    dicFinal.Clear();
                    for (int i = start; i < breakPoints[k + 1]; i++)
                    {
                        for (int j = 0; j < gingivaArcPoints[i].Count; j++)
                        {
                            if (!(dicFinal.ContainsKey(gingivaArcPoints[i][j])))
                            {
                                dicFinal.Add(gingivaArcPoints[i][j], dicFinal.Count);
                            }
                        }
                    }
                    Point3D[] final_p = new Point3D[dicFinal.Count];
                    foreach (var item in dicFinal.Keys)
                    {
                        final_p[dicFinal[item]] = new Point3D(item.X, item.Y, item.Z);
                    }
                    List<SmoothTriangle> f = new List<SmoothTriangle>();
                    // Neighbouring sections i and i + 1 are joined by two triangles per column
                    // step, 29 quads per pair. Two more triangles join column 0 to the last column
                    // across the open side of the half-ellipse, closing each ring into a tube.
                    for (int i = start; i < breakPoints[k + 1] - 1; i++)
                    {
                        for (int j = 0; j < pointNumPerSlice - 1; j++)
                        {
                            f.Add(new SmoothTriangle(dicFinal[gingivaArcPoints[i][j]], dicFinal[gingivaArcPoints[i][j + 1]], dicFinal[gingivaArcPoints[i + 1][j + 1]]));
                            f.Add(new SmoothTriangle(dicFinal[gingivaArcPoints[i][j]], dicFinal[gingivaArcPoints[i + 1][j + 1]], dicFinal[gingivaArcPoints[i + 1][j]]));
                        }
                        f.Add(new SmoothTriangle(dicFinal[gingivaArcPoints[i][0]], dicFinal[gingivaArcPoints[i + 1][0]], dicFinal[gingivaArcPoints[i + 1][gingivaArcPoints[i + 1].Count - 1]]));
                        f.Add(new SmoothTriangle(dicFinal[gingivaArcPoints[i][0]], dicFinal[gingivaArcPoints[i + 1][gingivaArcPoints[i + 1].Count - 1]], dicFinal[gingivaArcPoints[i][gingivaArcPoints[i].Count - 1]]));
                    }
                    // Only the first section of the whole arch gets a cap. Columns i and 29 - i
                    // are paired for i from 0 to 13, and each band between one pair and the next
                    // is filled with two triangles.
                    if (k == 0)
                    {
                        for (int i = 0; i < pointNumPerSlice / 2 - 1; i++)
                        {
                            f.Add(new SmoothTriangle(dicFinal[gingivaArcPoints[k][i]], dicFinal[gingivaArcPoints[k][pointNumPerSlice - 1 - i]], dicFinal[gingivaArcPoints[k][pointNumPerSlice - 2 - i]]));
                            f.Add(new SmoothTriangle(dicFinal[gingivaArcPoints[k][i]], dicFinal[gingivaArcPoints[k][pointNumPerSlice - 2 - i]], dicFinal[gingivaArcPoints[k][i + 1]]));
                        }
                    }
                    // The last run caps its final section the same way, with reversed winding, so
                    // the two caps face opposite ways along the arch.
                    if (k == breakPoints.Count - 2)
                    {
                        for (int i = 0; i < pointNumPerSlice / 2 - 1; i++)
                        {
                            f.Add(new SmoothTriangle(dicFinal[gingivaArcPoints[breakPoints[breakPoints.Count - 1] - 1][i]], dicFinal[gingivaArcPoints[breakPoints[breakPoints.Count - 1] - 1][pointNumPerSlice - 2 - i]], dicFinal[gingivaArcPoints[breakPoints[breakPoints.Count - 1] - 1][pointNumPerSlice - 1 - i]]));
                            f.Add(new SmoothTriangle(dicFinal[gingivaArcPoints[breakPoints[breakPoints.Count - 1] - 1][i]], dicFinal[gingivaArcPoints[breakPoints[breakPoints.Count - 1] - 1][i + 1]], dicFinal[gingivaArcPoints[breakPoints[breakPoints.Count - 1] - 1][pointNumPerSlice - 2 - i]]));
                        }
                    }
                    Mesh mesh_k = new Mesh(final_p, f.ToArray());
                    mesh_k.UpdateNormals();
                    meshes_new[k] = mesh_k;
                }
                // The local lists replace the fields only after every edit, so UpdateGingiva
                // starts from the smoothed, snapped and flattened sections.
                this.gingivaArcPoints = gingivaArcPoints;
                this.gingivaArcPointsState = gingivaArcPointsState;
                modelCenter = loopCenter;

                // Part n holds run n, which covers the gap between teeth n and n + 1 as long as
                // every gap added a run.
                var gingivaMeshes = new List<GingivaPart>();
                for (int n = 0; n < meshes_new.Length; n++)
                {
                    GingivaPart gp = new GingivaPart(meshes_new[n].Vertices, meshes_new[n].Triangles);
                    gp.Num = n;
                    gp.IsUpper = isUpperWorker;
                    gingivaMeshes.Add(gp);
                }
                // Keeps plane's origin and normal but gives it new in-plane axes: y points from
                // the pivot to column 0 of the middle section, and x = y × normal. The resulting
                // normal, x × y, equals the old one.
                Vector3D reviseV = new Vector3D(plane.PointAt(plane.Project(loopCenter)), plane.PointAt(plane.Project(gingivaArcPoints[gingivaArcPoints.Count / 2][0])));
                reviseV.Normalize();
                Vector3D vv3 = Vector3D.Cross(reviseV, plane.AxisZ);
                vv3.Normalize();
                plane = new Plane(plane.Origin, vv3, reviseV);
                return gingivaMeshes;
            }
        }
        /// <summary>
        /// Restrict controll vertices in(near) some curve
        /// </summary>
        /// <param name="gingivaArcPoints">all vertices</param>
        /// <param name="sliceNum">which list of vertices</param>
        /// <param name="controlNum">control vertices number</param>
        /// <returns>control vertices and curve</returns>
        private Tuple<List<Point3D>, Curve> RestrictInCurve(List<List<Point3D>> gingivaArcPoints, int sliceNum, int controlNum = 7)
        {
            // Collects the column sliceNum point of every section, shared duplicates included, in
            // sweep order.
            List<Point3D> vl = new List<Point3D>();
            Curve cc;
            int i;
            for (i = 0; i < gingivaArcPoints.Count; i++)
            {
                vl.Add(gingivaArcPoints[i][sliceNum]);
            }
            // controlNum is capped at the number of collected points; for example, five sections
            // allow at most five control points.
            controlNum = vl.Count > controlNum ? controlNum : vl.Count;
            cc = Curve.LeastSquares(vl, 3, controlNum);
            // Each point is replaced by the closest point on the fitted curve. Only this list
            // changes; the caller writes the results back into the sections.
            for (i = 0; i < vl.Count; i++)
            {
                cc.ClosestPointTo(vl[i], out double t);
                var vv3_i = cc.PointAt(t);
                vl[i] = vv3_i;
            }
            return new Tuple<List<Point3D>, Curve>(vl, cc); ;
        }
        /// <summary>
        /// 动态更新牙龈
        /// </summary>
        /// <param name="tooth">牙齿缓存</param>
        /// <param name="axes_">坐标系缓存</param>
        /// <param name="changeIndex">改变牙齿的索引（从0开始）</param>
        /// <param name="trans">转换矩阵</param>
        /// <param name="gingivaMeshes">原有牙龈</param>
        /// <param name="newMesh">新的牙龈</param>
        public List<int> UpdateGingiva(List<Mesh> tooth, List<LocalAxis> axes_, int changeIndex, Transformation trans, GingivaPart[] gingivaMeshes, out List<GingivaPart> newMesh)
        {
            /*--------prepare----------*/
            List<Tooth> list = new List<Tooth>();
            // Rebuilds the runs of the gaps beside changeIndex, one before it and up to two after,
            // from the current tooth meshes, and splices the new sections into the stored lists.
            // For changeIndex = 3 with 8 teeth it rebuilds gaps 2, 3 and 4. The plane, pivot,
            // bounds, curves and breakPoints from GenerateGingiva are reused, so tooth and axes_
            // must keep the same count and order.
            Point3D[] points = new Point3D[tooth.Count];
            Point3D center = new Point3D();
            Vector3D[] xAxis = new Vector3D[tooth.Count];
            Vector3D[] yAxis = new Vector3D[tooth.Count];
            Vector3D[] zAxis = new Vector3D[tooth.Count];
            int detectLimit = 5;
            // Frames are rebuilt for every tooth the same way as in GenerateGingiva, from the
            // centroids of the current meshes.
            for (int i = 0; i < tooth.Count; i++)
            {
                Point3D c = new Point3D();
                for (int j = 0; j < tooth[i].Vertices.Length; j++)
                {
                    c = c + tooth[i].Vertices[j];
                }
                c /= tooth[i].Vertices.Length;
                points[i] = c;
                center += points[i];
            }
            center /= points.Length;
            for (int i = 0; i < tooth.Count; i++)
            {
                // get I
                if (i == tooth.Count - 1)
                {
                    xAxis[i] = new Vector3D(points[i - 1], points[i]);
                }
                else
                {
                    xAxis[i] = new Vector3D(points[i], points[i + 1]);
                }
                xAxis[i].Normalize();
                // get K
                zAxis[i] = axes_[i].zAxis;
                zAxis[i].Normalize();
                // get J
                yAxis[i] = Vector3D.Cross(zAxis[i], xAxis[i]);
                yAxis[i].Normalize();
                // 再根据Z,J轴修正X轴的方向
                xAxis[i] = Vector3D.Cross(yAxis[i], zAxis[i]);
                xAxis[i].Normalize();
                list.Add(new Tooth(tooth[i], points[i], xAxis[i], yAxis[i], zAxis[i]));
            }
            // 计算每个圆弧切面的范围和宽度
            List<List<Point2D>> OldProjOfBounds = new List<List<Point2D>>();// 切面生成的平面点集
            Dictionary<Point2D, Point3D> hashProjectBack = new Dictionary<Point2D, Point3D>();// 1.5 记录投影回原始点字典
            Point3D[] centerArray = new Point3D[list.Count];
            double[] arcHeight = new double[list.Count];
            double[] arcWidth = new double[list.Count];

            // Section centers and sizes are recomputed only for teeth changeIndex - 1 to
            // changeIndex + 2, clipped to the arch, and OldProjOfBounds is filled in that order.
            // With 8 teeth, changeIndex 6 gives teeth 5 to 7.
            int start = changeIndex > 0 ? changeIndex - 1 : changeIndex;
            while (start <= (changeIndex <= list.Count - 3 ? changeIndex + 2 : list.Count - 1))
            {
                // 1.本地切面上的边缘点的平面投影
                Plane plane_i = new Plane(list[start].axis.yAxis);
                // 2.我们以沿Y轴最近的一个点为0点画一圈,记录每个点到这个平面的切面上的距离的hashSet;
                HashSet<double> hashVertexSet = new HashSet<double>();
                for (int j = 0; j < bounds[start].Count; j++)
                {
                    if (!(hashVertexSet.Contains(list[start].cmesh.Vertices[bounds[start][j]].DistanceTo(plane_i))))
                    {
                        hashVertexSet.Add(list[start].cmesh.Vertices[bounds[start][j]].DistanceTo(plane_i));
                    }
                }
                // 3.用于计算切面高度
                List<double> list_interval = hashVertexSet.ToList();
                list_interval.Sort();
                // 4.整理投影
                List<Point2D> arcProjectionOfBounds = new List<Point2D>();
                centerArray[start] = new Point3D();
                for (int j = 0; j < bounds[start].Count; j++)
                {
                    Point2D point_j = plane.Project(list[start].cmesh.Vertices[bounds[start][j]]);
                    centerArray[start] += list[start].cmesh.Vertices[bounds[start][j]];
                    arcProjectionOfBounds.Add(point_j);
                    if (!(hashProjectBack.ContainsKey(point_j)))
                    {
                        hashProjectBack.Add(point_j, list[start].cmesh.Vertices[bounds[start][j]]);
                    }
                }
                plane_i.Translate(plane_i.AxisZ * (list_interval[0] + list_interval[list_interval.Count - 1]) / 2);
                OldProjOfBounds.Add(arcProjectionOfBounds);
                centerArray[start] /= bounds[start].Count;
                centerArray[start] = plane_i.PointAt(plane_i.Project(centerArray[start]));
                list[start].axis = new LocalAxis(centerArray[start], list[start].axis.xAxis, list[start].axis.yAxis, list[start].axis.zAxis);
                arcHeight[start] = Math.Abs(centerArray[start].DistanceTo(plane));
                arcWidth[start] = Math.Abs(list_interval[0] - list_interval[list_interval.Count - 1]);
                arcHeight[start] *= 1.2;
                arcWidth[start] *= 1.2;
                start++;
            }
            /*--------remove old mesh--------*/
            List<Point3D> firstPoint = null;
            List<State> firstState = null;
            int si = -1, ei = -1;


            // firstPoint is the last section of run changeIndex - 2, which is also the shared head
            // of run changeIndex - 1. It is kept so the rebuilt sections start on the same object
            // as the untouched run before them.
            if (changeIndex > 1) // 修改的不为第一个
            {
                firstPoint = gingivaArcPoints[breakPoints[changeIndex - 1] - 1];
                firstState = gingivaArcPointsState[breakPoints[changeIndex - 1] - 1];
            }
            //修改的第一个
            if (changeIndex > 0)
            {
                // si is where run changeIndex - 1 starts, or 0 when the first tooth moved.
                si = breakPoints[changeIndex - 1];
            }
            else
            {
                si = 0;
            }
            //修改的不为最后一个
            if(changeIndex + 2 < list.Count)
            {
                // ei is the last section of run changeIndex + 1, so whole runs changeIndex - 1 to
                // changeIndex + 1 are removed. With breakPoints 0, 12, 24, 36, 48 and changeIndex
                // 2 this gives si = 12, ei = 47 and 36 removed sections. Near the arch's end,
                // everything from si on is removed.
                ei = breakPoints[changeIndex + 2] - 1;
            }
            else //修改的为最后一个切面
            {
                ei = breakPoints[breakPoints.Count - 1];
            }
            //要切除的切面数
            int numOfSlieces = ei - si + (changeIndex + 2 < list.Count ? 1 : 0);
            // The count is capped at what remains after si.
            if (numOfSlieces > gingivaArcPoints.Count - si)
            {
                numOfSlieces = (gingivaArcPoints.Count - si);
            }
            // The states go with their slices, so the state list stays parallel to the slice list.
            gingivaArcPoints.RemoveRange(si, numOfSlieces);
            gingivaArcPointsState.RemoveRange(si, numOfSlieces);
            /*-------end remove---------*/

            /*------start update-------*/

            List<List<Point3D>> newGingivaArcPoints = new List<List<Point3D>>();
            List<List<State>> newGingivaArcPointsState = new List<List<State>>();
            if (firstPoint != null) // 修改的不为第一个，牙龈要加上和前面生成的衔接的地方
            {
                newGingivaArcPoints.Add(firstPoint);
                newGingivaArcPointsState.Add(firstState);
            }
            // newBreakPoints holds indices into the new list; they are shifted by si when copied
            // into breakPoints.
            List<int> newBreakPoints = new List<int>();
            newBreakPoints.Add(0);
            // 1.1 Dictionary<Point 2D, Point3D> hashProjectBack
            // 1.2 OldProjOfBounds
            // 1.3 DynamicProjOfBounds 不需要，只需要控制变量
            // 1.4
            start = changeIndex > 0 ? changeIndex - 1 : changeIndex;
            // Same gap sweep as in GenerateGingiva, over the gaps from the window's first tooth up
            // to the one before its last.
            while(start < (changeIndex <= list.Count - 3 ? changeIndex + 2 : list.Count - 1))
            {
                // 1.5
                Point3D spc = plane.PointAt(plane.Project(list[start].axis.O));
                if (start == 0)
                {
                    // 以每个切面的左侧端点为起点切割(扩大切割范围
                    Vector3D negativeRotateVector = new Vector3D(plane.PointAt(plane.Project(list[start + 1].axis.O)), plane.PointAt(plane.Project(list[start].axis.O)));
                    negativeRotateVector.Normalize();
                    double maxDot = double.MinValue;
                    for (int j = 0; j < bounds[start].Count; j++)
                    {
                        Vector3D dotVector = new Vector3D(plane.PointAt(plane.Project(list[start].axis.O)), plane.PointAt(plane.Project(list[start].cmesh.Vertices[bounds[start][j]])));
                        if (Vector3D.Dot(negativeRotateVector, dotVector) > maxDot)
                        {
                            maxDot = Vector3D.Dot(negativeRotateVector, dotVector);
                        }
                    }
                    spc += negativeRotateVector * (maxDot + edgeAllowance);
                }
                Point3D edc = plane.PointAt(plane.Project(list[start + 1].axis.O));
                if (start == list.Count - 2)
                {
                    // 以每个切面的右侧端点为起点切割(扩大切割范围
                    Vector3D positiveRotateVector = new Vector3D(plane.PointAt(plane.Project(list[start].axis.O)), plane.PointAt(plane.Project(list[start + 1].axis.O)));
                    positiveRotateVector.Normalize();
                    double maxDot = double.MinValue;
                    for (int j = 0; j < bounds[start + 1].Count; j++)
                    {
                        Vector3D dotVector = new Vector3D(plane.PointAt(plane.Project(list[start + 1].axis.O)), plane.PointAt(plane.Project(list[start + 1].cmesh.Vertices[bounds[start + 1][j]])));
                        if (Vector3D.Dot(positiveRotateVector, dotVector) > maxDot)
                        {
                            maxDot = Vector3D.Dot(positiveRotateVector, dotVector);
                        }
                    }
                    edc += positiveRotateVector * (maxDot + edgeAllowance);
                }
                // The sweep turns about the arch centre GenerateGingiva used, so the rebuilt
                // slices follow the same arc as the untouched ones.
                Vector3D tv = new Vector3D(modelCenter, spc);
                Vector3D nv = new Vector3D(modelCenter, edc);
                double t = tv.Length;
                double n = nv.Length;
                tv.Normalize();
                nv.Normalize();
                List<PointVector> interpolationPoints = CurveInterpolation(t, tv, n, nv, modelCenter, plane.AxisZ, anglePerDetectStep);
                Vector3D dotv = new Vector3D(spc, edc);
                double dn = dotv.Length;
                dotv.Normalize();
                double detect = 0;
                //两列数据之间增加过度
                dn = 1 * (interpolationPoints.Count - 1);
                // Copies the previous rebuilt gap's last slice to the head of this gap, as in
                // GenerateGingiva. The test is Count > 1, so a single carried-in joining slice
                // does not trigger it: that slice already heads this gap.
                if (newGingivaArcPoints.Count > 1)
                {
                    newGingivaArcPoints.Add(newGingivaArcPoints[newGingivaArcPoints.Count - 1]);
                }
                if (newGingivaArcPointsState.Count > 1)
                {
                    newGingivaArcPointsState.Add(newGingivaArcPointsState[newGingivaArcPointsState.Count - 1]);
                }
                // Any slice already at the head of this gap is not rebuilt, so k starts at 1.
                int k = 0;
                if (newGingivaArcPoints.Count > 0)
                {
                    k = 1;
                }
                int lastSliceCrossing = -1;
                bool crossingChangePending = false;
                while (k <= interpolationPoints.Count - 1)
                {
                    detect = 1 * k;
                    List<State> states = new List<State>();
                    List<Point3D> framePoints = new List<Point3D>();
                    Vector3D y = plane.AxisZ * -1;
                    Vector3D x = interpolationPoints[k].vector;
                    Vector3D z = Vector3D.Cross(x, y);
                    Plane section = new Plane(interpolationPoints[k].point, z, y);
                    Vector3D nextVector = new Vector3D(plane.PointAt(plane.Project(list[start].axis.O)), plane.PointAt(plane.Project(list[start + 1].axis.O)));
                    nextVector.Normalize();
                    double sliceWidth = arcWidth[start] + (arcWidth[start + 1] - arcWidth[start]) * detect / (dn);
                    double sliceHeight = arcHeight[start] + (arcHeight[start + 1] - arcHeight[start]) * detect / (dn);
                    sliceWidth /= (Math.Cos(Vector3D.AngleBetween(x, nextVector)));
                    Point2D[] framePointsIn2D;
                    Dictionary<double, Point2D> intersectionPointsIn2D;
                    // frame PointSet <T axis>
                    for (int j = 0; j < pointNumPerSlice; j++)
                    {
                        double _x = Math.Cos(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (j)) * sliceWidth / 2;
                        double _y = Math.Sin(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (j)) * sliceHeight;
                        Point2D fp = new Point2D(_x, _y);
                        framePoints.Add(section.PointAt(fp));
                        states.Add(State.undefined);
                    }
                    // start project framepoints
                    framePointsIn2D = new Point2D[framePoints.Count];
                    for (int j = 0; j < framePoints.Count; j++)
                    {
                        framePointsIn2D[j] = plane.Project(framePoints[j]);
                    }
                    // 使用distance为键，因为应该要求排序的，使用dictionary
                    intersectionPointsIn2D = new Dictionary<double, Point2D>();
                    while (true)
                    {
                        bool sliceWidened = false; // controll mark
                        // check intersect
                        intersectionPointsIn2D = new Dictionary<double, Point2D>();
                        // i index is different in this time
                        Segment2D line = new Segment2D(framePointsIn2D[0], framePointsIn2D[framePointsIn2D.Length - 1]);
                        // cutIndex maps tooth index start to its position in OldProjOfBounds,
                        // which was filled from the window's first tooth. With changeIndex 3,
                        // tooth 2 is entry 0 and tooth 3 is entry 1.
                        int cutIndex = (changeIndex > 0 ? (start - changeIndex + 1) : start - changeIndex);
                        for (int j = 0; j < OldProjOfBounds[cutIndex].Count; j++)
                        {
                            // seg right beside the arc
                            Segment2D seg = new Segment2D(OldProjOfBounds[cutIndex][j], OldProjOfBounds[cutIndex][(j + 1) % OldProjOfBounds[cutIndex].Count]);
                            Point2D isPoint = null;
                            Segment2D.IntersectionAndT(line, seg, out isPoint);
                            // find intersectPoint, t
                            if (isPoint != null)
                            {
                                if (!(intersectionPointsIn2D.ContainsKey(isPoint.DistanceTo(framePointsIn2D[0]))))
                                {
                                    intersectionPointsIn2D.Add(isPoint.DistanceTo(framePointsIn2D[0]), isPoint);
                                    // calc 3d points
                                    double t_store = (isPoint.DistanceTo(OldProjOfBounds[cutIndex][j])) / (OldProjOfBounds[cutIndex][j].DistanceTo(OldProjOfBounds[cutIndex][(j + 1) % OldProjOfBounds[cutIndex].Count]));
                                    // bounds[start] and OldProjOfBounds[cutIndex] describe the
                                    // same tooth, so their counts match and the wrapped index
                                    // stays within both.
                                    Point3D p3_1 = list[start].cmesh.Vertices[bounds[start][j]] + t_store * (list[start].cmesh.Vertices[bounds[start][(j + 1) % OldProjOfBounds[cutIndex].Count]] - list[start].cmesh.Vertices[bounds[start][j]]);
                                    if (!(hashProjectBack.ContainsKey(isPoint)))
                                    {
                                        hashProjectBack.Add(isPoint, p3_1);
                                    }
                                }
                            }
                            else
                            {
                                Segment2D.IntersectionAndT(new Segment2D(line.P0 + new Vector2D(line.P1, line.P0), line.P1 + new Vector2D(line.P0, line.P1)), seg, out isPoint);
                                if (isPoint != null)
                                {
                                    sliceWidth *= 1.1;
                                    for (int z_ = 0; z_ < pointNumPerSlice; z_++)
                                    {
                                        double _x = Math.Cos(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (z_)) * sliceWidth / 2;
                                        double _y = Math.Sin(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (z_)) * sliceHeight;
                                        Point2D fp = new Point2D(_x, _y);
                                        framePoints[z_] = section.PointAt(fp);
                                    }
                                    framePointsIn2D = new Point2D[framePoints.Count];
                                    for (int z_ = 0; z_ < framePoints.Count; z_++)
                                    {
                                        framePointsIn2D[z_] = plane.Project(framePoints[z_]);
                                    }
                                    sliceWidened = true;
                                    break;
                                }
                            }
                        }
                        if (!sliceWidened)
                        {
                            // 当控制线上任意一点没有与原弧线相交时候 扩展 x 轴控制区域，因为扩展了x轴是好的，但是扩展y轴则会导致交错
                            for (int j = 0; j < OldProjOfBounds[cutIndex + 1].Count; j++)
                            {
                                // seg right beside the arc
                                Segment2D seg = new Segment2D(OldProjOfBounds[cutIndex + 1][j], OldProjOfBounds[cutIndex + 1][(j + 1) % OldProjOfBounds[cutIndex + 1].Count]);
                                Point2D isPoint = null;
                                Segment2D.IntersectionAndT(line, seg, out isPoint);
                                // find intersectPoint, t
                                if (isPoint != null)
                                {
                                    if (!(intersectionPointsIn2D.ContainsKey(isPoint.DistanceTo(framePointsIn2D[0]))))
                                    {
                                        intersectionPointsIn2D.Add(isPoint.DistanceTo(framePointsIn2D[0]), isPoint);
                                        // calc 3d points
                                        double t_store = (isPoint.DistanceTo(OldProjOfBounds[cutIndex + 1][j])) / (OldProjOfBounds[cutIndex + 1][j].DistanceTo(OldProjOfBounds[cutIndex + 1][(j + 1) % OldProjOfBounds[cutIndex + 1].Count]));
                                        Point3D p3_1 = list[start + 1].cmesh.Vertices[bounds[start + 1][j]] + t_store * (list[start + 1].cmesh.Vertices[bounds[start + 1][(j + 1) % OldProjOfBounds[cutIndex + 1].Count]] - list[start + 1].cmesh.Vertices[bounds[start + 1][j]]);
                                        if (!(hashProjectBack.ContainsKey(isPoint)))
                                        {
                                            hashProjectBack.Add(isPoint, p3_1);
                                        }
                                    }
                                }
                                else
                                {
                                    Segment2D.IntersectionAndT(new Segment2D(line.P0 + new Vector2D(line.P1, line.P0), line.P1 + new Vector2D(line.P0, line.P1)), seg, out isPoint);
                                    if (isPoint != null)
                                    {
                                        // a_2d toooo big
                                        /////////////////////////// 当控制线上任意一点没有与原弧线相交时候 扩展 x 轴控制区域，因为扩展了x轴是好的，但是扩展y轴则会导致交错         
                                        sliceWidth *= 1.1;
                                        for (int z_ = 0; z_ < pointNumPerSlice; z_++)
                                        {
                                            double _x = Math.Cos(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (z_)) * sliceWidth / 2;
                                            double _y = Math.Sin(Math.PI - (Math.PI / (pointNumPerSlice - 1)) * (z_)) * sliceHeight;
                                            Point2D fp = new Point2D(_x, _y);
                                            framePoints[z_] = section.PointAt(fp);
                                        }
                                        framePointsIn2D = new Point2D[framePoints.Count];
                                        for (int z_ = 0; z_ < framePoints.Count; z_++)
                                        {
                                            framePointsIn2D[z_] = plane.Project(framePoints[z_]);
                                        }
                                        sliceWidened = true;
                                        break;
                                    }
                                }
                            }
                            if (!sliceWidened)
                            {
                                break;
                            }
                        }
                    }
                    List<double> dl = intersectionPointsIn2D.Keys.ToList();
                    dl.Sort();
                    // Reshaping, crossing-state tracking and stepping below follow GenerateGingiva
                    // step for step, with start and cutIndex standing for the tooth and its
                    // projection.
                    if (dl.Count >= 2)
                    {
                        // lastSliceCrossing == -1 begin of smallest unit
                        // lastSliceCrossing == 0 in smallest unit
                        // lastSliceCrossing == 1 end of smallest unit & begin the other smallest unit
                        if (lastSliceCrossing == -1)
                        {
                            lastSliceCrossing = 1;
                        }
                        if (lastSliceCrossing == 0)
                        {
                            if (crossingChangePending)
                            {
                                crossingChangePending = false;
                                lastSliceCrossing = 1;
                            }
                            else
                            {
                                crossingChangePending = true;
                            }
                            continue;
                        }
                        
                        Point3D spoint3D = hashProjectBack[intersectionPointsIn2D[dl[0]]];
                        Point3D ldpoint3D = hashProjectBack[intersectionPointsIn2D[dl[dl.Count - 1]]];
                        Vector3D pv = new Vector3D(section.Origin, spoint3D);
                        pv.Normalize();
                        double px = Vector3D.AngleBetween(section.AxisX * -1, pv);
                        pv = new Vector3D(section.Origin, ldpoint3D);
                        pv.Normalize();
                        double py = Vector3D.AngleBetween(section.AxisX, pv);
                        double p2y = section.Origin.DistanceTo(spoint3D);
                        double p2x = section.Origin.DistanceTo(ldpoint3D);
                        int flatPositionIndex = (pointNumPerSlice - innerPointNum) / 2; // value can change to flat insert position
                        sliceWidth /= 2;                    // like dic_ratio
                        for (int j = 0; j < flatPositionIndex; j++)
                        {
                            double _x = Math.Cos(Math.PI - (px) / (flatPositionIndex - 1) * (j)) * (sliceWidth * (1 - ((1.0) * j) / (flatPositionIndex - 1)) + p2y * ((1.0 * j) / (flatPositionIndex - 1)));
                            double _y = Math.Sin(Math.PI - (px) / (flatPositionIndex - 1) * (j)) * (sliceHeight * (1 - ((1.0) * j) / (flatPositionIndex - 1)) + p2y * ((1.0 * j) / (flatPositionIndex - 1)));
                            framePoints[j] = section.PointAt(new Point2D(_x, _y));
                            // As in GenerateGingiva, the cut positions 9 and 20 get cutPoint and
                            // the other curved points outerPoint. Smoothing below moves points by
                            // these states.
                            states[j] = (j == flatPositionIndex - 1) ? State.cutPoint : State.outerPoint;
                        }
                        for (int j = pointNumPerSlice - 1 - flatPositionIndex; j < pointNumPerSlice; j++)
                        {
                            double _x = Math.Cos(py / (flatPositionIndex - 1) * (pointNumPerSlice - 1 - j)) * (sliceWidth * (1 - ((1.0) * (pointNumPerSlice - 1 - j)) / (flatPositionIndex - 1)) + p2x * ((1.0 * (pointNumPerSlice - 1 - j)) / (flatPositionIndex - 1)));
                            double _y = Math.Sin(py / (flatPositionIndex - 1) * (pointNumPerSlice - 1 - j)) * (sliceHeight * (1 - ((1.0) * (pointNumPerSlice - 1 - j)) / (flatPositionIndex - 1)) + p2x * ((1.0 * (pointNumPerSlice - 1 - j)) / (flatPositionIndex - 1)));
                            framePoints[j] = section.PointAt(new Point2D(_x, _y));
                            states[j] = (j == pointNumPerSlice - 1 - flatPositionIndex) ? State.cutPoint : State.outerPoint;
                        }
                        for (int j = flatPositionIndex; j < pointNumPerSlice - 1 - flatPositionIndex; j++)
                        {
                            framePoints[j] = framePoints[flatPositionIndex - 1] + (framePoints[pointNumPerSlice - 1 - flatPositionIndex] - framePoints[flatPositionIndex - 1]) / (pointNumPerSlice - flatPositionIndex * 2 - 1) * (j - flatPositionIndex);
                            states[j] = State.innerPoint;
                        }
                    }
                    else // just one smallest unit
                    {
                        if (lastSliceCrossing == -1)
                        {
                            lastSliceCrossing = 0;
                        }
                        if (lastSliceCrossing == 1)
                        {
                            if (crossingChangePending)
                            {
                                crossingChangePending = false;
                                lastSliceCrossing = 0;
                            }
                            else
                            {
                                crossingChangePending = true;
                            }
                            continue;
                        }
                    }
                    newGingivaArcPoints.Add(framePoints);
                    newGingivaArcPointsState.Add(states);
                    if (k == interpolationPoints.Count - 1)
                    {
                        newBreakPoints.Add(newGingivaArcPoints.Count);
                        break;
                    }
                    if (crossingChangePending)
                    {
                        k++;
                    }
                    else
                    {
                        k += (int)(anglePerStep / anglePerDetectStep);
                    }
                }
                // End of this gap's run, as an index into newGingivaArcPoints.
                if (newBreakPoints[newBreakPoints.Count - 1] != newGingivaArcPoints.Count)
                {
                    newBreakPoints.Add(newGingivaArcPoints.Count);
                }
                start++;
            }

            // 切线拉长
            if (changeIndex < list.Count - 3)
            {
                // When an untouched run follows the window, its head section, now at si after the
                // removal, is appended as the rebuilt run's last section and counted in that run.
                // The following run starts with the same object, so both meshes use the same
                // points.
                newGingivaArcPoints.Add(gingivaArcPoints[si]);
                newGingivaArcPointsState.Add(gingivaArcPointsState[si]);
                newBreakPoints[newBreakPoints.Count - 1]++;
            }
            // End caps are flattened only when the window reaches an end of the arch; a
            // changeIndex of 0 or 1 includes the first gap.
            if (changeIndex <= 1)
            {
                List<Point3D> firstPoints = newGingivaArcPoints[0];
                Vector3D firstVector = new Vector3D(plane.PointAt(plane.Project(centerArray[1])), plane.PointAt(plane.Project(centerArray[0])));
                firstVector.Normalize();
                Plane firstPlane = new Plane(firstPoints[0], firstVector);
                double firstDistance = double.MinValue;
                for (int i = 0; i < firstPoints.Count; i++)
                {
                    if (firstPoints[i].DistanceTo(firstPlane) > firstDistance)
                    {
                        firstDistance = firstPoints[i].DistanceTo(firstPlane);
                    }
                }
                firstPlane.Translate(firstPlane.AxisZ * firstDistance);
                for (int i = 0; i < firstPoints.Count; i++)
                {
                    firstPoints[i] = firstPlane.PointAt(firstPlane.Project(firstPoints[i]));
                }

            }
            // A changeIndex of at least list.Count - 3 includes the last gap.
            if (changeIndex >= list.Count - 3)
            {
                List<Point3D> lastPoints = newGingivaArcPoints[newGingivaArcPoints.Count - 1];
                Vector3D lastVector = new Vector3D(plane.PointAt(plane.Project(centerArray[centerArray.Length - 2])), plane.PointAt(plane.Project(centerArray[centerArray.Length - 1])));
                lastVector.Normalize();
                Plane lastPlane = new Plane(lastPoints[0], lastVector);
                double lastDistance = double.MinValue;
                for (int i = 0; i < lastPoints.Count; i++)
                {
                    if (lastPoints[i].DistanceTo(lastPlane) > lastDistance)
                    {
                        lastDistance = lastPoints[i].DistanceTo(lastPlane);
                    }
                }
                lastPlane.Translate(lastPlane.AxisZ * lastDistance);
                for (int i = 0; i < lastPoints.Count; i++)
                {
                    lastPoints[i] = lastPlane.PointAt(lastPlane.Project(lastPoints[i]));
                }
            }
            //restrict in curve             RE
            for (int i = 0; i < newGingivaArcPoints.Count; i++)
            {
                // New end columns are snapped onto the curves fitted by GenerateGingiva rather
                // than onto refitted ones, so rebuilt and untouched runs share the same two end
                // lines.
                buccalCurve.ClosestPointTo(newGingivaArcPoints[i][0], out double a);
                lingualCurve.ClosestPointTo(newGingivaArcPoints[i][pointNumPerSlice - 1], out double b);
                newGingivaArcPoints[i][0] = buccalCurve.PointAt(a);
                newGingivaArcPoints[i][pointNumPerSlice - 1] = lingualCurve.PointAt(b);
            }
            //end
            int curtime = -1;
            while (true)
            {
                if ((++curtime) == detectLimit)
                {
                    break;
                }
                //skip start and end
                for (int y = 0; y < pointNumPerSlice; y++)
                {
                    //start and end don't change
                    for (int x = 1; x < newGingivaArcPoints.Count - 2; x++)
                    {
                        // Interior sections from index 1 to Count - 3 are smoothed with the same
                        // rates as in GenerateGingiva; the first section and the last two stay
                        // fixed. Where those are shared with an untouched run, their points stay
                        // identical to that run's.
                        double rate = 0.0;
                        int forward = x + 1;
                        int backward = x - 1;
                        switch (newGingivaArcPointsState[x][y])
                        {
                            case State.outerPoint:
                                rate = 0.8;
                                break;
                            case State.undefined:
                                rate = 0.8;
                                break;
                            case State.cutPoint:
                                break;
                            case State.innerPoint:
                                break;
                            default:
                                break;
                        }
                        Point3D middle = (newGingivaArcPoints[forward][y] + newGingivaArcPoints[backward][y]) / 2;
                        newGingivaArcPoints[x][y] = (1 - rate) * newGingivaArcPoints[x][y] + rate * middle;
                    }
                }
            }
            // Meshes are built per new run exactly as in GenerateGingiva, but directly as
            // GingivaPart objects.
            Dictionary<Point3D, int> dicFinal = new Dictionary<Point3D, int>();
            newMesh = new List<GingivaPart>();
            for (int k = 0; k < newBreakPoints.Count - 1; k++)
            {
                int ii = newBreakPoints[k];
                dicFinal.Clear();
                //add points
                for (int i = ii; i < newBreakPoints[k + 1]; i++)
                {
                    for (int j = 0; j < newGingivaArcPoints[i].Count; j++)
                    {
                        if (!(dicFinal.ContainsKey(newGingivaArcPoints[i][j])))
                        {
                            dicFinal.Add(newGingivaArcPoints[i][j], dicFinal.Count);
                        }
                    }
                }
                Point3D[] final_p = new Point3D[dicFinal.Count];
                foreach (var item in dicFinal.Keys)
                {
                    final_p[dicFinal[item]] = new Point3D(item.X, item.Y, item.Z);
                }
                //add faces
                List<SmoothTriangle> f = new List<SmoothTriangle>();
                for (int i = ii; i < newBreakPoints[k + 1] - 1; i++)
                {
                    for (int j = 0; j < pointNumPerSlice - 1; j++)
                    {
                        f.Add(new SmoothTriangle(dicFinal[newGingivaArcPoints[i][j]], dicFinal[newGingivaArcPoints[i][j + 1]], dicFinal[newGingivaArcPoints[i + 1][j + 1]]));
                        f.Add(new SmoothTriangle(dicFinal[newGingivaArcPoints[i][j]], dicFinal[newGingivaArcPoints[i + 1][j + 1]], dicFinal[newGingivaArcPoints[i + 1][j]]));
                    }
                    f.Add(new SmoothTriangle(dicFinal[newGingivaArcPoints[i][0]], dicFinal[newGingivaArcPoints[i + 1][0]], dicFinal[newGingivaArcPoints[i + 1][newGingivaArcPoints[i + 1].Count - 1]]));
                    f.Add(new SmoothTriangle(dicFinal[newGingivaArcPoints[i][0]], dicFinal[newGingivaArcPoints[i + 1][newGingivaArcPoints[i + 1].Count - 1]], dicFinal[newGingivaArcPoints[i][newGingivaArcPoints[i].Count - 1]]));
                }
                // As in GenerateGingiva, only the arch's ends are capped: slice 0 of the rebuilt
                // run when the window includes the first gap, and its last slice when it includes
                // the last gap. Elsewhere those slices join untouched pieces.
                if (k == 0 && changeIndex <= 1)
                {
                    for (int i = 0; i < pointNumPerSlice / 2 - 1; i++)
                    {
                        f.Add(new SmoothTriangle(dicFinal[newGingivaArcPoints[k][i]], dicFinal[newGingivaArcPoints[k][pointNumPerSlice - 1 - i]], dicFinal[newGingivaArcPoints[k][pointNumPerSlice - 2 - i]]));
                        f.Add(new SmoothTriangle(dicFinal[newGingivaArcPoints[k][i]], dicFinal[newGingivaArcPoints[k][pointNumPerSlice - 2 - i]], dicFinal[newGingivaArcPoints[k][i + 1]]));
                    }
                }
                if (k == newBreakPoints.Count - 2 && changeIndex >= list.Count - 3)
                {
                    for (int i = 0; i < pointNumPerSlice / 2 - 1; i++)
                    {
                        f.Add(new SmoothTriangle(dicFinal[newGingivaArcPoints[newBreakPoints[newBreakPoints.Count - 1] - 1][i]], dicFinal[newGingivaArcPoints[newBreakPoints[newBreakPoints.Count - 1] - 1][pointNumPerSlice - 2 - i]], dicFinal[newGingivaArcPoints[newBreakPoints[newBreakPoints.Count - 1] - 1][pointNumPerSlice - 1 - i]]));
                        f.Add(new SmoothTriangle(dicFinal[newGingivaArcPoints[newBreakPoints[newBreakPoints.Count - 1] - 1][i]], dicFinal[newGingivaArcPoints[newBreakPoints[newBreakPoints.Count - 1] - 1][i + 1]], dicFinal[newGingivaArcPoints[newBreakPoints[newBreakPoints.Count - 1] - 1][pointNumPerSlice - 2 - i]]));
                    }
                }
                GingivaPart meshK = new GingivaPart(final_p, f.ToArray());
                meshK.UpdateNormals(); ;
                newMesh.Add(meshK);   // decrease the time for this step
            }

            // 3.插入
            gingivaArcPoints.InsertRange(si, newGingivaArcPoints);
            // The new sections, including firstPoint and any appended head section, go in at si.
            // This restores the pattern where each run starts with the object that ended the
            // previous one.
            gingivaArcPointsState.InsertRange(si, newGingivaArcPointsState);
            // Break points from the window's first gap onward are overwritten with the new run
            // starts shifted by si. For example, newBreakPoints 0, 14, 26 with si = 12 give 12,
            // 26, 38.
            for (int i = 0; i < newBreakPoints.Count - 1; i++)
            {
                breakPoints[i + (changeIndex > 0 ? (changeIndex - 1) : changeIndex)] = newBreakPoints[i] + si;
            }
            // Shifts the end of the rebuilt run and every later break point by the net change in
            // slice count. For example, 40 new slices replacing 36 old ones adds 4.
            for (int i = (changeIndex > 0 ? (changeIndex - 1) : changeIndex) + newBreakPoints.Count - 1; i < breakPoints.Count; i++)
            {
                breakPoints[i] = breakPoints[i] + newGingivaArcPoints.Count - numOfSlieces;
            }

            // Gap indices of the rebuilt runs, in the order their meshes were built; newMesh[i] is
            // numbered changedIndex[i].
            List<int> changedIndex = new List<int>();
            if (changeIndex > 0)
            {
                changedIndex.Add(changeIndex - 1);
            }
            // Gaps run from 0 to list.Count - 2, so moving the last tooth rebuilds only gap
            // changeIndex - 1 and moving the one before it no gap changeIndex + 1.
            if (changeIndex < list.Count - 1)
            {
                changedIndex.Add(changeIndex);
            }
            if (changeIndex < list.Count - 2)
            {
                changedIndex.Add(changeIndex + 1);
            }
            for (int i = 0; i < newMesh.Count; i++)
            {
                newMesh[i].Num = changedIndex[i];
                newMesh[i].IsUpper = isUpperWorker;
            }

            return changedIndex;
            /*------end update------*/
        }
    }

}
