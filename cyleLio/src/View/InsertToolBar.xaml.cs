/*
 * A WPF toolbar control for one insert step that holds three mutually exclusive on/off modes
 * (tooth model, diagnostics, measure) as dependency properties and reports each change through an
 * event carrying InsertStep as the index. Commands toggle a mode, and their executed handlers
 * switch the other two modes off, which in turn fires their change events. The CanExecute handlers
 * read the per-mode "miss" flags stored by SetDefaultValue, so a mode whose flag is set cannot be
 * executed. Focus and mouse handlers swap PanelBackground between default, hover and selected
 * brushes, and raise a z-index event of 10 on focus and 0 on focus loss.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

// cyleLio.View.InsertToolBar

namespace cyleLio.View
{
    public partial class InsertToolBar : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Handler shape for ToothModelHandel: the index is this toolbar's InsertStep and the value
        /// is the new ToothModelIsOn state.
        /// </summary>
        public delegate void ToothModel(int index, bool value);

        /// <summary>
        /// Registered in the static constructor with no change callback, so setting it raises no
        /// event; it only supplies the index passed to every event.
        /// </summary>
        public static readonly System.Windows.DependencyProperty InsertStepProperty; // Field

        public static readonly System.Windows.DependencyProperty ToothModelIsOnProperty; // Field

        public static readonly System.Windows.DependencyProperty DiagnosticsIsOnProperty; // Field

        public static readonly System.Windows.DependencyProperty MeasureIsOnProperty; // Field

        public static readonly System.Windows.DependencyProperty PanelBackgroundProperty; // Field

        /// <summary>
        /// Brush to restore on mouse leave, saved on mouse enter, focus and mouse down.
        /// </summary>
        private System.Windows.Media.SolidColorBrush previousBackground; // Field

        /// <summary>
        /// When true, ToothModel_CanExecute reports false, so the tooth model command cannot run.
        /// </summary>
        private bool modelIsMiss; // Field

        private bool diagnosticsIsMiss; // Field

        private bool measureIsMiss; // Field

        private System.Windows.Media.SolidColorBrush default_color; // Field

        private System.Windows.Media.SolidColorBrush hoverColor; // Field

        private System.Windows.Media.SolidColorBrush selectedColor; // Field

        // Event
        public event InsertToolBar.ToothModel ToothModelHandel;

        public int InsertStep
        {
            get { return (int)GetValue(InsertStepProperty); }
            set { SetValue(InsertStepProperty, value); }
        }

        public bool ToothModelIsOn
        {
            get { return (bool)GetValue(ToothModelIsOnProperty); }
            set { SetValue(ToothModelIsOnProperty, value); }
        }

        /// <summary>
        /// Dependency property callbacks run only when the effective value changes, so setting the
        /// same value twice raises ToothModelHandel once.
        /// </summary>
        public static void ToothModelIsOnChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            (d as InsertToolBar).OnToothModelChanged();
        }

        public bool DiagnosticsIsOn
        {
            get { return (bool)GetValue(DiagnosticsIsOnProperty); }
            set { SetValue(DiagnosticsIsOnProperty, value); }
        }

        public static void DiagnosticsIsOnChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            (d as InsertToolBar).OnDiagnosticsChanged();
        }

        public bool MeasureIsOn
        {
            get { return (bool)GetValue(MeasureIsOnProperty); }
            set { SetValue(MeasureIsOnProperty, value); }
        }

        public static void MeasureIsOnOnChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            (d as InsertToolBar).OnMeasureChanged();
        }

        public System.Windows.Media.SolidColorBrush PanelBackground
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(PanelBackgroundProperty); }
            set { SetValue(PanelBackgroundProperty, value); }
        }

        // Event
        public event InsertToolBar.Diagnostics DiagnosticsHandel;

        // Event
        public event InsertToolBar.MeasureContrast
            MeasureHandel;

        // Event
        public event InsertToolBar.PanelZIndex
            PanelZIndexHandel;

        /// <summary>
        /// Handler shape for DiagnosticsHandel, with InsertStep as index and the new
        /// DiagnosticsIsOn value.
        /// </summary>
        public delegate void Diagnostics(int index, bool value);

        public delegate void MeasureContrast(int index, bool value);

        /// <summary>
        /// Handler shape for PanelZIndexHandel; the value is 10 when the panel gains focus and 0
        /// when it loses it.
        /// </summary>
        public delegate void PanelZIndex(int index, int value);

        public InsertToolBar()
        {
            InitializeComponent();
            // With all three flags false, every mode command can execute.
            SetDefaultValue(false, false, false);
        }

        public InsertToolBar(bool modelIsMiss, bool diagnosticsIsMiss, bool measureIsMiss)
        {
            InitializeComponent();
            SetDefaultValue(modelIsMiss, diagnosticsIsMiss, measureIsMiss);
        }

        public void SetDefaultValue(bool modelIsMiss, bool diagnosticsIsMiss, bool measureIsMiss)
        {
            this.modelIsMiss = modelIsMiss;
            this.diagnosticsIsMiss = diagnosticsIsMiss;
            this.measureIsMiss = measureIsMiss;
            // FindResource throws if a key is not found; the as cast leaves the field null if the
            // resource is not a SolidColorBrush.
            default_color = FindResource("DefaultBrush") as System.Windows.Media.SolidColorBrush;
            hoverColor = FindResource("HoverBrush") as System.Windows.Media.SolidColorBrush;
            selectedColor = FindResource("SelectedBrush") as System.Windows.Media.SolidColorBrush;
            PanelBackground = default_color;
            // Asks the command system to re-query CanExecute so the new miss flags are reflected
            // in command enabled state.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Raised from the ToothModelIsOn change callback, including when another mode's executed
        /// handler switches it off.
        /// </summary>
        private void OnToothModelChanged()
        {
            if (ToothModelHandel != null)
            {
                // Example: with InsertStep 2, turning the mode on calls handlers with (2, true);
                // being switched off by Diagnostics_Executed calls them with (2, false).
                ToothModelHandel(InsertStep, ToothModelIsOn);
            }
        }

        private void OnDiagnosticsChanged()
        {
            if (DiagnosticsHandel != null)
            {
                DiagnosticsHandel(InsertStep, DiagnosticsIsOn);
            }
        }

        private void OnMeasureChanged()
        {
            if (MeasureHandel != null)
            {
                MeasureHandel(InsertStep, MeasureIsOn);
            }
        }

        private void OnPanelZIndexChanged(int value)
        {
            if (PanelZIndexHandel != null)
            {
                PanelZIndexHandel(InsertStep, value);
            }
        }

        public bool GetModelIsMiss()
        {
            return modelIsMiss;
        }

        public bool GetDiagnosticsIsMiss()
        {
            return diagnosticsIsMiss;
        }

        public bool GetMeasureIsMiss()
        {
            return measureIsMiss;
        }

        private void ToothModel_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !modelIsMiss;
        }

        private void ToothModel_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Runs after the bound control has changed ToothModelIsOn; only turning it on clears
            // the other modes, and turning it off leaves them as they are.
            if (ToothModelIsOn)
            {
                // Each assignment that actually changes a value fires that mode's event, so
                // listeners learn about both the new mode and the modes it replaced.
                DiagnosticsIsOn = false;
                MeasureIsOn = false;
            }
        }

        private void Diagnostics_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !diagnosticsIsMiss;
        }

        private void Diagnostics_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (DiagnosticsIsOn)
            {
                ToothModelIsOn = false;
                MeasureIsOn = false;
            }
        }

        private void Measure_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !measureIsMiss;
        }

        private void Measure_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (MeasureIsOn)
            {
                ToothModelIsOn = false;
                DiagnosticsIsOn = false;
            }
        }

        private void Panel_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // previousBackground is taken after the assignment, so it holds the selected brush and
            // a later mouse leave keeps the panel showing selected.
            PanelBackground = selectedColor;
            previousBackground = PanelBackground;
            // Ten lifts the focused panel above others, and LostFocus sends 0 to drop it back.
            OnPanelZIndexChanged(10);
        }

        private void Panel_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PanelBackground = default_color;
            OnPanelZIndexChanged(0);
        }

        private void Panel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Reference comparison against the cached selected brush; when selected, the hover
            // brush is not applied and previousBackground is not overwritten.
            if (PanelBackground != selectedColor)
            {
                previousBackground = PanelBackground;
                PanelBackground = hoverColor;
            }
        }

        private void Panel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Example: default panel, mouse enters (saved default, shows hover), mouse leaves,
            // default is restored.
            PanelBackground = previousBackground;
        }

        private void Panel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Moves keyboard focus to the toggle element, which can raise Panel_GotFocus through
            // routed focus events before the background is set again below.
            toggle.Focus();
            PanelBackground = selectedColor;
            previousBackground = PanelBackground;
        }

        /// <summary>
        /// Registers the five dependency properties before any instance exists; the three mode
        /// flags default to false and each has a callback that forwards changes to its matching
        /// event.
        /// </summary>
        static InsertToolBar()
        {
            InsertStepProperty = System.Windows.DependencyProperty.Register(nameof(InsertStep), typeof(int), typeof(InsertToolBar), new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));
            ToothModelIsOnProperty = System.Windows.DependencyProperty.Register(nameof(ToothModelIsOn), typeof(bool), typeof(InsertToolBar), new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(ToothModelIsOnChanged)));
            DiagnosticsIsOnProperty = System.Windows.DependencyProperty.Register(nameof(DiagnosticsIsOn), typeof(bool), typeof(InsertToolBar), new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(DiagnosticsIsOnChanged)));
            MeasureIsOnProperty = System.Windows.DependencyProperty.Register(nameof(MeasureIsOn), typeof(bool), typeof(InsertToolBar), new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(MeasureIsOnOnChanged)));
            PanelBackgroundProperty = System.Windows.DependencyProperty.Register(nameof(PanelBackground), typeof(System.Windows.Media.SolidColorBrush), typeof(InsertToolBar), new System.Windows.PropertyMetadata((System.Windows.PropertyChangedCallback)null));
        }
    }
}
