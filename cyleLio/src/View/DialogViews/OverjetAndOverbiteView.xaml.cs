/*
 * Backs a dialog window that shows two per-tooth data lists, one for overjet and one for overbite,
 * which the owner supplies through dependency properties so the XAML can bind to them. Dragging
 * with the left button held moves the window. The minimize button hides the window, and the close
 * button only raises OnClosed, so the owner decides what closing means. Each AOOData row keeps an
 * initial, a smile and a doctor value and derives two differences from them, re-announcing those
 * differences whenever an input changes.
 */
using cyleLio.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace cyleLio.View.DialogViews
{
    /// <summary>
    /// OverjetAndOverbite.xaml 的交互逻辑
    /// </summary>
    public partial class OverjetAndOverbiteView : Window
    {
        /// <summary>
        /// Both lists default to null, so bound views show nothing until the owner assigns a list.
        /// Only assigning a new List instance notifies the bindings; adding to or removing from the
        /// existing list does not.
        /// </summary>
        public static readonly DependencyProperty OverjetDataListProperty = DependencyProperty.Register(nameof(OverjetDataList), typeof(List<AOOData>), typeof(OverjetAndOverbiteView), new PropertyMetadata(null));
        public static readonly DependencyProperty OverbiteDataListProperty = DependencyProperty.Register(nameof(OverbiteDataList), typeof(List<AOOData>), typeof(OverjetAndOverbiteView), new PropertyMetadata(null));
        public List<AOOData> OverjetDataList
        {
            get { return (List<AOOData>)GetValue(OverjetDataListProperty); }
            set { SetValue(OverjetDataListProperty, value); }
        }

        public List<AOOData> OverbiteDataList
        {
            get { return (List<AOOData>)GetValue(OverbiteDataListProperty); }
            set { SetValue(OverbiteDataListProperty, value); }
        }
        public delegate void onClosed();
        /// <summary>
        /// The window never closes itself, so a subscriber must handle this event or the close
        /// button does nothing.
        /// </summary>
        public event onClosed OnClosed;
        public OverjetAndOverbiteView()
        {
            InitializeComponent();
            this.Loaded += (a, b) =>
            {
            };
        }
        private void grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is not down, so this check avoids an
                // exception on ordinary mouse movement.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Returns only when the button is released, so the window follows the mouse
                    // for the whole drag.
                    DragMove();
                }
            }
            catch (System.Net.WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }
        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hide keeps the window object and its bound lists alive, so the same instance can
                // be shown again with its data intact.
                Hide();
            }
            catch (System.Net.WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null-conditional call makes a click with no subscriber a silent no-op.
                OnClosed?.Invoke();
            }
            catch (System.Net.WebException webEx)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }
    }
    /// <summary>
    /// One row of tooth data whose two difference properties are computed on read, never stored, so
    /// they stay consistent with the three input fields.
    /// </summary>
    public class AOOData : ViewModelBase
    {
        /// <summary>
        /// 牙位编号
        /// </summary>
        private string _ToothNum;

        /// <summary>
        /// 初始值
        /// </summary>
        private double _InitialValue;

        /// <summary>
        /// 有限元值
        /// </summary>
        private double _SmileValue;
        /// <summary>
        /// 医生编辑值
        /// </summary>
        private double _DoctorValue;
        public string ToothNum
        {
            get
            {
                return _ToothNum;
            }
            set
            {
                if (_ToothNum != value)
                {
                    _ToothNum = value;
                    OnPropertyChanged(nameof(ToothNum));
                }
            }
        }

        public double InitialValue
        {
            get
            {
                return _InitialValue;
            }
            set
            {
                // An exact double comparison means setting the same value raises no notifications.
                if (_InitialValue != value)
                {
                    _InitialValue = value;
                    OnPropertyChanged(nameof(InitialValue));
                    // Both differences subtract the initial value, so a change here must refresh
                    // both of them, not just the one tied to a single input.
                    OnPropertyChanged(nameof(SmileDifference));
                    OnPropertyChanged(nameof(DoctorDifference));
                }
            }
        }
        public double SmileValue
        {
            get
            {
                return _SmileValue;
            }
            set
            {
                if (_SmileValue != value)
                {
                    _SmileValue = value;
                    OnPropertyChanged(nameof(SmileValue));
                    OnPropertyChanged(nameof(SmileDifference));
                }
            }
        }
        public double SmileDifference
        {
            get
            {
                // For example, an initial value of 2.5 and a smile value of 3.0 give 0.5, and a
                // negative result means the smile value is below the initial value.
                return SmileValue - _InitialValue;
            }
        }
        public double DoctorValue
        {
            get
            {
                return _DoctorValue;
            }
            set
            {
                if (_DoctorValue != value)
                {
                    _DoctorValue = value;
                    OnPropertyChanged(nameof(DoctorValue));
                    OnPropertyChanged(nameof(DoctorDifference));
                }
            }
        }
        public double DoctorDifference
        {
            get
            {
                // For example, a doctor value of 2.0 against an initial value of 2.5 gives -0.5.
                return DoctorValue - _InitialValue;
            }
        }
    }
}
