/*
 * Handles the edit bar's file commands, tooth-edit mouse events and drag-and-drop of attachments
 * onto teeth in the 3D viewport, working through DentureEditorVM and its ActiveViewportLayout. A
 * drag starts in AttachmentDrag_MouseLeftButtonDown, which renders the pressed element into a
 * bitmap, hooks ActiveViewportLayoutDragOver to the viewport's PreviewDrop and calls
 * DragDropHandle. The drop handler then places the attachment on the tooth under the cursor. The
 * _isDragging field is shared by these steps to keep one drag at a time, and curAttachmentBlockRef
 * receives a selected movable attachment clicked in the viewport. ExportDesign applies per-tooth
 * transforms handed over through IODataBuffer to the matching tooth blocks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Extensions;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.Model.Attachments.Traditional.Linear;
using cyleLio.Model.Attachments.Traditional.Standard;
using cyleLio.Properties;
using cyleLio.ViewModel;
using cymeTo.UndoRedoManager;
using cyleLio.Core.Model;
using cyleLio.Core.Utilities;
using cyleLio.Manipulation;
using cyleLio.Resource;
using cymeTo.Windows.Helpers;
using cymeTo.MethodAlgorithm;
using cymeTo.MethodAlgorithm.Models;
using ToothManipulatorType = cyleLio.Common.ToothManipulatorType;
using Helper = cyleLio.Common.Helper;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;
using PositionChangedEventArgs = cyleLio.Model.PositionChangedEventArgs;
namespace cyleLio.View
{
    /// <summary>
    /// DentureEditBar.xaml 的互動邏輯
    /// </summary>
    public partial class DentureEditBar : UserControl
    {
        #region PrivateFunctionDefinition
        private void ExportDesign()
        {
            // ChangedPropertyNames holds the name of one IODataBuffer property, which is looked up
            // below by reflection; a null name throws before anything else happens.
            string propertyName = IODataBuffer.Instance.ChangedPropertyNames;
            ToothTransformation[] tempValue;
            if (propertyName == null)
                throw new ArgumentNullException();
            // The name is cleared right after it is read, before the property is looked up.
            IODataBuffer.Instance.ChangedPropertyNames = string.Empty;
            System.Reflection.PropertyInfo property = typeof(IODataBuffer).GetProperty(propertyName);

            if (property.PropertyType != typeof(ToothTransformation[]))
                throw new ArgumentException();
            else
            {
                tempValue = property.GetValue(IODataBuffer.Instance) as ToothTransformation[];
                // The buffer property is reset to null once read, so the same transforms are not
                // applied again on a later call.
                property.SetValue(IODataBuffer.Instance, null);
            }
            if (tempValue == null)
                return;
            // Array index i holds the transform for the tooth block whose tbrNumber is i + 1:
            // index 0 goes to tooth 1 and index 5 to tooth 6, while null entries leave that tooth
            // unchanged.
            for (int i = 0; i < tempValue.Length; i++)
            {
                if (tempValue[i] == null)
                    continue;
                int tbrNumber = i + 1;
                // SingleOrDefault throws if two tooth blocks share the number and gives null if
                // none has it; the null case throws below, after earlier teeth in the loop have
                // already been moved.
                var tempEntity = DentureEditorVM.ActiveViewportLayout.Entities.Where(item => item is ToothBlockReference).
                    SingleOrDefault(y =>
                    {
                        var TBR = y as ToothBlockReference;
                        return TBR.tbrNumber == tbrNumber;
                    }
                    ) as ToothBlockReference;
                if (tempEntity == null)
                    throw new ArgumentNullException();
                tempEntity.TransformBy(tempValue[i].TransValue);
                // After each transform, the moved tooth's data is written back to
                // DesignDataBuffer.
                cyleLio.Model.DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tempEntity);
            }
        }
        #endregion

        #region ButtonEvent&ComandHandler

        /// <summary>
        /// Every CanExecute handler in this region enables its command only when DentureEditorVM is
        /// set.
        /// </summary>
        private void SaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null;
        }
        private void SaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The command parameter is the attachment key: it names the OBJ file to read and
                // becomes the new attachment's Name.
                string partType = e.Parameter as string;
                // The attachment library is the attachment model folder: one model per key, in its own frame.
                var read = new ReadOBJ(System.IO.Path.Combine(DentureEditorViewModel.ATTA_MODEL_PATH, partType + ".obj"));
                read.DoWork();
                // Only the first entity read from the file is used, cast to Mesh; if the file's
                // first entity is not a mesh, the cast throws and the general catch reports it.
                Mesh model = (Mesh)read.Entities[0];
                SingleAttachment attachement = new SingleAttachment { Vertices = model.Vertices, Triangles = model.Triangles, Name = partType };
                var attachmentColor = GlobalManager.AppSettings.Display.Attachment;
                // The display settings' attachment color is copied channel by channel, alpha
                // included, into a System.Drawing.Color.
                attachement.Color = System.Drawing.Color.FromArgb(attachmentColor.A, attachmentColor.R, attachmentColor.G, attachmentColor.B);
                attachement.ColorMethod = colorMethodType.byLayer;

                    DentureEditorVM.ActiveViewportLayout.Entities.Add(attachement);
                // Invalidate redraws the viewport so the new attachment shows at once.
                DentureEditorVM.ActiveViewportLayout.Invalidate();

            }
            catch (System.Net.WebException ex)
            {
                // Web errors get their own handler, and every other error goes to the general one.
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                Helper.ExceptionHandle(ex);
            }
        }
        private void LoadCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null;
        }
        private void LoadExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void SaveAsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null;
        }
        private void SaveAsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void ExportCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null;
        }
        private void ExportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }
        private void CloseCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null;
        }
        private void CloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        //附件Tooth操作事件

        private void Tooth_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            #region 試切牙預覽
            // Pressing a tooth starts tooth editing in the view model, while releasing it only
            // resets the manipulating mode.
            DentureEditorVM.BeginEditTooth();
            #endregion
        }

        private void Tooth_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            #region 關閉編輯狀態
            ToothManipulatingModeSet(ToothManipulatorType.None);
            #endregion

        }

        private void EditToothGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the edit grid clears the mode and also ends the editing that
            // BeginEditTooth started.
            ToothManipulatingModeSet(ToothManipulatorType.None);
            DentureEditorVM.EndEditTooth();
        }

        private void EditToothGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ToothManipulatingModeSet(ToothManipulatorType.None);
        }

        /// <summary>
        /// Every mode change in this file goes through this one setter of
        /// DentureEditorVM.ToothManipulatingMode.
        /// </summary>
        private void ToothManipulatingModeSet(ToothManipulatorType mode)
        {
            DentureEditorVM.ToothManipulatingMode = mode;
        }

        //附件牙拖拽操作事件

        private void AttachmentDrag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The sender is the pressed element: its rendered look becomes the drag image, and
                // its DataContext becomes the drag data.
                FrameworkElement image = (sender) as FrameworkElement;
                BitmapSource bitmap = null;
                using (var drawingContext = new DrawingVisual().RenderOpen())
                {

                    // The bitmap is 10 pixels wider and taller than the element, at 96 DPI: a 50.6
                    // by 30 element gives a 60 by 40 bitmap, because the int cast truncates 60.6
                    // to 60.
                    RenderTargetBitmap render = new RenderTargetBitmap(
                   (int)(image.ActualWidth + 10), (int)(image.ActualHeight + 10),
                   96, 96, PixelFormats.Default);

                    render.Render(image);
                    bitmap = render;

                }

                var DataTag = image.DataContext;
                // _isDragging is true while DragDropHandle runs. This check stops a second drag
                // from starting while one is already in progress.
                if (e.LeftButton == MouseButtonState.Pressed && !_isDragging)
                {
                    // The drop handler is attached once for this drag and detached again in the
                    // finally block, so only the bar's own drags place attachments.
                    DentureEditorVM.ActiveViewportLayout.PreviewDrop -= ActiveViewportLayoutDragOver;
                    DentureEditorVM.ActiveViewportLayout.PreviewDrop += ActiveViewportLayoutDragOver;
                    DragDropHandle(bitmap, DataTag, e);
                }
            }
            catch (Exception ex)
            {
                // _isDragging is reset here because DragDropHandle clears it only after DoDragDrop
                // returns normally.
                Helper.ExceptionHandle(ex);
                _isDragging = false;
            }
            finally
            {
                DentureEditorVM.ActiveViewportLayout.PreviewDrop -= ActiveViewportLayoutDragOver;
            }
        }
        /// <summary>
        /// Runs when the attachment is dropped on the viewport. It places the attachment on the
        /// tooth under the cursor, records a comment, and pushes an undo entry.
        /// </summary>
        private void ActiveViewportLayoutDragOver(object sender, DragEventArgs e)
        {
            string dragContent = null;
            int entityNum;
            ToothBlockReference tempEntity;
            bool successFlag = false;
            AttachmentBaseBlockRef attachment = null;
            StandardAttachmentBlockRef standardAttachment;
            LinearAttachmentBlockRef linearAttachment;
            #region dragDrop
            // The drag data is read back under DentureEditorViewModel.attachmentFormat and turned
            // into the string that names the attachment.
            dragContent = e.Data.GetData(DentureEditorViewModel.attachmentFormat).ToString();
            if (dragContent == null)
                throw new ArgumentNullException();
            // The drop point is converted to viewport coordinates and hit-tested. A drop on empty
            // space, on anything but a tooth block, or on a pontic returns without any change.
            if ((entityNum = DentureEditorVM.ActiveViewportLayout.GetEntityUnderMouseCursor(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(DentureEditorVM.ActiveViewportLayout)), true)) < 0)
                return;
            tempEntity = DentureEditorVM.ActiveViewportLayout.Entities[entityNum] as ToothBlockReference;
            if (tempEntity == null)
                return;
            if (tempEntity.EntityRefed is Core.Model.Pontic)
                return;

            // Names starting with cutoutName are handled as linear attachments and all others as
            // standard ones; each drop call hands back the attachment it built through its out
            // parameter.
            if (dragContent.StartsWith(DentureEditorVM.cutoutName))
            {
                successFlag = DentureEditorVM.LinearAttachmentDropped(tempEntity, dragContent, out linearAttachment);
                attachment = linearAttachment;
            }
            else
            {
                successFlag = DentureEditorVM.StandardAttachmentDropped(tempEntity, dragContent, out standardAttachment);
                attachment = standardAttachment;
            }

            // On failure, any attachment already built is cleared before the error message is
            // shown.
            if (!successFlag)
            {
                if (attachment != null)
                    DentureEditorVM.ClearAttachment(attachment, false, false);
                Helper.MessageBox(Rs.GetStringValue("AttachmentDropFailed"), cyleLio.Common.MessageBoxButton.OK, cyleLio.Common.MessageBoxImage.Error);
                return;
            }
            if (attachment == null)
                return;
            // The attachment is flagged as new before AddAttachment registers it with the target
            // tooth.
            attachment.NewAttachment = true;
            DentureEditorVM.AddAttachment(attachment, tempEntity);
            var stepattchment = DentureEditorVM.GenerateStepAttachment(attachment);
            // Only a cutout copies its CenterPoint into the step attachment.
            if (attachment is CutoutBlockReference)
                stepattchment.CutoutCenter = (attachment as CutoutBlockReference).CenterPoint;
            int attachmentIndex = 0;
            // GetAttachmentName returns a display name and, through attachmentIndex, a number;
            // both go into the plan's comments together with the tooth number and size type.
            string attachmentName = DentureEditorVM.GetAttachmentName(dragContent, out attachmentIndex);
            DentureEditorVM.Plan.Record.GenerateAttachmentComments(attachment.TargetNum, (int)attachment.CurrentSizeType, attachmentName, true, attachmentIndex);
            var attachmentObj = DentureEditorVM.GetAttachmentObj(attachment, 1);
            // The undo entry pairs ToothAttachmentCancelOperation with the object GetAttachmentObj
            // built for this attachment, with an empty description.
            UndoRedoManager.Instance().Push(DentureEditorVM.ToothAttachmentCancelOperation,
                attachmentObj, "");
            #endregion
        }

        private void DragDropHandle(object image, object attachment, MouseEventArgs e)
        {
            // Set before the drag starts, so AttachmentDrag_MouseLeftButtonDown refuses another
            // drag until DoDragDrop returns.
            _isDragging = true;
            DataObject data = new DataObject(DataFormats.Text, attachment);
            // The drag image is a 40 by 40 rectangle filled with the rendered bitmap.
            System.Windows.Shapes.Rectangle WinigFormrectangle = new System.Windows.Shapes.Rectangle { Width = 40, Height = 40, Fill = new ImageBrush((BitmapSource)image) };

            ScaleTransform RenderTransform = new ScaleTransform();
            // A ScaleY of -1 mirrors the image top to bottom.
            RenderTransform.ScaleY = -1;
            WinigFormrectangle.RenderTransform = RenderTransform;

            DragHelper drag = new DragHelper(DentureEditorVM.ActiveViewportLayout,
           DentureEditorViewModel.entityCommandFormat);
            drag.DoDragDrop(data, WinigFormrectangle);
            _isDragging = false;
        }

        /// <summary>
        /// A click on the manipulator whose EntityData is "DL" hides the manipulator. A click on a
        /// selected attachment that can move makes that attachment unselectable and stores it in
        /// curAttachmentBlockRef. A click on any other attachment or manipulator does nothing. A click
        /// anywhere else hides the manipulator.
        /// </summary>
        private void ViewportLayoutViewTab3D_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                AttachmentBaseBlockRef attachment = null;
                int entityNum = DentureEditorVM.ActiveViewportLayout.GetEntityUnderMouseCursor(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(DentureEditorVM.ActiveViewportLayout)), true);
                if (entityNum >= 0)
                {
                    // The as-cast leaves attachment null when the hit entity is a manipulator, so
                    // the checks below tell the two cases apart.
                    if ((attachment = DentureEditorVM.ActiveViewportLayout.Entities[entityNum] as AttachmentBaseBlockRef) != null
                        || DentureEditorVM.ActiveViewportLayout.Entities[entityNum] is ManipulatorBlockReference)
                    {
                        if (DentureEditorVM.ActiveViewportLayout.Entities[entityNum] is ManipulatorBlockReference)
                        {
                            if ((DentureEditorVM.ActiveViewportLayout.Entities[entityNum] as ManipulatorBlockReference).EntityData.ToString().Equals("DL"))
                            {
                                DentureEditorVM.BuryManipulator();
                                return;
                            }
                        }
                        if (attachment != null && attachment.Selected)
                        {
                            if (attachment.CanMoved)
                            {
                                attachment.Selectable = false;
                                curAttachmentBlockRef = attachment;
                            }
                        }
                        return;
                    }
                }
                DentureEditorVM.BuryManipulator();
            }
            catch (Exception ex)
            {
                Helper.ExceptionHandle(ex);
            }
        }

        private void ViewportLayoutViewTab3D_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the mouse re-applies the view model's current navigation mode.
            DentureEditorVM.SetNavigationMode(DentureEditorVM.NavigationMode);
        }

        private void BuryManipulatorComplete(bool firstResult)
        {
        }

        #endregion

        private void ViewportLayoutViewTab3D_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Every attachment manipulator gets the event's SCSTrans as its ParentSCS, so all of
            // them follow the same position change.
            DentureEditorVM.AttachmentManipulators.ForEach(item => item.ParentSCS = e.SCSTrans);
        }
    }
}
