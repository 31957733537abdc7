/*
 * Shows the fields of an enum as a list of localized descriptions and keeps the list's selection
 * in step with the SelectedItemIndex dependency property. Setting EnumType fills listBox with the
 * non-empty LocalizableDescriptionAttribute texts found on the enum's fields. A culture change
 * reloads those texts and keeps the same index. A user selection writes SelectedItemIndex. A new
 * SelectedItemIndex writes listBox.SelectedIndex with the selection handler detached, so the two
 * updates do not trigger each other in a loop. MouseListBoxItem is a list item that exposes
 * whether the pointer is over it, so templates can style it.
 */
using cymeTo.ClinicalDiagnosis.Commons;
using cymeTo.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// ClinicalItemEnumView.xaml 的交互逻辑
    /// </summary>
    public partial class ClinicalItemEnumView : UserControl
    {

        /// <summary>
        /// Holds the enum whose described fields fill the list; each new non-null value rebuilds
        /// ItemsSource in OnEnumTypeChanged.
        /// </summary>
        public static readonly DependencyProperty EnumTypeProperty =
            DependencyProperty.Register("EnumType", typeof(Type), typeof(ClinicalItemEnumView)
            , new PropertyMetadata(new PropertyChangedCallback(OnEnumTypeChanged)));

        public Type EnumType
        {
            get { return (Type)GetValue(EnumTypeProperty); }
            set { SetValue(EnumTypeProperty, value); }
        }

        /// <summary>
        /// This is an index into the list of descriptions, not an enum value, because fields
        /// without a description are skipped: for fields A, B (no description) and C, index 1 means
        /// C. The callback runs only when the value changes, so the default of 1 by itself never
        /// selects anything in listBox.
        /// </summary>
        public static readonly DependencyProperty SelectedItemIndexProperty =
            DependencyProperty.Register("SelectedItemIndex", typeof(int), typeof(ClinicalItemEnumView)
            , new PropertyMetadata(1, new PropertyChangedCallback(OnSelectedIndexChanged)));

        public int SelectedItemIndex
        {
            get { return (int)GetValue(SelectedItemIndexProperty); }
            set { SetValue(SelectedItemIndexProperty, value); }
        }

        private static void OnEnumTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ClinicalItemEnumView clinicalItemEnumView = obj as ClinicalItemEnumView;
            // A null EnumType leaves the current items in place.
            if (args.NewValue != null)
            {
                Type enumType =    (Type)args.NewValue;
          clinicalItemEnumView.    listBox.ItemsSource = clinicalItemEnumView.GetLocalizableStringFromEnum(enumType);
            }
        }

        private static void OnSelectedIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ClinicalItemEnumView clinicalItemEnumView = obj as ClinicalItemEnumView;
            int selectedItemIndex = clinicalItemEnumView.SelectedItemIndex;
            int newValIndex = (int)args.NewValue;
            Type enumType = clinicalItemEnumView.EnumType;
            int hashCode = clinicalItemEnumView.GetHashCode();
            // -1 is what listBox reports when its selection is cleared and
            // listBox_SelectionChanged copies it back; the property keeps it, but it is not pushed
            // to listBox.
            if (Convert.ToInt32(args.NewValue) == -1)
            {
                return;
            }
            // 这个步骤用来设置选中项.但是会上报 selectionchanged 事件..而这个时候把传入的这个上报的  -1 或者 之前已经设置好的index 修改掉
            clinicalItemEnumView.listBox.SelectionChanged -= clinicalItemEnumView.listBox_SelectionChanged;
            clinicalItemEnumView.listBox.SelectedIndex = Convert.ToInt32(args.NewValue);
            clinicalItemEnumView.listBox.SelectionChanged += clinicalItemEnumView.listBox_SelectionChanged;
        }
        private void LocalizableResourceCulture_CultureChanged(object sender, EventArgs e)
        {
            // Replacing ItemsSource can clear the selection, so the index is saved first and then
            // reapplied to the rebuilt list of descriptions.
            var index = this.listBox.SelectedIndex;
            this.listBox.ItemsSource = GetLocalizableStringFromEnum(this.EnumType);
            this.listBox.SelectedIndex = index;
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="multiLanguage"></param>
        public void ChangedLocalizableLanguage(string multiLanguage)
        {
            // Only sets the shared culture; an unknown culture name makes the CultureInfo
            // constructor throw before anything is assigned.
            LocalizableResourceCulture.Culture =
                 new CultureInfo(multiLanguage);
        }

        private List<string> GetLocalizableStringFromEnum(Type enumType)
        {
            if (enumType == null)
            {
                return null;
            }
            List<string> localizedVals = new List<string>();
            var fields = enumType.GetFields();
            var field = fields[0];
            // Every attribute on every field is checked, so a field with several
            // LocalizableDescriptionAttribute instances adds several entries, one with none adds
            // nothing, and the result can be empty.
            for (int i = 0; i < fields.Length; i++)
            {
                foreach (var attr in fields[i].GetCustomAttributes(false))
                {
                    LocalizableDescriptionAttribute customAttribute = attr as LocalizableDescriptionAttribute;

                    if (customAttribute != null && !string.IsNullOrEmpty(customAttribute.Description))
                    {
                        localizedVals.Add(customAttribute.Description);
                    }
                }
            }
            return localizedVals;
        }
        public ClinicalItemEnumView()
        {
            InitializeComponent();
            // The static event keeps a reference to this view only while it is loaded.
            LocalizableResourceCulture.FollowWhileLoaded(this, LocalizableResourceCulture_CultureChanged);
        }
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var previousItem = e.OriginalSource;
            var hashCode = this.GetHashCode();
            // Writing the property runs OnSelectedIndexChanged, which sets the same index back on
            // listBox with this handler detached, so the round trip ends there.
            SelectedItemIndex = (sender as ListBox).SelectedIndex;

        }
    }
    /// <summary>
    /// 鼠标进入临床诊断项,高亮效果
    /// 数据模板改 IsMouseEnter 即可改变 可视化效果
    /// </summary>
    public class MouseListBoxItem : ListBoxItem
    {
        public static readonly DependencyProperty IsMouseEnterProperty =
            DependencyProperty.Register("IsMouseEnter", typeof(bool), typeof(MouseListBoxItem));

        public bool IsMouseEnter
        {
            get { return (bool)GetValue(IsMouseEnterProperty); }
            set { SetValue(IsMouseEnterProperty, value); }
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Cleared again in OnMouseLeave, so the flag is true only while the pointer is over
            // this item.
            IsMouseEnter = true;
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsMouseEnter = false;
        }
    }
}
