using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Windows.Controls;
using cymeTo.DynamicGingival.GenerateGingiva;
using cymeTo.DynamicGingival.Model;
using cymeTo.MethodAlgorithm;
using cymeTo.Presentation.Utilities;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Surface = devDept.Eyeshot.Entities.Surface;
using Point3D = devDept.Geometry.Point3D;
using Material = devDept.Graphics.Material;
using Color = System.Drawing.Color;

namespace cyleLio.ViewModel
{
    public class GingivaWorkerManager : ModelBase
    {
        #region Private Field

        private GingivaWorker _uppergingiva;
        private GingivaWorker _lowergingiva;
        private GingivaWorkerGingivaParts _upperGingivaParts;
        private GingivaWorkerGingivaParts _lowerGingivaParts;

        List<Double> _uppergingivaLengthList;
        List<Double> _lowergingivaLengthList;

        private ColorSchema _colorSchema;

        bool _toothMaterialCreated;

        List<List<Point3D>> _upperGingivaBoundPoints;
        List<List<Point3D>> _lowerGingivaBoundPoints;
        #endregion

        /// <summary>
        /// 牙龈管理挂在一个视口上，上下颌各一个曲面牙龈生成器
        /// </summary>
        public GingivaWorkerManager(DentureControl viewportLayout)
        {
            ViewportLayout = viewportLayout;
            _uppergingiva = new GingivaWorker(true);
            _lowergingiva = new GingivaWorker(false);
        }

        #region ViewportLayout

        private DentureControl _viewportLayout;
        public DentureControl ViewportLayout
        {
            get { return this._viewportLayout; }
            set { this._viewportLayout = value; }
        }

        #endregion

        #region Upper

        public string UpperGingivaLayerName { get { return Helper.LayerUpperGingiva; } }

        /// <summary>
        /// Returns -1 when there is no viewport or no layer with the upper gingiva name.
        /// </summary>
        public int UpperGingivaLayerIndex
        {
            get 
            {
                if (ViewportLayout == null)
                    return -1;

                for (int i = 0; i < ViewportLayout.Layers.Count; i++)
                {
                    if (ViewportLayout.Layers[i].Name == UpperGingivaLayerName)
                        return i;

                }
                return -1;
            }
        }
        #endregion

        #region Lower

        public string LowerGingivaLayerName { get { return Helper.LayerLowerGingiva; } }

        /// <summary>
        /// Returns -1 when there is no viewport or no layer with the lower gingiva name.
        /// </summary>
        public int LowerGingivaLayerIndex
        {
            get
            {
                if (ViewportLayout == null)
                    return -1;

                for (int i = 0; i < ViewportLayout.Layers.Count; i++)
                {
                    if (ViewportLayout.Layers[i].Name == LowerGingivaLayerName)
                        return i; 
                }

                return -1;
            }
        }
        #endregion

        public ColorSchema ColorSchema
        {
            get
            {
                return _colorSchema;
            }
            set
            {
                if (_colorSchema != value)
                {
                    _colorSchema = value;
                    RefreshMaterialsWithColorSchema(value);
                }
            }
        }

        #region Dynamic Gingiva

        #region Real-time Gingiva

        public List<GingivaPart> DynamicGingivaGeneration(List<ToothBlockReference> toothBrList, bool isUpper)
        {

            try
            {
                List<Mesh> mesh;
                List<LocalAxis> axis;
                GetData(toothBrList, out mesh, out axis);
                var worker = new GingivaWorkerGingivaParts(isUpper);
                if (isUpper) _upperGingivaParts = worker; else _lowerGingivaParts = worker;
                List<GingivaPart> parts = worker.GenerateGingiva(isUpper, mesh, axis);
                return parts;

            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// To show all parts of dynamic gingiva model.
        /// </summary>
        /// <param name="gingivaParts"></param>
        /// <param name="isUpper"></param>
        /// <param name="viewportLayout"></param>
        public void DynamicGingivaShow(List<GingivaPart> gingivaParts, bool isUpper, DentureControl viewportLayout)
        {
            // Both arguments are required; a null throws before anything is added.
            if (gingivaParts == null || viewportLayout == null)
                throw new ArgumentNullException();

            gingivaParts.ForEach(item =>
            {
                // Parts take their colour from the layer and share the cover material, so one
                // material change recolours every part.
                item.ColorMethod = colorMethodType.byLayer;
                item.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                // EntityData tags each part with its jaw: suffix 1 for upper, 2 for lower.
                item.EntityData = "DynamicGingiva" + (isUpper ? "1" : "2");
            });
            string layerName = isUpper ? UpperGingivaLayerName : LowerGingivaLayerName;
            if (ViewportLayout.Layers.SingleOrDefault(lyr => lyr.Name == layerName) == null)
            {
                viewportLayout.Layers.Add(new Layer(layerName));
            }
            viewportLayout.Entities.AddRange(gingivaParts, layerName);
        }
        #endregion

        #region Generation Entire Gingiva

        public void UpdateGingivaWithToothBrPositionChanged(List<ToothBlockReference> toothBrList, ToothBlockReference toothBaseBr, Transformation relativeTransformation, bool isUpper)
        {
            var worker = isUpper ? _upperGingivaParts : _lowerGingivaParts;
            string entityData = "DynamicGingiva" + (isUpper ? "1" : "2");
            var oldParts = ViewportLayout.Entities.OfType<GingivaPart>().Where(p => entityData.Equals(p.EntityData)).ToArray();
            int changeIndex = toothBrList.IndexOf(toothBaseBr);
            if (worker == null || oldParts.Length == 0 || changeIndex < 0)
                return;
            List<Mesh> mesh;
            List<LocalAxis> axis;
            GetData(toothBrList, out mesh, out axis);
            List<GingivaPart> newParts;
            worker.UpdateGingiva(mesh, axis, changeIndex, relativeTransformation, oldParts, out newParts);
            // Only the rebuilt gaps' pieces are replaced; the others stay shown.
            foreach (var part in oldParts.Where(p => newParts.Any(n => n.Num == p.Num)))
                ViewportLayout.Entities.Remove(part);
            DynamicGingivaShow(newParts, isUpper, ViewportLayout);
        }


        /// <summary>
        /// 根据打开合或者闭合状况， 刷新牙龈显示
        /// </summary>
        /// <param name="dentalMode"></param>
        public void RefreshGingivaWithVisibility(cyleLio.Core.DentalShowingMode dentalMode)
        {
            // A single-jaw mode hides the other jaw's gingiva. Any other mode shows both.
            switch (dentalMode)
            {
                case DentalShowingMode.DentalShowingUpper:
                    ViewportLayout.Layers.TurnOff(LowerGingivaLayerName);
                    ViewportLayout.Layers.TurnOn(UpperGingivaLayerName);
                    break;
                case DentalShowingMode.DentalShowingLower:
                    ViewportLayout.Layers.TurnOff(UpperGingivaLayerName);
                    ViewportLayout.Layers.TurnOn(LowerGingivaLayerName);
                    break;
                default:
                    ViewportLayout.Layers.TurnOn(UpperGingivaLayerName);
                    ViewportLayout.Layers.TurnOn(LowerGingivaLayerName);
                    break;
            }
        }

        public void RefreshGingivaWithVisibility(bool visible, cyleLio.Core.DentalShowingMode dentalMode)
        {
            // Only the gingiva layer of the chosen jaw is switched; any other mode switches both.
            switch (dentalMode)
            {
                case DentalShowingMode.DentalShowingUpper:
                    if (visible)
                    {
                        ViewportLayout.Layers.TurnOn(UpperGingivaLayerName);
                    }
                    else
                    {
                        ViewportLayout.Layers.TurnOff(UpperGingivaLayerName);
                    }
                    break;
                case DentalShowingMode.DentalShowingLower:
                    if (visible)
                    {
                        ViewportLayout.Layers.TurnOn(LowerGingivaLayerName);
                    }
                    else
                    {
                        ViewportLayout.Layers.TurnOff(LowerGingivaLayerName);
                    }
                    break;
                default:
                    if (visible)
                    {
                        ViewportLayout.Layers.TurnOn(UpperGingivaLayerName);
                        ViewportLayout.Layers.TurnOn(LowerGingivaLayerName);
                    }
                    else
                    {
                        ViewportLayout.Layers.TurnOff(UpperGingivaLayerName);
                        ViewportLayout.Layers.TurnOff(LowerGingivaLayerName);
                    }
                    break;
            }
        }
        #endregion

        #endregion

        public void RefreshAllGingivaWithTooth(cyleLio.Windows.Controls.DentureControl viewportLayout,
            cyleLio.Core.DentalShowingMode showMode)
        {
            var base_list = viewportLayout.Entities.Where(tooth => tooth is ToothBlockReference).Select(tooth => tooth as ToothBlockReference).ToList();
            if (base_list == null)
                return;
            // Nothing is rebuilt or re-shown when the viewport holds no tooth references.
            if (base_list.Count == 0)
                return;
            List<ToothBlockReference> upperTooth = base_list.Where(tooth => tooth.Location == DentalUpperLowerKind.Upper).ToList();
            List<ToothBlockReference> lowerTooth = base_list.Where(tooth => tooth.Location == DentalUpperLowerKind.Lower).ToList();
            RefreshDynamicGingiva(upperTooth, true, viewportLayout);
            RefreshDynamicGingiva(lowerTooth, false, viewportLayout);
            RefreshGingivaWithVisibility(showMode);
            viewportLayout.Invalidate();
        }

        void RefreshDynamicGingiva(List<ToothBlockReference> toothBrList, bool isUpper, DentureControl viewportLayout)
        {
            string layerName = isUpper ? UpperGingivaLayerName : LowerGingivaLayerName;
            // Removing and re-adding the layer clears the previous gingiva for this jaw before the
            // new parts are added.
            viewportLayout.Layers.Remove(layerName);
            viewportLayout.Layers.Add(new Layer(layerName));
            List<GingivaPart> gingivaParts = DynamicGingivaGeneration(toothBrList, isUpper);
            DynamicGingivaShow(gingivaParts, isUpper, viewportLayout);
        }

        /// <summary>
        /// Clears both cached bound-point sets, so the next RefreshAllGingivaWithTooth with a step
        /// index recomputes them from the current tooth surfaces.
        /// </summary>
        public void SetSurfaceBoundPoint()
        {
            _upperGingivaBoundPoints = null;
            _lowerGingivaBoundPoints = null;
        }

        /// <summary>
        /// This reads the upper worker, which must already exist.
        /// </summary>
        public bool UpperPlaneIsNull()
        {
            return _uppergingiva.PlaneIsNull();
        }

        public bool LowerPlaneIsNull()
        {
            return _lowergingiva.PlaneIsNull();
        }

        public void SetUpperGingivaPlane(Plane plane)
        {
            // This replaces the plane the upper worker uses; the upper worker must already exist.
            _uppergingiva.plane = plane;
        }

        public void SetLowerGingivaPlane(Plane plane)
        {
            _lowergingiva.plane = plane;
        }

        public void RefreshAllGingivaWithTooth(cyleLio.Windows.Controls.DentureControl viewportLayout,
            cyleLio.Core.DentalShowingMode showMode, int currentIndex)
        {
            try
            {
                var base_list = viewportLayout.Entities.Where(tooth => tooth is ToothBlockReference).Select(tooth => tooth as ToothBlockReference).ToList();
                if (base_list == null)
                    return;
                if (base_list.Count == 0)
                    return;
                List<ToothBlockReference> upperTooth = base_list.Where(tooth => tooth.Location == DentalUpperLowerKind.Upper).ToList();
                List<ToothBlockReference> lowerTooth = base_list.Where(tooth => tooth.Location == DentalUpperLowerKind.Lower).ToList();
                List<ToothBase> upperData = new List<ToothBase>();
                List<ToothBase> lowerData = new List<ToothBase>();
                for (int i = 0; i < upperTooth.Count; i++)
                {
                    upperData.Add(upperTooth[i].EntityRefed);
                }
                for (int j = 0; j < lowerTooth.Count; j++)
                {
                    lowerData.Add(lowerTooth[j].EntityRefed);
                }

                List<Mesh> mesh;
                List<LocalAxis> axis;
                List<List<int>> indexSet;
                List<List<Point3D>> boundpoints;
                List<int> index;
                List<Surface> surfaceTooth;

                GetData(upperTooth, out mesh, out axis, out indexSet, out boundpoints, out index, out surfaceTooth);
                // Selected bound points are computed once per jaw and reused on every later
                // refresh until SetSurfaceBoundPoint clears them. With no tooth surfaces, the
                // cache stays null and is retried next time.
                if (_upperGingivaBoundPoints == null)
                {
                    _upperGingivaBoundPoints = surfaceTooth.Count > 0 ? _uppergingiva.GetSelectedPoints(surfaceTooth, mesh, axis, index) : null;
                }
                List<List<Point3D>> selectedPoints = _upperGingivaBoundPoints;
                // A jaw with no teeth is skipped. A null BoundPoints on the first tooth selects full surface
                // generation; otherwise only the dynamic part is rebuilt.
                if (upperData.Count > 0 && upperData.First().BoundPoints == null)
                {
                    GingivaControlCallback(DentalType.Maxillary, mesh, axis, boundpoints, indexSet, selectedPoints, viewportLayout, currentIndex, upperData);
                }
                else if (upperData.Count > 0)
                {
                    GenerateDynamicGingivaPart(DentalType.Maxillary, viewportLayout, currentIndex, upperData);
                }

                GetData(lowerTooth, out mesh, out axis, out indexSet, out boundpoints, out index, out surfaceTooth);
                if (_lowerGingivaBoundPoints == null)
                {
                    _lowerGingivaBoundPoints = surfaceTooth.Count > 0 ? _lowergingiva.GetSelectedPoints(surfaceTooth, mesh, axis, index) : null;
                }
                selectedPoints = _lowerGingivaBoundPoints;
                if (lowerData.Count > 0 && lowerData.First().BoundPoints == null)
                {
                    GingivaControlCallback(DentalType.Mandibulary, mesh, axis, boundpoints, indexSet, selectedPoints, viewportLayout, currentIndex, lowerData);
                }
                else if (lowerData.Count > 0)
                {
                    GenerateDynamicGingivaPart(DentalType.Mandibulary, viewportLayout, currentIndex, lowerData);
                }

                RefreshGingivaWithVisibility(showMode);
                viewportLayout.Invalidate();
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        public void GenerateGingivaWithTooth(DentureControl viewportLayout, bool isUpper, int currentIndex)
        {
            try
            {
                var location = (isUpper ? DentalUpperLowerKind.Upper : DentalUpperLowerKind.Lower);
                var dentalType = isUpper ? DentalType.Maxillary : DentalType.Mandibulary;
                // Teeth with a VacuolesMesh are left out of gingiva generation.
                var toothList = viewportLayout.Entities.OfType<ToothBlockReference>().Where(t => t.VacuolesMesh == null && t.EntityRefed.Location == location).ToList();

                if (toothList == null)
                { return; }
                if (toothList.Count == 0)
                { return; }
                List<ToothBase> toothData = new List<ToothBase>();
                for (int i = 0; i < toothList.Count; i++)
                {
                    toothData.Add(toothList[i].EntityRefed);
                }
                List<Mesh> mesh;
                List<LocalAxis> axis;
                List<List<int>> indexSet;
                List<List<Point3D>> boundpoints;
                List<int> index;
                List<Surface> surfaceTooth;
                
                GetData(toothList, out mesh, out axis, out indexSet, out boundpoints, out index, out surfaceTooth);

                var gingivaWorker = isUpper ? _uppergingiva : _lowergingiva;
                if (gingivaWorker == null)
                { return; }
                // Unlike RefreshAllGingivaWithTooth, selected points are computed fresh on every
                // call rather than cached.
                var selectedPointList = surfaceTooth.Count > 0 ? gingivaWorker.GetSelectedPoints(surfaceTooth, mesh, axis, index) : null;

                if (toothData.First().BoundPoints == null)
                {
                    GingivaControlCallback(dentalType, mesh, axis, boundpoints, indexSet, selectedPointList, viewportLayout, currentIndex, toothData);
                }
                else
                {
                    GenerateDynamicGingivaPart(dentalType, viewportLayout, currentIndex, toothData);
                }
                viewportLayout.Invalidate();
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        void GingivaControlCallback(DentalType dentalType, List<Mesh> mesh, List<LocalAxis> axis, List<List<Point3D>> boundPoints, List<List<int>> indexSet, List<List<Point3D>> selectedPoints, DentureControl viewportLayout, int currentIndex, List<ToothBase> tooths)
        {
            
            try
            {
                // Step indices stored on entities are offset by Helper.BaseId. Callers pass the
                // raw step, and every lookup compares against the offset value.
                currentIndex = currentIndex + Helper.BaseId;
                string layerName = string.Empty;
                string materialName = string.Empty;
                string uvFileName = string.Empty;
                
                if (dentalType == DentalType.Maxillary)
                {
                    layerName = UpperGingivaLayerName;
                    materialName = Helper.Gingival_Upper_DefaultMaterials;
                    uvFileName = Dent.UpperGingivaUV;
                }
                if (dentalType == DentalType.Mandibulary)
                {
                    layerName = LowerGingivaLayerName;
                    materialName = Helper.Gingival_Lower_DefaultMaterials;
                    uvFileName = Dent.LowerGingivaUV;
                }
                // find gingiva with the same dentalType and step. If there already has gingiva, remove it;
                var gingiva = viewportLayout.Entities.OfType<GingivaSurface>().Where(
                        item => item.DentalType == dentalType && item.StepIndex == currentIndex).SingleOrDefault();

                if (gingiva != null)
                {
                  gingiva.RemoveFromViewport(viewportLayout, null);
                }
                GingivaWorker worker = null;
                if (dentalType == DentalType.Maxillary)
                {
                    worker = this._uppergingiva;
                }
                if (dentalType == DentalType.Mandibulary)
                {
                    worker = this._lowergingiva;
                }
                if (worker == null)
                {
                    return;
                }
                GingivaSurface surface = null;
                // Position-based generation is used when at least one tooth has intersection
                // points. Otherwise, or with no position lists at all, the index-set overload is
                // used.
                if (boundPoints.Count > 0)
                {
                    if (boundPoints.Where(t => t.Count > 0).Count() > 0)
                    {
                        surface = worker.GenerateSurfaceGingiva(dentalType, mesh, axis, boundPoints, tooths, selectedPoints, GingivaDirection.Vertical);
                    }
                    else
                    {
                        surface = worker.GenerateSurfaceGingiva(dentalType, mesh, axis, indexSet, tooths, GingivaDirection.Vertical);
                    }
                }
                else
                {
                    surface = worker.GenerateSurfaceGingiva(dentalType, mesh, axis, indexSet, tooths, GingivaDirection.Vertical);
                }
                // The jaw material carries the UV texture, and the cover material is shared by
                // both jaws.
                surface.SetGingivaMaterialWithSurface(materialName, Helper.Gingival_Cover_DefaultMaterials, uvFileName);

                // The step is stored with the offset so later lookups by jaw and step can find and
                // replace this surface.
                surface.StepIndex = currentIndex;
                    
                surface.AddIntoViewport(viewportLayout, layerName);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        void GenerateDynamicGingivaPart(DentalType dentalType, DentureControl viewportLayout, int currentIndex, List<ToothBase> toothList)
        {
            try
            {
                currentIndex = currentIndex + Helper.BaseId;
                string layerName = string.Empty;
                bool isUpper = false;
                if (dentalType == DentalType.Maxillary)
                {
                    layerName = UpperGingivaLayerName;
                    isUpper = true;
                }
                if (dentalType == DentalType.Mandibulary)
                {
                    layerName = LowerGingivaLayerName;
                    isUpper = false;
                }
                // find gingiva part with the same dentalType and step. If there already has one, remove it;
                var oldPart = viewportLayout.Entities.OfType<GingivaPart>().Where(
                        item => item.DentalType == dentalType && item.StepIndex == currentIndex).SingleOrDefault();
                if (oldPart != null)
                {
                    viewportLayout.Entities.Remove(oldPart);
                }
                // The previous part for this jaw and step is removed first, so only one part per
                // jaw and step stays in the viewport.
                GingivaPart part = DynamicGingivaGenerationByStep(toothList, isUpper);
                part.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                part.ColorMethod = colorMethodType.byLayer;
                part.StepIndex = currentIndex;
                part.AddIntoViewport(viewportLayout, layerName);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        public GingivaSurface GenerationSingleDentalGingivaWithTooth(cyleLio.Core.DentalType dentalType, List<ToothBase> toothList)
        {
            try
            {
                string materialName = string.Empty;
                string uvFileName = string.Empty;
                if (dentalType == DentalType.Maxillary)
                {
                    materialName = Helper.Gingival_Upper_DefaultMaterials;
                    uvFileName = Dent.UpperGingivaUV;
                }
                if (dentalType == DentalType.Mandibulary)
                {
                    materialName = Helper.Gingival_Lower_DefaultMaterials;
                    uvFileName = Dent.LowerGingivaUV;
                }
                GingivaWorker worker = null;
                if (dentalType == DentalType.Maxillary)
                {
                    worker = this._uppergingiva;
                }
                if (dentalType == DentalType.Mandibulary)
                {
                    worker = this._lowergingiva;
                }
                // Without a worker for this jaw, null is returned and no surface is built.
                if (worker == null)
                {
                    return null;
                }
                List<Mesh> mesh;
                List<LocalAxis> axis;
                List<List<int>> indexSet;
                List<List<Point3D>> boundpoints;
                List<int> index;
                List<Surface> surfaceTooth;

                GetData(toothList, out mesh, out axis, out indexSet, out boundpoints, out index, out surfaceTooth);
                var selectedPointList = surfaceTooth.Count > 0 ? worker.GetSelectedPoints(surfaceTooth, mesh, axis, index) : null;

                GingivaSurface surface;
                // This uses the same choice between position and index generation as
                // GingivaControlCallback, but the surface is returned instead of being added to a
                // viewport.
                if (boundpoints.Count > 0)
                {
                    if (boundpoints.Where(t => t.Count > 0).Count() > 0)
                    {
                        surface = worker.GenerateSurfaceGingiva(dentalType, mesh, axis, boundpoints, toothList, selectedPointList,GingivaDirection.Vertical);
                    }
                    else
                    {
                        surface = worker.GenerateSurfaceGingiva(dentalType, mesh, axis, indexSet, toothList, GingivaDirection.Vertical);
                    }
                }
                else
                {
                    surface = worker.GenerateSurfaceGingiva(dentalType, mesh, axis, indexSet, toothList, GingivaDirection.Vertical);
                }
                surface.SetGingivaMaterialWithSurface(materialName, Helper.Gingival_Cover_DefaultMaterials, uvFileName);
                return surface;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        public GingivaPart DynamicGingivaGenerationByStep(List<ToothBase> toothList, bool isUpper = true)
        {
            try
            {
                cymeTo.DynamicGingiva.CloseTeeth.GingivaMesh part = new cymeTo.DynamicGingiva.CloseTeeth.GingivaMesh(toothList, null, null, null, 0d);

                for (int j = 0; j < part.Mesh.Vertices.Length; j++)
                {
                    // Each vertex is replaced by a new Point3D with the same coordinates, so the
                    // returned part holds its own point instances.
                    part.Mesh.Vertices[j] = new Point3D(part.Mesh.Vertices[j].X, part.Mesh.Vertices[j].Y, part.Mesh.Vertices[j].Z);
                }
                // IsUpper and DentalType are set together so later lookups by DentalType find this
                // part.
                return new GingivaPart(part.Mesh.Vertices, part.Mesh.Triangles) { IsUpper = isUpper, DentalType = isUpper ? DentalType.Maxillary : DentalType.Mandibulary };
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        #region Data Utility
        void GetData(List<ToothBlockReference> toothBrList, out List<Mesh> mesh, out List<LocalAxis> axis)
        {
            try
            {
                mesh = new List<Mesh>();
                axis = new List<LocalAxis>();
                foreach (var t in toothBrList)
                {
                    mesh.Add(t.EntityRefed);
                    axis.Add(new LocalAxis(t.Position, t.BuccalVectorAxisX, t.DistalVectorAxisY, t.ExtrusionVectorAxisZ));
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
        }
        void GetData(List<ToothBase> toothList, out List<Mesh> mesh, out List<LocalAxis> axis)
        {
            try
            {
              mesh = new List<Mesh>();
              axis = new List<LocalAxis>();
                foreach (var t in toothList)
                {
                    mesh.Add(t );
                    axis.Add(new LocalAxis(t.Position, t.BuccalVector, t.DistalVector, t.ExtrusionVector));
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        void GetData(List<ToothBlockReference> toothBrList, out List<Mesh> mesh, out List<LocalAxis> axis, out List<List<int>> pointIndexSet, out List<List<Point3D>> pointPositionSet, out List<int> index, out List<Surface> surfaceTooth)
        {
            try
            {
                mesh = new List<Mesh>();
                axis = new List<LocalAxis>();
                pointIndexSet = new List<List<int>>();
                pointPositionSet = new List<List<Point3D>>();
                index = new List<int>();
                surfaceTooth = new List<Surface>();
                foreach (var t in toothBrList)
                {
                    mesh.Add(t.EntityRefed);
                    axis.Add(new LocalAxis(t.Position, t.BuccalVectorAxisX, t.DistalVectorAxisY, t.ExtrusionVectorAxisZ));
                    pointIndexSet.Add(t.IntersectionIndexSet);
                    pointPositionSet.Add(t.IntersectionPointSet);
                    // Num is converted to an int and kept at the same position as the tooth's mesh
                    // and axis.
                    index.Add(Convert.ToInt32(t.Num));
                    // SurfaceTooth takes precedence; otherwise the first entry of SurfaceToothList
                    // is used, and teeth with neither are skipped.
                    if (t.EntityRefed.SurfaceTooth != null)
                    {
                        surfaceTooth.Add(t.EntityRefed.SurfaceTooth);
                    }
                    else if (t.EntityRefed.SurfaceToothList != null && t.EntityRefed.SurfaceToothList.Count > 0)
                    {
                        surfaceTooth.Add(t.EntityRefed.SurfaceToothList[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        void GetData(List<ToothBase> toothList, out List<Mesh> mesh, out List<LocalAxis> axis,out List<List<int>> pointIndexSet, out List<List<Point3D>> pointPositionSet, out List<int> index, out List<Surface> surfaceTooth)
        {
            try
            {
            mesh = new List<Mesh>();
             axis = new List<LocalAxis>();
            pointIndexSet= new List<List<int>>();
                pointPositionSet = new List<List<Point3D>>();
            index = new List<int>();
                surfaceTooth = new List<Surface>();
                foreach (var t in toothList)
                {
                    mesh.Add(t   );
                    axis.Add(new LocalAxis(t.Position, t.BuccalVector, t.DistalVector, t.ExtrusionVector));
                    // A null index set is replaced by an empty list, so that list stays aligned
                    // with mesh. Intersection points are added only when present, so
                    // pointPositionSet can be shorter than mesh and is not aligned with it.
                    pointIndexSet.Add(t.IntersectionIndex ==null? new List<int>() : t.IntersectionIndex );
                    if (t.IntersectionPoints != null)
                    {
                        pointPositionSet.Add(t.IntersectionPoints);
                    }
                    index.Add(Convert.ToInt32(t.Num));
                    // Only teeth with a surface contribute here, so surfaceTooth is not aligned
                    // with mesh. Callers call GetSelectedPoints only when it is non-empty.
                    if (t.SurfaceTooth != null)
                    {
                        surfaceTooth.Add(t.SurfaceTooth);
                    }
                    else if (t.SurfaceToothList != null && t.SurfaceToothList.Count > 0)
                    {
                        surfaceTooth.Add(t.SurfaceToothList[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        public GingivaSurface UpdateGingivaWithToothBrPositionChanged(List<ToothBlockReference> toothBrList, ToothBlockReference toothBaseBr,  bool isUpper)
        {
            try
            {
            // Teeth are ordered by Num, so mesh and axis lists reach the worker in tooth-number
            // order whatever the caller's order.
            toothBrList = toothBrList.OrderBy(item => item.Num).ToList();

            List<Mesh> mesh = new List<Mesh>();
            List<LocalAxis> localAxis = new List<LocalAxis>();

            GetData(toothBrList, out mesh, out localAxis);

            GingivaSurface ret = null;
                if (isUpper)
                {
                    ret = _uppergingiva.UpdateSurfaceGingiva(toothBaseBr.EntityRefed.ToothIndex, mesh, localAxis);
                }
                else
                {
                    ret = _lowergingiva.UpdateSurfaceGingiva(toothBaseBr.EntityRefed.ToothIndex, mesh, localAxis);
                }
                return ret;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        public void UpdateGingivaWithToothBrPositionChangedWithSurface(devDept.Eyeshot.ViewportLayout viewportLayout, ToothBlockReference toothBr, Transformation relativeTransformation, bool isUpper, int currentIndex)
        {
            try
            {
                currentIndex = currentIndex + Helper.BaseId;
                int toothIndex = toothBr.EntityRefed.ToothIndex;
                DentalType dentalType = isUpper ? DentalType.Maxillary : DentalType.Mandibulary;

                // Only a surface for this jaw and step is updated in place. If none exists,
                // nothing is rebuilt.
                GingivaSurface surface = viewportLayout.Entities.OfType<GingivaSurface>().Where(
                        item => item.DentalType == dentalType && item.StepIndex == currentIndex).SingleOrDefault();
                if (surface == null)
                {
                    return;
                }
                    var gingivaWorker = isUpper ? _uppergingiva : _lowergingiva;
                    List<Point3D> interOutList = new List<Point3D>();
                    List<Point3D> outLastPoints = new List<Point3D>();
                    // The worker receives a clone of the tooth mesh and a transformation rebuilt
                    // from the row-ordered matrix. The displayed tooth entity is not passed in
                    // directly.
                    gingivaWorker.UpdateGingiva(surface as Surface, toothIndex, cyleLio.Extensions.MeshExtension.DeepClone(toothBr.EntityRefed as Mesh),
                        new Transformation(relativeTransformation.MatrixAsVectorByRow, true), outLastPoints, out interOutList);
                // The surface is regenerated first, and then the viewport entities, so the display
                // reflects the updated geometry.
                surface.Regen(0.9);
                viewportLayout.Entities.Regen();
                viewportLayout.Invalidate();
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        public void UpdateGingivaWithToothBrPositionChangedWithSurface_backup(devDept.Eyeshot.ViewportLayout viewportLayout, ToothBlockReference toothBr, int currentIndex)
        {
            try
            {
                currentIndex = currentIndex + Helper.BaseId;
                bool isUpper = toothBr.EntityRefed.Location == DentalUpperLowerKind.Upper;
                DentalType dentalType = isUpper ? DentalType.Maxillary : DentalType.Mandibulary;

                var bkSurface = viewportLayout.Entities.OfType<GingivaSurface>().Where(
                        item => item.DentalType == dentalType && item.StepIndex == currentIndex).SingleOrDefault();
                if (bkSurface == null)
                {
                    return;
                }
                // The new surface goes on the same layer as the surface it replaces, and takes
                // over its material settings.
                string strLayer = viewportLayout.Layers[bkSurface.LayerIndex].Name;
                var location = isUpper ? DentalUpperLowerKind.Upper : DentalUpperLowerKind.Lower;
                List<ToothBlockReference> toothBrList = viewportLayout.Entities.OfType<ToothBlockReference>()
                    .Where(item => item.VacuolesMesh == null && item.EntityRefed.Location == location).ToList();

                GingivaSurface surface = null;
                List<Mesh> mesh;
                List<LocalAxis> localAxis;
                List<List<int>> indexSet;
                List<List<Point3D>> positionSet;
                List<int> index;
                List<Surface> surfaceTooth;
                GetData(toothBrList, out mesh, out localAxis, out indexSet, out positionSet, out index, out surfaceTooth);

                List<ToothBase> toothData = new List<ToothBase>();
                for (int i = 0; i < mesh.Count; i++)
                {
                    toothData.Add(mesh[i] as ToothBase);
                }

                GingivaWorker gingivaWorker = isUpper ? _uppergingiva : _lowergingiva;
                var selectedPointList = surfaceTooth.Count > 0 ? gingivaWorker.GetSelectedPoints(surfaceTooth, mesh, localAxis, index) : null;

                if (positionSet.Count > 0 && positionSet.Where(t => t.Count > 0).Count() > 0)
                {
                    surface = gingivaWorker.GenerateSurfaceGingiva(dentalType, mesh, localAxis, positionSet, toothData, selectedPointList, GingivaDirection.Vertical);
                }
                else
                {
                    surface = gingivaWorker.GenerateSurfaceGingiva(dentalType, mesh, localAxis, indexSet, toothData, GingivaDirection.Vertical);
                }
                surface.StepIndex = currentIndex;
                surface.CopyMaterialInfoWithAnother(bkSurface);
                if (surface == null)
                {
                    return;
                }
                bkSurface.RemoveFromViewport(viewportLayout, null);
                surface.AddIntoViewport(viewportLayout, strLayer);
                viewportLayout.Invalidate();
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        #endregion 

        #region Material Process

        void RefreshMaterialsWithColorSchema(ColorSchema colorSchema)
        {
            try
            {
                // Tooth materials are built only once, on the first scheme change. Later scheme
                // changes rebuild only the gingiva and cover materials.
                if (!_toothMaterialCreated)
                {
                    ToothMaterialSetInViewportLayout();
                    _toothMaterialCreated = true;
                }
                CreateSharedMaterialWithColorSchema();
                ViewportLayout.Invalidate();
            }
            catch (Exception ex)
            {
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
        }

        void CreateSharedMaterialWithColorSchema()
        {
            #region Gingiva Shared Material

            Material uppersharedMaterial;
            Material lowerSharedMaterial;
            Material coverSharedMaterial;

            uppersharedMaterial = GetGingivaColorSchema(ColorSchema, this._uppergingivaLengthList);
            if (uppersharedMaterial != null)
            {
                // Each material is replaced under its key if present, or added if not, so entities
                // that refer to it by name pick up the new scheme.
                if (ViewportLayout.Materials.Keys.Contains(Helper.Gingival_Upper_DefaultMaterials))
                {
                    ViewportLayout.Materials[Helper.Gingival_Upper_DefaultMaterials] = uppersharedMaterial;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.Gingival_Upper_DefaultMaterials, uppersharedMaterial);
                }
            }

            lowerSharedMaterial = GetGingivaColorSchema(ColorSchema, this._lowergingivaLengthList);
            if (lowerSharedMaterial != null)
            {
                if (ViewportLayout.Materials.Keys.Contains(Helper.Gingival_Lower_DefaultMaterials))
                {
                    ViewportLayout.Materials[Helper.Gingival_Lower_DefaultMaterials] = lowerSharedMaterial;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.Gingival_Lower_DefaultMaterials, lowerSharedMaterial);
                }
            }

            // The cover material is always stored, even when the gingiva materials are skipped for
            // lack of widths.
            coverSharedMaterial = CreateGingivaCoverMaterial(ColorSchema);
            if (ViewportLayout.Materials.Keys.Contains(Helper.Gingival_Cover_DefaultMaterials))
            {
                ViewportLayout.Materials[Helper.Gingival_Cover_DefaultMaterials] = coverSharedMaterial;
            }
            else
            {
                ViewportLayout.Materials.Add(Helper.Gingival_Cover_DefaultMaterials, coverSharedMaterial);
            }
            #endregion
        }

        /// <summary>
        /// 根据当前颜色方案生成牙齿材料及其半透明材料，添加到DenturControl的Materials集合
        /// </summary>
        void ToothMaterialSetInViewportLayout()
        {
            string fileName = "";
            if (Helper.IsRealTooth)
            {
                fileName = "tooth_normal.bmp";
            }
            else
            {
                fileName = Helper.IsNewSurface ? "ledge_tooth_normal.bmp" : "dledge_tooth_normal.bmp";
            }

            #region Default Upper Material
            Material defaultMaterialUpper = GetDefaultMaterial(ColorSchema, fileName);
            // This overwrites the schema-specific specular, shininess, environment and ambient
            // from CreateToothMaterial, and sets the diffuse. So the upper and lower default tooth
            // materials look the same under every scheme.
            SetToothMaterialProperties(defaultMaterialUpper);
            if (defaultMaterialUpper != null)
            {
                var alphaMaterialUpper = new Material(
                    defaultMaterialUpper.Ambient, defaultMaterialUpper.Diffuse, defaultMaterialUpper.Specular, defaultMaterialUpper.Shininess, defaultMaterialUpper.Environment,
                    null, null);
                Color color = alphaMaterialUpper.Diffuse;
                // The alpha copy keeps the lighting values but drops the texture and halves the
                // diffuse alpha with integer division. For example, 255 becomes 127.
                alphaMaterialUpper.Diffuse = Color.FromArgb(color.A / 2, color.R, color.G, color.B);

                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothDefault_Upper_Normal))
                {
                    ViewportLayout.Materials[Helper.ToothDefault_Upper_Normal] = defaultMaterialUpper;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothDefault_Upper_Normal, defaultMaterialUpper);
                }
                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothDefault_Upper_Alpha_Normal))
                {
                    ViewportLayout.Materials[Helper.ToothDefault_Upper_Alpha_Normal] = alphaMaterialUpper;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothDefault_Upper_Alpha_Normal, alphaMaterialUpper);
                }
            }
            #endregion

            #region Default Lower Material
            if (Helper.IsRealTooth)
            {
                fileName = "tooth_normal.bmp";
            }
            else
            {
                fileName = Helper.IsNewSurface ? "ledge_tooth_normal_lower.bmp" : "dledge_tooth_normal_lower.bmp";
            }
            Material defaultMaterialLower = GetDefaultMaterial(ColorSchema, fileName);
            SetToothMaterialProperties(defaultMaterialLower);
            if (defaultMaterialLower != null)
            {
                var alphaMaterialLower = new Material(
                    defaultMaterialLower.Ambient, defaultMaterialLower.Diffuse, defaultMaterialLower.Specular, defaultMaterialLower.Shininess, defaultMaterialLower.Environment,
                    null, null);
                Color color = alphaMaterialLower.Diffuse;
                alphaMaterialLower.Diffuse = Color.FromArgb(color.A / 2, color.R, color.G, color.B);

                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothDefault_Lower_Normal))
                {
                    ViewportLayout.Materials[Helper.ToothDefault_Lower_Normal] = defaultMaterialLower;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothDefault_Lower_Normal, defaultMaterialLower);
                }
                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothDefault_Lower_Alpha_Normal))
                {
                    ViewportLayout.Materials[Helper.ToothDefault_Lower_Alpha_Normal] = alphaMaterialLower;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothDefault_Lower_Alpha_Normal, alphaMaterialLower);
                }
            }
            #endregion

            #region Except Selected Material
            // Unlike the upper and lower defaults, the materials from here on keep the
            // schema-specific specular and shininess from CreateToothMaterial.
            Material defaultMaterialNoHasSel = GetDefaultMaterial(ColorSchema, "tooth_normal.bmp");
            if (defaultMaterialNoHasSel != null)
            {
                var tmpDefaultMaterialNoHasSel = new Material(
                    defaultMaterialNoHasSel.Ambient, defaultMaterialNoHasSel.Diffuse, defaultMaterialNoHasSel.Specular, defaultMaterialNoHasSel.Shininess, defaultMaterialNoHasSel.Environment,
                    null, null);
                Color color = tmpDefaultMaterialNoHasSel.Diffuse;
                tmpDefaultMaterialNoHasSel.Diffuse = Color.FromArgb(color.A / 2, color.R, color.G, color.B);

                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothDefault_ExceptSelected))
                {
                    ViewportLayout.Materials[Helper.ToothDefault_ExceptSelected] = defaultMaterialNoHasSel;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothDefault_ExceptSelected, defaultMaterialNoHasSel);
                }
                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothDefault_Alpha_ExceptSelected))
                {
                    ViewportLayout.Materials[Helper.ToothDefault_Alpha_ExceptSelected] = tmpDefaultMaterialNoHasSel;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothDefault_Alpha_ExceptSelected, tmpDefaultMaterialNoHasSel);
                }
            }
            #endregion

            #region Hover Except Selected Material
            Material hoverMaterialNoHasSel = GetDefaultMaterial(ColorSchema, "dledge_tooth_normal_hover.bmp");
            if (hoverMaterialNoHasSel != null)
            {
                var hoverMaterial_AlphaNoHasSel = new Material(
                    hoverMaterialNoHasSel.Ambient, hoverMaterialNoHasSel.Diffuse, hoverMaterialNoHasSel.Specular, hoverMaterialNoHasSel.Shininess, hoverMaterialNoHasSel.Environment,
                    null, null);
                Color color = hoverMaterial_AlphaNoHasSel.Diffuse;
                hoverMaterial_AlphaNoHasSel.Diffuse = Color.FromArgb(color.A / 2, color.R, color.G, color.B);

                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothHover_ExceptSelected))
                {
                    ViewportLayout.Materials[Helper.ToothHover_ExceptSelected] = hoverMaterialNoHasSel;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothHover_ExceptSelected, hoverMaterialNoHasSel);
                }
                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothHover_Alpha_ExceptSelected))
                {
                    ViewportLayout.Materials[Helper.ToothHover_Alpha_ExceptSelected] = hoverMaterial_AlphaNoHasSel;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothHover_Alpha_ExceptSelected, hoverMaterial_AlphaNoHasSel);
                }
            }
            #endregion

            #region Selected Material
            // Selected and Hover are both built from the same hover bitmap, so they differ only in
            // the keys they are stored under.
            Material defaultMaterialHasSel = GetDefaultMaterial(ColorSchema, "tooth_normal_hover.bmp");
            if (defaultMaterialHasSel != null)
            {
                var tmp = new Material(
                    defaultMaterialHasSel.Ambient, defaultMaterialHasSel.Diffuse, defaultMaterialHasSel.Specular, defaultMaterialHasSel.Shininess, defaultMaterialHasSel.Environment,
                    null, null);
                Color color = tmp.Diffuse;
                tmp.Diffuse = Color.FromArgb(color.A / 2, color.R, color.G, color.B);

                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothDefault_Selected))
                {
                    ViewportLayout.Materials[Helper.ToothDefault_Selected] = defaultMaterialHasSel;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothDefault_Selected, defaultMaterialHasSel);
                }
                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothDefault_Alpha_Selected))
                {
                    ViewportLayout.Materials[Helper.ToothDefault_Alpha_Selected] = tmp;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothDefault_Alpha_Selected, tmp);
                }
            }
            #endregion

            #region Hover Material
            Material hoverMaterial = GetDefaultMaterial(ColorSchema, "tooth_normal_hover.bmp");
            if (hoverMaterial != null)
            {
                var hoverMaterial_Alpha = new Material(
                    hoverMaterial.Ambient, hoverMaterial.Diffuse, hoverMaterial.Specular, hoverMaterial.Shininess, hoverMaterial.Environment,
                    null, null);
                Color color = hoverMaterial_Alpha.Diffuse;
                hoverMaterial_Alpha.Diffuse = Color.FromArgb(color.A / 2, color.R, color.G, color.B);

                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothHover_Normal))
                {
                    ViewportLayout.Materials[Helper.ToothHover_Normal] = hoverMaterial;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothHover_Normal, hoverMaterial);
                }
                if (ViewportLayout.Materials.Keys.Contains(Helper.ToothHover_Alpha_Normal))
                {
                    ViewportLayout.Materials[Helper.ToothHover_Alpha_Normal] = hoverMaterial_Alpha;
                }
                else
                {
                    ViewportLayout.Materials.Add(Helper.ToothHover_Alpha_Normal, hoverMaterial_Alpha);
                }
            }
            #endregion
        }

        Material GetDefaultMaterial(ColorSchema a, string DefaultUpperName = "tooth_normal.bmp")
        {
            return CreateToothMaterial(DefaultUpperName, a);
        }

        Material CreateToothMaterial(string fileName, ColorSchema colorSchema)
        {
            Material retMaterial = new Material(CreateResourceImage("/cyleLio;component/Resources/" + fileName));
            // Ambient and environment are fixed here; only specular and shininess depend on the
            // scheme.
            retMaterial.Ambient = Color.Black;
            retMaterial.Environment = 0f;

            switch (colorSchema)
            {
                case ColorSchema.Normal:
                    retMaterial.Specular = ColorTranslator.FromHtml("#f5c686");
                    retMaterial.Shininess = 0.99f;
                    break;
                case ColorSchema.Natural:
                    retMaterial.Specular = Color.Black;
                    retMaterial.Shininess = 0f;
                    break;
                case ColorSchema.Vivid:
                    retMaterial.Specular = Color.Black;
                    retMaterial.Shininess = 0f;
                    break;
            }
            return retMaterial;
        }

        void SetToothMaterialProperties(Material material)
        {
            material.Specular = Color.FromArgb(255, 33, 33, 33);
            // Diffuse is forced to near-white with full alpha, which the alpha variants then
            // halve.
            material.Diffuse = Color.FromArgb(255, 255, 251, 242);
            material.Ambient = Color.Black;
            material.Shininess = 0.8f;
            material.Environment = 0.02f;
        }

        Bitmap CreateResourceImage(string resourcePath)
        {
            StreamResourceInfo streamInfo = null;
            try
            {
                // The path is a pack resource inside the cyleLio assembly; the bitmap is read from
                // that resource stream.
                streamInfo = Application.GetResourceStream(new Uri(resourcePath, UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return new Bitmap(streamInfo.Stream);
        }

        /// <summary>
        /// 根据不同的图片创建牙龈材料，对上下牙龈分开处理，
        /// presentation库用BitmapUtility类处理主色和次色得到新色
        /// </summary>
        /// <param name="colorSchema"></param>
        /// <param name="widthList"></param>
        /// <returns></returns>
        public Material GetGingivaColorSchema(ColorSchema colorSchema, List<double> widthList)
        {
            // With no widths, null is returned, and CreateSharedMaterialWithColorSchema then keeps
            // whatever material is already stored under that key.
            if(widthList == null || widthList.Count == 0)
            {
                return null;
            }
            #region Gingiva material

            StreamResourceInfo deafultStreamInfo = null;
            StreamResourceInfo deafultStreamInfo2 = null;

            System.IO.Stream normalStream = null;
            System.IO.Stream secondStream = null;

            // The texture images are chosen by the current ColorSchema property, while the
            // specular settings below use the parameter. CreateSharedMaterialWithColorSchema
            // passes the property, so both agree on that path. Normal uses its main image for both
            // streams.
            switch (this.ColorSchema)
            {
                case ColorSchema.Normal:
                    {
                        deafultStreamInfo = Application.GetResourceStream(new Uri("/cyleLio;component/Resources/uv_gengyaNormal_main.jpg", UriKind.RelativeOrAbsolute));
                        deafultStreamInfo2 = Application.GetResourceStream(new Uri("/cyleLio;component/Resources/uv_gengyaNormal_main.jpg", UriKind.RelativeOrAbsolute));
                        break;
                    }
                case ColorSchema.Natural:
                    {
                        deafultStreamInfo = Application.GetResourceStream(new Uri("/cyleLio;component/Resources/uv_gengyawhite_main.jpg", UriKind.RelativeOrAbsolute));
                        deafultStreamInfo2 = Application.GetResourceStream(new Uri("/cyleLio;component/Resources/uv_gengyawhite_second.jpg", UriKind.RelativeOrAbsolute));
                        break;
                    }
                case ColorSchema.Vivid:
                    {
                        deafultStreamInfo = Application.GetResourceStream(new Uri("/cyleLio;component/Resources/uv_gengyaVivid_main.jpg", UriKind.RelativeOrAbsolute));
                        deafultStreamInfo2 = Application.GetResourceStream(new Uri("/cyleLio;component/Resources/uv_gengyaVivid_second.jpg", UriKind.RelativeOrAbsolute));
                        break;
                    }
            }

            normalStream = deafultStreamInfo.Stream;
            secondStream = deafultStreamInfo2.Stream;

            // The main and second images are combined over the width list, giving one texture for
            // the whole arch.
            Bitmap currentGingivaBit = BitmapUtility.GenerateBitmap(widthList, normalStream, secondStream, 0d);

            var Material = new Material(currentGingivaBit);
            Material.Ambient = Color.Black;
            Material.Environment = 0.02f;
            switch (colorSchema)
            {
                case ColorSchema.Normal:
                    {
                        Material.Specular = ColorTranslator.FromHtml("#f5c686");
                        Material.Shininess = 0.99f;
                        break;
                    }
                case ColorSchema.Natural:
                    {
                        Material.Specular = ColorTranslator.FromHtml("#fff6caaa");
                        Material.Shininess = 0.5f;
                        break;
                    }
                case ColorSchema.Vivid:
                    {
                        Material.Specular = Color.Black;
                        Material.Shininess = 0f;
                        break;
                    }
            }

            #endregion

            return Material;
        }

        List<Bitmap> GetBitmapSetInColorScheme(ColorSchema a, int step = 0)
        {
            List<Bitmap> ret = new List<Bitmap>();

            if (a == ColorSchema.Normal)
            {
                Bitmap tmp = CreateResourceImage("/cyleLio;component/Resources/uv_gengyaNormal_main.jpg");
                ret.Add(tmp);
                return ret;
            }
            #region other

            Bitmap deafaultBitMap = null;

            Bitmap partUnSBitMap = null;
            Bitmap midSBitMap = null;
            Bitmap partSBitMap = null;

            #region get image
            if (a == ColorSchema.Natural)
            {
                deafaultBitMap = CreateResourceImage("/cyleLio;component/Resources/uv_gengyawhite_main.jpg");
                partUnSBitMap = CreateResourceImage("/cyleLio;component/Resources/uv_gengyawhite_partunselect.jpg");
                midSBitMap = CreateResourceImage("/cyleLio;component/Resources/uv_gengyawhite_mid.jpg");
                partSBitMap = CreateResourceImage("/cyleLio;component/Resources/uv_gengyawhite_part.jpg");
            }
            if (a == ColorSchema.Vivid)
            {
                deafaultBitMap = CreateResourceImage("/cyleLio;component/Resources/uv_gengyaVivid_main.jpg");
                partUnSBitMap = CreateResourceImage("/cyleLio;component/Resources/uv_dulijuhe_partunselect.jpg");
                midSBitMap = CreateResourceImage("/cyleLio;component/Resources/uv_dulijuhe_mid.jpg");
                partSBitMap = CreateResourceImage("/cyleLio;component/Resources/uv_dulijuhe_part.jpg");
            }
            #endregion

            // Normal returns one bitmap. The other schemes return 3 × step copies of the main
            // image, followed by three part images. For example, step 2 gives 6 + 3 = 9 bitmaps.
            for (int i = 0; i < 3 * step; i++)
            {
                // Each copy is a new Bitmap, so entries do not share one instance.
                Bitmap curBit = new Bitmap(deafaultBitMap);
                ret.Add(curBit);
            }

            ret.Add(partUnSBitMap);
            ret.Add(midSBitMap);
            ret.Add(partSBitMap);

            #endregion

            return ret;
        }

        private Material CreateGingivaCoverMaterial(ColorSchema a)
        {
            Bitmap stuffBImage = null;
            string resourcePath = "/cyleLio;component/Resources/";
            #region Identify the stuff material in DenturControl

            switch (a)
            {
                case ColorSchema.Natural:
                    stuffBImage = CreateResourceImage(resourcePath + "StaticGingiva_Real.jpg");
                    break;
                case ColorSchema.Vivid:
                    stuffBImage = CreateResourceImage(resourcePath + "StaticGingiva_Vivid.jpg");
                    break;
                case ColorSchema.Normal:
                    stuffBImage = CreateResourceImage(resourcePath + "tooth_normal.bmp");
                    break;
                // An unlisted scheme leaves the image null and still returns a material.
                default:
                    break;
            }
            #endregion

            return new Material(stuffBImage)
            {
                Ambient = Color.Black,
                Environment = 0f,
                Specular = Color.Black,
            };
        }

        public void SetToothMaterial(List<ToothBlockReference> toothList)
        {
            try
            {
                // Teeth are split by the jaw of the referenced tooth, and each jaw keeps its own
                // mesh and axis lists.
                var upperToothList = toothList.Where(t => t.EntityRefed.Location == DentalUpperLowerKind.Upper).ToList();
                var lowerToothList = toothList.Where(t => t.EntityRefed.Location == DentalUpperLowerKind.Lower).ToList();
                List<Mesh> upperMesh = new List<Mesh>();
                List<Mesh> lowerMesh = new List<Mesh>();

                List<LocalAxis> upperAxis = new List<LocalAxis>();
                List<LocalAxis> lowerAxis = new List<LocalAxis>();

                GetData(upperToothList, out upperMesh, out upperAxis);
                GetData(lowerToothList, out lowerMesh, out lowerAxis);

                List<ToothBase> upperData = new List<ToothBase>();
                List<ToothBase> lowerData = new List<ToothBase>();

                for (int i = 0; i < upperMesh.Count; i++)
                {

                    upperData.Add(upperMesh[i] as ToothBase);
                }
                for (int j = 0; j < lowerMesh.Count; j++)
                {
                    lowerData.Add(lowerMesh[j] as ToothBase);
                }
                // Widths for each jaw are stored for the gingiva textures built when the scheme is
                // applied below.
                _uppergingivaLengthList = _uppergingiva.GetLengths(upperMesh, upperAxis, upperData);
                _lowergingivaLengthList = _lowergingiva.GetLengths(lowerMesh, lowerAxis, lowerData);
                

                // Setting the property runs RefreshMaterialsWithColorSchema only when the value
                // changes, and that refresh reads the length lists filled just above. The lists
                // must therefore be set first. If the scheme is already Natural, no refresh
                // happens here.
                this.ColorSchema = ColorSchema.Natural;
            }
            catch (Exception ex)
            {
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
        }
        #endregion
    }
}
