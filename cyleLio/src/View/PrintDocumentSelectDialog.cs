/*
 * A WPF dialog that lets the user choose which items to print. The caller fills the
 * PrintingItemInfos dictionary, keyed by the PrintingItemInfo constants, where IsPrintable marks
 * items that exist and AskForPrinting holds the user's choice. Select All changes those entries in
 * place and then reassigns the property so bound controls refresh. The caller reads the same
 * dictionary after ShowDialog returns. Every handler sends exceptions to Helper after breaking
 * into an attached debugger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using cyleLio.Common;

namespace cyleLio.View
{
    /// <summary>
    /// PrintDocumentSelectDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PrintDocumentSelectDialog
    {
        /// <summary>
        /// 打印的项
        /// </summary>
        public class PrintingItemInfo
        {
            // Keys of PrintingItemInfos; the dialog shows each key beside its check box.
            public const string CURRENT_VIEW = "Current 3D view";
            public const string IMAGE_GALLERY_VIEW = "Photos and X-rays";
            public const string PATIENT_MEDICAL_RECORD = "Patient medical record";
            public const string PHYSICAL_MODELS_SLICING = "Physical model slices";
            public const string MODEL_MEASUREMENT = "Model measurement";

            /// <summary>
            /// 此项是否可以打印（存在）
            /// </summary>
            public bool IsPrintable { get; set; }

            /// <summary>
            /// 是否请求打印
            /// </summary>
            public bool AskForPrinting { get; set; }

            /// <summary>
            /// 构造函数
            /// </summary>
            public PrintingItemInfo()
            {
                IsPrintable = false;
                AskForPrinting = false;
            }

            /// <summary>
            /// A call with no arguments binds to the parameterless constructor above, so this one
            /// only runs when at least one argument is passed.
            /// </summary>
            public PrintingItemInfo(bool isPrintable=false, bool askForPrinting=false)
            {
                IsPrintable = isPrintable;
                AskForPrinting = askForPrinting;
            }
        }

        /// <summary>
        /// 打印数据
        /// </summary>
        public static readonly DependencyProperty PrintingItemInfosProperty = DependencyProperty.Register(
            "PrintingItemInfos", typeof(IDictionary<string, PrintingItemInfo>), typeof(PrintDocumentSelectDialog),
            new PropertyMetadata(new Dictionary<string, PrintingItemInfo>()));

        /// <summary>
        /// 打印数据
        /// </summary>
        public IDictionary<string, PrintingItemInfo> PrintingItemInfos
        {
            // The value can be null while BtnSelectAll_Click briefly clears the property, so code
            // reading it inside a change callback must allow for that.
            get => (IDictionary<string, PrintingItemInfo>) GetValue(PrintingItemInfosProperty);
            set => SetValue(PrintingItemInfosProperty, value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PrintDocumentSelectDialog()
        {
            InitializeComponent();
        }

        #region EventHandler

        private void Grid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // DragMove is only called while the left button is down, because WPF throws when
                // DragMove runs without the primary button pressed.
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    DragMove();
            }
            catch (System.Net.WebException exception)
            {
                // Stops in the debugger first so a developer sees the fault before Helper handles
                // it.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(exception);
            }
            catch (Exception exception)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(exception);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DialogResult is never set on this path, so ShowDialog returns false and the
                // caller should treat it as cancelled.
                Close();
            }
            catch (System.Net.WebException exception)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(exception);
            }
            catch (Exception exception)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(exception);
            }
        }

        private void BtnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Entries with IsPrintable false keep their current AskForPrinting value.
                // Printable entries are set to true and never cleared here.
                foreach (var item in PrintingItemInfos)
                {
                    if (!item.Value.IsPrintable)
                        continue;

                    item.Value.AskForPrinting = true;
                }
                // 动态破EventHandler
                var temporary = PrintingItemInfos;
                // PrintingItemInfo raises no change notifications, so setting AskForPrinting alone
                // leaves the check boxes stale. Assigning the same reference again would count as
                // no change, so null goes in first. The two changes force bindings to re-read
                // every entry.
                PrintingItemInfos = null;
                PrintingItemInfos = temporary;

            }
            catch (System.Net.WebException exception)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(exception);
            }
            catch (Exception exception)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(exception);
            }
        }
        

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult closes the window, and ShowDialog returns true. If the
                // window was opened with Show instead, WPF throws, and the general catch below
                // handles it.
                DialogResult = true; // 标志对话框已完成并将控制权返回给调用方
            }
            catch (System.Net.WebException exception)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(exception);
            }
            catch (Exception exception)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(exception);
            }
        }

        #endregion
    }
}
