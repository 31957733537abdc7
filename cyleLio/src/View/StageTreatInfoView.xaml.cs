/*
 * Shows a plan's dental steps grouped into stages and keeps a stage header and a step table in
 * line with them. When DentalSteps is assigned, the steps are grouped into KeyStageInfo stages.
 * The stages are handed to stageEditorHeader and stageEditorTable first, and then the steps.
 * CurrentStepIndex is pushed down to both children, while moves of the header thumb are raised
 * outward as the bubbling CurrentStepIndexChanged event rather than written back to the property.
 * Buttons add or remove the last step, move the index within the list, and flip the play bar's
 * step and stage flags.
 */
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace cyleLio.View
{
    /// <summary>
    /// Interaction logic for StageTreatInfoView.xaml
    /// </summary>
    public partial class StageTreatInfoView : UserControl
    {
        #region IsDoctorDesigned

        /// <summary>
        /// Static, so every instance of the view shares it. DentalStepsChanged overwrites it each
        /// time a non-empty step list is assigned, and an empty list leaves the earlier value in
        /// place.
        /// </summary>
        private static bool isDoctorDesigned;

        /// <summary>
        /// Read-only from outside. It is true when the last non-empty DentalSteps list held a
        /// DentalTreatmentStep marked IsDoctorKey.
        /// </summary>
        public static bool IsDoctorDesigned
        {
            get { return isDoctorDesigned; }
        }

        #endregion

        /// <summary>
        /// Static initializers run in declaration order, so aroundTopBarW (80 / 2 = 40) and
        /// DoctorToolbarWidth (80) are computed from this value once. Assigning DefaultLength later
        /// does not change them.
        /// </summary>
        internal static double DefaultLength = 80d;

        /// <summary>
        /// Width of the end slot after the stage columns (doctor-designed plans), where the step
        /// after the last one is shown.
        /// </summary>
        internal static double aroundTopBarW = DefaultLength / 2;

        /// <summary>
        /// Width the doctor's toolbar takes from the stage columns (doctor-designed plans).
        /// </summary>
        internal static double DoctorToolbarWidth = DefaultLength;

        #region DentalSteps

        public ObservableCollection<StepBase> DentalSteps
        {
            get { return (ObservableCollection<StepBase>)GetValue(DentalStepsProperty); }
            set { SetValue(DentalStepsProperty, value); }
        }

        public static readonly DependencyProperty DentalStepsProperty =
            DependencyProperty.Register(nameof(DentalSteps),
            typeof(ObservableCollection<StepBase>), typeof(StageTreatInfoView), new PropertyMetadata(DentalStepsChanged));

        /// <summary>
        /// Runs when a different collection is assigned, and the add and remove buttons also call
        /// it directly. A null value does nothing, and an empty list leaves StageSet and the
        /// children as they were.
        /// </summary>
        private static void DentalStepsChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StageTreatInfoView stageTreatInfoView = sender as StageTreatInfoView;
            ObservableCollection<StepBase> dentalSteps = e.NewValue as ObservableCollection<StepBase>;
            if (dentalSteps == null)
            {
                return;
            }

            if (dentalSteps.Count > 0)
            {
                // SingleOrDefault throws InvalidOperationException if more than one step matches,
                // so the list is expected to hold at most one doctor key step.
                isDoctorDesigned = dentalSteps.SingleOrDefault(s
                    => (s is DentalTreatmentStep) && (s as DentalTreatmentStep).IsDoctorKey) != null;

                // The grouping works on a snapshot of the list as it is now, so later edits to the
                // collection need this handler to run again, as the add and remove buttons do.
                stageTreatInfoView.ReconstructStageSet(dentalSteps.ToList());
                // The header and table draw from these stages and steps; the stages go first,
                // since both lay out from them when their steps change.
                stageTreatInfoView.stageEditorHeader.StageSet = stageTreatInfoView.StageSet;
                stageTreatInfoView.stageEditorTable.StageSet = stageTreatInfoView.StageSet;
                stageTreatInfoView.stageEditorHeader.DentalSteps = dentalSteps;
                stageTreatInfoView.stageEditorTable.DentalSteps = dentalSteps;
            }
        }

        #endregion

        #region CurrentStepIndex

        public int CurrentStepIndex
        {
            get { return (int)GetValue(CurrentStepIndexProperty); }
            set { SetValue(CurrentStepIndexProperty, value); }
        }

        public static readonly DependencyProperty CurrentStepIndexProperty =
            DependencyProperty.Register(nameof(CurrentStepIndex),
            typeof(int), typeof(StageTreatInfoView), new PropertyMetadata(0, CurrentStepIndexPropertyChanged));

        /// <summary>
        /// Fires only when the value actually differs from the old one, starting from the default
        /// of 0.
        /// </summary>
        private static void CurrentStepIndexPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StageTreatInfoView stageTreatInfoView = sender as StageTreatInfoView;
            int index = (int)e.NewValue;
            if (stageTreatInfoView.DentalSteps?.Count > 0)
            {
                // The header thumb and the table's marker and data follow the index only when
                // steps exist. The false option is passed as the header defines it.
                stageTreatInfoView.stageEditorHeader.SetThumbIndexWithOption(index, false);
                stageTreatInfoView.stageEditorTable.CurrentStepIndex = index;
            }
        }

        #endregion

        #region CurrentStepIndexChanged
                
        /// <summary>
        /// Raised with the old and new index each time the header reports a thumb move; raising it
        /// does not change CurrentStepIndex itself.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<int> CurrentStepIndexChanged
        {
            add { AddHandler(CurrentStepIndexChangedEvent, value); }
            remove { RemoveHandler(CurrentStepIndexChangedEvent, value); }
        }

        public static readonly RoutedEvent CurrentStepIndexChangedEvent
            = EventManager.RegisterRoutedEvent("CurrentStepIndexChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(StageTreatInfoView));
        
        #endregion

        #region StageSet

        /// <summary>
        /// Registered with no change callback and set only by ReconstructStageSet. That method
        /// replaces the whole collection rather than editing it, so bindings see a new value each
        /// time.
        /// </summary>
        public ObservableCollection<KeyStageInfo> StageSet
        {
            get { return (ObservableCollection<KeyStageInfo>)GetValue(StageSetProperty); }
            set { SetValue(StageSetProperty, value); }
        }

        public static readonly DependencyProperty StageSetProperty =
            DependencyProperty.Register(nameof(StageSet),
            typeof(ObservableCollection<KeyStageInfo>), typeof(StageTreatInfoView));
        #endregion

        public StageTreatInfoView()
        {
            InitializeComponent();
            // Pointing DataContext at the control itself lets its XAML bindings resolve against
            // its own properties. Helper keeps a static reference to the most recently constructed
            // view.
            this.DataContext = this;
            Helper.StageTreatInfoView = this;
        }

        private void ReconstructStageSet(List<StepBase> dentalSteps)
        {
            if (dentalSteps == null)
            {
                return;
            }

            // Only DentalTreatmentSteps that are not doctor keys are grouped. The indices stored
            // in the stages are therefore positions in this filtered list, not in DentalSteps
            // itself.
            List<StepBase> sourceSteps = dentalSteps.Where(sp =>
            sp is DentalTreatmentStep &&
            !(sp as DentalTreatmentStep).IsDoctorKey).ToList();
            List<KeyStageInfo> newStageSet = new List<KeyStageInfo>();

            int newStageIndex = 0;
            KeyStageInfo newStage = new KeyStageInfo()
            {
                StageIndex = newStageIndex,
            };

            // Index 0 is never placed in a stage. Each key step closes the stage it belongs to.
            // For five filtered steps with keys at 2 and 4, this gives stage 0 = {1,2} and stage 1
            // = {3,4}. Indices after the last key step make the last stage.
            for (int i = 1; i < sourceSteps.Count; i++)
            {
                newStage.StepIndexSet.Add(i);
                if (sourceSteps[i].IsKey)
                {
                    newStageSet.Add(newStage);
                    newStage = new KeyStageInfo()
                    {
                        StageIndex = ++newStageIndex,
                    };
                }
            }
            // When the last filtered step is a key, the loop has already closed its stage and left
            // an empty one, which this check drops. With one or no filtered steps the loop never
            // runs, and StageSet becomes empty.
            if (newStage.StepIndexSet.Count > 0)
            {
                newStageSet.Add(newStage);
            }

            StageSet = new ObservableCollection<KeyStageInfo>(newStageSet);
        }

        private void stageEditorHeader_ThumbIndexChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // Forwards the header's old and new thumb positions unchanged.
            OnCurrentStepIndexChanged(e.OldValue, e.NewValue);
        }

        private void OnCurrentStepIndexChanged(int oldV, int newV)
        {
            RoutedPropertyChangedEventArgs<int> e = new RoutedPropertyChangedEventArgs<int>(oldV, newV);
            e.RoutedEvent = StageTreatInfoView.CurrentStepIndexChangedEvent;
            RaiseEvent(e);
        }

        public void RefreshTreateInfo()
        {
            // Asks the table to reload its data for the current index without changing the index.
            stageEditorTable.RefreshTreateInfo(CurrentStepIndex);
        }

        #region StepEditor

        private void BtnAddStep_Click(object sender, RoutedEventArgs e)
        {
            // Adding to the same collection does not change the dependency property, so
            // DentalStepsChanged is called by hand to regroup the stages. That call gives the
            // children the same reference, which raises no change on them, so each child is set to
            // null and back to force its own refresh. Being a key, the new step closes the
            // trailing stage, or forms a one-step stage if the step before it was also a key.
            this.DentalSteps.Add(new DentalTreatmentStep() { IsKey = true });
            DentalStepsChanged(this, new DependencyPropertyChangedEventArgs(DentalStepsProperty, null, this.DentalSteps));
            this.stageEditorTable.DentalSteps = null;
            this.stageEditorTable.DentalSteps = this.DentalSteps;
            this.stageEditorHeader.DentalSteps = null;
            this.stageEditorHeader.DentalSteps = this.DentalSteps;
        }

        private void BtnRemoveStep_Click(object sender, RoutedEventArgs e)
        {
            // Takes off the last step, where BtnAddStep_Click adds one; the first step stays.
            if (this.DentalSteps.Count <= 1)
            {
                return;
            }
            this.DentalSteps.RemoveAt(this.DentalSteps.Count - 1);
            // Refreshed as BtnAddStep_Click does.
            DentalStepsChanged(this, new DependencyPropertyChangedEventArgs(DentalStepsProperty, null, this.DentalSteps));
            this.stageEditorTable.DentalSteps = null;
            this.stageEditorTable.DentalSteps = this.DentalSteps;
            this.stageEditorHeader.DentalSteps = null;
            this.stageEditorHeader.DentalSteps = this.DentalSteps;
        }

        private void BtnIndexValueNext_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the index within 0 to Count - 1; with 5 steps, Next at index 4 does nothing.
            // Each change reaches the header and table through CurrentStepIndexPropertyChanged.
            if (CurrentStepIndex < this.DentalSteps.Count - 1)
            {
                CurrentStepIndex = CurrentStepIndex + 1;
            }
        }

        private void BtnIndexValuePre_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentStepIndex > 0)
            {
                CurrentStepIndex = CurrentStepIndex - 1;
            }
        }

        #endregion

        private void BtnExpand_Click(object sender, RoutedEventArgs e)
        {
            // Turns off the play bar's step flag and turns on its stage flag on the main window's
            // view model.
            MainWindow mainWindow = cyleLio.Common.Helper.GetMainWindow();
            mainWindow.VM.PlayBarVM.IsOpenStepOn = false;
            mainWindow.VM.PlayBarVM.IsOpenStagOn = true;
        }
    }
}
