/*
 * Builds a towing-hook attachment for a tooth: a tube mesh swept along a short path on the tooth's
 * facial side, wrapped in a block reference. GenerationTowingHookBlockReference chooses one of two
 * FitTraditonalTowingHook overloads, depending on whether the tooth block has a
 * BeautifySurfaceToothCopy. It then registers the resulting mesh as a named block in the viewport
 * and returns a reference to it. Both fitting overloads take start candidates from a cross-section
 * through the tooth and end candidates from the mesh boundary, then search for a pair about 3
 * units apart whose direction lies near 45 degrees to two derived axes. When no pair fits, they
 * refine the start candidates with midpoints, and they fall back once to a second way of picking
 * section points. FormTowingHook then samples the chosen segment, projects it onto the tooth,
 * removes an outlying run of points and sweeps a circle along the result. Fitting failures are
 * shown in a message box and become a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using devDept.Eyeshot.Translators;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

using cyleLio.Core.Model;
using cymeTo.MethodAlgorithm;
using cymeTo.UndoRedoManager;
using cymeTo.SkullMeasurements;
using cymeTo.MeshAlgorithm;
using cymeTo.DynamicGingiva;
using System.Windows;
using cymeTo.ClinicalDiagnosis;
using ComputableMesh = cymeTo.MeshAlgorithm.ComputableMesh;

namespace cyleLio.Model.Attachments.Traditional.Linear
{
    /// <summary>
    /// Block reference for one towing-hook mesh, attached to a tooth as a linear attachment.
    /// </summary>
    public class TowingHookBlockReference : LinearAttachmentBlockRef
    {
        public TowingHookType HookType { get; private set; }
        /// <summary>
        /// Passes the hook mesh, its transformation and its block name straight to the base
        /// reference.
        /// </summary>
        public TowingHookBlockReference(devDept.Eyeshot.Entities.Entity entityRef, Transformation t, String blockName)
            : base(entityRef, t, blockName)
        {
        }

        /// <summary>
        /// 生成牵引钩块参照
        /// </summary>
        /// <param name="specifiedPoint">特殊点</param>
        /// <param name="isRightTowingHook">是否为右侧牵引钩</param>
        public static TowingHookBlockReference GenerationTowingHookBlockReference(ToothBlockReference tbr, Point3D specifiedPoint, bool isRightTowingHook,
            String blockName, Transformation trans, ViewportLayout viewportLayout, double tol = 0.001, Point3D start = null, Point3D end = null)
        {
            // Tooth frame built from the tooth block's position and its buccal, distal and
            // extrusion vectors. The fitting code uses its origin and its three axes to place the
            // section plane, the projection plane and the hook directions.
            Axis teethAxis = new Axis(tbr.Position, tbr.BuccalVectorAxisX, tbr.DistalVectorAxisY, tbr.ExtrusionVectorAxisZ);

            // Stays null when fitting fails, because both overloads catch their errors and return
            // null.
            Mesh towingHook = null;
            // 生成牵引钩
            if (tbr.BeautifySurfaceToothCopy != null)
            {
                // The surface overload always uses DELTA_TOL_3 rather than tol, and it takes no
                // start or end points, so those arguments only matter on the branch below.
                towingHook = FitTraditonalTowingHook(tbr.BeautifySurfaceToothCopy, tbr.EntityRefed as Mesh, teethAxis, specifiedPoint, isRightTowingHook, DELTA_TOL_3);
            }
            else
            {
                // The mesh overload gets the caller's tolerance and the optional fixed start and
                // end points. The cast yields null if the referenced entity is not a Mesh.
                towingHook = FitTraditonalTowingHook(tbr.EntityRefed as Mesh, teethAxis, specifiedPoint, isRightTowingHook, tol, null, true, start, end);
            }

            // On a failed fit, nothing is added to the viewport's blocks and the caller gets null.
            if (towingHook == null)
            {
                return null;
            }

            // The block holds only the hook mesh. Its name is the caller's blockName, which the
            // returned reference points at.
            var towingHookBlock = new Block();
            towingHookBlock.Entities.Add(towingHook);

            // The block must be in the viewport's block table under this name before the reference
            // below can resolve it.
            viewportLayout.Blocks.Add(blockName, towingHookBlock);

            // 颜色
            towingHook.ColorMethod = colorMethodType.byParent;

            TowingHookBlockReference towingHookBlockRef = new TowingHookBlockReference(towingHook, trans, blockName)
            {
                ColorMethod = colorMethodType.byLayer
            };

            return towingHookBlockRef;
        }

        /// <summary>
        /// Convenience overload that anchors the hook at the tooth's facial axis point and fixes
        /// the tolerance at DELTA_TOL_3.
        /// </summary>
        public static TowingHookBlockReference GenerationTowingHookBlockReference(ToothBlockReference tbr,
            bool isRightTowingHook, String blockName, Transformation trans, ViewportLayout viewportLayout, Point3D start = null, Point3D end = null)
        {
            return GenerationTowingHookBlockReference(tbr, tbr.FacialAxisPoint, isRightTowingHook, blockName, trans, viewportLayout, DELTA_TOL_3, start, end);
        }

        /// <summary>
        /// A tooth can take this hook only if its type shares a flag with TargetToothTypes and it
        /// does not already carry a linear attachment.
        /// </summary>
        public override bool IsAttachableChecker(ToothBlockReference tbr)
        {
            // Bitwise test on tooth-type flags: a zero result means the tooth's type is not among
            // the targeted ones.
            if ((TargetToothTypes & tbr.Type) == 0)
                return false;

            // 安装设置表检查
            if (tbr.AttachmentSet == null) return true;

            // An empty attachment set counts as attachable. If the set holds more than one
            // LinearAttachmentBlockRef, SingleOrDefault throws instead of returning false.
            if (tbr.AttachmentSet.Count > 0)
            {
                if (tbr.AttachmentSet.SingleOrDefault(item => item is LinearAttachmentBlockRef) != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 拟合创建牵引钩
        /// </summary>
        public static Mesh FitTraditonalTowingHook(Mesh teethMesh, Axis teethAxis, Point3D faPoint, bool isRightTowingHook, double tol = 0.001, ViewportLayout eyeshot = null, bool first = true, Point3D start = null, Point3D end = null)
        {
            // Every error below, including ones raised on purpose, ends in the catch at the
            // bottom, which shows a message box and returns null.
            try
            {
                // Without a facial axis point there is no outward direction, so the fit stops with
                // a localized message.
                if (faPoint == null)
                {
                    throw new System.Exception(cyleLio.Properties.Rs.GetStringValue("string_137"));
                }

                // Cross-section plane through the tooth origin with AxisY as its normal.
                // Start-point candidates are taken on or near it.
                Plane sectionPlane = new Plane(teethAxis.Origin, teethAxis.AxisY);
                ComputableMesh mesh = new ComputableMesh(teethMesh);
                // teethMesh must be a ToothBase here: for any other mesh the cast gives null, this
                // access throws, and the catch returns null. Stored bound points, when present,
                // are handed to the computable mesh before its boundary is read.
                if ((teethMesh as ToothBase).BoundPoints != null)
                {
                    mesh.SetProBounds((teethMesh as ToothBase).BoundPoints);
                }
                // Boundary vertices become the end-point candidates for the hook path.
                List<Point3D> boundaryPoints = mesh.GetBoundaryPoints();
                List<Point3D> sectionPoints = new List<Point3D>();
                // Acts as a visited set of vertex indices for the flood fill below. Boundary
                // vertices are seeded first so the fill cannot cross them.
                Dictionary<int, int> dicV = new Dictionary<int, int>();

                // BooleanMesh 运算生成的牙模计算边界值有问题，故这里做后处理
                foreach (var boundPoint in mesh.CalculateMeshBound.ToList())
                {
                    if (dicV.ContainsKey(boundPoint))
                    {
                        continue;
                    }
                    else
                    {
                        dicV.Add(boundPoint, 0);
                    }
                }

                // Finds the vertex with the largest signed distance from the plane normal to
                // AxisZ, that is, the vertex farthest along AxisZ. The flood fill starts from it.
                int targetID = -1;
                double tempMax = double.MinValue;
                Plane normalYPlane = new Plane(teethAxis.Origin, teethAxis.AxisZ);
                for (int i = 0; i < teethMesh.Vertices.Length; i++)
                {
                    double distance = normalYPlane.DistanceTo(teethMesh.Vertices[i]);
                    if (distance > tempMax)
                    {
                        tempMax = distance;
                        targetID = i;
                    }
                }

                // 牙尖在中间偏靠牙冠
                dicV.Add(targetID, 0);

                // 从找到的牙尖点集合扩散
                List<int> curPoint = new List<int>() { targetID };
                // Breadth-first fill over vertex adjacency: each pass adds unvisited neighbours of
                // the current frontier, and it stops when a pass adds none. dicV then holds the
                // boundary plus every vertex reachable from the start vertex without passing
                // through the boundary.
                while (curPoint.Count > 0)
                {
                    List<int> innerPoints = new List<int>();
                    for (int i = 0; i < curPoint.Count; i++)
                    {
                        List<int> points = mesh.point2Points[curPoint[i]];
                        for (int j = 0; j < points.Count; j++)
                        {
                            if (!dicV.ContainsKey(points[j]))
                            {
                                dicV.Add(points[j], 0);
                                innerPoints.Add(points[j]);
                            }
                        }
                    }

                    curPoint = innerPoints;
                }

                #region 横截平面范围筛选
                // On the first attempt, section points are vertices in dicV whose distance to the
                // section plane is below half the mean edge length. The retry uses triangles that
                // straddle the plane instead.
                if (first)
                {
                    double averageEdge = 0;
                    foreach (var item in mesh.Triangles)
                    {
                        averageEdge += mesh.Vertices[item.V1].DistanceTo(mesh.Vertices[item.V2])
                            + mesh.Vertices[item.V2].DistanceTo(mesh.Vertices[item.V3])
                            + mesh.Vertices[item.V3].DistanceTo(mesh.Vertices[item.V1]);
                    }
                    // Mean edge length: the sum of all triangle perimeters divided by three edges
                    // per triangle. For example, two triangles with perimeters 3 and 3 give 6 / 2
                    // / 3 = 1, and halving gives a threshold of 0.5.
                    averageEdge = averageEdge / mesh.Triangles.Length / 3;

                    averageEdge /= 2;
                    for (int i = 0; i < mesh.Vertices.Length; i++)
                    {
                        if (dicV.ContainsKey(i) && Math.Abs(mesh.Vertices[i].DistanceTo(sectionPlane)) < averageEdge)
                        {
                            sectionPoints.Add(mesh.Vertices[i]);
                        }
                    }
                }
                else
                {
                    // Keyed by point so that a vertex shared by several straddling triangles is
                    // listed once.
                    Dictionary<Point3D, int> dicSectionPointsT = new Dictionary<Point3D, int>();
                    foreach (var item in mesh.Triangles)
                    {
                        double dV1 = sectionPlane.DistanceTo(mesh.Vertices[item.V1]);
                        double dV2 = sectionPlane.DistanceTo(mesh.Vertices[item.V2]);
                        double dV3 = sectionPlane.DistanceTo(mesh.Vertices[item.V3]);

                        // 横截平面在三角面片内部
                        if (dV1 * dV2 <= 0 || dV1 * dV3 <= 0 || dV2 * dV3 <= 0)
                        {
                            // A straddling triangle is abandoned at the first of V1 or V2 that is
                            // neither collected already nor in dicV, so its later vertices are not
                            // added from it. V3 is only skipped.
                            if (!dicSectionPointsT.ContainsKey(mesh.Vertices[item.V1]))
                            {
                                if (!dicV.ContainsKey(item.V1))
                                {
                                    continue;
                                }
                                else
                                {
                                    dicSectionPointsT.Add(mesh.Vertices[item.V1], 0);
                                }
                            }
                                
                            if (!dicSectionPointsT.ContainsKey(mesh.Vertices[item.V2]))
                            {
                                if (!dicV.ContainsKey(item.V2))
                                {
                                    continue;
                                }
                                else
                                {
                                    dicSectionPointsT.Add(mesh.Vertices[item.V2], 0);
                                }
                            }

                            if (!dicSectionPointsT.ContainsKey(mesh.Vertices[item.V3]))
                            {
                                if (dicV.ContainsKey(item.V3))
                                {
                                    dicSectionPointsT.Add(mesh.Vertices[item.V3], 0);
                                }
                            }
                        }
                    }

                    sectionPoints = dicSectionPointsT.Keys.ToList();
                }
                #endregion

                // dirFA points from the tooth origin toward the facial axis point. It selects the
                // facial half of the tooth and is also the direction along which FormTowingHook
                // projects the path.
                Vector3D dirFA = new Vector3D(teethAxis.Origin, faPoint);
                dirFA.Normalize();
                Vector3D normalY = teethAxis.AxisZ;
                normalY.Normalize();
                // normalX is taken across AxisZ and dirFA before normalY is negated. Flipping
                // normalX for a right hook mirrors the accepted direction to the other side.
                Vector3D normalX = Vector3D.Cross(normalY, dirFA);
                normalX.Normalize();
                normalY *= -1;
                if (isRightTowingHook)
                {
                    normalX *= -1;
                }
                // Unweighted average of all vertices. It splits points into a facial side and a
                // non-facial side along dirFA.
                Point3D center = new Point3D(0, 0, 0);
                foreach (var pt in mesh.Vertices)
                {
                    center += pt;
                }
                center /= mesh.Vertices.Length;

                List<Point3D> limitSection = new List<Point3D>();
                List<Point3D> optimalSectionPoints = new List<Point3D>();
                foreach (var item in boundaryPoints)
                {
                    // Only points strictly on the facial side of the center, with a positive dot
                    // product, remain candidates.
                    if (Vector3D.Dot(new Vector3D(center, item), dirFA) <= 0)
                    {
                        continue;
                    }
                    limitSection.Add(item);
                }
                foreach (var item in sectionPoints)
                {
                    if (Vector3D.Dot(new Vector3D(center, item), dirFA) <= 0)
                    {
                        continue;
                    }
                    optimalSectionPoints.Add(item);
                }

                Point3D startPoint = new Point3D();
                Point3D arrivePoint = new Point3D();
                Point3D startPointProject = new Point3D(); ;
                Point3D arrivePointProject = new Point3D();
                Vector3D startArriveDir = new Vector3D();
                bool find = false;

                // The pair distance test hard-codes 3 and uses targetD only to scale the
                // tolerance. maxTargetD is the allowed deviation in degrees from 45.
                double targetD = 3;
                double maxTargetD = 10;
                // Plane normal to AxisX. Both candidates are projected onto it before their
                // direction is measured, so the component along AxisX is ignored.
                Plane plane = new Plane(teethAxis.Origin, teethAxis.AxisX);
                int calcCount = 0;
                // When the caller supplies both start and end, the search is skipped and they are
                // used as the hook path directly. If either is null, the search runs.
                if (start != null && end != null)
                {
                    startPoint = start;
                    arrivePoint = end;
                }
                else
                {
                    while (true)
                    {
                        foreach (var item in optimalSectionPoints)
                        {
                            foreach (var item2 in limitSection)
                            {
                                arrivePointProject = ProjectToPlane(item2, plane);
                                // A pair qualifies first by length: its distance must be within
                                // DELTA_TOL_1 * 3 of 3. Start and arrive points are overwritten
                                // here, but they are only used after the angle test below sets
                                // find.
                                if (Math.Abs(item.DistanceTo(item2) - 3) < DELTA_TOL_1 * targetD)
                                {
                                    startPoint = item;
                                    arrivePoint = item2;
                                    startPointProject = ProjectToPlane(item, plane);
                                    startArriveDir = new Vector3D(startPointProject, arrivePointProject);
                                    startArriveDir.Normalize();
                                    // asin of the dot product with a unit axis gives the angle in
                                    // degrees between the direction and the plane normal to that
                                    // axis. For example, a direction of (normalX + normalY) / √2
                                    // gives dot 0.7071, asin 45°, and a deviation of 0, so it is
                                    // accepted. Both deviations must be under 10 degrees.
                                    double dotDirData = Math.Abs(Math.Asin(Vector3D.Dot(startArriveDir, normalX)) * (180 / Math.PI) - 45);
                                    double dotDirData1 = Math.Abs(Math.Asin(Vector3D.Dot(startArriveDir, normalY)) * (180 / Math.PI) - 45);
                                    if ((dotDirData < 1 * maxTargetD) && (dotDirData1 < 1 * maxTargetD))
                                    {
                                        find = true;
                                        break;
                                    }
                                }
                            }
                            if (find)
                            {
                                break;
                            }
                        }
                        if (find)
                        {
                            break;
                        }
                        else
                        {
                            // With no qualifying pair, a midpoint is inserted between each pair of
                            // consecutive section points in list order, so n points become 2n − 1.
                            // With no section points left at all, the index below is −1 and
                            // throws, which ends in the catch.
                            List<Point3D> newSectionPoints = new List<Point3D>();
                            for (int i = 0; i < optimalSectionPoints.Count - 1; i++)
                            {
                                newSectionPoints.Add(optimalSectionPoints[i]);
                                newSectionPoints.Add((optimalSectionPoints[i] + optimalSectionPoints[i + 1]) / 2);
                            }
                            newSectionPoints.Add(optimalSectionPoints[optimalSectionPoints.Count - 1]);
                            optimalSectionPoints = newSectionPoints;
                            // The search runs twelve times in all. After the twelfth failing pass,
                            // the candidate count has grown to about 2048 times its starting size,
                            // which makes each pass slower. For example, 5 points become 8193.
                            if (calcCount <= 10)
                            {
                                calcCount++;
                                continue;
                            }
                            else
                            {
                                // One retry uses the triangle-straddling section rule. If that
                                // retry also fails, a localized exception is raised, caught, and
                                // turned into null.
                                if (first)
                                {
                                    return FitTraditonalTowingHook(teethMesh, teethAxis, faPoint, isRightTowingHook, tol, eyeshot, false, null, null);
                                }
                                else
                                {
                                    throw new System.Exception(cyleLio.Properties.Rs.GetStringValue("string_138"));
                                }
                            }

                        }
                    }
                }
                // The straight start-to-arrive segment is handed on to be sampled, projected along
                // dirFA onto facial triangles, and swept into a tube.
                return FormTowingHook(new Line(startPoint, arrivePoint), dirFA, mesh, center, tol);
            }
            catch (Exception e)
            {
                // Any failure, including an unfound path, is shown to the user and yields null,
                // for which the block builder adds no block and returns null.
                MessageBox.Show(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same search as the mesh overload, except that section points are not limited to the
        /// flood-filled region and fixed start or end points cannot be supplied. The mesh is not
        /// required to be a ToothBase.
        /// </summary>
        public static Mesh FitTraditonalTowingHook(Surface toothSurf, Mesh teethMesh, Axis teethAxis, Point3D faPoint, bool isRightTowingHook, double tol = 0.001, ViewportLayout eyeshot = null, bool first = true)
        {
            try
            {
                if (faPoint == null)
                {
                    throw new System.Exception(cyleLio.Properties.Rs.GetStringValue("string_137"));
                }

                // Cross-section plane normal to AxisY through the tooth origin, as in the other
                // overload.
                Plane sectionPlane = new Plane(teethAxis.Origin, teethAxis.AxisY);
                ComputableMesh mesh = new ComputableMesh(teethMesh);
                List<Point3D> boundaryPoints = mesh.GetBoundaryPoints();
                List<Point3D> sectionPoints = new List<Point3D>();

                // 寻找相交的三角面片
                if (first)
                {
                    double averageEdge = 0;
                    foreach (var item in mesh.Triangles)
                    {
                        averageEdge += mesh.Vertices[item.V1].DistanceTo(mesh.Vertices[item.V2])
                            + mesh.Vertices[item.V2].DistanceTo(mesh.Vertices[item.V3])
                            + mesh.Vertices[item.V3].DistanceTo(mesh.Vertices[item.V1]);
                    }
                    averageEdge = averageEdge / mesh.Triangles.Length / 3;

                    averageEdge /= 2;
                    foreach (var item in mesh.Vertices)
                    {
                        if (Math.Abs(item.DistanceTo(sectionPlane)) < averageEdge)
                        {
                            sectionPoints.Add(item);
                        }
                    }
                }
                else
                {
                    Dictionary<Point3D, int> dicSectionPoints = new Dictionary<Point3D, int>();
                    foreach (var item in mesh.Triangles)
                    {
                        double dV1 = sectionPlane.DistanceTo(mesh.Vertices[item.V1]);
                        double dV2 = sectionPlane.DistanceTo(mesh.Vertices[item.V2]);
                        double dV3 = sectionPlane.DistanceTo(mesh.Vertices[item.V3]);

                        // 横截平面在三角面片内部
                        if (dV1 * dV2 <= 0 || dV1 * dV3 <= 0 || dV2 * dV3 <= 0)
                        {
                            if (!dicSectionPoints.ContainsKey(mesh.Vertices[item.V1]))
                            {
                                dicSectionPoints.Add(mesh.Vertices[item.V1], 0);
                            }
                            if (!dicSectionPoints.ContainsKey(mesh.Vertices[item.V2]))
                            {
                                dicSectionPoints.Add(mesh.Vertices[item.V2], 0);
                            }
                            if (!dicSectionPoints.ContainsKey(mesh.Vertices[item.V3]))
                            {
                                dicSectionPoints.Add(mesh.Vertices[item.V3], 0);
                            }
                        }
                    }
                    sectionPoints = dicSectionPoints.Keys.ToList();
                }

                Vector3D dirFA = new Vector3D(teethAxis.Origin, faPoint);
                dirFA.Normalize();
                Vector3D normalY = teethAxis.AxisZ;
                normalY.Normalize();
                Vector3D normalX = Vector3D.Cross(normalY, dirFA);
                normalX.Normalize();
                // normalX is computed before normalY is negated, and it is flipped for a right
                // hook, mirroring the accepted direction.
                normalY *= -1;
                if (isRightTowingHook)
                {
                    normalX *= -1;
                }
                Point3D center = new Point3D(0, 0, 0);
                foreach (var pt in mesh.Vertices)
                {
                    center += pt;
                }
                center /= mesh.Vertices.Length;

                List<Point3D> limitSection = new List<Point3D>();
                List<Point3D> optimalSectionPoints = new List<Point3D>();
                foreach (var item in boundaryPoints)
                {
                    if (Vector3D.Dot(new Vector3D(center, item), dirFA) <= 0)
                    {
                        continue;
                    }
                    limitSection.Add(item);
                }
                foreach (var item in sectionPoints)
                {
                    if (Vector3D.Dot(new Vector3D(center, item), dirFA) <= 0)
                    {
                        continue;
                    }
                    optimalSectionPoints.Add(item);
                }

                Point3D startPoint = new Point3D();
                Point3D arrivePoint = new Point3D();
                Point3D startPointProject = new Point3D(); ;
                Point3D arrivePointProject = new Point3D();
                Vector3D startArriveDir = new Vector3D();
                bool find = false;

                double targetD = 3;
                double maxTargetD = 10;
                Plane plane = new Plane(teethAxis.Origin, teethAxis.AxisX);
                int calcCount = 0;
                while (true)
                {
                    foreach (var item in optimalSectionPoints)
                    {
                        foreach (var item2 in limitSection)
                        {
                            // Length test on the pair: its distance must be within DELTA_TOL_1 * 3
                            // of 3. Unlike the mesh overload, start and arrive are only set once
                            // the angle test passes.
                            if (Math.Abs(item.DistanceTo(item2) - 3) < DELTA_TOL_1 * targetD)
                            {
                                startPointProject = ProjectToPlane(item, plane);
                                arrivePointProject = ProjectToPlane(item2, plane);
                                startArriveDir = new Vector3D(startPointProject, arrivePointProject);
                                startArriveDir.Normalize();
                                double dotDirData = Math.Abs(Math.Asin(Vector3D.Dot(startArriveDir, normalX)) * (180 / Math.PI) - 45);
                                double dotDirData1 = Math.Abs(Math.Asin(Vector3D.Dot(startArriveDir, normalY)) * (180 / Math.PI) - 45);
                                if ((dotDirData < 1 * maxTargetD) && (dotDirData1 < 1 * maxTargetD))
                                {
                                    startPoint = item;
                                    arrivePoint = item2;
                                    find = true;
                                    break;
                                }
                            }
                        }
                        if (find)
                        {
                            break;
                        }
                    }
                    if (find)
                    {
                        break;
                    }
                    else
                    {
                        // Midpoint refinement: n points become 2n − 1 between search passes. After
                        // the twelfth failing pass, the method retries once with first set to
                        // false, then raises the localized failure.
                        List<Point3D> newSectionPoints = new List<Point3D>();
                        for (int i = 0; i < optimalSectionPoints.Count - 1; i++)
                        {
                            newSectionPoints.Add(optimalSectionPoints[i]);
                            newSectionPoints.Add((optimalSectionPoints[i] + optimalSectionPoints[i + 1]) / 2);
                        }
                        newSectionPoints.Add(optimalSectionPoints[optimalSectionPoints.Count - 1]);
                        optimalSectionPoints = newSectionPoints;
                        if (calcCount <= 10)
                        {
                            calcCount++;
                            continue;
                        }
                        else
                        {
                            if (first)
                            {
                                return FitTraditonalTowingHook(toothSurf, teethMesh, teethAxis, faPoint, isRightTowingHook, tol, eyeshot, false);
                            }
                            else
                            {
                                throw new System.Exception(cyleLio.Properties.Rs.GetStringValue("string_138"));
                            }

                        }

                    }
                }
                // The chosen segment is formed into a tube with the same projection direction and
                // center as in the mesh overload.
                return FormTowingHook(new Line(startPoint, arrivePoint), dirFA, mesh, center, tol);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// The parameters are used as a curve (o1), a projection direction (o2), a ComputableMesh
        /// (o3), a center point (o4), and an optional surface (o) that points are snapped to. None
        /// of the shown callers passes o. Errors are rethrown to the fitting method, whose catch
        /// turns them into null.
        /// </summary>
        static Mesh FormTowingHook(object o1, object o2, object o3, object o4, double tol, Surface o = null)
        {
            try
            {
                List<Point3D> returnPolyline1 = new List<Point3D>();
                // Curve parameters of the start and end points bound the sampling range.
                double minPara;
                (o1 as ICurve).ClosestPointTo((o1 as ICurve).StartPoint, out minPara);
                double maxPara;
                (o1 as ICurve).ClosestPointTo((o1 as ICurve).EndPoint, out maxPara);
                // The step is a tenth of maxPara, so with minPara at 0 this gives ten samples. The
                // end point is appended below when the last sample is not already it.
                for (double innerTempPara2 = minPara; innerTempPara2 < maxPara; innerTempPara2 += maxPara / 10)
                {
                    returnPolyline1.Add((o1 as ICurve).PointAt(innerTempPara2));
                }
                if (returnPolyline1[returnPolyline1.Count - 1] != (o1 as ICurve).EndPoint)
                {
                    returnPolyline1.Add((o1 as ICurve).EndPoint);
                }

                Dictionary<Triangle, Plane> disTriToPlane = new Dictionary<Triangle, Plane>();
                // Only triangles whose first vertex lies on the facial side of the center, with a
                // non-negative dot product with o2, are projection targets. Each is stored once
                // with its plane.
                foreach (var item in (o3 as ComputableMesh).Triangles)
                {
                    if (Vector3D.Dot((Vector3D)o2, new Vector3D((Point3D)o4, (o3 as ComputableMesh).Vertices[item.V1])) < 0)
                    {
                        continue;
                    }
                    Triangle tri = new Triangle((o3 as ComputableMesh).Vertices[item.V1], (o3 as ComputableMesh).Vertices[item.V2], (o3 as ComputableMesh).Vertices[item.V3]);
                    if (!disTriToPlane.ContainsKey(tri))
                    {
                        Plane tpl = new Plane((o3 as ComputableMesh).Vertices[item.V1], (o3 as ComputableMesh).Vertices[item.V2], (o3 as ComputableMesh).Vertices[item.V3]);
                        disTriToPlane.Add(tri, tpl);
                    }
                }

                List<Point3D> returnPointsList = new List<Point3D>();
                for (int i = 0; i < returnPolyline1.Count; i++)
                {
                    bool projected = false;
                    foreach (var item in disTriToPlane.Keys)
                    {
                        // Each sample is cast along the line through it in direction o2. It takes
                        // the first hit that falls inside its triangle, and keeps its original
                        // position if no triangle is hit.
                        if (Utility.LinePlaneIntersection(returnPolyline1[i],
                        returnPolyline1[i] + (Vector3D)o2,
                        disTriToPlane[item].Equation, out Point3D Or))
                        {
                            if (IsPointInsideTriangle(item, Or))
                            {
                                returnPointsList.Add(Or);
                                projected = true;
                                break;
                            }
                        }
                    }

                    if (!projected)
                    {
                        returnPointsList.Add(returnPolyline1[i]);
                    }
                }

                double distance = 0;
                List<double> distanceList = new List<double>();
                for (int i = 0; i < returnPointsList.Count - 1; i++)
                {
                    double tempD = returnPointsList[i].DistanceTo(returnPointsList[i + 1]);
                    distanceList.Add(tempD);
                }
                // Sorted gaps between consecutive points. The two largest are set aside, and the
                // rest give the mean used as an outlier threshold.
                distanceList.Sort();
                for (int i = 0; i < distanceList.Count - 2; i++)
                {
                    distance += distanceList[i];
                }
                distance = distance / (distanceList.Count - 2);
                // If the second-largest gap exceeds the third-largest by more than that mean, two
                // gaps stand out and the points between them are treated as a detour.
                if (distanceList[distanceList.Count - 2] - distanceList[distanceList.Count - 3] > distance)
                {
                    List<Point3D> newReturnPointsList = new List<Point3D>();
                    newReturnPointsList.Add(returnPointsList[0]);

                    List<Point3D> temp = new List<Point3D>();
                    int temp1 = 0;
                    // temp1 counts gaps equal to either of the two largest. Points are diverted
                    // into temp while exactly one such gap has been passed, which drops the run
                    // between the first and second large gap.
                    for (int i = 1; i < returnPointsList.Count; i++)
                    {
                        if (returnPointsList[i].DistanceTo(returnPointsList[i - 1]) == distanceList[distanceList.Count - 2] || returnPointsList[i].DistanceTo(returnPointsList[i - 1]) == distanceList[distanceList.Count - 1])
                        {
                            temp1++;
                        }
                        if (temp1 != 1)
                        {
                            newReturnPointsList.Add(returnPointsList[i]);
                        }
                        else
                        {
                            temp.Add(returnPointsList[i]);
                        }
                    }
                    // If fewer than two points remain, the tube is swept along the original
                    // straight curve instead.
                    if (newReturnPointsList.Count < 2)
                    {
                        return new Circle(new Plane((o1 as ICurve).StartPoint, (o1 as ICurve).StartTangent), (o1 as ICurve).StartPoint, SWEEP_SECTION_RADIUS).SweepAsMesh(o1 as ICurve, tol, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
                    }
                    // With only the two ends left, three interior points are inserted at quarter
                    // positions, each replaced by the nearest mesh vertex. For example, a length
                    // of 3 gives a spacing of 0.75 and targets at 0.75, 1.5 and 2.25.
                    if (newReturnPointsList.Count == 2)
                    {
                        int pointCount = 3;
                        Point3D[] points = new Point3D[pointCount];
                        Point3D[] cPoints = new Point3D[pointCount];
                        Vector3D dir = new Vector3D(newReturnPointsList[0], newReturnPointsList[1]);
                        double spacing = dir.Length / (pointCount + 1);
                        dir.Normalize();
                        for (int i = 0; i < pointCount; i++)
                        {
                            points[i] = newReturnPointsList[0] + dir * (i + 1) * spacing;
                        }
                        double[] nearstValue = new double[pointCount];
                        for (int i = 0; i < nearstValue.Length; i++)
                        {
                            nearstValue[i] = double.MaxValue;
                        }

                        foreach (var item in (o3 as ComputableMesh).Vertices)
                        {
                            for (int i = 0; i < points.Length; i++)
                            {
                                if (item.DistanceTo(points[i]) < nearstValue[i])
                                {
                                    nearstValue[i] = item.DistanceTo(points[i]);
                                    cPoints[i] = new Point3D(item.X, item.Y, item.Z);
                                }
                            }
                        }

                        newReturnPointsList.InsertRange(1, cPoints);
                    }
                    returnPointsList = newReturnPointsList;
                }

                // Each point is snapped onto the surface by projecting it to (u, v) and evaluating
                // the surface there.
                if (o != null)
                {
                    for (int i = 0; i < returnPointsList.Count; i++)
                    {
                        o.Project(returnPointsList[i], out double u, out double v);
                        returnPointsList[i] = o.PointAt(u, v);
                    }
                }

                // A degree-2 curve is built from the point list. Its start point and start tangent
                // orient the sweep section.
                Curve returnPolyline = new Curve(2, returnPointsList);

                // A circle of radius SWEEP_SECTION_RADIUS, lying in the plane normal to the
                // curve's start, is swept along the curve with rotation-minimizing frames, giving
                // a smooth tube mesh.
                return new Circle(new Plane(returnPolyline.StartPoint, returnPolyline.StartTangent), returnPolyline.StartPoint, SWEEP_SECTION_RADIUS).SweepAsMesh(returnPolyline, tol, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            }
            catch(Exception e)
            {
                // Rethrown so that the fitting method's catch reports the error and returns null.
                throw e;
            }
        }
    }
}
