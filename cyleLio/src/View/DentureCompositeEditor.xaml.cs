/*
 * Hosts five 3D denture viewports for a WPF editor, arranges them in a grid for each gallery view
 * mode and hands them to a composite view model. When the VM property changes, the viewport list
 * and active index move from the old view model to the new one. On Loaded, the clinical diagnosis
 * and skull measurement view models are attached, and the view model's ViewLoaded and ViewClear
 * events fill or empty three side panels. Mouse and routed-command handlers on the viewports drive
 * tooth lock and fix menus, attachment size menus and IPR or space edits. These edits go through
 * the view model's undo call, IPR space manager and plan record in a set order. Most handlers
 * catch exceptions, break into an attached debugger and pass the error to Helper's handlers.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using System.Windows.Media.Animation;
using System.Linq;
using System.Collections.Generic;

using devDept.Eyeshot;

using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.Model.Attachments.Traditional.Standard;
using cyleLio.ViewModel;
using cyleLio.Windows.Controls;

using cymeTo.ClinicalDiagnosis;

using cymeTo.SkullMeasurements;
using Button = System.Windows.Controls.Button;

namespace cyleLio.View
{
    public partial class DentureCompositeEditor : DentureEditorBase
    {
        /// <summary>
        /// Registers VM with a null default and OnVMChanged as its change callback, so every
        /// assignment, including one made through a binding, moves the viewport list from the old
        /// view model to the new one.
        /// </summary>
        public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(DentureCompositeEditorViewModel), typeof(DentureCompositeEditor), new PropertyMetadata(null, new PropertyChangedCallback(OnVMChanged)));
        /// <summary>
        /// Registers IsOnceClick as a bool with a default of true and no change callback.
        /// </summary>
        public static readonly DependencyProperty IsOnceClickProperty = DependencyProperty.Register("IsOnceClick", typeof(bool), typeof(DentureCompositeEditor), new PropertyMetadata(true));

        #region VM and IsOnceCLick
        public bool IsOnceClick
        {
            get { return (bool)GetValue(IsOnceClickProperty); }
            set { SetValue(IsOnceClickProperty, value); }
        }

        /// <summary>
        /// Typed wrapper over VMProperty. Win_Loaded and the command handlers read it without a
        /// null check, so it must be set before the editor loads, or their catch blocks report a
        /// NullReferenceException.
        /// </summary>
        public DentureCompositeEditorViewModel VM
        {
            get { return (DentureCompositeEditorViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        /// <summary>
        /// Runs after VM changes. The old view model is detached first: its viewport list is set to
        /// null and its active index goes back to 0, so it stops reaching these controls. The new
        /// one receives a fresh five-item list from AllViewportLayouts and the editor's current
        /// index.
        /// </summary>
        private static void OnVMChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DentureCompositeEditor editor = (DentureCompositeEditor)sender;

            DentureCompositeEditorViewModel oldVM = e.OldValue as DentureCompositeEditorViewModel;
            if (oldVM != null)
            {
                oldVM.AllViewportLayouts = null;
                oldVM.ActiveViewportLayoutIndex = 0;
            }

            DentureCompositeEditorViewModel newVM = e.NewValue as DentureCompositeEditorViewModel;
            if (newVM != null)
            {
                // The list is a snapshot of the current five fields. If CreateViewportLayout runs
                // again later, GetAllViewportLayouts must be called to hand the new controls to
                // the view model.
                newVM.AllViewportLayouts = editor.AllViewportLayouts;
                newVM.ActiveViewportLayoutIndex = editor._mActiveViewportLayoutIndex;
            }
        }

        #endregion
        #region Private Fields

        /// <summary>
        /// The five viewports; dentureControlN sits at index N-1 in AllViewportLayouts. Control 1
        /// is the active viewport, is the one given to the clinical diagnosis view model, and is
        /// the only one hooked to the first-scene handler.
        /// </summary>
        private DentureControl dentureControl1 = null; 
        private DentureControl dentureControl2 = null;
        private DentureControl dentureControl3 = null;
        private DentureControl dentureControl4 = null;
        private DentureControl dentureControl5 = null;

        /// <summary>
        /// Step size for a new IPR or space: the IPR handlers pass -_pushPullDist (-0.1) and the
        /// space handlers pass +_pushPullDist (0.1). The increase and decrease buttons use a
        /// literal 0.1 rather than this field.
        /// </summary>
        private double _pushPullDist = 0.1;

        #endregion

        /// <summary>
        /// InitializeComponent must run first because CreateViewportLayout fills viewportGrid,
        /// which InitializeComponent creates. Win_Loaded is hooked here, so VM should be assigned
        /// before the Loaded event fires.
        /// </summary>
        public DentureCompositeEditor()
        {
            InitializeComponent();
            CreateViewportLayout();
            this.Loaded += Win_Loaded;
        }

        /// <summary>
        /// Get all viewport Layout Controls
        /// </summary>
        protected override IList<DentureControl> AllViewportLayouts
        {
            get
            {
                // A new list is built on each read, so callers always see the current
                // controls after CreateViewportLayout replaces them; the gallery view modes read
                // indexes 0 to 4.
                return new List<DentureControl>() { dentureControl1, dentureControl2, dentureControl3, dentureControl4, dentureControl5 };
            }
        }
        /// <summary>
        /// Get active viewport Layout Control
        /// </summary>
        protected override DentureControl ActiveViewportLayout
        {
            get
            {
                // The index is never changed from 0 in this file.
                return this.AllViewportLayouts[_mActiveViewportLayoutIndex];
            }
        }

        /// <summary>
        /// Despite its name it returns nothing. It pushes a fresh snapshot of the five controls and
        /// the active index into VM, and does nothing when VM is null.
        /// </summary>
        public void GetAllViewportLayouts()
        {
            if (VM != null)
            {
                VM.AllViewportLayouts = AllViewportLayouts;
                VM.ActiveViewportLayoutIndex = _mActiveViewportLayoutIndex;
            }
        }

        #region INitialize Dentures

        /// <summary>
        /// Create Viewport Layout
        /// </summary>
        public void CreateViewportLayout()
        {
            // Each call builds fresh controls and replaces the old ones in the grid, so anything
            // kept from the previous controls goes stale.
            dentureControl1 = NewDentureControl();
            dentureControl2 = NewDentureControl();
            dentureControl3 = NewDentureControl();
            dentureControl4 = NewDentureControl();
            dentureControl5 = NewDentureControl();

            // The viewport grid comes first in layoutGrid, so the IPR and attachment overlays
            // further down the grid are drawn above the models.
            viewportGrid.Children.Clear();
            // AllViewportLayouts yields the controls in order 1 to 5, so their child order in
            // viewportGrid matches their list index.
            foreach (DentureControl dentureControl in AllViewportLayouts)
            {
                viewportGrid.Children.Add(dentureControl);
            }
            // Starts in Single mode: only control 1 is visible, spanning all six columns and both
            // rows.
            PlaceViewportLayouts(GalleryViewMode.Single);

            // Only control 1 carries the scene hook; removing the handler before adding it keeps
            // at most one subscription on that control.
            dentureControl1.InitializeScene -= dentureControl_InitializeScene;
            dentureControl1.InitializeScene += dentureControl_InitializeScene;
        }

        /// <summary>
        /// Builds one viewport whose rotation pivots on the world origin (0, 0, 0) and whose zoom
        /// is centered, then hooks its mouse-down and right-button-up handlers. Every viewport
        /// shares the same two handlers: the right-click handler finds the viewport from the
        /// sender, and the mouse-down handler ignores the sender.
        /// </summary>
        private DentureControl NewDentureControl()
        {
            DentureControl dentureControl = new DentureControl();

            RotateSettings rotateSettings = new RotateSettings();
            rotateSettings.RotationCenter = rotationCenterType.Point;
            rotateSettings.Center = new devDept.Geometry.Point3D(0, 0, 0);
            dentureControl.Rotate = rotateSettings;

            ZoomSettings zoomSettings = new ZoomSettings();
            zoomSettings.ZoomStyle = zoomStyleType.Centered;
            dentureControl.Zoom = zoomSettings;

            dentureControl.PreviewMouseDown -= dentureControl_PreviewMouseDown;
            dentureControl.PreviewMouseDown += dentureControl_PreviewMouseDown;
            dentureControl.MouseRightButtonUp -= dentureControl_MouseRightButtonUp;
            dentureControl.MouseRightButtonUp += dentureControl_MouseRightButtonUp;
            return dentureControl;
        }

        /// <summary>
        /// Shows the viewports of a gallery view mode in the viewport grid (six columns, two rows)
        /// and collapses the others: Single 0; Dual 1 on the left and 0 on the right (the left and
        /// right dentures of the composite view model); Occlusal 3 (maxillary) and 4 (mandibular)
        /// side by side; Composite 2 (left), 1 (anterior) and 0 (right) above 3 and 4.
        /// </summary>
        public void PlaceViewportLayouts(GalleryViewMode viewMode)
        {
            // Every control is collapsed first, so only the controls placed by the chosen case end
            // up visible. A mode value not listed in the switch leaves all five collapsed.
            foreach (DentureControl dentureControl in AllViewportLayouts)
            {
                dentureControl.Visibility = Visibility.Collapsed;
            }
            switch (viewMode)
            {
                case GalleryViewMode.Single:
                    // Column 0, row 0, spanning six columns and two rows, so control 1 fills the
                    // grid.
                    PlaceViewportLayout(dentureControl1, 0, 0, 6, 2);
                    break;
                case GalleryViewMode.Dual:
                    // Dual splits the grid into halves: control 2 covers columns 0 to 2 and
                    // control 1 covers columns 3 to 5, each over both rows.
                    PlaceViewportLayout(dentureControl2, 0, 0, 3, 2);
                    PlaceViewportLayout(dentureControl1, 3, 0, 3, 2);
                    break;
                case GalleryViewMode.Occlusal:
                    // Occlusal uses the same halves for controls 4 and 5; controls 1 to 3 stay
                    // collapsed.
                    PlaceViewportLayout(dentureControl4, 0, 0, 3, 2);
                    PlaceViewportLayout(dentureControl5, 3, 0, 3, 2);
                    break;
                case GalleryViewMode.Composite:
                    // Composite uses one row per tier and two columns per cell: the top row holds
                    // controls 3, 2 and 1 at columns 0, 2 and 4.
                    PlaceViewportLayout(dentureControl3, 0, 0, 2, 1);
                    PlaceViewportLayout(dentureControl2, 2, 0, 2, 1);
                    PlaceViewportLayout(dentureControl1, 4, 0, 2, 1);
                    // The bottom row starts at column 1, so control 4 covers columns 1 to 2 and
                    // control 5 covers columns 3 to 4. Columns 0 and 5 stay empty, which centers
                    // the pair under the top three.
                    PlaceViewportLayout(dentureControl4, 1, 1, 2, 1);
                    PlaceViewportLayout(dentureControl5, 3, 1, 2, 1);
                    break;
            }
        }

        private static void PlaceViewportLayout(DentureControl dentureControl, int column, int row, int columnSpan, int rowSpan)
        {
            Grid.SetColumn(dentureControl, column);
            Grid.SetRow(dentureControl, row);
            Grid.SetColumnSpan(dentureControl, columnSpan);
            Grid.SetRowSpan(dentureControl, rowSpan);
            dentureControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs when the editor is loaded. It wires the clinical diagnosis view model to control 1
        /// and gives VM a new skull measurement view model. It then subscribes to the view model's
        /// ViewLoaded and ViewClear events and to the photo strip's selection event. If VM is null,
        /// the first line throws and the catch reports it, leaving nothing subscribed.
        /// </summary>
        private void Win_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                VM.ClinicalDiagnosisVM = ClinicalDiagnosisViewModel.Instance;

                // The project type is set before InitializeViewModel, which receives control 1 and
                // the default upper and lower normal tooth sets.
                VM.ClinicalDiagnosisVM.CurrentProjectType = ProjectType.Check;

                VM.ClinicalDiagnosisVM.InitializeViewModel(dentureControl1, Helper.ToothDefault_Upper_Normal, Helper.ToothDefault_Lower_Normal);

                // A new skull measurement view model is created on each load, replacing any
                // earlier one on VM.
                VM.SkullMeasurementVM = new SkullMeasurementViewModel();

                // These subscriptions come after both child view models are set, because
                // ViewModel_ViewLoaded reads ClinicalDiagnosisVM and SkullMeasurementVM when it
                // builds its panels.
                VM.ViewLoaded += new DentureViewerViewModel.ViewLoadedEventHandler(ViewModel_ViewLoaded);
                VM.ViewClear += new DentureViewerViewModel.ViewClearEventHandler(ViewModel_ViewClear);

                photo_control.OnPhotoSelected += new PhotosViewControl.PhotoSelected(photo_control_OnPhotoSelected);
            }
            catch (Exception xcp)
            {
                // Breaks into an attached debugger before the shared handler reports the error;
                // without a debugger only the report happens. The same pattern recurs in the
                // handlers below.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Viewing angle change
        /// </summary>
        /// <param name="AngleName"></param>
        void photo_control_OnPhotoSelected(int AngleName)
        {
            // Maps the selected photo's angle number to a camera view: 1, 9 and 12 give the right
            // view, 11 the left view, 6 the maxillary view and 7 the mandibular view. Every other
            // number, 8 and 10 included, falls to the anterior view, so 3, for example, shows the
            // anterior view.
            switch (AngleName)
            {
                case 1:
                case 9:
                case 12:
                    VM.ViewRight();
                    break;
                case 11:
                    VM.ViewLeft();
                    break;
                case 6:
                    VM.ViewMaxil();
                    break;
                case 7:
                    VM.ViewMand();
                    break;
                case 8:
                case 10:
                default:
                    VM.ViewAnter();
                    break;
            }
        }

        /// <summary>
        /// ViewModel ViewClear Event 
        /// </summary>
        private void ViewModel_ViewClear()
        {
            // Emptying the three borders lets the next ViewLoaded rebuild their panels, since
            // ViewModel_ViewLoaded only builds into an empty border.
            borderSkullMeasurement.Child = null;
            borderClinicalDiagnonsis.Child = null;
            borderSummaryTable.Child = null;
        }

        /// <summary>
        /// ViewModel ViewLoaded event 
        /// </summary>
        /// <param name="viewType"></param>
        private void ViewModel_ViewLoaded(Type viewType)
        {
            // Builds the side panels lazily: each border is filled at most once until
            // ViewModel_ViewClear empties it. The event's type is matched by its short Name
            // string. SkullMeasureView fills the skull panel, and a single ClinicalDiag event
            // fills both the diagnosis panel and the summary panel; any other name changes
            // nothing.
            try
            {
                #region SkullMeasureView_settings
                if (this.borderSkullMeasurement.Child == null)
                {
                    if (viewType.Name == "SkullMeasureView")
                    {
                        SkullMeasurementView skullmeasureView = new SkullMeasurementView();

                        Binding skullVMBinding = new Binding();
                        // The binding goes through the editor itself so the panel follows later
                        // changes to VM.
                        skullVMBinding.Source = this;
                        skullVMBinding.Path = new PropertyPath("VM.SkullMeasurementVM");
                        skullmeasureView.SetBinding(SkullMeasurementView.VMProperty, skullVMBinding);

                        Binding skullPhotoBinding = new Binding();
                        // The X-ray binding is rooted at the MainWindowVM object read at this
                        // moment. It follows notified changes along the PatientPhotos path, but
                        // not a later replacement of MainWindowVM itself.
                        skullPhotoBinding.Source = VM.WorkAreaVM.MainWindowVM;
                        skullPhotoBinding.Path = new PropertyPath("PatientPhotos.PhotoXRay2");
                        skullmeasureView.SetBinding(SkullMeasurementView.XRayImageProperty, skullPhotoBinding);

                        skullmeasureView.VM = VM.SkullMeasurementVM;

                        borderSkullMeasurement.Child = skullmeasureView;
                    }
                }
                #endregion

                if (this.borderClinicalDiagnonsis.Child == null)
                {
                    if (viewType.Name == "ClinicalDiag")
                    {
                        // The diagnosis view is built around the same ClinicalDiagnosisVM that
                        // Win_Loaded attached to control 1.
                        ClinicalDiagnosisView clinView = new ClinicalDiagnosisView(VM.ClinicalDiagnosisVM);

                        // The current step becomes the plan's first step id paired with 0. First
                        // throws on an empty step list; the catch below then reports it before
                        // clinView is placed. The border stays empty, the summary table is
                        // skipped, and the next ClinicalDiag event tries again.
                        this.VM.ClinicalDiagnosisVM.CurrentStepInfo = new Tuple<string, int>(this.VM.Plan.Steps.First().Id, 0);

                        Binding viewportLayoutBinding = new Binding();
                        // Bound to VM's own ActiveViewportLayout property rather than the
                        // editor's, so the view follows whichever viewport the view model reports
                        // as active.
                        viewportLayoutBinding.Source = VM;
                        viewportLayoutBinding.Path = new PropertyPath("ActiveViewportLayout");
                        clinView.SetBinding(ClinicalDiagnosisView.ViewportLayoutProperty, viewportLayoutBinding);

                        Binding photo_Binding = new Binding();
                        photo_Binding.Source = VM.WorkAreaVM.MainWindowVM;
                        photo_Binding.Path = new PropertyPath("PatientPhotos");
                        clinView.SetBinding(ClinicalDiagnosisView.PatientPhtotosProperty, photo_Binding);

                        borderClinicalDiagnonsis.Child = clinView;
                    }
                }
                #region summary_settings
                if (this.borderSummaryTable.Child == null)
                {
                    // Built in the same ClinicalDiag call as the diagnosis view but checked
                    // against its own border, so it is rebuilt only when that border is empty.
                    if (viewType.Name == "ClinicalDiag")
                    {
                        ClinicalSummaryTable summaryTable = new ClinicalSummaryTable();

                        Binding clinicalDatasSourceBinding = new Binding();
                        // Three of the four bindings read the diagnosis view model; the photos
                        // come from MainWindowVM, as they do for the diagnosis view.
                        clinicalDatasSourceBinding.Source = VM.ClinicalDiagnosisVM;
                        clinicalDatasSourceBinding.Path = new PropertyPath("ClinicalDatas");

                        Binding currentSelectedItemBinding = new Binding();
                        currentSelectedItemBinding.Source = VM.ClinicalDiagnosisVM;
                        currentSelectedItemBinding.Path = new PropertyPath("CurrentItem");

                        Binding selectedItemIndexBinding = new Binding();
                        selectedItemIndexBinding.Source = VM.ClinicalDiagnosisVM;
                        selectedItemIndexBinding.Path = new PropertyPath("SelectedItemIndex");

                        Binding photoBinding = new Binding();
                        photoBinding.Source = VM.WorkAreaVM.MainWindowVM;
                        photoBinding.Path = new PropertyPath("PatientPhotos");

                        summaryTable.SetBinding(ClinicalSummaryTable.ClinicalDatasProperty, clinicalDatasSourceBinding);
                        summaryTable.SetBinding(ClinicalSummaryTable.CurrentItemProperty, currentSelectedItemBinding);
                        summaryTable.SetBinding(ClinicalSummaryTable.SelectedItemIndexProperty, selectedItemIndexBinding);
                        summaryTable.SetBinding(ClinicalSummaryTable.PhotosProperty, photoBinding);

                        borderSummaryTable.Child = summaryTable;
                    }
                }
                #endregion
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Handles the first scene initialisation of control 1. When VM is null, the handler stays
        /// subscribed and tries again on the next InitializeScene. Once VM exists, it shows the
        /// default view if a step is loaded, reapplies the toggle settings and unsubscribes, so
        /// later scene initialisations do not run it again.
        /// </summary>
        private void dentureControl_InitializeScene(object sender, EventArgs e)
        {
            try
            {
                if (this.VM != null)
                {
                    if (this.VM.Step != null)
                    {
                        this.VM.ViewDefaultView();
                    }
                    this.VM.ReToggleSettings();
                    this.dentureControl1.InitializeScene -= dentureControl_InitializeScene;
                }
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                // Unlike the other handlers, it logs the trace and message and then rethrows, so
                // the failure propagates out of this handler.
                Helper.Log(xcp.StackTrace, xcp.Message);
                throw xcp;
            }
        }
        #endregion

        #region Mouse Event

        /// <summary>
        /// A mouse press on any viewport makes index 0 active, in both the editor and VM.
        /// ActiveViewportLayout therefore resolves to control 1 whichever viewport was pressed.
        /// </summary>
        private void dentureControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _mActiveViewportLayoutIndex = 0;

                if (VM != null)
                {
                    VM.ActiveViewportLayoutIndex = 0;
                }
            }
            catch (WebException xcp)
            {
                // WebException is caught before the general Exception so that network failures
                // reach the web-specific handler; the same pair recurs below.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// 右键牙齿：锁定/固定菜单（命令参数为牙的块名，从视口发出）；右键附件：附件尺寸/删除菜单
        /// </summary>
        private void dentureControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests the viewport that raised the event at the cursor position, converted to
            // render-context coordinates, and opens a context menu for the entity it finds.
            var viewport = (DentureControl)sender;
            int index = viewport.GetEntityUnderMouseCursor(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(viewport)), true);
            // A negative index means nothing is under the cursor, so no menu opens.
            if (index < 0)
                return;
            var entity = viewport.Entities[index];
            ContextMenu menu = null;
            // Attachments are tested before teeth. An entity of neither type leaves menu null, and
            // the method returns.
            if (entity is AttachmentBaseBlockRef)
            {
                menu = (ContextMenu)this.FindResource("MenuContextAttachmentSingle");
                menu.DataContext = entity;
            }
            else if (entity is ToothBlockReference)
            {
                menu = (ContextMenu)this.FindResource("MenuContextTooth");
                // The tooth menu's DataContext is only the block name string, not the entity, so
                // its commands find the tooth again by name.
                menu.DataContext = (entity as ToothBlockReference).BlockName;
            }
            if (menu == null)
                return;
            // PlacementTarget is set on each open so the menu appears over the viewport that was
            // clicked.
            menu.PlacementTarget = viewport;
            menu.IsOpen = true;
        }

        /// <summary>
        /// While the pointer is over the compare button, the active viewport shows the plan's first
        /// step; btnCompare_MouseLeave restores the doctor's final step on all dentures. Steps[0]
        /// throws on an empty step list, and the catch reports it.
        /// </summary>
        private void btnCompare_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (VM != null)
                {
                    VM.RefreshSpecifiedStep(ActiveViewportLayout, VM.Plan.Steps[0]);
                }
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        private void btnCompare_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (VM != null)
                {
                    VM.RefreshDoctorFinalStepAllDenture();
                }
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        #endregion

        #region IPR commands

        /// <summary>
        /// Always enabled; the Executed handler does its own checks and reports failures through
        /// its catch blocks.
        /// </summary>
        private void AddIPRCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Adds a 0.1 reduction between the two teeth of the clicked site. The undo entry is taken
        /// first, with mode 0 and final argument 1, so it captures the state before the change. The
        /// new IPR is then stored on the site and the step, and the space manager applies the same
        /// -0.1 to the tooth list. Finally the plan record gets a comment with the converted tooth
        /// numbers. The remove command passes 0 as that final argument and the adjust buttons pass
        /// 2.
        /// </summary>
        private void AddIPRCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IPRSiteInfo iprSiteInfo = (e.OriginalSource as FrameworkElement).DataContext as IPRSiteInfo;
                // If VM.Step is not a DentalTreatmentStep, step is null, and IPRAdd throws after
                // the undo entry and the site's IPR are already set; the catch then reports the
                // error.
                var step = VM.Step as DentalTreatmentStep;
                /// mode 0 -> IPR
                VM.UndoIPROperation(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, 0, 1);
                // A negative amount marks IPR; AddSpaceCommand_Executed passes the same amount as
                // a positive value.
                IPR ipr = new IPR(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, VM.IPRSiteInfo_IPRValueChanged, -_pushPullDist);
                iprSiteInfo.IPR = ipr;
                step.IPRAdd(ipr);
                VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, -_pushPullDist);
                VM.Plan.Record.GenerateIPRComments(Helper.ConvertToothNum(iprSiteInfo.ToothOne.Num), Helper.ConvertToothNum(iprSiteInfo.ToothTwo.Num), 0, 1);
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        private void AddSpaceCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void AddSpaceCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Mirrors AddIPRCommand_Executed with mode 1 and +0.1: the undo entry comes first,
                // then the new IPR on the site and step, then the space manager call and the
                // record comment.
                IPRSiteInfo iprSiteInfo = (e.OriginalSource as FrameworkElement).DataContext as IPRSiteInfo;
                var step = VM.Step as DentalTreatmentStep;
                /// mode 1 -> space
                VM.UndoIPROperation(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, 1, 1);
                IPR ipr = new IPR(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, VM.IPRSiteInfo_IPRValueChanged, _pushPullDist);
                iprSiteInfo.IPR = ipr;
                step.IPRAdd(ipr);
                VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, _pushPullDist);
                VM.Plan.Record.GenerateIPRComments(Helper.ConvertToothNum(iprSiteInfo.ToothOne.Num), Helper.ConvertToothNum(iprSiteInfo.ToothTwo.Num), 1, 1);
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        private void RemoveIPRCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Removes the site's IPR or space. Nothing happens when the site or its IPR is null.
        /// </summary>
        private void RemoveIPRCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                IPRSiteInfo iprSiteInfo = (e.OriginalSource as FrameworkElement).DataContext as IPRSiteInfo;
                var step = VM.Step as DentalTreatmentStep;

                if (iprSiteInfo != null && iprSiteInfo.IPR != null)
                {
                    // The mode comes from the existing IPR; 0 marks reduction and 1 marks
                    // spacing, as in the add commands.
                    int mode = iprSiteInfo.IPR.IsIPR ? 0 : 1;
                    // Order matters: the undo entry is taken and the space manager is called with
                    // 0 while the site still holds its IPR. Only then is the IPR removed from the
                    // step and cleared from the site.
                    VM.UndoIPROperation(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, mode, 0);
                    VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, 0);
                    step.IPRRemove(iprSiteInfo.IPR);
                    iprSiteInfo.IPR = null;
                    VM.Plan.Record.GenerateIPRComments(Helper.ConvertToothNum(iprSiteInfo.ToothOne.Num), Helper.ConvertToothNum(iprSiteInfo.ToothTwo.Num), mode, 0);
                }
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        #endregion

        #region On Selecting view channel

        private int _mActiveViewportLayoutIndex = 0;

        /// <summary>
        /// Only sets the work area's gallery mode to Dual; this handler does not call
        /// PlaceViewportLayouts itself.
        /// </summary>
        private void btnCompare_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.VM.WorkAreaVM.GalleryViewMode = GalleryViewMode.Dual;
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Lowers the site's value by 0.1. A locked site returns before anything is recorded. For
        /// an unlocked site, the undo entry is taken even when it has no IPR, in which case nothing
        /// else changes.
        /// </summary>
        private void IPRDecrease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IPRSiteInfo iprSiteInfo = (sender as FrameworkElement).DataContext as IPRSiteInfo;
                if(iprSiteInfo.Locked == true)
                {
                    return;
                }
                var step = this.ActiveViewportLayout.Context as DentalTreatmentStep;

                /// mode 0 -> IPR
                VM.UndoIPROperation(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, 0, 2);

                if (iprSiteInfo.IPR != null)
                {
                    // The compound assignment stores the new value on the IPR and passes that same
                    // value on, so 0.3 becomes 0.2 both on the IPR and in the space manager call.
                    // No lower bound is applied here.
                    VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, iprSiteInfo.IPR.Value -= 0.1);
                }
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Returns the work area's gallery mode to Single.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.VM.WorkAreaVM.GalleryViewMode = GalleryViewMode.Single;
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Follows the same steps as IPRDecrease_Click with mode 1, but no Locked check is made
        /// here.
        /// </summary>
        private void SpaceDecrease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IPRSiteInfo iprSiteInfo = (sender as FrameworkElement).DataContext as IPRSiteInfo;
                var step = this.ActiveViewportLayout.Context as DentalTreatmentStep;
                /// mode 1 -> space
                VM.UndoIPROperation(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, 1, 2);

                if (iprSiteInfo.IPR != null)
                {
                    // For example, a space of 0.2 becomes 0.1, and further clicks carry on to 0
                    // and below, since no bound is checked.
                    VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, iprSiteInfo.IPR.Value -= 0.1);
                }
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Raises the value by 0.1 with mode 1. The undo entry comes first, and nothing else
        /// changes when the site has no IPR.
        /// </summary>
        private void SpaceIncrease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IPRSiteInfo iprSiteInfo = (sender as FrameworkElement).DataContext as IPRSiteInfo;
             
                var step = this.ActiveViewportLayout.Context as DentalTreatmentStep;
                /// mode 1 -> space
                VM.UndoIPROperation(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, 1, 2);

                if (iprSiteInfo.IPR != null)
                {
                    // As in the decrease handlers, the new value is stored on the IPR before it is
                    // passed on, so 0.1 becomes 0.2.
                    VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, iprSiteInfo.IPR.Value += 0.1);
                }
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// IPR counterpart of SpaceIncrease_Click: it returns early on a locked site, records the
        /// undo entry with mode 0, then adds 0.1 to an existing IPR's value.
        /// </summary>
        private void IPRIncrease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IPRSiteInfo iprSiteInfo = (sender as FrameworkElement).DataContext as IPRSiteInfo;
                if (iprSiteInfo.Locked == true)
                {
                    return;
                }
                var step = this.ActiveViewportLayout.Context as DentalTreatmentStep;
                /// mode 0 -> IPR
                VM.UndoIPROperation(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, 0, 2);

                if (iprSiteInfo.IPR != null)
                {
                    VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, iprSiteInfo.IPR.Value += 0.1);
                }
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }
   
        #endregion

        /// <summary>
        /// Enables Lock only for an unlocked tooth whose block name equals the command parameter,
        /// in the viewport that raised the command. A null parameter, no match, or a lookup that
        /// throws leaves CanExecute at its default false, so the menu item is disabled.
        /// </summary>
        private void LockTooth_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (e.Parameter == null)
                    return;
                String toothId = e.Parameter.ToString();
                // Only ToothBlockReference entities with null EntityData are considered.
                // SingleOrDefault throws if two such entities share the name, and the catch
                // reports it.
                var tooth = (e.OriginalSource as DentureControl).Entities.SingleOrDefault(ent => ent is ToothBlockReference && (ent as ToothBlockReference).EntityData == null && (ent as ToothBlockReference).BlockName.Equals(toothId)) as ToothBlockReference;

                if (tooth != null)
                    e.CanExecute = tooth.IsLocked == false;
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Locks the named tooth in the active viewport, which is control 1, rather than in the
        /// command's source. It paints the tooth and its surface with the Bracket_Normal material
        /// and marks the tooth locked. It then ends any tooth manipulation in VM and redraws.
        /// </summary>
        private void LockTooth_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A null parameter throws here, and the catch reports it.
                String toothId = e.Parameter.ToString();

                var tooth = ActiveViewportLayout.Entities.SingleOrDefault(ent => ent is ToothBlockReference && (ent as ToothBlockReference).EntityData == null && (ent as ToothBlockReference).BlockName.Equals(toothId)) as ToothBlockReference;

                if (tooth != null)
                {
                    tooth.EntityRefed.MaterialName = Helper.Bracket_Normal;
                    // The surface to repaint depends on IsNewSurface: the first
                    // BeautifySurfaceTooth entry when it is set, otherwise SurTooth. Either is
                    // skipped when absent.
                    if (tooth.EntityRefed.IsNewSurface == true)
                    {
                        if (tooth.BeautifySurfaceTooth.Count > 0)
                        {
                            tooth.BeautifySurfaceTooth[0].MaterialName = Helper.Bracket_Normal;
                        }
                    }
                    else
                    {
                        if (tooth.SurTooth != null)
                        {
                            tooth.SurTooth.MaterialName = Helper.Bracket_Normal;
                        }
                    }
                    tooth.IsLocked = true;
                }

                // These calls run even when no tooth matched, so every lock request ends
                // manipulation and redraws.
                VM.EndManipulatingTooth();
                ActiveViewportLayout.Invalidate();

            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Enables Unlock only for a tooth that is currently locked, found the same way as in
        /// LockTooth_CanExecute.
        /// </summary>
        private void UnlockTooth_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (e.Parameter == null)
                    return;
                String toothId = e.Parameter.ToString();

                var tooth = (e.OriginalSource as DentureControl).Entities.SingleOrDefault(ent => ent is ToothBlockReference && (ent as ToothBlockReference).EntityData == null && (ent as ToothBlockReference).BlockName.Equals(toothId)) as ToothBlockReference;

                if (tooth != null)
                    e.CanExecute = tooth.IsLocked == true;
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Only clears IsLocked and redraws. The material set by LockTooth_Executed is not changed
        /// here, and unlike locking, this handler does not call EndManipulatingTooth.
        /// </summary>
        private void UnlockTooth_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                String toothId = e.Parameter.ToString();

                var selectedTooth = ActiveViewportLayout.Entities.SingleOrDefault(ent => ent is ToothBlockReference && (ent as ToothBlockReference).EntityData == null && (ent as ToothBlockReference).BlockName.Equals(toothId)) as ToothBlockReference;
                if (selectedTooth != null)
                {
                    selectedTooth.IsLocked = false;
                }
            
                ActiveViewportLayout.Invalidate();
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }


        #region unmovabled
        /// <summary>
        /// Fix and Unfix follow the Lock pattern on IsUnmovable: each command is enabled only when
        /// the flag holds the opposite value.
        /// </summary>
        private void FixTooth_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (e.Parameter == null)
                    return;
                String toothId = e.Parameter.ToString();

                var tooth = (e.OriginalSource as DentureControl).Entities.SingleOrDefault(ent => ent is ToothBlockReference && (ent as ToothBlockReference).EntityData == null && (ent as ToothBlockReference).BlockName.Equals(toothId)) as ToothBlockReference;

                if (tooth != null)
                    e.CanExecute = tooth.IsUnmovable == false;
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Sets IsUnmovable on the named tooth in control 1 and redraws; materials are left
        /// unchanged.
        /// </summary>
        private void FixTooth_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string toothId = e.Parameter.ToString();
                var selectedTooth = ActiveViewportLayout.Entities.SingleOrDefault(ent => ent is ToothBlockReference && (ent as ToothBlockReference).EntityData == null && (ent as ToothBlockReference).BlockName.Equals(toothId)) as ToothBlockReference;
                if (selectedTooth != null)
                    selectedTooth.IsUnmovable = true;
                
                ActiveViewportLayout.Invalidate();
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        private void UnfixTooth_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (e.Parameter == null)
                    return;
                String toothId = e.Parameter.ToString();

                var tooth = (e.OriginalSource as DentureControl).Entities.SingleOrDefault(ent => ent is ToothBlockReference && (ent as ToothBlockReference).EntityData == null && (ent as ToothBlockReference).BlockName.Equals(toothId)) as ToothBlockReference;
                if (tooth != null)
                    e.CanExecute = tooth.IsUnmovable == true;
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Clears IsUnmovable on the named tooth in control 1 and redraws, even when no tooth
        /// matched.
        /// </summary>
        private void UnfixTooth_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                String toothId = e.Parameter.ToString();
                var tooth = ActiveViewportLayout.Entities.SingleOrDefault(ent => ent is ToothBlockReference && (ent as ToothBlockReference).EntityData == null && (ent as ToothBlockReference).BlockName.Equals(toothId)) as ToothBlockReference;
                if (tooth != null)
                    tooth.IsUnmovable = false;
                

                ActiveViewportLayout.Invalidate();
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }
        #endregion

        #region GalleryAttachment Click events
        #region GalleryAttachment Label Click Events
        /// <summary>
        /// Detaches the ContextMenu of a Button sender; any other sender is ignored.
        /// </summary>
        private void AttachmentButton_ClearContextMenu(object sender, EventArgs e)
        {
            Button labelAdjacency = null;
            if (sender is Button)
                labelAdjacency = sender as Button;

            if (labelAdjacency != null)
                labelAdjacency.ContextMenu = null;
        }

        /// <summary>
        /// Opens the attachment container menu below the clicked button. A sender that is not a
        /// Button leaves PlacementTarget as it was last set.
        /// </summary>
        private void AttachmentButton_Click(object sender, RoutedEventArgs e)
        {
            var contextMenu = (ContextMenu)this.FindResource("MenuContextAttachmentContainer");
            Button btnAdjacency = null;
            if (sender is Button)
                btnAdjacency = sender as Button;

            if (btnAdjacency != null)
            {
                contextMenu.PlacementTarget = btnAdjacency;
            }
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            contextMenu.IsOpen = true;
        }
        /// <summary>
        /// Sets a standard attachment to 2 mm. Both attachment menus are closed first, so they
        /// close even on an early return or an error. The RadioButton lives in a MenuItem template,
        /// and that MenuItem's DataContext supplies the attachment.
        /// </summary>
        private void AttachmentSize2mm_Click(object sender, RoutedEventArgs e)
        {
            StandardAttachmentBlockRef targetAttach = null;
            try
            {
                var contextMenu = this.FindResource("MenuContextAttachmentContainer") as ContextMenu;
                contextMenu.IsOpen = false;
                var contextMenuSingle = this.FindResource("MenuContextAttachmentSingle") as ContextMenu;
                contextMenuSingle.IsOpen = false;

                RadioButton radioButton = sender as RadioButton;
                MenuItem mItem = radioButton.TemplatedParent as MenuItem;
                targetAttach = mItem.DataContext as StandardAttachmentBlockRef;

                // Any other DataContext, including a non-standard attachment, is turned into an
                // exception that the catch reports.
                if (targetAttach == null)
                    throw new ArgumentNullException("Expected Attachment instance, but it is not.");

                // Choosing the current size does nothing.
                if (targetAttach.CurrentSizeType == AttachmentSizeType.TwoMillimeter)
                    return;

                // Goes through DentureEditorVM on the work area rather than through VM itself.
                VM.WorkAreaVM.DentureEditorVM.ChangedStandardAttachmentSize(targetAttach, AttachmentSizeType.TwoMillimeter);
            }
            catch (Exception xcp)
            {
                Helper.ExceptionHandle(xcp);
            }
        }


        /// <summary>
        /// Same flow as the 2 mm handler, for 3 mm; like that handler, its catch does not break
        /// into the debugger.
        /// </summary>
        private void AttachmentSize3mm_Click(object sender, RoutedEventArgs e)
        {
            StandardAttachmentBlockRef targetAttach = null;
            try
            {
                var contextMenu = this.FindResource("MenuContextAttachmentContainer") as ContextMenu;
                contextMenu.IsOpen = false;
                var contextMenuSingle = this.FindResource("MenuContextAttachmentSingle") as ContextMenu;
                contextMenuSingle.IsOpen = false;

                RadioButton radioButton = sender as RadioButton;
                MenuItem mItem = radioButton.TemplatedParent as MenuItem;
                targetAttach = mItem.DataContext as StandardAttachmentBlockRef;


                if (targetAttach == null)
                    throw new ArgumentNullException("Expected Attachment instance, but it is not.");

                if (targetAttach.CurrentSizeType == AttachmentSizeType.ThreeMillimeter)
                    return;

                VM.WorkAreaVM.DentureEditorVM.ChangedStandardAttachmentSize(targetAttach, AttachmentSizeType.ThreeMillimeter);
            }
            catch (Exception xcp)
            {
                Helper.ExceptionHandle(xcp);
            }
        }


        /// <summary>
        /// Same flow for 4 mm; this catch does break into an attached debugger.
        /// </summary>
        private void AttachmentSize4mm_Click(object sender, RoutedEventArgs e)
        {
            StandardAttachmentBlockRef targetAttach = null;
            try
            {
                var contextMenu = this.FindResource("MenuContextAttachmentContainer") as ContextMenu;
                contextMenu.IsOpen = false;
                var contextMenuSingle = this.FindResource("MenuContextAttachmentSingle") as ContextMenu;
                contextMenuSingle.IsOpen = false;

                RadioButton radioButton = sender as RadioButton;
                MenuItem mItem = radioButton.TemplatedParent as MenuItem;
                targetAttach = mItem.DataContext as StandardAttachmentBlockRef;

                if (targetAttach == null)
                    throw new ArgumentNullException("Expected Attachment instance, but it is not.");

                if (targetAttach.CurrentSizeType == AttachmentSizeType.FourMillimeter)
                    return;

                VM.WorkAreaVM.DentureEditorVM.ChangedStandardAttachmentSize(targetAttach, AttachmentSizeType.FourMillimeter);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }


        /// <summary>
        /// Same flow for 5 mm.
        /// </summary>
        private void AttachmentSize5mm_Click(object sender, RoutedEventArgs e)
        {
            StandardAttachmentBlockRef targetAttach = null;
            try
            {
                var contextMenu = this.FindResource("MenuContextAttachmentContainer") as ContextMenu;
                contextMenu.IsOpen = false;
                var contextMenuSingle = this.FindResource("MenuContextAttachmentSingle") as ContextMenu;
                contextMenuSingle.IsOpen = false;

                RadioButton radioButton = sender as RadioButton;
                MenuItem mItem = radioButton.TemplatedParent as MenuItem;
                targetAttach = mItem.DataContext as StandardAttachmentBlockRef;


                if (targetAttach == null)
                    throw new ArgumentNullException("Expected Attachment instance, but it is not.");

                if (targetAttach.CurrentSizeType == AttachmentSizeType.FiveMillimeter)
                    return;

                VM.WorkAreaVM.DentureEditorVM.ChangedStandardAttachmentSize(targetAttach, AttachmentSizeType.FiveMillimeter);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        #endregion

        /// <summary>
        /// Removes the attachment that is the menu item's DataContext through DentureEditorVM. It
        /// then adds a record comment with the attachment's target tooth, its size code (the enum
        /// cast to int) and its name. The comment is written after clearing and reads that same
        /// object's properties.
        /// </summary>
        private void RemoveAttachment_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AttachmentBaseBlockRef attachRef = (sender as MenuItem).DataContext as AttachmentBaseBlockRef;
                if (attachRef != null)
                {
                    VM.WorkAreaVM.DentureEditorVM.ClearAttachment(attachRef, true, false);

                    VM.Plan.Record.GenerateAttachmentComments(attachRef.TargetNum, (int)attachRef.CurrentSizeType, attachRef.Name,
                        false, 0);
                }
                // Redraws the active viewport even when the DataContext was not an attachment.
                ActiveViewportLayout.Invalidate();
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        #endregion

        /// <summary>
        /// Creates a new -0.1 IPR for the site, stores it on the site and on the active viewport's
        /// step, and applies it through the space manager. Unlike AddIPRCommand_Executed, it takes
        /// no undo entry and writes no record comment, and it replaces whatever IPR the site held.
        /// </summary>
        private void IPRValueDecrease_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                IPRSiteInfo iprSiteInfo = (e.OriginalSource as FrameworkElement).DataContext as IPRSiteInfo;
                // The step comes from control 1's Context, not from VM.Step as in the commands.
                var step = this.ActiveViewportLayout.Context as DentalTreatmentStep;
                IPR ipr = new IPR(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, VM.IPRSiteInfo_IPRValueChanged, -_pushPullDist);
                iprSiteInfo.IPR = ipr;
                step.IPRAdd(ipr);
                VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, -_pushPullDist);
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Same as IPRValueDecrease_MouseDown, with +0.1.
        /// </summary>
        private void IPRValueIncrease_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                IPRSiteInfo iprSiteInfo = (e.OriginalSource as FrameworkElement).DataContext as IPRSiteInfo;
                var step = this.ActiveViewportLayout.Context as DentalTreatmentStep;
                IPR ipr = new IPR(iprSiteInfo.ToothOne.Num, iprSiteInfo.ToothTwo.Num, VM.IPRSiteInfo_IPRValueChanged, _pushPullDist);
                iprSiteInfo.IPR = ipr;
                step.IPRAdd(ipr);
                VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, _pushPullDist);
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }

        /// <summary>
        /// Clears the site's IPR in the same order as RemoveIPRCommand_Executed: the space manager
        /// first with 0, then the step and the site. It takes no undo entry and writes no record
        /// comment.
        /// </summary>
        private void IPRValueRemove_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                IPRSiteInfo iprSiteInfo = (e.OriginalSource as FrameworkElement).DataContext as IPRSiteInfo;
                var step = this.ActiveViewportLayout.Context as DentalTreatmentStep;

                if (iprSiteInfo.IPR != null)
                {
                    VM.IPRSpaceManager.CloseSingleIPROrSpace(iprSiteInfo, VM.ToothList, 0);
                    step.IPRRemove(iprSiteInfo.IPR);
                    iprSiteInfo.IPR = null;

                }
            }
            catch (WebException xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(xcp);
            }
            catch (Exception xcp)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(xcp);
            }
        }



        #region Animation stuff
        /// <summary>
        /// Animates grid_3d's right margin over 300 ms from its current value to the end value
        /// computed here. Passing true sets the margin to 0; passing false sets it to -(ActualWidth
        /// + 60), so a grid 240 wide ends at -300.
        /// </summary>
        public void Toolbar3D_Animation(Boolean value)
        {
            // ActualWidth is read at call time, so before layout it is 0 and the hidden target is
            // -60.
            var endX = ((this.grid_3d.ActualWidth + 60) * (value == true ? 0 : -1));

            ThicknessAnimationUsingKeyFrames marginAnimation = new ThicknessAnimationUsingKeyFrames();

            Storyboard.SetTarget(marginAnimation, this.grid_3d);

            Storyboard.SetTargetProperty(marginAnimation, new PropertyPath("Margin"));

            EasingThicknessKeyFrame marginKeyFrame = new EasingThicknessKeyFrame(new Thickness(0, 0, endX, 0), KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300)));
            marginAnimation.KeyFrames.Add(marginKeyFrame);

            // A new Storyboard is started on each call. With its default fill behaviour it holds
            // the final margin, and a later call animates on from wherever the margin currently
            // is.
            Storyboard sb = new Storyboard();
            sb.Children.Add(marginAnimation);
            sb.Begin();
        }

        #endregion
    }
}
