/*
 * Switches the 3D denture viewer's display options on the active viewport layout: the grid, the
 * navigation mode, the view mode and overlays such as attachments, IPR sites, tooth numbers,
 * pontics, arch width, overjet/overbite, superimposition and occlusal contacts. Each toggle
 * records its state in a view-model flag, and many also redraw the viewport or ask the denture
 * editor or IPR manager to refresh. ResetViewSettings calls these toggles in one fixed sequence
 * and then clears the remaining panel flags, returning the viewer to its default state.
 */
using devDept.Eyeshot;
using devDept.Graphics;
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core;
using cyleLio.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cyleLio.Windows.Controls;
using cyleLio.Core.Model;
using System.IO;
using System.Windows.Media.Media3D;
using WindowsMouseButtons = System.Windows.Forms.MouseButtons;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        /// <summary>
        /// Restores the defaults. The grid and most overlays go off, both arches are shown, and the
        /// "over" option is the one overlay turned on. Several panel flags are cleared directly
        /// rather than through a toggle method.
        /// </summary>
        public virtual void ResetViewSettings()
        {
            ToggleGrid(false);
            // Navigation follows the main window toolbar's pan state, so a reset keeps the user's
            // choice between pan and rotate.
            SetNavigationMode(Helper.GetMainWindow().toolBar.IsPan ? NavigationMode.Pan : NavigationMode.Rotate);
            SetViewMode(ToothViewMode.Both);
            ToggleAttachment(false);
            ToggleCutting(false);
            ToggleIPR(false);
            ToggleOver(true);
            ToggleNumber(false);
            TogglePontic(false);
            ToggleTeen(false);
            ToggleArchWidth(false);
            ToggleOverjetAndOverbite(false);
            ToggleSuperimposed(false);
            WorkAreaVM.DentureEditorVM.Is3DControlsOn = false;
            IsOcclusOn = false;
            IsToothRootOn = false;
            IsDiagnosticsOn = false;
            IsMeasureOn = false;
            WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStagOn = false;
            IsPhotosOn = false;
            IsSummaryOn = false;
            IsVacuoles = false;
            IsApproveOn = false;
            // The Bolton index view is refreshed only when it was showing, so a reset that has
            // nothing to hide does no editor work.
            if (IsBoltonIndex)
            {
                IsBoltonIndex = false;
                WorkAreaVM.DentureEditorVM.RefreshBoltonIndexView(false);
            }
            WorkAreaVM.MainWindowVM.PlayBarVM.IsCommentsOn = false;
            InsertMeasureVisible = Visibility.Collapsed;
            InsertClinicalVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Stores the mode and maps it to the matching viewport action, with a cursor loaded from a
        /// pack URI in the application resources. Zoom changes only the action and keeps the
        /// current cursor. Any other value records the mode and leaves the viewport as it is.
        /// </summary>
        protected internal void SetNavigationMode(NavigationMode navigationMode)
        {
            this.NavigationMode = navigationMode;

            switch (navigationMode)
            {
                case NavigationMode.Rotate:
                    ActiveViewportLayout.ActionMode = actionType.Rotate;
                    ActiveViewportLayout.Cursor = new Cursor(Application.GetResourceStream(new Uri("pack://application:,,,/cyleLio;component/Resources/Cursors/rotate3dView_64.cur", System.UriKind.RelativeOrAbsolute)).Stream);
                    break;
                case NavigationMode.None:
                    ActiveViewportLayout.ActionMode = actionType.None;
                    ActiveViewportLayout.Cursor = new Cursor(Application.GetResourceStream(new Uri("pack://application:,,,/cyleLio;component/Resources/Cursors/arrow_80.cur", System.UriKind.RelativeOrAbsolute)).Stream);
                    break;
                case NavigationMode.Pan:
                    ActiveViewportLayout.ActionMode = actionType.Pan;
                    ActiveViewportLayout.Cursor = new Cursor(Application.GetResourceStream(new Uri("pack://application:,,,/cyleLio;component/Resources/Cursors/Move_80.cur", System.UriKind.RelativeOrAbsolute)).Stream);
                    break;
                case NavigationMode.Zoom:
                    ActiveViewportLayout.ActionMode = actionType.Zoom;
                    break;
                default:
                    break;
            }
        }

        protected internal void ToggleGrid(bool on)
        {
            // This runs before the equality check, so even a call that changes nothing still
            // refreshes the play/pause state.
            RefreshPlayOrPause();

            // Skipping an unchanged state avoids a needless redraw and grid-state refresh.
            if (IsGridOn == on) return;

            IsGridOn = on;

            ActiveViewportLayout.ShowGrid = on;
            ActiveViewportLayout.Invalidate();

            RefreshGridState();
        }

        protected internal void SetViewMode(ToothViewMode viewMode)
        {
            // Only this toggle guards against a missing viewport layout.
            if (ActiveViewportLayout == null) return;

            ActiveViewportLayout.ViewMode = viewMode;
            ActiveViewportLayout.Invalidate();
        }

        protected internal void ToggleAttachment(bool on)
        {
            RefreshPlayOrPause();

            // Only the flag is set here; nothing in this method redraws the viewport.
            IsAttachmentOn = on;
        }

        protected internal void ToggleCutting(bool on)
        {
            IsCuttingOn = on;
        }

        protected internal void ToggleIPR(bool on)
        {
            RefreshPlayOrPause();
            // The flag is stored before the null check, so it is recorded even when no IPR sites
            // exist.
            IsIPROn = on;

            if (this.IPRSpaceManager.IPRSiteInfos == null) return;

            if (on)
            {
                // When turning on, the step state is refreshed first, so tooth visibility matches
                // the current step before it is copied onto the sites.
                RefreshStepState(StepIndex);
            }

            var blocks = ActiveViewportLayout.ToothBlockReferenceList();

            foreach (var item in this.IPRSpaceManager.IPRSiteInfos)
            {
                // Each site is matched to its tooth block by number. SingleOrDefault throws if two
                // blocks share a number.
                var tooth = blocks.Where(b => b.Num == item.Number).SingleOrDefault();
                if (tooth.Num == null) throw new ArgumentNullException("牙齿Num不能为null");

                // Turning off hides every site. Turning on shows a site only if its tooth is
                // visible; for example, a hidden lower tooth keeps its site hidden.
                item.Visible = on && tooth.Visible;
                if (on)
                {
                    // Tooth data is pushed to the buffer only when showing, so the buffer is left
                    // untouched when the sites are hidden.
                    DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tooth);
                }
            }
        }

        /// <summary>
        /// Works like turning IPR on but does not read or set IsIPROn. It always pushes every
        /// matched tooth to the buffer and then recomputes the IPR spaces from the current tooth
        /// state.
        /// </summary>
        public void ShowAutoIPR()
        {
            if (this.IPRSpaceManager.IPRSiteInfos == null) return;

            var blocks = ActiveViewportLayout.ToothBlockReferenceList();

            foreach (var item in this.IPRSpaceManager.IPRSiteInfos)
            {
                item.Visible = false;

                var tooth = blocks.Where(b => b.Num == item.Number).SingleOrDefault();
                if (tooth.Num == null) throw new ArgumentNullException("牙齿Num不能为null");

                item.Visible = tooth.Visible;
                DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tooth);
            }
            RefreshIPRSpaceWithCurrentToothState();
        }

        protected internal void ToggleOver(bool on)
        {
            IsOverOn = on;
        }

        protected internal void ToggleNumber(bool on)
        {
            IsNumberOn = on;

            // The tooth labels are redrawn from the new flag.
            RefreshTeethNumber(ActiveViewportLayout);
        }

        protected internal void TogglePontic(bool on)
        {
            IsPonticOn = on;

            try
            {
                // Only block references wrapping a Pontic are affected. The list is taken as a
                // snapshot before any visibility is changed.
                foreach (var tooth in ActiveViewportLayout.Entities.OfType<ToothBlockReference>().Where(it => it.EntityRefed is Pontic).ToList())
                {
                    // When both arches are shown, every pontic follows the flag. Otherwise only
                    // pontics on the shown arch change; for example, in upper-only mode the lower
                    // pontics keep their current visibility.
                    if (DentalShowingMode == DentalShowingMode.DentalShowingBoth)
                    {
                        tooth.VisibleEnhance = on;
                    }
                    else if (tooth.Location == DentalUpperLowerKind.Upper)
                    {
                        if (DentalShowingMode == DentalShowingMode.DentalShowingUpper)
                        {
                            tooth.VisibleEnhance = on;
                        }
                    }
                    else if (tooth.Location == DentalUpperLowerKind.Lower)
                    {
                        if (DentalShowingMode == DentalShowingMode.DentalShowingLower)
                        {
                            tooth.VisibleEnhance = on;
                        }
                    }
                }
                ActiveViewportLayout.Invalidate();
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown, so callers still see it.
                Helper.Log(ex.ToString(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// ResetViewSettings sets IsVacuoles directly instead of calling this method.
        /// </summary>
        protected internal void ToggleVacuoles(bool on)
        {
            IsVacuoles = on;
        }

        protected internal void ToggleTeen(bool on)
        {
            IsTeenOn = on;
        }

        protected internal void ToggleArchWidth(bool on)
        {
            IsArchWidthOn = on;
            // The flag is set before the editor redraws the arch-width view.
            WorkAreaVM.DentureEditorVM.RefreshArchWidthView(on);
        }

        protected internal void ToggleOverjetAndOverbite(bool on)
        {
            IsOverjetAndOverbiteOn = on;
            WorkAreaVM.DentureEditorVM.RefreshOverjetAndOverbiteView(on);
        }

        protected internal void ToggleSuperimposed(bool on)
        {
            RefreshPlayOrPause();

            IsSuperimposedOn = on;

            // The gallery view mode is refreshed only after the new flag is stored, so it reads
            // the updated value.
            RefreshSuperimposedSpecifiedGalleryViewMode();
        }


        /// <summary>
        /// ResetViewSettings does not call this toggle, so occlusal contacts keep their state
        /// across a reset.
        /// </summary>
        protected internal void ToggleOcclusalContacts(bool on)
        {
            RefreshPlayOrPause();

            IsOcclusalContactsOn = on;

            RefreshOcclusalContacts();
        }
    }
}
