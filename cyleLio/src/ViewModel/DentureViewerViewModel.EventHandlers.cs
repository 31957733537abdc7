/*
 * Handlers for the denture viewer: they subscribe tooth block references to position changes, send
 * background-work progress to the main window's percentage display, redraw and recalculate once
 * face-midline removal finishes, record undo entries for teeth, and remove a tooth from the
 * viewport and tooth list.
 */
namespace cyleLio.ViewModel
{
    using cyleLio.Core.Model;
    using cyleLio.Model;
    using cyleLio.Common;
    using cyleLio.Model.Attachments;
    using System.ComponentModel;
    using PositionChangedEventHandler = cyleLio.Core.Model.PositionChangedEventHandler;

    public partial class DentureViewerViewModel : ViewModelBase
    {
        private void AddToothBlockReferencePositionChanged(ToothBlockReference tbr)
        {
            // A null reference is skipped; calling this twice for the same reference attaches the
            // handler twice.
            if (tbr != null)
                tbr.PositionChanged += new PositionChangedEventHandler(ToothBlockReference_PositionChanged);
        }
        private void TemporaryClearAttachment(AttachmentBaseBlockRef att)
        {
            WorkAreaVM.DentureEditorVM.ClearAttachment(att, false, false);
        }
        private void backgroundWorker_ProgressChanged()
        {
            WorkAreaVM.MainWindowVM.SetPercentageValue(0.01);
        }

        private void backgroundWorker_RunWorkerCompleted()
        {
            WorkAreaVM.MainWindowVM.SetPercentageValue(100, 0.003);
        }
        private void backgroundWorker_RemoveFaceMidLineCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var window = Common.Helper.GetMainWindow();
            
            window.wa.viewportLayouts.EditBar3D.ClearArchData();

            RefreshCurrentStepAndRedraw();

            WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStepOn = true;

            RefreshCalcData(0, true);
            RefreshCalcData(1, true);

            RefreshCalcData(0, false);
            RefreshCalcData(1, false);

            // The step index goes back to the first step only after redrawing and all four
            // recalculations.
            StepIndex = 0;
        }

        private void UndoAddToothToothList_UndoRedoAddEvent(ToothBase tb)
        {
            if (tb == null)
            {
                // A null entry is still added, so every undo/redo add event adds one entry.
                gingivaBaseTeeth.Add(null);
                return;
            }
            // The `as` cast stores null if Clone returns something that is not a ToothBase.
            gingivaBaseTeeth.Add(tb.Clone() as ToothBase);
        }

        private void RemoveToothEvent(ToothBlockReference tb)
        {
            // Removes the entity, then its block definition by name, then the list entry.
            ActiveViewportLayout.Entities.Remove(tb);
            ActiveViewportLayout.Blocks.Remove(tb.BlockName);
            ToothList.Remove(tb);
        }
    }
}
