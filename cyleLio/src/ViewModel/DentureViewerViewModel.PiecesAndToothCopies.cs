/*
 * Turns the plan's upper and lower arches into one displayable block per tooth, and provides
 * helpers for clearing view state, showing the approval and staging panels, collecting IPR space
 * records per step, and making and removing copied tooth blocks. CreatePieces clones each arch
 * slot and builds an entity list for it: the tooth, a mesh from AbstractTeeth.Mnteeth, its
 * surfaces and a number label. It wraps that list with AddToBlock and sets each block's visibility
 * from step 0's treat infos. It also refills the shared gingivaBaseTeeth list, slot by slot.
 * FindCopyTooth uses DeepCloneSingleTooth to build a Vacuoles copy of a neighbouring tooth, and
 * ClearVacuoles removes those copies from the active viewport.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.View;
using cyleLio.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using MessageBox = System.Windows.MessageBox;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using cymeTo.MethodAlgorithm;
using cymeTo.ClinicalDiagnosis;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using Key = System.Windows.Input.Key;
using Tooth = cyleLio.Core.Model.Tooth;
using cyleLio.AnalysisV1.Tooth;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 义齿界面ViewModel
    /// </summary>
    public partial class DentureViewerViewModel : ViewModelBase
    {
        #region methods
        /// <summary>
        /// Runs the upper arch and then the lower arch. output gets one entry per arch slot, with
        /// null for an empty slot, so its positions follow slot order. The returned list holds
        /// blocks only for present teeth. On any exception both lists come back empty instead of
        /// throwing.
        /// </summary>
        private List<ToothBlockReference> CreatePieces(DentureControl vp, out List<ToothBase> output)
        {
            try
            {

                var output2 = new List<ToothBlockReference>();
                output = new List<ToothBase>();

                // k counts only present teeth, so ToothIndex stays dense within an arch. If slots
                // 0 and 1 hold teeth, slot 2 is empty and slot 3 holds a tooth, the indexes are 0,
                // 1, then 2.
                int k = 0;

                if (Plan.Denture.UpperMandible != null)
                {
                    for (int i = 0; i < Plan.Denture.UpperMandible.Teeth.Count; i++)
                    {
                        // The cast with "as" yields null both for an empty slot and for an item
                        // that is not a ToothBase. Cloning keeps later edits off the plan's own
                        // mandible objects.
                        ToothBase tooth = (Plan.Denture.UpperMandible.Teeth[i] as ToothBase)?.Clone() as ToothBase;
                        if (tooth == null)
                        {
                            // Upper slot i is recorded as missing tooth number i + 1, so slot 0
                            // gives 1 and slot 15 gives 16. Null is still appended so later slots
                            // keep their positions in output.
                            Plan.LackedTooth.Add(i + 1);
                            output.Add(tooth);
                            continue;
                        }
                        tooth.ToothIndex = k++;
                        output.Add(tooth);
                        if (tooth is Tooth)
                        {
                            // For upper teeth, a Num above 8 counts as left: "9" gives Left and
                            // "8" gives Right. A Num that Convert.ToInt32 cannot parse throws and
                            // ends in the catch block.
                            tooth.Side = (Convert.ToInt32(tooth.Num) > 8)
                                ? DentalLeftRightKind.Left
                                : DentalLeftRightKind.Right;
                            tooth.Location =
                                (Convert.ToInt32(tooth.Num) <= 16)
                                ? DentalUpperLowerKind.Upper
                                : DentalUpperLowerKind.Lower;
                        }
                        // A second clone is the object placed in the block, so the ToothBase in
                        // output and the displayed entity are separate instances.
                        var tooth2 = (tooth as ToothBase).Clone() as ToothBase;
                        ToothBlockReference do1 = null;


                        List<Entity> items = new List<Entity>();


                        tooth2.ApplyMaterial(Helper.ToothDefault_Upper_Normal, textureMappingType.Cubic, 1, 1);
                        items.Add(tooth2);

                        // The mesh is built from tooth2's vertices and triangles, with a local
                        // axis from its position and its buccal, distal and extrusion vectors. The
                        // result is tagged "IPR_MESH" in EntityData, which marks it among the
                        // block's entities.
                        var tooth_mesh = AbstractTeeth.Mnteeth(new ComputableMesh(new Mesh(tooth2.Vertices, tooth2.Triangles)), new LocalAxis(tooth2.Position, tooth2.BuccalVector, tooth2.DistalVector, tooth2.ExtrusionVector), tooth2.CutEdgeCenterPoint, tooth2.GingivaEdgeCenterPoint, tooth2);
                        
                        tooth_mesh.EntityData = "IPR_MESH";
                           
                        items.Add(tooth_mesh);

                        Text txt = null;
                        if (tooth2.IsNewSurface)
                        {
                            // A new-surface tooth adds its surfaces and label anchor only when
                            // SurfaceToothList holds exactly two surfaces. The anchor is the
                            // closest point to FacialAxisPoint on a surface rebuilt from
                            // ToothSurList[0], which is a separate list from SurfaceToothList.
                            if (tooth2.SurfaceToothList != null && tooth2.SurfaceToothList.Count == 2)
                            {
                                tooth2.SurfaceToothList.ForEach(surface =>
                                {
                                    items.Add(surface);
                                });

                                Point3D point = new Point3D();
                                Surface surface1 = new Surface(tooth2.ToothSurList[0].DegreeU, tooth2.ToothSurList[0].KnotVectorU, tooth2.ToothSurList[0].DegreeV, tooth2.ToothSurList[0].KnotVectorV, tooth2.ToothSurList[0].Points);
                                surface1.ClosestPointTo(tooth2.FacialAxisPoint, out point);

                                txt = CreateToothNumberText(tooth2, point);
                            }

                        }
                        else
                        {
                            // On this path the single SurfaceTooth is switched to by-layer colour
                            // with the upper material before it joins the block, and it supplies
                            // the label anchor.
                            if (tooth2.SurfaceTooth != null)
                            {
                                Surface surface = tooth2.SurfaceTooth;
                                surface.ColorMethod = colorMethodType.byLayer;
                                surface.MaterialName = Helper.ToothDefault_Upper_Normal;
                                items.Add(surface);
                                Point3D point = new Point3D();
                                surface.ClosestPointTo(tooth2.FacialAxisPoint, out point);
                                txt = CreateToothNumberText(tooth2, point);
                            }
                        }

                        // If neither surface path produced a label, the text is created with a
                        // null point, so every block gets a number label.
                        if (txt == null)
                        {
                            txt = CreateToothNumberText(tooth2, null);
                        }

                        items.Add(txt);

                        // Pontics are added with the pontic colour and a false flag. Tooth and
                        // Teen pieces use the default tooth colour.
                        if (tooth2 is Pontic)
                        {
                            do1 = AddToBlock(vp, tooth2.Id, vp.Blocks, items.ToArray(), Helper.PonticToothColor, false);
                        }
                        if (tooth2 is Tooth || tooth2 is Teen)
                        {
                            do1 = AddToBlock(vp, tooth2.Id, vp.Blocks, items.ToArray(), Helper.DefaultToothColor);

                        }

                        //ToothBase_Upper_Lower
                        vp.ToothUpperOrLowerViewModeChanged += do1.MakeVisible;
                        // Each block listens for the viewport's upper/lower view-mode change
                        // through MakeVisible, and reports its own visibility changes to
                        // ToothBaseerence_VisibleChanged.
                        do1.VisibleChanged += ToothBaseerence_VisibleChanged;

                        // Exelcymosis is read from the first step's TreatInfos at Num - 1, so Num
                        // "11" reads TreatInfos[10]. Plan.Steps must be non-empty and TreatInfos
                        // must cover that index. A flagged tooth starts hidden.
                        bool isExelcymosis = Plan.Steps[0].TreatInfos[Convert.ToInt32(do1.EntityRefed.Num) - 1].IsExelcymosis;
                        do1.IsExelcymosis = isExelcymosis;
                        do1.Visible = !isExelcymosis;
                        output2.Add(do1);
                    }
                }

                if (Plan.Denture.LowerMandible != null)
                {
                    // k is reset here, so lower-arch ToothIndex values also start at 0.
                    k = 0;
                    for (int i = 0; i < Plan.Denture.LowerMandible.Teeth.Count; i++)
                    {
                        ToothBase tooth = (Plan.Denture.LowerMandible.Teeth[i] as ToothBase)?.Clone() as ToothBase;
                        if (tooth != null)
                        {
                            tooth.ToothIndex = k;
                            k++;
                        }
                        output.Add(tooth);

                        if (tooth == null)
                        {
                            // Lower slot i is recorded as missing tooth number i + 17, so slot 0
                            // gives 17 and slot 15 gives 32.
                            Plan.LackedTooth.Add(i + 17);
                            continue;
                        }
                        if (tooth is Tooth)
                        {
                            // For lower teeth, a Num of 24 or less counts as left: "24" gives Left
                            // and "25" gives Right. The Location test below gives Lower for any
                            // Num above 16.
                            tooth.Side = (Convert.ToInt32(tooth.Num) <= 24)
                                ? DentalLeftRightKind.Left
                                : DentalLeftRightKind.Right;
                            tooth.Location =
                                (Convert.ToInt32(tooth.Num) <= 16)
                                    ? DentalUpperLowerKind.Upper
                                    : DentalUpperLowerKind.Lower;
                        }
                        var tooth2 = (tooth as ToothBase).Clone() as ToothBase;
                        ToothBlockReference do1 = null;

                        List<Entity> items = new List<Entity>();
                        // Same block-building steps as the upper loop, but with the lower default
                        // material on both the tooth and its single surface.
                        tooth2.ApplyMaterial(Helper.ToothDefault_Lower_Normal, textureMappingType.Cubic, 1d, 1d);
                        items.Add(tooth2);

                        var tooth_mesh = AbstractTeeth.Mnteeth(new ComputableMesh(new Mesh(tooth2.Vertices, tooth2.Triangles)), new LocalAxis(tooth2.Position, tooth2.BuccalVector, tooth2.DistalVector, tooth2.ExtrusionVector), tooth2.CutEdgeCenterPoint, tooth2.GingivaEdgeCenterPoint, tooth2);
                        tooth_mesh.EntityData = "IPR_MESH";
                        items.Add(tooth_mesh);


                        Text txt = null;

                        if (tooth2.IsNewSurface)
                        {
                            if (tooth2.SurfaceToothList != null && tooth2.SurfaceToothList.Count == 2)
                            {
                                tooth2.SurfaceToothList.ForEach(surface =>
                                {
                                    items.Add(surface);
                                });

                                Point3D point = new Point3D();
                                Surface surface1 = new Surface(tooth2.ToothSurList[0].DegreeU, tooth2.ToothSurList[0].KnotVectorU, tooth2.ToothSurList[0].DegreeV, tooth2.ToothSurList[0].KnotVectorV, tooth2.ToothSurList[0].Points);
                                surface1.ClosestPointTo(tooth2.FacialAxisPoint, out point);

                                txt = CreateToothNumberText(tooth2, point);
                            }

                        }
                        else
                        {
                            if (tooth2.SurfaceTooth != null)
                            {
                                Surface surface = tooth2.SurfaceTooth;
                                surface.ColorMethod = colorMethodType.byLayer;
                                surface.MaterialName = Helper.ToothDefault_Lower_Normal;
                                items.Add(surface);
                                Point3D point = new Point3D();
                                surface.ClosestPointTo(tooth2.FacialAxisPoint, out point);
                                txt = CreateToothNumberText(tooth2, point);
                            }
                        }

                        if (txt == null)
                        {
                            txt = CreateToothNumberText(tooth2, null);
                        }

                        items.Add(txt);

                        if (tooth2 is Pontic)
                        {
                            do1 = AddToBlock(vp, tooth2.Id, vp.Blocks, items.ToArray(), Helper.PonticToothColor, false);
                        }
                        if (tooth2 is Tooth || tooth2 is Teen)
                        {
                            do1 = AddToBlock(vp, tooth2.Id, vp.Blocks, items.ToArray(), Helper.DefaultToothColor);

                        }

                        //ToothBase_Upper_Lower
                        vp.ToothUpperOrLowerViewModeChanged += do1.MakeVisible;
                        do1.VisibleChanged += ToothBaseerence_VisibleChanged;
                        bool isExelcymosis = Plan.Steps[0].TreatInfos[Convert.ToInt32(do1.EntityRefed.Num) - 1].IsExelcymosis;
                        do1.IsExelcymosis = isExelcymosis;
                        do1.Visible = !isExelcymosis;
                        output2.Add(do1);
                    }
                }
                // gingivaBaseTeeth is replaced with output's entries, null placeholders included:
                // upper slots come first, then lower.
                gingivaBaseTeeth.Clear();
                output.ForEach(e =>
                {
                    gingivaBaseTeeth.Add(e);

                });

                return output2;

            }
            catch (Exception)
            {
                // The error is logged, the debugger breaks if one is attached, and empty lists are
                // returned instead of partial results.
                WriteError();
                if (Debugger.IsAttached)
                {
                    if (Debugger.IsAttached) Debugger.Break();
                }
                output = new List<ToothBase>();
                return new List<ToothBlockReference>();
            }
        }
        /// <summary>
        /// Resets the clinical diagnosis for the current patient with -1 for both trailing
        /// arguments. It then clears the view, drops the editor's ToothTransDic, clears the measure
        /// and clinical view models, and turns off the edit bar's attach animation.
        /// </summary>
        public void ClearData()
        {
            ClinicalDiagnosisVM.Reset(Helper.PatientInfo.id, UpdataClinicalUri, -1, -1);
            OnViewClear();
            WorkAreaVM.DentureEditorVM.ToothTransDic = null;
            InsertMeasureViewModel.ClearData();
            InsertClinicalViewModel.ClearData();
            SetAttachAnimationState(false);
        }
        /// <summary>
        /// Writes the flag straight to the EditBar3D in the main window's viewport layouts.
        /// </summary>
        private void SetAttachAnimationState(bool IsAttachAnimation)
        {
            Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.IsAttachAnimation = IsAttachAnimation;
        }

        public void ClearManager()
        {
            gingivaWorkerManager = null;
        }
        private void RefreshLeftToothListBox(List<ToothBase> Teeth)
        {
        }

        /// <summary>
        /// Swaps the block's referenced entity for a clone of newtooth. The old colour method and
        /// material name are read before the swap so the new entity keeps them. It is then
        /// transformed by the block's Transformation so it matches the block's placement. Errors
        /// are logged and rethrown.
        /// </summary>
        private void AddLayerList(ToothBlockReference tooth, ToothBase newtooth)
        {
            try
            {

                colorMethodType colorMethodTypepercolo = default(colorMethodType);
                var matialName = tooth.EntityRefed.MaterialName;
                colorMethodTypepercolo = tooth.EntityRefed.ColorMethod;
                tooth.EntityRefed = (newtooth as ToothBase).Clone() as ToothBase;
                tooth.EntityRefed.ColorMethod = colorMethodTypepercolo;
                tooth.EntityRefed.MaterialName = matialName;

                tooth.EntityRefed.TransformBy(tooth.Transformation);

            }
            catch (Exception e)
            {
                WriteError();
                throw e;
            }
        }
        /// <summary>
        /// Leaves grid_approve holding a single new ApproveViewControl bound to MainWindowVM and
        /// PatientApproveType. Existing children are removed first; otherwise the control is simply
        /// added.
        /// </summary>
        private void previewHeadPlay()
        {
            var mainwindow = Helper.GetMainWindow();
            if (mainwindow.wa.viewportLayouts.grid_approve.Children.Count > 0)
            {
                mainwindow.wa.viewportLayouts.grid_approve.Children.Clear();
                ApproveViewControl approveViewControl = new ApproveViewControl { VM = WorkAreaVM.MainWindowVM, CurrentApproveType = PatientApproveType };
                mainwindow.wa.viewportLayouts.grid_approve.Children.Add(approveViewControl);
            }
            else
            {
                ApproveViewControl approveViewControl = new ApproveViewControl { VM = WorkAreaVM.MainWindowVM, CurrentApproveType = PatientApproveType };
                mainwindow.wa.viewportLayouts.grid_approve.Children.Add(approveViewControl);
            }

        }
        /// <summary>
        /// Rebuilds the staging panel for one step: the play bar's current step when 3D controls
        /// are on, otherwise step 0. An index outside Plan.Steps throws, which is logged and
        /// rethrown.
        /// </summary>
        private void StagingShow()
        {
            try
            {
                var mainwindow = Helper.GetMainWindow();

                if (mainwindow.wa.viewportLayouts.grid_staging.Children.Count > 0)
                {
                    mainwindow.wa.viewportLayouts.grid_staging.Children.Clear();
                }

                int tmp = WorkAreaVM.DentureEditorVM.Is3DControlsOn ? WorkAreaVM.MainWindowVM.PlayBarVM.CurrentStepIndex : 0;

                var val = tmp;

                StagingViewControl step = new StagingViewControl
                {
                    StepSource = Plan.Steps,
                    ToothLacked = Plan.LackedTooth,
                    EditingStep = Plan.Steps[val],
                    EditingToothIndex = val,
                    CurrentStepToothTransInfo = Plan.Steps[val].TreatInfos,
                    CurrentStepIPRSpaceAddeds = Plan.Steps[val].AddedIPRs,
                    CurrentStepValue = val,
                    HeaderHeight = 50,
                    MarginThickness = new Thickness(30, 44, 30, -8)
                };

                // A two-way binding ties the control's CurrentStepValue to
                // MainWindowVM.CurrentStepIndex, so a step change on either side updates the
                // other.
                var binding = new System.Windows.Data.Binding("CurrentStepIndex") { Source = WorkAreaVM.MainWindowVM, Mode = System.Windows.Data.BindingMode.TwoWay };
                step.SetBinding(StagingViewControl.CurrentStepValueProperty, binding);
                mainwindow.wa.viewportLayouts.grid_staging.Children.Add(step);

            }
            catch (Exception e)
            {
                WriteError();
                throw e;
            }
        }


        /// <summary>
        /// Turns the play bar's comments off only when they are currently on.
        /// </summary>
        private void ChangeMenu()
        {
            if (WorkAreaVM.MainWindowVM.PlayBarVM.IsCommentsOn)
            {
                WorkAreaVM.MainWindowVM.PlayBarVM.IsCommentsOn = false;
            }
        }

        /// <summary>
        /// Returns the stored records from ReadSpaceInfo when there are any. Otherwise it builds
        /// one record per step that has at least one IPR site above the threshold.
        /// </summary>
        public List<SpaceRec> GetSpaceRec()
        {

            try
            {
                List<SpaceRec> spacerecs = ReadSpaceInfo();
                if (spacerecs == null)
                {
                    spacerecs = new List<SpaceRec>();
                    SpaceRec spacerec = new SpaceRec();
                    SpaceInfo spaceinfo = new SpaceInfo();

                    for (int i = 0; i < Plan.Steps.Count; i++)
                    {
                        // IPRSiteInfos are read right after StepIndex is set to i, so each step's
                        // entries come from the site infos present after that assignment.
                        StepIndex = i;
                        spacerec.SpaceInfos = new List<SpaceInfo>();
                        for (int intInd = 0; intInd < IPRSpaceManager.IPRSiteInfos.Count; intInd++)
                        {
                            // Only sites whose TrueValue is strictly greater than Threshold are
                            // kept; a value equal to the threshold is skipped. spaceinfo is
                            // reused, so each kept entry is added as a DeepClone.
                            if (IPRSpaceManager.IPRSiteInfos[intInd].TrueValue > spacerec.Threshold)
                            {
                                spaceinfo.SpaceValue = IPRSpaceManager.IPRSiteInfos[intInd].TrueValue;
                                spaceinfo.ToothOneNum = IPRSpaceManager.IPRSiteInfos[intInd].ToothOne.Num;
                                spaceinfo.ToothTwoNum = IPRSpaceManager.IPRSiteInfos[intInd].ToothTwo.Num;
                                spacerec.SpaceInfos.Add(spaceinfo.DeepClone());
                            }
                        }
                        // Steps with no qualifying site produce no record. spacerec is reused
                        // across steps, so it is deep-cloned before being stored; otherwise later
                        // steps would overwrite stored records.
                        if (spacerec.SpaceInfos.Count > 0)
                        {
                            spacerec.StepIndex = i;
                            spacerec.Threshold = spacerec.Threshold;
                            var val = spacerecs.FindIndex((e) =>
                            {

                                return (e.StepIndex == i);
                            });
                            if (val < 0)
                            {
                                spacerecs.Add(spacerec.DeepClone());
                            }
                            else
                            {
                                spacerecs[val].SpaceInfos.AddRange(spacerec.SpaceInfos);
                            }
                        }

                    }
                }
                return spacerecs;
            }
            catch (Exception e)
            {
                // Unlike the other helpers, this path does not call WriteError; it only breaks
                // into an attached debugger and rethrows.
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }
        public void ClearVacuoles()
        {
            try
            {

                // The matching blocks are copied into a list first, so removing them from Entities
                // does not change a collection that is still being enumerated.
                var VacuoleOBjlist= ActiveViewportLayout.Entities.Where((e)=> { return e is cyleLio.Model.ToothBlockReference; }).Select((e)=> { return e as cyleLio.Model.ToothBlockReference; }).ToList();

                if(VacuoleOBjlist != null && VacuoleOBjlist.Count > 0)
                {
                    VacuoleOBjlist.ForEach((e) => {
                        // Only blocks whose referenced entity is a Vacuoles copy are removed;
                        // ordinary tooth blocks stay.
                        if(e.EntityRefed is cyleLio.Core.Model.Vacuoles)
                        {
                            ActiveViewportLayout.Entities.Remove(e);
                        }
                    });
                }
              
            }
            catch (Exception e)
            {
                WriteError();
                throw e;
            }
        }
        /// <summary>
        /// Chooses which neighbour to copy: if toothOne is a molar, toothTwo is copied; else if
        /// toothTwo is a molar, toothOne is copied; otherwise toothTwo. A molar is therefore the
        /// source only when both teeth are molars.
        /// </summary>
        public ToothBlockReference FindCopyTooth(ToothBlockReference toothOne, ToothBlockReference toothTwo, int copyNum)
        {
            try
            {


                #region Find
                ToothBlockReference source = null;
                var bool1 = false;

                if ((toothOne.Type & ToothType.Molar) != 0)//磨牙
                {
                    source = DeepCloneSingleTooth(toothTwo);
                    // (copyNum - 1) / 8 + 1 maps tooth numbers to quadrants 1 to 4: 1-8 give 1,
                    // 9-16 give 2, 17-24 give 3, 25-32 give 4. For example, copyNum 10 gives 9 / 8
                    // + 1 = 2; if the source's Quad is 3, the copy is mirrored.
                    bool1 = (copyNum - 1) / 8 + 1 != toothTwo.Quad;
                }
                else if ((toothTwo.Type & ToothType.Molar) != 0)//磨牙
                {
                    source = DeepCloneSingleTooth(toothOne);
                    bool1 = (copyNum - 1) / 8 + 1 != toothOne.Quad;
                }
                else
                {
                    source = DeepCloneSingleTooth(toothTwo);
                    bool1 = (copyNum - 1) / 8 + 1 != toothTwo.Quad;
                }

                // A negative copyNum turns off mirroring whatever the quadrant comparison gave.
                if (copyNum < 0)
                {
                    bool1 = false;
                }

                if (bool1)
                {
                    // Mirroring negates the buccal X and distal Y axes and leaves the extrusion Z
                    // axis unchanged.
                    source.BuccalVectorAxisX = source.BuccalVectorAxisX * -1;
                    source.DistalVectorAxisY = source.DistalVectorAxisY * -1;
                }


                #endregion
                return source;
            }
            catch (Exception e)
            {
                WriteError();
                throw e;
            }
        }
        /// <summary>
        /// Builds a new block with an identity transform on the source's block name and viewport
        /// layout. Points and axis vectors are cloned, so changing the copy leaves the source
        /// untouched. The surface, beautify, root and number parts are left null, and the source's
        /// referenced entity is wrapped in a new Vacuoles.
        /// </summary>
        public ToothBlockReference DeepCloneSingleTooth(ToothBlockReference source)
        {
            try
            {

                ToothBlockReference final = new ToothBlockReference(new Identity(), source.BlockName, source.Viewportlayout)
                {
                    MesialPoint = (Point3D)source.MesialPoint.Clone(),
                    DistalPoint = (Point3D)source.DistalPoint.Clone(),
                    Position = (Point3D)source.Position.Clone(),
                    BuccalVectorAxisX = (Vector3D)source.BuccalVectorAxisX.Clone(),
                    DistalVectorAxisY = (Vector3D)source.DistalVectorAxisY.Clone(),
                    ExtrusionVectorAxisZ = (Vector3D)source.ExtrusionVectorAxisZ.Clone(),
                    DentalLocation = source.DentalLocation,
                    Location = source.Location,
                    SurTooth = null,
                    BeautifySurfaceTooth = null,
                    RootTooth = null,
                    NumTooth = null,
                    EntityRefed = new Vacuoles(source.EntityRefed),
                };

                final.EntityRefed.ApplyMaterial(Helper.ToothDefault_Upper_Normal, textureMappingType.Cubic, 1, 1);
                final.EntityRefed.Visible = true;
                // The post-increment uses the current counter value before raising it: if TEEN_ID
                // is 5, the name becomes "5-Vacuoles" and the counter becomes 6. This replaces the
                // block name copied from the source.
                final.BlockName = (DentalPlan.TEEN_ID++).ToString() + "-" + "Vacuoles";
                // Every copy gets Num "16", whatever the source tooth's number.
                final.EntityRefed.Num = "16";


                return final;
            }
            catch (Exception e)
            {
                WriteError();
                throw e;
            }
        }
        #endregion
    }
}
