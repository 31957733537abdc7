/*
 * A WPF user control for a clinical diagnosis screen that publishes a 3D viewport layout, a tooth
 * material name and a patient photo set as dependency properties, and passes viewport and item
 * choices to ClinicalDiagnosisViewModel. Each time it becomes visible it moves the shared
 * ViewportLayout out of its parent Grid into its own border, restores the stored clinical type and
 * checks the radio button for the current item. When it is hidden it puts the layout back, resets
 * the view to Top, clears selections, stores the clinical type and saves the step data. Setting
 * PatientPhtotos splits the photo set into five image properties, and the host window's width
 * drives the status bar's right margin.
 */
using devDept.Eyeshot;
using cyleLio.Core.Model;
using cyleLio.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// ClinicalDiagnosisView.xaml 的交互逻辑
    /// </summary>
    public partial class ClinicalDiagnosisView : UserControl
    {
        #region 依赖属性
        public ClinicalEnums ClinicalEnums
        {
            get { return (ClinicalEnums)GetValue(ClinicalEnumsProperty); }
            set { SetValue(ClinicalEnumsProperty, value); }
        }
        /// <summary>
        /// 视口布局
        /// </summary>
        public DrawTriggerViewportLayout ViewportLayout
        {
            get { return (DrawTriggerViewportLayout)GetValue(ViewportLayoutProperty); }
            set { SetValue(ViewportLayoutProperty, value); }
        }
        /// <summary>
        /// 牙齿透明材质名
        /// </summary>
        public string ToothTransparencyMaterialName
        {
            get { return (string)GetValue(ToothTransparencyMaterialNameProperty); }
            set { SetValue(ToothTransparencyMaterialNameProperty, value); }
        }
        /// <summary>
        /// 病历照片集
        /// </summary>
        public PatientPhoto PatientPhtotos
        {
            get { return (PatientPhoto)GetValue(PatientPhtotosProperty); }
            set { SetValue(PatientPhtotosProperty, value); }
        }
        /// <summary>
        /// 口腔比对图片（上颌）
        /// </summary>
        public BitmapImage DentalCheckUpperImage
        {
            get { return (BitmapImage)GetValue(DentalCheckUpperImageProperty); }
            set { SetValue(DentalCheckUpperImageProperty, value); }
        }
        /// <summary>
        /// 口腔比对图片（下颌）
        /// </summary>
        public BitmapImage DentalCheckLowerImage
        {
            get { return (BitmapImage)GetValue(DentalCheckLowerImageProperty); }
            set { SetValue(DentalCheckLowerImageProperty, value); }
        }
        /// <summary>
        /// 颅骨X光片
        /// </summary>
        public BitmapImage SkullXRayImage
        {
            get { return (BitmapImage)GetValue(SkullXRayImageProperty); }
            set { SetValue(SkullXRayImageProperty, value); }
        }
        /// <summary>
        /// 面孔正面照
        /// </summary>
        public BitmapImage FaceFrontViewImage
        {
            get { return (BitmapImage)GetValue(FaceFrontViewImageProperty); }
            set { SetValue(FaceFrontViewImageProperty, value); }
        }
        /// <summary>
        /// 面孔正面照(露出牙齿)
        /// </summary>
        public BitmapImage FaceFrontToothViewImage
        {
            get { return (BitmapImage)GetValue(FaceFrontToothViewImageProperty); }
            set { SetValue(FaceFrontToothViewImageProperty, value); }
        }
        #endregion 依赖属性

        /// <summary>
        /// The default is one ClinicalEnums instance created at registration, so every control that
        /// never sets this property shares that same object.
        /// </summary>
        public static readonly DependencyProperty ClinicalEnumsProperty =
                DependencyProperty.Register("ClinicalEnums", typeof(ClinicalEnums), typeof(ClinicalDiagnosisView), new PropertyMetadata(new ClinicalEnums()));

        /// <summary>
        /// There is no default value, only a change callback, so the property stays null until it
        /// is bound or set.
        /// </summary>
        public static readonly DependencyProperty ViewportLayoutProperty =
            DependencyProperty.Register("ViewportLayout", typeof(DrawTriggerViewportLayout), typeof(ClinicalDiagnosisView),new PropertyMetadata(OnViewportLayoutChanged));

        public static readonly DependencyProperty ToothTransparencyMaterialNameProperty =
            DependencyProperty.Register("ToothTransparencyMaterialName", typeof(string), typeof(ClinicalDiagnosisView), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PatientPhtotosProperty =
            DependencyProperty.Register("PatientPhtotos", typeof(PatientPhoto), typeof(ClinicalDiagnosisView), new PropertyMetadata(OnPatientPhotoChanged));

        //五种照片属性
        public static readonly DependencyProperty DentalCheckUpperImageProperty =
            DependencyProperty.Register("DentalCheckUpperImage", typeof(BitmapImage), typeof(ClinicalDiagnosisView));
        public static readonly DependencyProperty DentalCheckLowerImageProperty =
            DependencyProperty.Register("DentalCheckLowerImage", typeof(BitmapImage), typeof(ClinicalDiagnosisView));
        public static readonly DependencyProperty SkullXRayImageProperty =
            DependencyProperty.Register("SkullXRayImage", typeof(BitmapImage), typeof(ClinicalDiagnosisView));
        public static readonly DependencyProperty FaceFrontViewImageProperty =
            DependencyProperty.Register("FaceFrontViewImage", typeof(BitmapImage), typeof(ClinicalDiagnosisView));
        public static readonly DependencyProperty FaceFrontToothViewImageProperty =
            DependencyProperty.Register("FaceFrontToothViewImage", typeof(BitmapImage), typeof(ClinicalDiagnosisView));

        private static void OnViewportLayoutChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) 
        {
            var viewW = obj as ClinicalDiagnosisView;
            var idrw = args.NewValue as DrawTriggerViewportLayout;
            // Only the first non-null layout reaches the view model; once VM.ViewportLayout is
            // set, later values update the property but not the view model.
            if (idrw != null && viewW.VM.ViewportLayout == null)
            {
                viewW.VM.ViewportLayout = idrw;
            }
        }
        private static void OnPatientPhotoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) 
        {
            // The five photos map as PhotoTooth1 to upper, PhotoTooth2 to lower, PhotoXRay1 to the
            // skull X-ray, PhotoHead2 to the front face and PhotoHead3 to the front face showing
            // teeth.
            var eargs = (PatientPhoto)args.NewValue;
            var pView = (ClinicalDiagnosisView)obj;
            //得到病历照片
            pView.DentalCheckUpperImage = eargs.PhotoTooth1;
            pView.DentalCheckLowerImage = eargs.PhotoTooth2;
            pView.SkullXRayImage = eargs.PhotoXRay1;
            pView.FaceFrontViewImage = eargs.PhotoHead2;
            pView.FaceFrontToothViewImage = eargs.PhotoHead3;
        }

        public ClinicalDiagnosisViewModel VM { get; set; }

        public ClinicalDiagnosisView(ClinicalDiagnosisViewModel vm)
        {
            // OnViewportLayoutChanged dereferences VM, so VM is assigned before
            // InitializeComponent applies any values set in XAML.
            VM = vm;
            InitializeComponent();
            this.Loaded += ClinicalDiagnosisView_Loaded;
        }
        private void ClinicalDiagnosisView_Loaded(object sender, RoutedEventArgs e)
        {
            var window = FindParent<Window>(_this);
            // Loaded can fire more than once, so the handler is removed before it is added to keep
            // a single subscription; the direct call then applies the margin at once, and it
            // passes null because the handler reads only the sender.
            window.SizeChanged -= MainWindow_SizeChanged;
            window.SizeChanged += MainWindow_SizeChanged;
            MainWindow_SizeChanged(window, null);
        }
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var windowWidth = (sender as Window).Width;
            // The right margin is negative 30 percent of the window width; for a width of 1000 it
            // becomes -300, which stretches the status bar 300 units past its right edge. The
            // other three sides keep their current values.
            var margin = new Thickness(borderStatusBar.Margin.Left, borderStatusBar.Margin.Top, -0.3 * windowWidth, borderStatusBar.Margin.Bottom);
            borderStatusBar.Margin = margin;
        }

        /// <summary>
        /// 当前视图控制
        /// </summary>
        private Grid _vplParent;
        /// <summary>
        /// Holds the clinical type while the control is hidden, because hiding resets
        /// VM.ClinicalType to None.
        /// </summary>
        private ClinicalTypes _clinicalType;

        private void _this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldVal = (bool)e.OldValue;
            var newVal = (bool)e.NewValue;
            this.GetHashCode();

            // Runs on the hidden-to-visible change.
            if (!oldVal && newVal)
            {
                // ViewportLayout must be a Grid child at this point; it is removed first because a
                // WPF element can have only one parent, and the Grid is kept so the layout can be
                // returned on hide.
                var parent = ViewportLayout.Parent as Grid;
                parent.Children.Remove(ViewportLayout);
                borderViewportLayout.Child = ViewportLayout;
                _vplParent = parent;

                VM.ClinicalType = _clinicalType;
                // When the stored type is None, the view falls back to the facial anterior view
                // and checks the facial observation button to match.
                if (VM.ClinicalType == ClinicalTypes.None)
                {
                    VM.ClinicalType = ClinicalTypes.Face_AnterView;
                    rbtnFacialObservation.IsChecked = true;
                }

                // This uses the numeric value of VM.CurrentItem as a child index, so the buttons
                // in splControlButtons must be in ClinicalItems order; the as-cast skips a child
                // that is not a RadioButton.
                if ((splControlButtons.Children[(int)VM.CurrentItem] as RadioButton) != null)
                {
                    (splControlButtons.Children[(int)VM.CurrentItem] as RadioButton).IsChecked = true;
                }
            }

            // Runs on the visible-to-hidden change and undoes the show steps in reverse order.
            if (oldVal && !newVal)
            {
                (ViewportLayout.Parent as Border).Child = null;
                // The layout returns at index 0, so it is the Grid's first child and sits beneath
                // its later siblings.
                _vplParent.Children.Insert(0, ViewportLayout);
                _vplParent = null;
                ViewportLayout.SetView(viewType.Top, true, true);
                for (int i = 0; i < splControlButtons.Children.Count; i++)
                {
                    (splControlButtons.Children[i] as RadioButton).IsChecked = false;
                }

                // -1 marks that no list item is selected.
                VM.SelectedItemIndex = -1;
                // The type is stored before it is reset to None so that the next show can restore
                // it.
                _clinicalType = VM.ClinicalType;
                VM.ClinicalType = ClinicalTypes.None;
                VM.SaveClinicalDataWithStep();
            }
        }

        private void rbtnClinicalItem_Checked(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;
            // Each button's Tag holds the integer of a ClinicalItems value; for example, Tag "2"
            // selects the item whose value is 2.
            int index = Convert.ToInt32(rb.Tag);
            VM.CurrentItem = (ClinicalItems)index;
        }
        private void ClincalItemListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change that only removes a selection, such as the one raised by UnselectAll, adds
            // nothing and is ignored.
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            var listbox = sender as ListBox;
            var item = e.AddedItems[0];
            int index = listbox.Items.IndexOf(item);
            int count = 0;
            // Converts the list position into an index that counts only items that are hit-test
            // visible. For example, in [header, A, B, header, C] with both headers not hit-test
            // visible, choosing C at position 4 finds two such items before it and sends index 2.
            // Each item before the selection must be a ListBoxItem for the cast.
            for (int i = 0; i < index; i++)
            {
                if (!((ListBoxItem)listbox.Items[i]).IsHitTestVisible)
                {
                    count++;
                }
            }
            index -= count;

            VM.SelectedItemIndex = index;
        }
        private void listBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldVal = (bool)e.OldValue;
            var newVal = (bool)e.NewValue;
            // Clearing the selection on hide lets the same item raise SelectionChanged again when
            // it is picked after the list is shown again.
            if (oldVal && !newVal)
            {
                (sender as ListBox).UnselectAll();
            }
        }
        /// <summary>
        /// Walks up the visual tree recursively and returns the nearest ancestor of type T, or null
        /// when the root is reached without a match.
        /// </summary>
        private static T FindParent<T>(DependencyObject obj) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(obj);
            if (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }
                else
                {
                    parent = FindParent<T>(parent);
                    // The recursive call returns either a T or null, so this test only filters out
                    // null.
                    if (parent != null && parent is T)
                    {
                        return (T)parent;
                    }
                }
            }
            return null;
        }
    }
}
