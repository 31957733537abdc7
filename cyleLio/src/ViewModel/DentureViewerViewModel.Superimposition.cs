/*
 * Keeps semi-transparent copies of each tooth ("superimposed" references) in the viewports, placed
 * by another step's transformations so they can be compared with the teeth shown.
 * RefreshSuperimposed either hides the copies when IsSuperimposedOn is false, or walks the
 * viewport's blocks and, for every block that has a transformation in the chosen step, moves an
 * existing ToothSuperBlockReference or builds a new one from cloned geometry.
 * RefreshSuperimposedSpecifiedGalleryViewMode chooses which viewports are refreshed and which are
 * hidden, always using Plan.Steps[SuperStepIndex]. Hiding never removes entities, so a later
 * refresh finds and reuses the same references by block name. The file also holds helpers that set
 * a copy's visibility against its tooth, read an STL mesh with duplicate vertices merged, and
 * insert a step's teeth from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Windows.Controls;


namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        /// <summary>
        /// 刷新拖拽牙齿的叠加模型
        /// </summary>
        /// <param name="viewportLayout">视区</param>
        /// <param name="specifiedStep">step</param>
        /// <param name="viewMode">模式，叠加模型为牙齿或牙根，默认二者都刷新</param>
        public virtual void RefreshSuperimposed(DentureControl viewportLayout, StepBase specifiedStep, ToothViewMode viewMode = ToothViewMode.Both)
        {
            // A null step throws here, before the IsSuperimposedOn check, so the check applies
            // even when superimposition is off.
            if (specifiedStep == null)
                throw new ArgumentNullException(cymeTo.Core.Helpers.ExceptionInfoHelper.GetExceptionInfoWithParameter("specifiedStep"));

            if (!IsSuperimposedOn)
            {
                // Copies are only hidden, not removed, so switching back on updates the same
                // references through the lookup below.
                DeleteSuperimposedMesh(viewportLayout);
                viewportLayout.Invalidate();
                return;
            }

            try
            {
                // Keys are block names. Only blocks whose name appears here get a copy, and each
                // copy is positioned by its block's entry.
                Dictionary<string, Transformation> transInfos = specifiedStep.GetTransInfoDictionaryWithDent(Plan.Denture);
                List<ToothSuperBlockReference> _superimposedList = new List<ToothSuperBlockReference>();
                Dictionary<string, Block> _combinedBlocks = new Dictionary<string, Block>();
                // The loop below walks this copy rather than viewportLayout.Blocks, so the set of
                // blocks it visits is fixed before any super block is created. A repeated key
                // keeps its first block.
                foreach (var item in viewportLayout.Blocks)
                {
                    if (_combinedBlocks.Keys.Contains(item.Key))
                        continue;
                    _combinedBlocks[item.Key] = item.Value;
                }
                foreach (var item in _combinedBlocks) {
                    if (transInfos.Keys.Contains(item.Key))
                    {
                        // The block's first entity is treated as the tooth, and only Tooth
                        // instances get a copy. The root mesh is found by its EntityData string,
                        // and SingleOrDefault throws if a block holds more than one such mesh.
                        ToothBase tootheb = item.Value.Entities[0] as ToothBase;
                        Mesh toothAxisEntity = item.Value.Entities.Where(m => m.EntityData is string && ((string)m.EntityData).Equals(Helper.EntityDataRoot)).SingleOrDefault() as Mesh;
                        if (tootheb != null && tootheb is Tooth)
                        {
                            // The existing copy is found by the name key + EntityDataSuper. These
                            // names are given at creation, so each tooth has at most one copy per
                            // viewport.
                            ToothSuperBlockReference superentity = viewportLayout.Entities.SingleOrDefault(e => e is ToothSuperBlockReference && ((ToothSuperBlockReference)e).BlockName == $"{item.Key}{Helper.EntityDataSuper}") as ToothSuperBlockReference;
                            if (superentity != null)
                            {
                                // The update path only re-positions the copy to the step's
                                // transformation. Its geometry is not rebuilt, so later changes to
                                // the tooth's own mesh do not reach an existing copy.
                                superentity.Transformation = transInfos[item.Key];
                                List<Entity> list = viewportLayout.Blocks[superentity.BlockName].Entities.ToList();
                                foreach (var entity in list)
                                {
                                    if (entity.EntityData != null &&
                                        entity.EntityData.Equals(Helper.EntityDataRoot))
                                    {
                                        // Root visibility follows IsToothRootOn only on update. A
                                        // new copy instead copies its root's visibility from the
                                        // source mesh.
                                        entity.Visible = IsToothRootOn;
                                    }
                                }
                                // This mirrors the real tooth's visibility, which also re-shows
                                // copies that DeleteSuperimposedMesh had hidden.
                                superentity.Visible = ((ToothBlockReference)(viewportLayout.Entities.SingleOrDefault(e => e is ToothBlockReference && ((ToothBlockReference)e).BlockName == item.Key) as ToothBlockReference)).Visible;
                            }
                            else
                            {
                                var ents = new List<Entity>();
                                var toothSurfaceEntity = item.Value.Entities.OfType<Surface>();
                                var surface = toothSurfaceEntity == null || toothSurfaceEntity.Count() == 0 ? null : toothSurfaceEntity.First();
                                // A NURBS surface in the block is preferred. Its degrees, knot
                                // vectors and control points are copied into new arrays, and the
                                // triangle mesh is used only when no surface exists.
                                if (surface != null)
                                {
                                    var surfaceentity = new Surface(surface.DegreeU, surface.KnotVectorU.Clone() as double[], surface.DegreeV, surface.KnotVectorV.Clone() as double[], surface.ControlPoints.Clone() as Point4D[,]);
                                    surfaceentity.ColorMethod = colorMethodType.byParent;
                                    ents.Add(surfaceentity);
                                }
                                else
                                {
                                    // The arrays are cloned so the copy's vertex and triangle
                                    // arrays are distinct from the source tooth's.
                                    Point3D[] v = tootheb.Vertices.Clone() as Point3D[];
                                    IndexTriangle[] t = tootheb.Triangles.Clone() as IndexTriangle[];
                                    var toothEntity = new Mesh(v, t);
                                    toothEntity.ColorMethod = colorMethodType.byParent;
                                    ents.Add(toothEntity);
                                }
                                if (toothAxisEntity != null)
                                {
                                    Point3D[] v = toothAxisEntity.Vertices.Clone() as Point3D[];
                                    IndexTriangle[] t = toothAxisEntity.Triangles.Clone() as IndexTriangle[];
                                    var toothAxisEnt = new Mesh(v, t);
                                    toothAxisEnt.EntityData = Helper.EntityDataRoot;
                                    toothAxisEnt.Visible = toothAxisEntity.Visible;
                                    toothAxisEnt.ColorMethod = colorMethodType.byParent;
                                    ents.Add(toothAxisEnt);
                                }
                                // The new reference is built from the copied entities under the
                                // name key + EntityDataSuper, which is the name the lookup above
                                // searches for.
                                var superEntityNew = new ToothSuperBlockReference($"{item.Key}{Helper.EntityDataSuper}", viewportLayout.Blocks, ents.ToList());
                                // This tag is what DeleteSuperimposedMesh matches when it hides
                                // copies.
                                superEntityNew.EntityData = Helper.EntityDataSuper;
                                // An alpha of 125 out of 255 makes the copy roughly half
                                // transparent. Its children use byParent, so they take colour from
                                // this reference.
                                superEntityNew.Color = System.Drawing.Color.FromArgb(125, 26, 113, 153);
                                superEntityNew.ColorMethod = colorMethodType.byLayer;
                                superEntityNew.Selectable = true;
                                superEntityNew.Transformation = transInfos[item.Key];
                                var toothBlockReference = viewportLayout.Entities.SingleOrDefault(e => e is ToothBlockReference && ((ToothBlockReference)e).BlockName == item.Key) as ToothBlockReference;
                                superEntityNew.Visible = toothBlockReference.Visible;
                                _superimposedList.Add(superEntityNew);
                            }
                        }
                    }
                }

                // New references are added once after the loop. The lookups above therefore never
                // see copies created in the same call.
                if (_superimposedList.Count () > 0)
                    viewportLayout.Entities.AddRange(_superimposedList);
            }
            catch (Exception exception)
            {
                // The error is logged and rethrown, so Invalidate below is skipped on failure.
                Helper.Log(exception.ToString(), exception.StackTrace);
                throw exception;
            }

            viewportLayout.Invalidate();
        }

        /// <summary>
        /// 隐藏叠加模型
        /// </summary>
        /// <param name="viewportLayout">视区</param>
        private void DeleteSuperimposedMesh(DentureControl viewportLayout)
        {
            for (int i = 0; i < viewportLayout.Entities.Count(); i++)
            {
                var superentity = viewportLayout.Entities[i] as ToothSuperBlockReference;
                if (superentity == null)
                    continue;
                // Only references tagged EntityDataSuper are hidden. Other
                // ToothSuperBlockReference entities are left as they are.
                if (superentity.EntityData is string && ((string)superentity.EntityData).Equals(Helper.EntityDataSuper))
                {

                    superentity.Visible = false;
                    continue;
                }
            }
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// 刷新叠加牙齿关系
        /// </summary>
        public void RefreshSuperimposedSpecifiedGalleryViewMode()
        {
            // Occlusal refreshes viewports 3 and 4 and hides 0 to 2. Dual refreshes 0 and 1 and
            // hides 2 to 4. Single and Composite touch only the active viewport. An out-of-range
            // SuperStepIndex throws from Plan.Steps.
            switch (WorkAreaVM.GalleryViewMode)
            {
                case GalleryViewMode.Single:
                    RefreshSuperimposed(ActiveViewportLayout, Plan.Steps[SuperStepIndex]);
                    break;
                case GalleryViewMode.Occlusal:
                    DeleteSuperimposedMesh(AllViewportLayouts[0]);
                    DeleteSuperimposedMesh(AllViewportLayouts[1]);
                    DeleteSuperimposedMesh(AllViewportLayouts[2]);
                    RefreshSuperimposed(AllViewportLayouts[3], Plan.Steps[SuperStepIndex]);
                    RefreshSuperimposed(AllViewportLayouts[4], Plan.Steps[SuperStepIndex]);
                    break;
                case GalleryViewMode.Dual:
                    DeleteSuperimposedMesh(AllViewportLayouts[2]);
                    DeleteSuperimposedMesh(AllViewportLayouts[3]);
                    DeleteSuperimposedMesh(AllViewportLayouts[4]);
                    RefreshSuperimposed(AllViewportLayouts[0], Plan.Steps[SuperStepIndex]);
                    RefreshSuperimposed(AllViewportLayouts[1], Plan.Steps[SuperStepIndex]);
                    break;
                case GalleryViewMode.Composite:
                    RefreshSuperimposed(ActiveViewportLayout, Plan.Steps[SuperStepIndex]);
                    break;
                default:
                    break;
            }
        }

        private void SetSuperimposedVisible(ToothBlockReference tooth, ToothBlockReference superToothEntity)
        {
            // When both box corners of the copy and the tooth compare equal, the copy lies on the
            // tooth. The copy is then hidden and the tooth becomes fully transparent white (alpha
            // 0).
            if (IsSuperimposedOn && superToothEntity != null && superToothEntity.BoxMax == tooth.BoxMax && superToothEntity.BoxMin == tooth.BoxMin)
            {
                superToothEntity.Visible = false;
                tooth.Color = System.Drawing.Color.FromArgb(0, System.Drawing.Color.White);
            }
            else
            {
                if (superToothEntity != null)
                    superToothEntity.Visible = true;
                // Otherwise the copy is shown, if present, and the tooth is drawn with SuperAlpha
                // transparency.
                tooth.Color = System.Drawing.Color.FromArgb(SuperAlpha, System.Drawing.Color.White);
            }
        }

        private Mesh LoadSTL(string path)
        {
            Mesh myMesh;
            // The read is synchronous in DoWork, and only the first entity is used. A failed read
            // ends in the exception at the bottom.
            var res = new ReadSTL(path, Mesh.natureType.Smooth);
            res.Unlock(Helper.Licensed);
            res.DoWork();
            if (res.Result)
            {
                myMesh = res.Entities[0] as Mesh;

                // This merges equal vertices, giving each distinct point the index of its first
                // appearance. For example, vertices [A, B, A, C] map to A→0, B→1, C→2, with three
                // points in total.
                Dictionary<Point3D, int> dic = new Dictionary<Point3D, int>();
                for (int i = 0; i < myMesh.Vertices.Length; i++)
                {
                    if (dic.ContainsKey(myMesh.Vertices[i])){
                        continue;
                    }
                    dic.Add(myMesh.Vertices[i],dic.Count);
                }
                Point3D[] points = new Point3D[dic.Count];
                var kw = dic.Keys;
                foreach (var i in kw){
                    // Each point is placed by its stored index rather than by key enumeration
                    // order, so the points array matches the map.
                    points[dic[i]] = new Point3D(i.X, i.Y, i.Z);
                }
                var anotherTriangles = new SmoothTriangle[myMesh.Triangles.Length];
                // With no duplicates, each merged index equals the original one, so triangles are
                // copied directly. Otherwise each corner is remapped through its point, so the
                // example triangle (0, 1, 2) becomes (0, 1, 0).
                if (dic.Count != myMesh.Vertices.Length)
                {
                    for (int i = 0; i < myMesh.Triangles.Length; i++)
                    {
                        anotherTriangles[i] = new SmoothTriangle(dic[myMesh.Vertices[myMesh.Triangles[i].V1]], dic[myMesh.Vertices[myMesh.Triangles[i].V2]], dic[myMesh.Vertices[myMesh.Triangles[i].V3]]);
                    }
                }
                else
                {
                    for (int i = 0; i < myMesh.Triangles.Length; i++)
                    {
                        anotherTriangles[i] = new SmoothTriangle(myMesh.Triangles[i].V1, myMesh.Triangles[i].V2, myMesh.Triangles[i].V3);
                    }
                }
                Mesh superEntity = new Mesh(points, anotherTriangles);
                // Normals are recomputed for the new shared-vertex topology.
                superEntity.UpdateNormals();
                return superEntity;
            }

            throw new Exception("模型读取失败");
        }

        /// <summary>
        /// 根据传入的step加载牙齿，并插入到视图中。
        /// </summary>
        public void LoadInsertModel(int step)
        {
            // The plan for a step is read from Plan.xml in <case>\insert<step>, where iFace_DoWork
            // unzips the step. If that file is missing, nothing is inserted.
            string path = string.Concat(CurrentPatientDataPath, "\\insert", step, "\\Plan.xml");
            if (File.Exists(path))
            {
                // Teeth from both the upper and lower jaw of this plan become insert references,
                // which are added only to the active viewport and only if any were created.
                DentalPlan plan = XmlRead.GetDentalPlan(path, false);

                var _combinedBlocks = new List<ToothInsertBlockReference>();
                _combinedBlocks.AddRange(CreateToothInsertBlock(plan.Denture.UpperMandible.Teeth.ToList(), step));
                _combinedBlocks.AddRange(CreateToothInsertBlock(plan.Denture.LowerMandible.Teeth.ToList(), step));
                if (_combinedBlocks.Count() > 0)
                    ActiveViewportLayout.Entities.AddRange(_combinedBlocks);
            }
        }
    }
}
