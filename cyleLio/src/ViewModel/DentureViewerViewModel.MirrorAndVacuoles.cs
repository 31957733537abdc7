/*
 * Mirrors a tooth's mesh and crown surfaces across a plane through the tooth, and builds an
 * intermediate tooth (vacuole) placed between two teeth by interpolating their edge points and
 * axes. GenerateSingleVacuoles calls GetInClinedPlanedVector to blend orientations, moves and
 * scales the supplied tooth copy, registers its entity as a block in ActiveViewportLayout and adds
 * a new reference to that block to the scene. ReadSpaceInfo downloads and parses spacing records
 * for the current step, and the remaining handlers hide panels or detach a tooth's position-change
 * handler.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Algorithms;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Extensions;
using cyleLio.Model;
using cyleLio.Windows.Controls;
using cymeTo.Algorithm3D;
using cymeTo.Core.Model;
using cymeTo.MeshAlgorithm;
using cymeTo.MethodAlgorithm;
using cymeTo.UndoRedoManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using ComputableMesh = cymeTo.MeshAlgorithm.ComputableMesh;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        /// <summary>
        /// 镜像牙齿
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        public ToothBlockReference MirrorTooth(ToothBlockReference tooth)
        {
            try
            {
                // The mirror plane passes through the tooth position with the distal axis as its
                // normal, so the reflection swaps the mesial and distal sides; the mirrored mesh's
                // vertices and triangles replace the entity's own.
                ComputableMesh mesh = ComputableMesh.Mirror(new ComputableMesh(tooth.EntityRefed), new Plane(tooth.Position, tooth.DistalVectorAxisY));
                tooth.EntityRefed.Vertices = mesh.Mesh.Vertices;
                tooth.EntityRefed.Triangles = mesh.Mesh.Triangles;

                // Negating the distal axis leaves the plane used for the surfaces below
                // geometrically unchanged, because a plane with a reversed normal reflects points
                // identically.
                tooth.DistalVectorAxisY = tooth.DistalVectorAxisY * -1;
                tooth.EntityRefed.DistalVector = tooth.EntityRefed.DistalVector * -1;
                tooth.BuccalVectorAxisX = tooth.BuccalVectorAxisX * -1;
                tooth.EntityRefed.BuccalVector = tooth.EntityRefed.BuccalVector * -1;

                // Only one surface form is mirrored: the per-surface list when it exists,
                // otherwise the single crown surface.
                if (tooth.EntityRefed.ToothSurList != null)
                {
                    Surface[] sfs = Mirror(tooth.EntityRefed.SurfaceToothList.ToArray(), new Plane(tooth.Position, tooth.DistalVectorAxisY));
                    ToothSurface[] toothSurfaces = new ToothSurface[sfs.Length];
                    for (int i = 0; i < sfs.Length; i++)
                    {
                        toothSurfaces[i] = new ToothSurface(sfs[i]);
                    }
                    tooth.EntityRefed.ToothSurList = new List<ToothSurface>(toothSurfaces);
                }
                else if (tooth.EntityRefed.ToothSur != null)
                {
                    //镜像牙冠
                    ToothSurface sf = new ToothSurface(Mirror(tooth.EntityRefed.SurfaceTooth, new Plane(tooth.Position, tooth.DistalVectorAxisY)));
                    tooth.EntityRefed.ToothSur = sf;
                }

                // Runs after the surfaces are replaced, so the reset works from the mirrored
                // geometry.
                tooth.EntityRefed.ResetSurface();

                return tooth;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 镜像原始表面
        /// </summary>
        /// <param name="surf"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public Surface Mirror(Surface surf, Plane plane)
        {
            // The cloned array gets new point objects below rather than edited ones, so the input
            // surface keeps its shape.
            Point4D[,] pts = (Point4D[,])surf.ControlPoints.Clone();
            for (int i = 0; i <= pts.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= pts.GetUpperBound(1); j++)
                {
                    Point4D p4 = pts[i, j];
                    try
                    {
                        Point3D pnt = new Point3D(p4.X, p4.Y, p4.Z);
                        // pt1 is the foot of the perpendicular on the plane, and adding the
                        // point-to-foot vector again gives the reflection 2*foot - p; for the
                        // plane z=0 and point (1,2,3), the foot is (1,2,0), vec is (0,0,-3) and
                        // the result is (1,2,-3).
                        Point3D pt1 = plane.PointAt(plane.Project(pnt));
                        Vector3D vec = new Vector3D(pnt, pt1);
                        pt1 = pt1 + vec;

                        // The weight is kept unchanged, so only the position of each control point
                        // moves.
                        p4 = new Point4D(pt1.X, pt1.Y, pt1.Z, p4.W);
                        pts[i, j] = p4;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

            // Degrees and knot vectors are reused as they are, so the mirrored surface has the
            // same parameterisation as the source.
            return new Surface(surf.DegreeU, surf.KnotVectorU, surf.DegreeV, surf.KnotVectorV, pts);
        }
        /// <summary>
        /// 镜像原始表面列表
        /// </summary>
        /// <param name="surfs"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public Surface[] Mirror(Surface[] surfs, Plane plane)
        {
            // Output keeps the input order, one mirrored surface per input; an empty array gives
            // an empty array.
            Surface[] sfs = new Surface[surfs.Length];
            for (int i = 0; i < surfs.Length; i++)
            {
                sfs[i] = Mirror(surfs[i], plane);
            }
            return sfs;
        }

        /// <summary>
        /// Returns vector3DOne turned toward vector3DTwo by the fraction spaceValue/total of the
        /// angle between them, rotating about their cross product through the origin; with
        /// perpendicular inputs, spaceValue 1 and total 2, the result lies halfway between them.
        /// </summary>
        private Vector3D GetInClinedPlanedVector(Vector3D vector3DOne, Vector3D vector3DTwo, double spaceValue, double total)
        {
            double angle = Vector3D.AngleBetween(vector3DOne, vector3DTwo);
            Vector3D d = Vector3D.Cross(vector3DOne, vector3DTwo);
            angle = (angle / total) * spaceValue;
            try
            {
                Transformation t = new Transformation();
                t.Rotation(angle, d, Point3D.Origin);

                Vector3D v = (Vector3D)vector3DOne.Clone();
                v.TransformBy(t);
                return v;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void GenerateSingleVacuoles(ToothBlockReference toothOne, ToothBlockReference toothTwo, double spaceValue, ToothBlockReference toothcopy, ViewportLayout viewportylayout, int count)
        {
            // Scale of the downward shift applied per tooth span after placement.
            double yy = 0.5;
            int leftOrRight = -1;
            try
            {
                // Mode 0 is both teeth in the same odd quadrant, 1 the same even quadrant, 2 teeth
                // in different quadrants; the mode picks which edge points bound the gap.
                if (toothOne.Quad == toothTwo.Quad)
                {
                    if (toothOne.Quad % 2 != 0)
                    {
                        leftOrRight = 0;
                    }
                    else
                    {
                        leftOrRight = 1;
                    }
                }
                else
                {
                    leftOrRight = 2;
                }

                Point3D oneMesial;
                // Edge points are preferred; the plain mesial/distal points are used only when an
                // edge point is missing.
                if (toothOne.MesialEdgePoint != null)
                {
                    oneMesial = toothOne.MesialEdgePoint;
                }
                else
                {
                    oneMesial = toothOne.MesialPoint;
                }
                Point3D oneDistal;
                if (toothOne.DistalEdgePoint != null)
                {
                    oneDistal = toothOne.DistalEdgePoint;
                }
                else
                {
                    oneDistal = toothOne.DistalPoint;
                }
                Point3D twoMesial;
                if (toothTwo.MesialEdgePoint != null)
                {
                    twoMesial = toothTwo.MesialEdgePoint;
                }
                else
                {
                    twoMesial = toothTwo.MesialPoint;
                }
                Point3D twoDistal;
                if (toothTwo.DistalEdgePoint != null)
                {
                    twoDistal = toothTwo.DistalEdgePoint;
                }
                else
                {
                    twoDistal = toothTwo.DistalPoint;
                }

                // Number of tooth positions between the two teeth; it divides the gap into equal
                // steps.
                int numSpan = Convert.ToInt32(toothTwo.Num) - Convert.ToInt32(toothOne.Num);

                Point3D center;
                Vector3D extrusion;
                Vector3D buccal;
                // A non-negative count places the count-th of several teeth along the gap; a
                // negative count places a single tooth at the midpoint.
                if (count >= 0)
                {
                    Vector3D vec;
                    //移动的距离
                    double y;
                    switch (leftOrRight)
                    {
                        case 0:
                            vec = new Vector3D(oneMesial, twoDistal);
                            y = vec.Length;
                            vec.Normalize();
                            // The center advances (count+1)/numSpan of the way along the segment;
                            // with a length of 9, numSpan 3 and count 0, it sits 3 units from the
                            // start point.
                            center = oneMesial + y / numSpan * (count + 1) * vec;
                            break;
                        case 1:
                            vec = new Vector3D(oneDistal, twoMesial);
                            y = vec.Length;
                            vec.Normalize();
                            center = oneDistal + y / numSpan * (count + 1) * vec;
                            break;
                        default:
                            vec = new Vector3D(oneMesial, twoMesial);
                            y = vec.Length;
                            vec.Normalize();
                            center = oneMesial + y / numSpan * (count + 1) * vec;
                            break;
                    }
                    // The extrusion axis is blended by the same (count+1)/numSpan fraction as the
                    // position.
                    extrusion = GetInClinedPlanedVector(toothOne.ExtrusionVectorAxisZ, toothTwo.ExtrusionVectorAxisZ, count + 1, numSpan);

                    bool reverseOne = false;
                    bool reverseTwo = false;
                    // Integer division maps the position to a quadrant number; Num 7 with count 1
                    // gives 8/8+1 = 2, which differs from quadrant 1 and flips that tooth's buccal
                    // axis before blending.
                    if ((Convert.ToInt32(toothOne.Num) + count) / 8 + 1 != toothOne.Quad)
                    {
                        reverseOne = true;
                    }
                    if ((Convert.ToInt32(toothOne.Num) + count) / 8 + 1 != toothTwo.Quad)
                    {
                        reverseTwo = true;
                    }
                    buccal = GetInClinedPlanedVector(reverseOne ? toothOne.BuccalVectorAxisX * -1 : toothOne.BuccalVectorAxisX, reverseTwo ? toothTwo.BuccalVectorAxisX * -1 : toothTwo.BuccalVectorAxisX, count + 1, numSpan);
                }
                else
                {
                    switch (leftOrRight)
                    {
                        case 0:
                            center = (oneMesial + twoDistal) / 2;
                            break;
                        case 2:
                            center = (oneMesial + twoMesial) / 2;
                            break;
                        default:
                            center = (oneDistal + twoMesial) / 2;
                            break;
                    }
                    // Here count+1 is zero or below, so for count -1 the fraction is 0 and the
                    // extrusion equals toothOne's axis.
                    extrusion = GetInClinedPlanedVector(toothOne.ExtrusionVectorAxisZ, toothTwo.ExtrusionVectorAxisZ, count + 1, numSpan);
                    // The buccal direction is the plain average of both teeth, normalised below.
                    buccal = (toothOne.BuccalVectorAxisX + toothTwo.BuccalVectorAxisX) / 2;
                }

                extrusion.Normalize();
                buccal.Normalize();
                Plane plane = new Plane(center, extrusion);
                // The buccal vector projected onto the plane perpendicular to the extrusion gives
                // an X axis orthogonal to Z, and Z cross X completes a right-handed orthonormal
                // frame.
                Vector3D axisX = cymeTo.Algorithm3D.Model.CommonMethod.projVec(buccal, plane);
                axisX.Normalize();
                Vector3D axisY = Vector3D.Cross(extrusion, axisX);
                axisY.Normalize();
                LocalAxis newAxis = new LocalAxis(center, axisX, axisY, extrusion);
                // Maps the copy from its own local frame onto the new frame, carrying both its
                // position and its orientation.
                Transformation trans = LocalAxis.AxisTransformation(new LocalAxis(toothcopy.Position, toothcopy.BuccalVectorAxisX, toothcopy.DistalVectorAxisY, toothcopy.ExtrusionVectorAxisZ), newAxis);
                toothcopy.TransformBy(trans);

                Vector3D down = Vector3D.AxisY * -1;
                down.Normalize();
                // Drops the copy along world -Y by 0.5 per span; numSpan 3 moves it 1.5 units.
                toothcopy.TransformBy(new Translation(down * yy * (double)numSpan));

                double gapCount;
                if (count < 0)
                {
                    gapCount = 1;
                }
                else
                {
                    gapCount = numSpan - 1;
                }
                // Spacing is shared among gapCount gaps; spaceValue 6, gapCount 2 and width 10
                // give 1 - |3 - 0.5|/10 = 0.75.
                double scale = 1 - Math.Abs(spaceValue / gapCount - 0.5) / toothcopy.ToothWidth;
                toothcopy.UpdateEntityRefedScale(-scale, 1, ExtendMode.BothSide);
                toothcopy.UpdateEntityRefedScale(-0.2, 2, ExtendMode.BothSide);

                List<Entity> entities = new List<Entity>();
                // With no referenced entity the block is created empty.
                if (toothcopy.EntityRefed != null)
                {
                    entities.Add(toothcopy.EntityRefed);
                }
                Block bo = new Block();
                bo.Entities.AddRange(entities);

                // Any block already stored under this name is removed first, so the new block
                // takes its place.
                if (ActiveViewportLayout.Blocks.ContainsKey(toothcopy.BlockName))
                {
                    ActiveViewportLayout.Blocks.Remove(toothcopy.BlockName);
                }
                ActiveViewportLayout.Blocks.Add(toothcopy.BlockName, bo);

                // The new reference starts from an identity transform and points at the block by
                // name, then takes the copy's location.
                ToothBlockReference mesregsp = new ToothBlockReference(new Identity(), toothcopy.BlockName, toothcopy.Viewportlayout);
                mesregsp.GetVacuolesMesh();

                mesregsp.Location = toothcopy.Location;

                ActiveViewportLayout.Entities.Add(mesregsp);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private List<SpaceRec> ReadSpaceInfo()
        {
            try
            {
                // Stays null when the request fails, the URL is empty or no file exists after the
                // download.
                List<SpaceRec> myitems = null;
                Result result = DAL.GetSpaceDownLoadInfo(Common.Helper.StepID);
                // A code of 0 is treated as success; any other code skips the download.
                if (result.code == 0)
                {
                    var url = JObject.Parse(result.data.ToString())["space_json21"].ToString();
                    if (!string.IsNullOrEmpty(url))
                    {
                        var path = CurrentPatientDataPath + "space.json";
                        // An existing file is deleted first, so a failed download cannot leave an
                        // older space.json to be read.
                        if (File.Exists(path))
                            File.Delete(path);
                        DAL.DownloadFile(url, path);
                        if (File.Exists(path))
                        {
                            string str_back = File.ReadAllText(path);
                            myitems = JsonConvert.DeserializeObject<List<SpaceRec>>(str_back);
                        }
                    }
                }
                return myitems;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Each of these handlers hides one panel by collapsing its visibility flag; HistoryCancel
        /// collapses the summary panel.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            PhotosVisible = Visibility.Collapsed;
        }

        private void ApproveCancel_Click(object sender, EventArgs e)
        {
            ApproveVisible = Visibility.Collapsed;
        }

        private void CommentsCancel_Click(object sender, EventArgs e)
        {
            CommentsVisible = Visibility.Collapsed;
        }

        private void HistoryCancel_Click(object sender, EventArgs e)
        {
            SummaryVisible = Visibility.Collapsed;
        }

        private void StagingCancel_Click(object sender, EventArgs e)
        {
            StagingVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Detaches the position-change handler so the tooth no longer notifies this view model; a
        /// null reference is ignored.
        /// </summary>
        void Remove(ToothBlockReference toothRef)
        {
            if (toothRef != null)
            {
                toothRef.PositionChanged -= ToothBlockReference_PositionChanged;
            }
        }
    }
}
