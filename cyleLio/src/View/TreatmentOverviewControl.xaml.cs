/*
 * Shows a dental plan next to a flow document and scrolls that document when a target changes. The
 * document is loaded, once the control is initialized, from a XAML template chosen by the current
 * culture. Plan and Document are dependency properties, so they can be set through bindings.
 */
using cyleLio.Common;
using cymeTo.Resources;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using cyleLio.Core.Model;
using System.Net;
using System.Windows.Controls.Primitives;

namespace cyleLio.View
{
    public partial class TreatmentOverviewControl : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Changes to Plan raise DentalPlanPropertyChanged, whose body is empty, so setting a plan
        /// runs no extra logic in this class.
        /// </summary>
        public static readonly DependencyProperty PlanProperty
            = DependencyProperty.Register("Plan", typeof(DentalPlan), typeof(TreatmentOverviewControl),
                new PropertyMetadata(DentalPlanPropertyChanged));
        /// <summary>
        /// Document has no change callback; it is filled in OnInitialized.
        /// </summary>
        public static readonly DependencyProperty DocumentProperty
            = DependencyProperty.Register("Document", typeof(FlowDocument), typeof(TreatmentOverviewControl));

        public DentalPlan Plan
        {
            get => (DentalPlan)this.GetValue(PlanProperty);
            set => this.SetValue(PlanProperty, value);
        }
        public FlowDocument Document
        {
            get => (FlowDocument)this.GetValue(DocumentProperty);
            set => this.SetValue(DocumentProperty, value);
        }

        #endregion

        /// <summary>
        /// Create Operation Document.
        /// </summary>
        public TreatmentOverviewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load document when initialized.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            LocalizableResourceCulture.CultureChanged += (cs, ce) => { };
            // In the designer the template resource is not loaded, and Document stays unset.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            // The path is built from the culture name: "de-DE" gives
            // Templates/OperationTemplate_de-DE.xaml, and a null culture gives
            // Templates/OperationTemplate_.xaml. The as cast leaves Document null if the
            // template's root is not a FlowDocument.
            Document = XamlReader.Load(Application.GetResourceStream(new Uri("Templates/OperationTemplate_" + LocalizableResourceCulture.Culture?.Name + ".xaml", UriKind.Relative)).Stream)
                as FlowDocument;
        }

        /// <summary>
        /// When the dependency property executes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void DentalPlanPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Scrolls the document to the block of the checked entry.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XpsRdv_TargetChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the source's DataContext is not a Block, block is null and the next line
                // throws, which the general catch below handles.
                var block = ((FrameworkElement)e.OriginalSource)
                    .DataContext as Block;

                // The rectangle of the character at the block's start is passed to
                // fdv.BringIntoView, so the beginning of that block is scrolled to.
                fdv.BringIntoView((block.ContentStart.GetCharacterRect(LogicalDirection.Forward)));
            }
            catch (WebException ex)
            {
                // A WebException goes to Helper.WebExceptionHandle rather than to the general
                // handler. With a debugger attached, execution breaks first.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception err)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(err);
            }
        }
    }
}
