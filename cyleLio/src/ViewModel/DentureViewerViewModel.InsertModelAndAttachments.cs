/*
 * Builds translucent tooth blocks for an insert step, shows only the insert entities of one step,
 * toggles the insert measure and clinical comparison panels, draws bracket meshes with left and
 * right link lines, and brings the attachment blocks in the viewport in line with the plan. The
 * bracket and attachment parts are linked: DrawBracketLinkLine ends by calling
 * RefreshAttachmentWithSpecifiedStepIndex for the current StepIndex. That refresh works by Id:
 * GetClearAttachmentsByAddAttachments and GetAddAttachmentsByClearAttachments split shown blocks
 * and planned attachments into those to clear and those to load. Both brackets and attachments are
 * read from the plan's first step only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyleLio.Core.Model;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using cyleLio.Common;
using System.IO;
using System.Diagnostics;
using cyleLio.Model;
using System.Windows;
using cyleLio.Model.Attachments;
using MsgBox = System.Windows.Forms.MessageBox;
using System.Drawing.Imaging;
using DrawRectangle = System.Drawing.Rectangle;
using System.Collections.ObjectModel;
using cyleLio.Windows.Controls;
using devDept.Graphics;
using cyleLio.Model.Attachments.Traditional.Linear;
using cyleLio.Core;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        #region 插入模型

        /// <summary>
        /// Gives one block reference per tooth that is non-null and has a SurfaceTooth, so the
        /// result can be shorter than toothBase. Each reference starts hidden and half transparent
        /// (alpha 125), and its color is set by the entity.
        /// </summary>
        List<ToothInsertBlockReference> CreateToothInsertBlock(List<ToothBase> toothBase, int insertIndex)
        {
            List<ToothInsertBlockReference> toothInsertBlockReferences = new List<ToothInsertBlockReference>();
            foreach (var item in toothBase)
            {
                if (item == null) continue;
                List<Entity> ToothInsertEntities = new List<Entity>();
                var surface = item.SurfaceTooth;
                if (surface != null)
                {
                    // The surface is rebuilt from cloned knot and control-point arrays, so the new
                    // surface does not share those array objects with the tooth model.
                    Surface surfaceCore = new Surface(surface.DegreeU, (double[])surface.KnotVectorU.Clone(), surface.DegreeV, (double[])surface.KnotVectorV.Clone(), (Point4D[,])surface.ControlPoints.Clone());
                    surfaceCore.ColorMethod = colorMethodType.byParent;
                    ToothInsertEntities.Add(surfaceCore);

                    // The block name joins the step and the tooth, so with insertIndex 3 and tooth
                    // Num 11 it is the prefix plus "3_11". This keeps block names apart across
                    // teeth and steps.
                    string blockName = Helper.EntityDataInsert + insertIndex + "_" + item.Num;
                    var ToothInsertBlockReference = AddToInsertBlock(blockName, ActiveViewportLayout.Blocks, ToothInsertEntities.ToArray());
                    // EntityData holds only the prefix and the step, without the tooth number, so
                    // every tooth of one step carries the same tag and can be matched by a single
                    // string compare.
                    ToothInsertBlockReference.EntityData = Helper.EntityDataInsert + insertIndex;
                    ToothInsertBlockReference.Color = System.Drawing.Color.FromArgb(125, 122, 214, 94);
                    ToothInsertBlockReference.ColorMethod = colorMethodType.byEntity;
                    ToothInsertBlockReference.Selectable = true;
                    ToothInsertBlockReference.Visible = false;
                    toothInsertBlockReferences.Add(ToothInsertBlockReference);
                }
            }
            return toothInsertBlockReferences;
        }

        public void RefreshInsertModel(int step, bool value)
        {
            // The flag is stored before the loop, so it is updated even though the loop only
            // changes entity visibility.
            IsInsertModelOn = value;
            // Only meshes, paths and dimensions are considered here. Everything of
            // these kinds that does not belong to the requested insert step is hidden, and items
            // with no EntityData are hidden too.
            foreach (var item in ActiveViewportLayout.Entities.Where(c => c is Mesh || c is LinearPath || c is Dimension).ToList())
            {
                if (item.EntityData != null)
                {
                    // A match needs value to be true and an exact string equal to the prefix plus
                    // step; step 2 matches only the tag ending in "2". When value is false, every
                    // item of these kinds ends up hidden.
                    if (value && item.EntityData.Equals(Helper.EntityDataInsert + step))
                    {
                        item.Visible = value;
                    }
                    else
                    {
                        item.Visible = false;
                    }
                }
                else
                {
                    item.Visible = false;
                }
            }
            ActiveViewportLayout.Invalidate();
        }

        public void ToggleInsertMeasureContrast(int step, bool value)
        {
            // The panel is shown only when more than one contrast photo is loaded, so with a
            // single photo it stays collapsed.
            InsertMeasureViewModel.LoadData(step, value);
            this.InsertMeasureVisible = this.InsertMeasureViewModel.ContrastPhotos.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ToggleInsertClinicalContrast(int step, bool value)
        {
            // The clinical panel is shown when the facial or the mouth check has at least one
            // photo.
            InsertClinicalViewModel.LoadData(step, value);
            InsertClinicalVisible = InsertClinicalViewModel.ClinicalSummaryDatas.FacialCheckDatas.Photos.Count > 0 || InsertClinicalViewModel.ClinicalSummaryDatas.MouthCheckDatas.Photos.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public void CloseInsertClinicalContrast()
        {
            InsertClinicalVisible = Visibility.Collapsed;
            // Data is cleared for the step index that the clinical view model reports, not for an
            // index passed in, and the play bar's diagnostics are closed after that.
            InsertClinicalViewModel.ClearData(InsertClinicalViewModel.GetInsertStepIndex());
            WorkAreaVM.MainWindowVM.PlayBarVM.CloseDiagnostics();
        }

        #endregion
       
        #region 矫治器

        private void DrawBracketLinkLine(ViewportLayout viewportLayout)
        {
            try
            {
                // Brackets are split by the first digit of TargetNum: "31" gives 3 > 2 and goes to
                // the right list, while "21" gives 2 and goes to the left list.
                List<Bracket> brackets = new List<Bracket>();
                List<Bracket> bracketRightList = new List<Bracket>();
                if (Plan.Steps.Count > 0)
                {
                    DentalTreatmentStep firstStep = Plan.Steps.First() as DentalTreatmentStep;
                    // A null collection is replaced on the step itself, so later readers of the
                    // first step see an empty collection instead of null.
                    if (firstStep.Brackets == null)
                        firstStep.Brackets = new ObservableCollection<Bracket>();
                    foreach (var item in firstStep.Brackets)
                    {
                        if (item != null && !string.IsNullOrEmpty(item.Model))
                        {
                            item.Number = Common.Helper.ConvertToothNum(item.TargetNum);
                            var path = Path.Combine(Helper.DictionaryData, "Bracket", item.Model);
                            // The OBJ is read from an application resource under the
                            // DictionaryData/Bracket folder, and only the first entity it yields
                            // is used as the bracket mesh.
                            ReadOBJ obj = new ReadOBJ(Application.GetResourceStream(new Uri(path, UriKind.RelativeOrAbsolute)).Stream, Mesh.edgeStyleType.Sharp);
                            obj.Unlock(Helper.Licensed);
                            obj.DoWork();
                            Mesh modelItem = obj.Entities[0] as Mesh;
                            // The mesh is tagged with the bracket prefix and the converted tooth
                            // number, then placed by the bracket's own transformation.
                            modelItem.EntityData = Helper.EntityDataBracket + item.Number;
                            modelItem.Color = System.Drawing.Color.FromArgb(255, 180, 180, 180);
                            modelItem.ColorMethod = colorMethodType.byEntity;
                            modelItem.TransformBy(item.Transformation);
                            viewportLayout.Entities.Add(modelItem);
                        }
                        // The side split runs for every bracket, including ones with no Model that
                        // got no mesh, so they still become vertices of a link line.
                        if (int.Parse(item.TargetNum.Substring(0, 1)) > 2)
                        {
                            bracketRightList.Add(item);
                            continue;
                        }
                        brackets.Add(item);
                    }
                    // Sorting by Number sets the order in which the polyline visits the brackets
                    // on each side.
                    brackets = SortBrackets(brackets);
                    bracketRightList = SortBrackets(bracketRightList);
                    Point3D[] callOutScrPt_Left = new Point3D[brackets.Count];
                    Point3D[] callOutScrPt_Right = new Point3D[bracketRightList.Count];
                    for (int i = 0; i < brackets.Count; i++)
                    {
                        // The local point (0, -1.5, 0) is offset 1.5 along the bracket's negative
                        // Y axis, and the transformation moves it into world space, so the line
                        // runs at that offset from each bracket.
                        Point3D point1 = new Point3D(0, -1.5, 0);
                        point1.TransformBy(brackets[i].Transformation);
                        callOutScrPt_Left[i] = point1;
                    }

                    for (int i = 0; i < bracketRightList.Count; i++)
                    {
                        Point3D point1 = new Point3D(0, -1.5, 0);
                        point1.TransformBy(bracketRightList[i].Transformation);
                        callOutScrPt_Right[i] = point1;
                    }
                    LinearPath _linearPath_Left = new LinearPath(new Point3D[] { });
                    LinearPath _linearPath_Right = new LinearPath(new Point3D[] { });
                    _linearPath_Left.Vertices = callOutScrPt_Left;
                    _linearPath_Right.Vertices = callOutScrPt_Right;
                    _linearPath_Left.ColorMethod = colorMethodType.byEntity;
                    _linearPath_Left.LineWeightMethod = colorMethodType.byEntity;
                    _linearPath_Left.EntityData = "BracketLinkLineLeft";
                    _linearPath_Left.Color = System.Drawing.Color.FromArgb(119, 119, 119);
                    _linearPath_Left.LineWeight = 6f;

                    _linearPath_Right.ColorMethod = colorMethodType.byEntity;
                    _linearPath_Right.LineWeightMethod = colorMethodType.byEntity;
                    _linearPath_Right.EntityData = "BracketLinkLineRight";
                    _linearPath_Right.Color = System.Drawing.Color.FromArgb(119, 119, 119);
                    _linearPath_Right.LineWeight = 6f;

                    viewportLayout.Entities.Add(_linearPath_Left);
                    viewportLayout.Entities.Add(_linearPath_Right);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so the attachment refresh after the try
                // block is skipped when drawing fails.
                Debug.WriteLine(ex.ToString());
                throw ex;
            }
            // Attachments are refreshed after the brackets are drawn, which ties the attachment
            // state to the same viewport.
            RefreshAttachmentWithSpecifiedStepIndex(viewportLayout, StepIndex);

        }

        List<Bracket> SortBrackets(List<Bracket> brackets)
        {
            // OrderBy is a stable sort and builds a new list, so brackets with equal Number keep
            // their input order.
            brackets = brackets.OrderBy(c => c.Number).ToList();
            return brackets;
        }

        #endregion
        #region 矫治附件

        public List<Attachment> GetAddAttachmentsByClearAttachments(List<Attachment> addList, List<AttachmentBaseBlockRef> allList)
        {
            var resultList = new List<Attachment>();
            for (int i = 0; i < addList.Count; i++)
            {
                // An attachment is added only when no shown block carries the same Id. Ids
                // must be unique within allList, because SingleOrDefault throws on duplicates.
                if (allList.Where(c => c.Attachment.Id == addList[i].Id).SingleOrDefault() == null)
                {
                    resultList.Add(addList[i]);
                }
            }
            return resultList;
        }

        public List<AttachmentBaseBlockRef> GetClearAttachmentsByAddAttachments(List<AttachmentBaseBlockRef> allList, List<Attachment> addList)
        {
            var resultList = new List<AttachmentBaseBlockRef>();
            for (int i = 0; i < allList.Count; i++)
            {
                // This is the mirror of the method above. A shown block is cleared when the step's
                // list has no attachment with its Id, and duplicate Ids in addList throw.
                if (addList.Where(c => c.Id == allList[i].Attachment.Id).SingleOrDefault() == null)
                {
                    resultList.Add(allList[i]);
                }
            }
            return resultList;
        }

        public void RefreshAttachmentWithSpecifiedStep(ViewportLayout viewportLayout, StepBase step)
        {
            // A null step does nothing. A step that is not in Plan.Steps gives IndexOf -1, and
            // that value is passed on unchanged.
            if(step != null)
            {
                var index = Plan.Steps.IndexOf(step);
                RefreshAttachmentWithSpecifiedStepIndex(viewportLayout, index);
                return;
            }
        }

        public void RefreshAttachmentWithSpecifiedStepIndex(ViewportLayout viewportLayout, int index)
        {
            try
            {
                // Shown and planned attachments are compared by Id only. Blocks that already
                // match stay untouched, so a refresh only clears the extras and loads the missing
                // ones.
                List<AttachmentBaseBlockRef> allAttachmentBaseBlockReferences = WorkAreaVM.DentureEditorVM.GetAllAttachments();
                // The attachment list comes from GetAttachmentsSpecifiedStepIndex, which reads the
                // plan's first step.
                List<Attachment> stepAttachments = GetAttachmentsSpecifiedStepIndex();
                List<AttachmentBaseBlockRef> clearAttachmentBaseBlockReferences = GetClearAttachmentsByAddAttachments(allAttachmentBaseBlockReferences, stepAttachments);
                List<Attachment> addAttachments = GetAddAttachmentsByClearAttachments(stepAttachments, allAttachmentBaseBlockReferences);
                if (clearAttachmentBaseBlockReferences != null && clearAttachmentBaseBlockReferences.Count > 0)
                {
                    // Stale blocks are cleared before new ones are loaded. The lookup that follows
                    // then finds only the freshly loaded blocks for the added Ids.
                    clearAttachmentBaseBlockReferences.ForEach(c => WorkAreaVM.DentureEditorVM.ClearAttachment(c));
                }
                if (addAttachments != null && addAttachments.Count > 0)
                {
                    // New blocks are loaded by the editor view model, and their colors and layers
                    // are set there.
                    WorkAreaVM.DentureEditorVM.LoadingAttachmentsFromOutside(addAttachments);
                    List<AttachmentBaseBlockRef> attas = new List<AttachmentBaseBlockRef>();
                    // The loaded blocks are found again in the viewport by Id.
                    // LoadingAttachmentsFromOutside returns nothing to collect them from.
                    foreach (var item in ActiveViewportLayout.Entities)
                    {
                        // SingleOrDefault throws if two added attachments share an Id, so Ids in
                        // the step list must be unique.
                        if (item is AttachmentBaseBlockRef atta && addAttachments.Where(c => c.Id == atta.Attachment.Id).SingleOrDefault() != null)
                        {
                            attas.Add(atta);
                        }
                    }
                    // When any loaded block is a linear attachment, the method returns here, and
                    // the viewport Invalidate below is not reached on that path.
                    foreach (var atta in attas)
                    {
                        if (atta is Model.Attachments.Traditional.Linear.LinearAttachmentBlockRef)
                        {
                            return;
                        }
                    }
                }
                viewportLayout.Invalidate();
            }
            catch (Exception ex)
            {
                // The exception goes to the shared handler and is not rethrown, so callers such as
                // DrawBracketLinkLine continue after a failed refresh.
                Debug.Indent();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }

        }

        private List<Attachment> GetAttachmentsSpecifiedStepIndex()
        {
            // First throws when the plan has no steps. The "as" cast gives null if the first step
            // is not a DentalTreatmentStep, and the Attachments access then fails.
            DentalTreatmentStep step = Plan.Steps.First() as DentalTreatmentStep;

            // A null collection gives an empty list, so the refresh then clears every shown
            // attachment block and loads none.
            if (step.Attachments == null) return new List<Attachment>();
            // ToList returns a new list, so callers can change it without touching the step's
            // collection.
            return step.Attachments.ToList();
        }

        public void RefreshAttachment(ViewportLayout viewportLayout)
        {
            // The set of blocks is updated before visibility is applied, so blocks loaded by the
            // refresh are already in the viewport when RefreshAttachmentVisible runs.
            RefreshAttachmentWithSpecifiedStepIndex(viewportLayout, StepIndex);
            RefreshAttachmentVisible(viewportLayout);
        }

        #endregion
    }
}
