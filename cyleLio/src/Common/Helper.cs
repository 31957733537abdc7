/*
 * Static helper shared by the whole application. It holds session state (country, version, theme,
 * licensed modules, current patient, stage and step counters), rendering keys and colours, and
 * numeric limits. It also reads and writes a cached XML configuration, shows dialogs and tips
 * through the main window, and derives direction flags for a single tooth from two local axis
 * frames. Error handling runs in a chain: ExceptionHandle or WebExceptionHandle calls Log, Log
 * writes the entry and then calls UploadLog, and UploadLog copies the log file and posts it.
 * Static fields are initialized in textual order, so DictionaryData can use ApplicationBasePath
 * declared above it, and MacAddress queries WMI during type initialization.
 */
using cyleLio.Core;
using cyleLio.Properties;
using cyleLio.View.DialogViews;
using cymeTo.Core;
using cymeTo.Core.Control;
using cymeTo.Core.Extensions;
using cymeTo.Core.Model;
using cymeTo.MethodAlgorithm;
using Newtonsoft.Json;
using System;
using System.Management;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;

namespace cyleLio.Common
{
    /// <summary>
    /// Every member is static, so a value set here by one window is seen by every other caller in
    /// the process.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// 弧度转角度
        /// </summary>
        public static readonly double rad2Deg = 180 / Math.PI;
        /// <summary>
        /// 角度转弧度
        /// </summary>
        public static readonly double deg2Rad = Math.PI / 180;

        /// <summary>
        /// These ten strings are resolved once at type initialization. Their declaration order does
        /// not follow the numbering: T2, T6 and T7 come after T9.
        /// </summary>
        public static readonly string T0 = VS.P6oWXCWBvwh(71336);
        public static readonly string T1 = VS.P6oWXCWBvwh(71348);
        public static readonly string T3 = VS.P6oWXCWBvwh(71360);
        public static readonly string T4 = VS.P6oWXCWBvwh(71372);
        public static readonly string T5 = VS.P6oWXCWBvwh(71384);
        public static readonly string T8 = VS.P6oWXCWBvwh(71396);
        public static readonly string T9 = VS.P6oWXCWBvwh(71408);
        public static readonly string T2 = VS.P6oWXCWBvwh(71420);
        public static readonly string T6 = VS.P6oWXCWBvwh(71432);
        public static readonly string T7 = VS.P6oWXCWBvwh(71444);
        private static Country _country;

        /// <summary>
        /// 国家标示
        /// </summary>
        public static Country Country
        {
            get { return _country; }
            set { _country = value; }
        }

        /// <summary>
        /// 版本号
        /// </summary>
        private static string _version;

        /// <summary>
        /// 版本号
        /// </summary>
        public static string Version
        {
            get { return Helper._version; }
            set { Helper._version = value; }
        }

        /// <summary>
        /// 主题名称
        /// </summary>
        private static string _themes;

        /// <summary>
        /// 主题名称
        /// </summary>
        public static string Themes
        {
            get { return Helper._themes; }
            set { Helper._themes = value; }
        }

        /// <summary>
        /// 启用模块
        /// </summary>
        private static string _licensed;

        /// <summary>
        /// 启用模块
        /// </summary>
        public static string Licensed
        {
            get { return Helper._licensed; }
            set { Helper._licensed = value; }
        }

        /// <summary>
        /// 病人信息
        /// </summary>
        private static PatientListInfo _patientInfo;

        /// <summary>
        /// 病人信息
        /// </summary>
        public static PatientListInfo PatientInfo
        {
            get { return Helper._patientInfo; }
            set { Helper._patientInfo = value; }
        }

        public static bool IsNewSurface = false;// 如果表面模型有变化,全局配置模型异常,方便兼容旧的STL数据

        public static bool IsRealTooth = false;

        /// <summary>
        /// 模型ID
        /// </summary>
        private static string _modelVersion;

        /// <summary>
        /// 模型ID
        /// </summary>
        public static string ModelVersion
        {
            get { return _modelVersion; }
            set { _modelVersion = value; }
        }

        private static int _stepID;
        /// <summary>
        /// 重新分配Id
        /// </summary>
        public static int StepID
        {
            get { return _stepID; }
            set { _stepID = value; }
        }

        private static int _stepNum;
        /// <summary>
        /// 实体数量
        /// </summary>
        public static int StepNum
        {
            get { return _stepNum; }
            set { _stepNum = value; }
        }

        private static int _cur_stage;

        /// <summary>
        /// 当前阶段
        /// </summary>
        public static int Cur_Stage
        {
            get { return _cur_stage; }
            set { _cur_stage = value; }
        }

        /// <summary>
        /// 转换牙位
        /// </summary>
        public static string ConvertToothNum(string value)
        {
            // The call is fully qualified because, inside this class, an unqualified Helper would
            // resolve to this class and recurse.
            return cymeTo.MethodAlgorithm.Models.Helper.ConvertToothNum(value);
        }

        /// <summary>
        /// 获取主程序
        /// </summary>
        public static MainWindow GetMainWindow()
        {
            // Only the exact runtime type MainWindow matches, so a subclass window is skipped. The
            // first match ends the scan, and null is returned when no such window is open;
            // ShowSmileTip and ShowWaitTip use the result directly, so they need a MainWindow to
            // be open.
            MainWindow mainWindow = null;
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(MainWindow))
                {
                    mainWindow = (MainWindow)window;
                    break;
                }
            }
            return mainWindow;
        }

        /// <summary>
        /// 配置文件 读取Xml
        /// </summary>
        public static String ReadXml(String NodeName)
        {
            try
            {
                // The first ReadXml or WriteXml call loads the file into the shared _configXml;
                // later calls reuse that tree, so edits made to the file on disk after that load
                // are not seen.
                if (_configXml == null)
                    _configXml = XElement.Load(ApplicationBasePath + VS.P6oWXCWBvwh(70866));
                // A missing child node yields String.Empty, but if this section element is
                // missing, BaseUrls is null and the next line throws.
                XElement BaseUrls = _configXml.Element(VS.P6oWXCWBvwh(70912));
                return ((BaseUrls.Element(NodeName) == null) ? String.Empty : BaseUrls.Element(NodeName).Value);
            }
            catch (Exception e)
            {
                // Nothing is handled here; any load or lookup failure goes on to the caller.
                throw e;
            }
        }

        /// <summary>
        /// 配置文件 写入Xml
        /// </summary>
        public static bool WriteXml(string NodeName, string NodeValue)
        {
            try
            {
                if (_configXml == null)
                    _configXml = XElement.Load(ApplicationBasePath + VS.P6oWXCWBvwh(70866));
                // A node that does not already exist is not created: Element returns null and
                // SetValue throws, so only existing nodes can be written.
                _configXml.Element(VS.P6oWXCWBvwh(70912)).Element(NodeName).SetValue(NodeValue);//更新节点值     
                // Saves the whole cached document where it was loaded from, so values written earlier
                // through this method are persisted together with this one.
                _configXml.Save(ApplicationBasePath + VS.P6oWXCWBvwh(70866));//保存文档
                // The method returns true or throws; it never returns false.
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #region MessageBox

        /// <summary>
        /// 显示MessageBox
        /// </summary>
        public static bool MessageBox(string message)
        {
            // The overloads fill in defaults (OK button, Information icon) and all end in the
            // four-argument overload, which builds the dialog.
            return MessageBox(message, MessageBoxButton.OK);
        }

        /// <summary>
        /// 显示MessageBox
        /// </summary>
        public static bool MessageBox(string message, MessageBoxButton messageBoxButton)
        {
            return MessageBox(message, messageBoxButton, MessageBoxImage.Information);
        }

        /// <summary>
        /// 显示MessageBox
        /// </summary>
        public static bool MessageBox(string message, MessageBoxImage messageBoxImage)
        {
            return MessageBox(message, MessageBoxButton.OK, messageBoxImage);
        }

        /// <summary>
        /// 显示MessageBox
        /// </summary>
        public static bool MessageBox(string message, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage)
        {
            var iFaceDialogResult = new iFaceDialog()
            {
                Message = message,
                BoxButton = messageBoxButton,
                BoxImage = messageBoxImage
            };
            // ShowDialog blocks until the dialog closes. A null result maps to false, so true
            // comes back only when the dialog sets DialogResult to true.
            return iFaceDialogResult.ShowDialog().GetValueOrDefault();
        }

        /// <summary>
        /// 显示MessageBox 验证病患数据
        /// </summary>
        public static bool MessageBox(Visibility visible)
        {
            // Unlike the other overloads, this one shows the dialog non-modally and calls
            // AutoClick right away. It returns true whatever happens, so the result carries no
            // user choice.
            iFaceDialog iFaceDialog = new iFaceDialog();
            iFaceDialog.Visibility = visible;
            iFaceDialog.Show();
            iFaceDialog.AutoClick();
            return true;
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        public static bool ExceptionHandle(Exception e)
        {
            // The is-checks also match subclasses. The three IO exception types do not derive from
            // one another, so their order does not change which message is picked; every other
            // exception gets the general message.
            string str = string.Empty;
            if (e is DriveNotFoundException)
                str = Rs.GetStringValue(VS.P6oWXCWBvwh(32674));

            else if (e is DirectoryNotFoundException)
                str = Rs.GetStringValue(VS.P6oWXCWBvwh(32628));

            else if (e is FileNotFoundException)
                str = Rs.GetStringValue(VS.P6oWXCWBvwh(32712));

            else
                str = Rs.GetStringValue(VS.P6oWXCWBvwh(33096));

            // The stack trace, or a fixed substitute when it is null, goes to Log as the name and
            // the exception message as the text, so every handled exception also triggers a log
            // upload attempt.
            Log(e.StackTrace != null ? e.StackTrace.ToString() : VS.P6oWXCWBvwh(60262),
               e.Message);

            // With IsShowError on, the raw message and stack trace are shown instead of the
            // localized text. The dialog result is returned to the caller.
            if (IsShowError)
                return MessageBox(e.Message + VS.P6oWXCWBvwh(70936) + e.StackTrace.ToString(), MessageBoxImage.Error);

            return MessageBox(str, MessageBoxImage.Error);
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        public static bool WebExceptionHandle(WebException e)
        {
            // Timeout, ConnectFailure and ProtocolError all pass the same argument and so show one
            // message; any other status uses the same fallback as ExceptionHandle.
            string str = string.Empty;

            if (e.Status == WebExceptionStatus.Timeout)
                str = Rs.GetStringValue(VS.P6oWXCWBvwh(33014));

            else if (e.Status == WebExceptionStatus.ConnectFailure)
                str = Rs.GetStringValue(VS.P6oWXCWBvwh(33014));

            else if (e.Status == WebExceptionStatus.ProtocolError)
                str = Rs.GetStringValue(VS.P6oWXCWBvwh(33014));

            else
                str = Rs.GetStringValue(VS.P6oWXCWBvwh(33096));

            Log(e.StackTrace != null ? e.StackTrace.ToString() : VS.P6oWXCWBvwh(60262),
               e.Message);

            if (IsShowError)
                return MessageBox(e.Message + VS.P6oWXCWBvwh(70936) + e.StackTrace.ToString(), MessageBoxImage.Error);

            return MessageBox(str, MessageBoxImage.Error);
        }

        /// <summary>
        /// 日志
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="msg">错误信息</param>
        public static void Log(string name, string msg)
        {
            // Both ids stay 0 when no user is signed in or no patient is selected, so such entries
            // are logged with user 0 and patient 0.
            int userID = 0;
            int patientID = 0;
            string NewLine = Environment.NewLine;

            if (DAL.CurrentInfo != null)
                userID = DAL.CurrentInfo.user_id;

            if (PatientInfo != null)
                patientID = PatientInfo.id;

            // The arguments go in this order: version, user id, patient id, message, then name,
            // with a line break after the patient id, after the message and after the name.
            string msgstr = string.Format(VS.P6oWXCWBvwh(70952), Version, userID, patientID, NewLine, msg, NewLine, name, NewLine);

            // The entry is written before UploadLog runs, so the copy that is uploaded includes
            // it.
            GlobalManager.LS.LogError(msgstr);
            // This blocks the calling thread for 200 ms before the upload attempt, which stalls
            // the UI whenever Log is called from the UI thread.
            Thread.Sleep(200);

            UploadLog();
        }

        /// <summary>
        /// 上传错误日志
        /// </summary>
        public static void UploadLog()
        {
            // An upload is tried only when the log file exists and DAL.PingIpOrDomainName returns
            // true. The outer catch swallows every failure, so a logging call never throws back
            // into the exception handlers.
            string path = string.Empty;
            try
            {
                if (File.Exists(LogPath))
                {
                    if (DAL.PingIpOrDomainName())
                    {
                        int userID = 0;

                        if (DAL.CurrentInfo != null)
                            userID = DAL.CurrentInfo.user_id;
                        else
                            userID = 0;

                        // The copy is named from the application base path, the user id,
                        // MacAddress and the constant 1, so one user on one machine always reuses
                        // the same copy path.
                        path = string.Format(VS.P6oWXCWBvwh(71110), AppDomain.CurrentDomain.SetupInformation.ApplicationBase, userID, MacAddress, 1);
                        // Overwrite is true, so a copy left from an earlier upload that did not
                        // succeed is replaced rather than causing an error.
                        File.Copy(LogPath, path, true);
                        string url = DAL.URL + VS.P6oWXCWBvwh(71150);

                        WebClient wc = new WebClient();
                        // The upload starts asynchronously and the returned Task is not awaited,
                        // so UploadLog returns before the upload finishes.
                        wc.UploadFileTaskAsync(url, path);
                        // The copy is deleted only when the server's JSON reply has code 0;
                        // otherwise it stays on disk until the next upload overwrites it. Reading
                        // e.Result throws when the upload itself failed, and the empty catch
                        // absorbs that.
                        wc.UploadFileCompleted += (s, e) =>
                        {
                            try
                            {
                                string res = Encoding.UTF8.GetString(e.Result);
                                Result result = JsonConvert.DeserializeObject<Result>(res);
                                if (result.code == 0)
                                {
                                    File.Delete(path);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        };
                    }
                }
            }
            catch (Exception)
            { }
        }
        #endregion

        #region MessageTip

        /// <summary>
        /// 显示Tip
        /// </summary>
        public static void ShowSmileTip(string content)
        {
            // The content is set before IsShow so the tip appears with its new text.
            Tip tip = GetMainWindow().smile_tip;
            tip.TipContent = content;
            tip.IsShow = true;
        }

        /// <summary>
        /// 显示等待Tip
        /// </summary>
        public static void ShowWaitTip(Visibility visible)
        {
            // Only the MainWindow's IsWait is set; this method does nothing else to show or hide
            // the wait indicator.
            GetMainWindow().IsWait = visible;
        }

        #endregion

        public static void FreeMemory()
        {
            // The second Collect reclaims objects whose finalizers ran during
            // WaitForPendingFinalizers, which the first pass could not free.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// 病患状态
        /// </summary>
        public static bool PatientStatus()
        {
            // True when event_id is 9 or higher: an event_id of 8 gives false and 9 gives true.
            // This overload reads PatientInfo, so a patient must be set before calling it.
            return PatientInfo.event_id >= 9;
        }

        /// <summary>
        /// 病患状态
        /// </summary>
        public static bool PatientStatus(PatientListInfo info)
        {
            return info.event_id >= 9;
        }

        /// <summary>
        /// 获取计算机MAC地址
        /// </summary>
        public static string GetMacAddress()
        {
            // This default is returned when no adapter qualifies or when the WMI query throws.
            // Because each IPEnabled adapter overwrites mac, the last one enumerated wins, and a
            // fixed substring is stripped from its address.
            string mac = VS.P6oWXCWBvwh(71196);
            try
            {
                using (ManagementClass mc = new ManagementClass(VS.P6oWXCWBvwh(71214)))
                {
                    ManagementObjectCollection moc2 = mc.GetInstances();

                    foreach (ManagementObject mo in moc2)
                    {
                        if (Convert.ToBoolean(mo["IPEnabled"]))
                        {
                            mac = mo[VS.P6oWXCWBvwh(71306)].ToString();
                            mac = mac.Replace(VS.P6oWXCWBvwh(71330), "");
                        }
                        // Each ManagementObject is disposed inside the loop, including those that
                        // are not IPEnabled.
                        mo.Dispose();
                    }
                }
                return mac;
            }
            catch
            {
                return mac;
            }
        }

        /// <summary>
        /// 获取方向四元数
        /// </summary>
        public static void GetQuaternionFromAixs(LocalAxis la, out double yaw, out double pitch, out double roll)
        {
            // yaw comes straight from the y axis. O is the tip of the y axis projected onto the
            // world XY plane (its z is dropped), and xl is the unit direction of that projection.
            yaw = la.yAxis.AngleFromXY;
            var epsilon = 0.001;
            var O = Point3D.Origin + la.yAxis;
            {
                Plane plane = Plane.XY;
                O = plane.PointAt(plane.Project(O));
            }
            Vector3D xl = new Vector3D(Point3D.Origin, O);
            xl.Normalize();

            // When the y axis is within 0.001 of vertical, its projection is almost a point and
            // pitch is NaN. Otherwise pitch is the unsigned angle from world Y, in the range 0 to
            // π.
            if (devDept.Geometry.Point3D.Distance(Point3D.Origin, O) < epsilon)
                pitch = double.NaN;
            else
                pitch = Vector3D.AngleBetween(Vector3D.AxisY, xl);

            // The sign of the cross product's z tells which way xl turned from world Y. When xl is
            // nearly world Y, the cross product is near zero, so AxisZ is used instead and pitch
            // stays as it is.
            Vector3D yl = Vector3D.Cross(Vector3D.AxisY, xl);
            if (Vector3D.AngleBetween(Vector3D.AxisY, xl) < epsilon)
                yl = Vector3D.AxisZ;

            // A clockwise turn seen from +Z is mapped into the range π to 2π. For example, a y
            // axis of (1,0,0) gives xl (1,0,0), pitch π/2 and cross product (0,0,-1), so pitch
            // becomes 3π/2; a y axis of (-1,0,0) keeps pitch at π/2. A NaN pitch stays NaN.
            if (Vector3D.AngleBetween(yl, Vector3D.AxisZ) > Math.PI / 2)
            {
                pitch = Math.PI * 2 - pitch;
            }

            // When the y axis already lies in the XY plane, xl is parallel to it and the cross
            // product is near zero, so xl×Z is used instead. roll is then the unsigned angle
            // between zl and la.xAxis, from 0 to π.
            Vector3D zl = Vector3D.Cross(xl, la.yAxis);
            if (Vector3D.AngleBetween(xl, la.yAxis) < epsilon)
                zl = Vector3D.Cross(xl, Vector3D.AxisZ);
            zl.Normalize();

            roll = Vector3D.AngleBetween(zl, la.xAxis);
        }

        /// <summary>
        /// 单牙旋转方向
        /// </summary>
        /// <param name="RotationTraverse">旋转方向 横向</param>
        /// <param name="RotationCrown">旋转 冠</param>    
        /// <param name="OverturnRootTorque">翻转 根</param>
        public static void SingleToothRotateDirection(int toothNumber, LocalAxis t1, LocalAxis t2, out bool RotationTraverse, out bool RotationCrown, out bool OverturnRootTorque)
        {
            int d = 0;

            // d groups tooth numbers in blocks of eight: 1-8 give 1, 9-16 give 2, 17-24 give 3, 25
            // and up give 4. For example, toothNumber 12 gives d 2 and toothNumber 20 gives d 3. Groups 1 and 3
            // invert the direction flags relative to groups 2 and 4.
            if (toothNumber >= 9)
                d = (toothNumber >= 17) ? ((toothNumber >= 25) ? 4 : 3) : 2;
            else
                d = 1;

            // Y axes parallel within 0.001 rad count as no turn and give RotationTraverse true
            // without looking at the tooth group.
            if (Vector3D.AngleBetween(t1.yAxis, t2.yAxis) < 0.001)
            {
                RotationTraverse = true;
            }
            else
            {
                // m is the right-hand rotation axis that turns t1's y axis toward t2's. Both sides
                // are rounded to 6 decimals, so an angle of exactly 90° counts as the ≤ side. For
                // example, tooth 5 (d=1) with m along t1.zAxis gives angle 0 and false, while
                // tooth 12 (d=2) gives true.
                var m = Vector3D.Cross(t1.yAxis, t2.yAxis);
                m.Normalize();
                if (Math.Round(Vector3D.AngleBetween(m, t1.zAxis), 6) <= Math.Round(Math.PI / 2, 6))
                {
                    if (d == 1 || d == 3)
                        RotationTraverse = false;
                    else
                        RotationTraverse = true;
                }
                else
                {
                    if (d == 1 || d == 3)
                        RotationTraverse = true;
                    else
                        RotationTraverse = false;
                }
            }

            {
                // RotationCrown tests the same y-axis rotation axis against t1.xAxis and does not
                // depend on the tooth group.
                var m = Vector3D.Cross(t1.yAxis, t2.yAxis);
                m.Normalize();
                if (Math.Round(Vector3D.AngleBetween(m, t1.xAxis), 6) <= Math.Round(Math.PI / 2, 6))
                    RotationCrown = false;
                else
                    RotationCrown = true;
            }

            {
                // This tests the rotation axis between the two z axes against t1.yAxis. The group
                // inversion here is the reverse of RotationTraverse: groups 1 and 3 give true on
                // the ≤ side.
                var m = Vector3D.Cross(t1.zAxis, t2.zAxis);
                m.Normalize();
                if (Math.Round(Vector3D.AngleBetween(m, t1.yAxis), 6) <= Math.Round(Math.PI / 2, 6))
                {
                    if (d == 1 || d == 3)
                        OverturnRootTorque = true;
                    else
                        OverturnRootTorque = false;
                }
                else
                {
                    if (d == 1 || d == 3)
                        OverturnRootTorque = false;
                    else
                        OverturnRootTorque = true;
                }
            }
        }

        /// <summary>
        /// 单牙移动方向
        /// </summary>
        /// <param name="TranslationExtrusion">移动 挤出</param>
        /// <param name="TranslationDistal">移动 远中</param>
        /// <param name="TranslationBuccal">移动 颊</param>
        public static void SingleToothMoveDirection(int toothNumber, LocalAxis t1, LocalAxis t2, out bool TranslationExtrusion, out bool TranslationDistal, out bool TranslationBuccal)
        {
            // Teeth are grouped into blocks of eight exactly as in SingleToothRotateDirection, and
            // groups 1 and 3 invert the buccal flag.
            int d = 0;

            if (toothNumber >= 9)
                d = (toothNumber >= 17) ? ((toothNumber >= 25) ? 4 : 3) : 2;
            else
                d = 1;
            // f is the unit direction of the move from t1's origin to t2's origin, and every flag
            // below compares it with one of t1's axes.
            var f = new Vector3D(t1.O, t2.O);
            f.Normalize();

            // The comparisons here are not rounded. An angle of exactly 90° (a move perpendicular
            // to the axis) falls to the last branch, which gives true.
            if (Vector3D.AngleBetween(f, t1.zAxis) < (Math.PI / 2))
                TranslationExtrusion = true;
            else if (Vector3D.AngleBetween(f, t1.zAxis) > (Math.PI / 2))
                TranslationExtrusion = false;
            else
                TranslationExtrusion = true;

            // TranslationDistal uses t1.yAxis with no group inversion, so it is true for any move
            // within 90° of that axis.
            if (Vector3D.AngleBetween(f, t1.yAxis) < (Math.PI / 2))
                TranslationDistal = true;
            else if (Vector3D.AngleBetween(f, t1.yAxis) > (Math.PI / 2))
                TranslationDistal = false;
            else
                TranslationDistal = true;

            // For example, tooth 20 (d=3) moving along t1.xAxis gives angle 0 and false, while
            // tooth 28 (d=4) gives true. A move exactly perpendicular gives true for every group.
            if (Vector3D.AngleBetween(f, t1.xAxis) < (Math.PI / 2))
            {
                if ((d == 1) || (d == 3))
                    TranslationBuccal = false;
                else
                    TranslationBuccal = true;
            }
            else if (Vector3D.AngleBetween(f, t1.xAxis) > (Math.PI / 2))
            {
                if ((d == 1) || (d == 3))
                    TranslationBuccal = true;
                else
                    TranslationBuccal = false;
            }
            else
                TranslationBuccal = true;
        }
        #region 属性

        /// <summary>
        /// 实体内部数据
        /// </summary>
        public static readonly string EntityDataInsert = VS.P6oWXCWBvwh(71456);
        /// <summary>
        /// 实体内部数据
        /// </summary>
        public static readonly string EntityDataSuper = VS.P6oWXCWBvwh(71472);
        /// <summary>
        /// 实体内部数据
        /// </summary>
        public static readonly string EntityDataRoot = VS.P6oWXCWBvwh(71486);
        /// <summary>
        /// 实体内部数据
        /// </summary>
        public static readonly string EntityDataVirtual = VS.P6oWXCWBvwh(71498);
        /// <summary>
        /// 实体内部数据
        /// </summary>
        public static readonly string EntityDataBracket = VS.P6oWXCWBvwh(71516);
        /// <summary>
        /// 辅助显示实体标记 (the tag RotateManipulator puts on its axis arrows and removes them by)
        /// </summary>
        public static readonly string DefaultDistance = "DefaultDistance";

        /// <summary>
        /// 上牙龈Layer
        /// </summary>
        public static string LayerUpperGingiva = VS.P6oWXCWBvwh(71534);
        /// <summary>
        /// 下牙龈Layer
        /// </summary>
        public static string LayerLowerGingiva = VS.P6oWXCWBvwh(71572);



        /// <summary>
        /// 根Layer默认材质Key(正常)
        /// </summary>
        public static string RootDefault_Normal = VS.P6oWXCWBvwh(71610);

        /// <summary>
        /// 牙齿Layer默认材质Key(正常)
        /// </summary>
        public static string ToothDefault_Normal = VS.P6oWXCWBvwh(71668);
        /// <summary>
        /// 上牙列Layer默认材质Key(正常)
        /// </summary>
        public static string ToothDefault_Upper_Normal = VS.P6oWXCWBvwh(71728);
        /// <summary>
        /// 上牙列Layer默认材质Key(正常)
        /// </summary>
        public static string ToothDefault_Upper_M_Normal = VS.P6oWXCWBvwh(71798);

        /// <summary>
        /// 下牙列Layer默认材质Key(正常)
        /// </summary>
        public static string ToothDefault_Lower_Normal = VS.P6oWXCWBvwh(71872);
        /// <summary>
        /// 下牙列Layer默认材质Key(正常)
        /// </summary>
        public static string ToothDefault_Lower_M_Normal = VS.P6oWXCWBvwh(71942);
        /// <summary>
        /// 牙齿Layer默认材质Key(悬浮)
        /// </summary>
        public static string ToothHover_Normal = VS.P6oWXCWBvwh(72016);
        /// <summary>
        /// 牙齿Layer默认材质Key(选中)
        /// </summary>
        public static string ToothDefault_Selected = VS.P6oWXCWBvwh(72072);
        /// <summary>
        /// 牙齿Layer默认材质Key(全选中之外)
        /// </summary>
        public static string ToothDefault_ExceptSelected = VS.P6oWXCWBvwh(72136);
        /// <summary>
        /// 牙齿Layer默认材质Key(悬浮)
        /// </summary>
        public static string ToothHover_Selected = VS.P6oWXCWBvwh(72212);
        /// <summary>
        /// 牙齿Layer默认材质Key(悬浮之外)
        /// </summary>
        public static string ToothHover_ExceptSelected = VS.P6oWXCWBvwh(72272);

        #region 透明材质
        /// <summary>
        /// 牙齿Layer默认材质Key(正常)
        /// </summary>
        public static string ToothDefault_Upper_Alpha_Normal = VS.P6oWXCWBvwh(72344);
        /// <summary>
        /// 牙齿Layer默认材质Key(正常)
        /// </summary>
        public static string ToothDefault_Lower_Alpha_Normal = VS.P6oWXCWBvwh(72344);
        /// <summary>
        /// 牙齿Layer默认材质Key(悬浮)
        /// </summary>
        public static string ToothHover_Alpha_Normal = VS.P6oWXCWBvwh(72416);
        /// <summary>
        /// 牙齿Layer默认材质Key(选中)
        /// </summary>
        public static string ToothDefault_Alpha_Selected = VS.P6oWXCWBvwh(72484);
        /// <summary>
        /// 牙齿Layer默认材质Key(全选中之外)
        /// </summary>
        public static string ToothDefault_Alpha_ExceptSelected = VS.P6oWXCWBvwh(72560);
        /// <summary>
        /// 牙齿Layer默认材质Key(悬浮)
        /// </summary>
        public static string ToothHover_Alpha_Selected = VS.P6oWXCWBvwh(72648);
        /// <summary>
        /// 牙齿Layer默认材质Key(悬浮之外)
        /// </summary>
        public static string ToothHover_Alpha_ExceptSelected = VS.P6oWXCWBvwh(72720);
        #endregion

        /// <summary>
        /// 牙齿碰撞检测Layer默认材质key(碰撞检测)
        /// </summary>
        public static string CollisionDetection_Normal = VS.P6oWXCWBvwh(72804);

        /// <summary>
        /// 牙齿颜色
        /// </summary>
        public static Color DefaultToothColor = Color.FromArgb(255, 255, 255, 254);

        /// <summary>
        /// 牙齿颜色
        /// </summary>
        public static Color PonticToothColor = Color.FromArgb(255, 246, 205, 200);

        /// <summary>
        /// 牙龈颜色
        /// </summary>
        public static Color DefaultGingivalColor = Color.FromArgb(255, 255, 150, 145);

        /// <summary>
        /// 上牙龈Layer默认材质Key
        /// </summary>
        public static string Gingival_Upper_DefaultMaterials = VS.P6oWXCWBvwh(72874);

        /// <summary>
        /// 下牙龈Layer默认材质Key
        /// </summary>
        public static string Gingival_Lower_DefaultMaterials = VS.P6oWXCWBvwh(72922);

        /// <summary>
        /// 牙龈覆盖Layer默认材质Key
        /// </summary>
        public static string Gingival_Cover_DefaultMaterials = VS.P6oWXCWBvwh(72970);

        /// <summary>
        /// 附件Key(正常)
        /// </summary>
        public static string Attachment_Normal = VS.P6oWXCWBvwh(73018);

        /// <summary>
        /// 附件Key(透明)
        /// </summary>
        public static string Attachment_Alpha_Normal = VS.P6oWXCWBvwh(73056);

        /// <summary>
        /// 附件模型文件名中的尺寸段（毫米 x 10，同 GetAttType）
        /// </summary>
        public static readonly string Attachment_TwoMillimeter = "20";
        /// <summary>
        /// These are compared as text, so "30" matches only that exact segment and not "3", "3.0"
        /// or "030".
        /// </summary>
        public static readonly string Attachment_ThreeMillimeter = "30";
        public static readonly string Attachment_FourMillimeter = "40";
        public static readonly string Attachment_FiveMillimeter = "50";

        /// <summary>
        /// 附件种类（附件名 "类型-种类" 的第二段）
        /// </summary>
        public static readonly string Attachment_CutedgeH = "CutedgeH";
        /// <summary>
        /// Each value is spelled the same as its field name. Matching depends on the value, so
        /// editing a value changes which names match even though the field name stays the same.
        /// </summary>
        public static readonly string Attachment_LingualU = "LingualU";
        public static readonly string Attachment_TriangleU = "TriangleU";
        public static readonly string Attachment_TriangleR = "TriangleR";
        public static readonly string Attachment_VerticalDistal = "VerticalDistal";
        public static readonly string Attachment_LingualH = "LingualH";
        public static readonly string Attachment_VerticalEllipse = "VerticalEllipse";
        public static readonly string Attachment_TriangleV = "TriangleV";
        public static readonly string Attachment_MesialV = "MesialV";
        public static readonly string Attachment_LingualOcclusal = "LingualOcclusal";
        public static readonly string Attachment_DistalV = "DistalV";

        /// <summary>
        /// 线性附件Key(正常)
        /// </summary>
        public static string LinearAttachment_Normal = VS.P6oWXCWBvwh(73106);

        /// <summary>
        /// 线性附件Key(透明)
        /// </summary>
        public static string LinearAttachment_Alpha_Normal = VS.P6oWXCWBvwh(73156);

        /// <summary>
        /// 托槽Key(正常)
        /// </summary>
        public static string Bracket_Normal = VS.P6oWXCWBvwh(73218);

        /// <summary>
        /// 托槽Key(透明)
        /// </summary>
        public static string Bracket_Alpha_Normal = VS.P6oWXCWBvwh(73250);

        /// <summary>
        /// 根剖面线颜色
        /// </summary>
        public static Color DefaultToothRootColor = Color.FromArgb(255, 255, 234, 177);


        /// <summary>
        /// 基础ID
        /// </summary>
        public static int BaseId = 1000;
        #endregion

        /// <summary>
        /// This cache is null until the first ReadXml or WriteXml call. Both methods then read and
        /// change this one in-memory tree, so a value written by WriteXml is seen by later ReadXml
        /// calls without reloading the file.
        /// </summary>
        private static XElement _configXml;

        /// <summary>
        /// 保存RootDirectory
        /// </summary>
        public static string ApplicationBasePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        /// <summary>
        /// 字典数据目录（托槽等模型）
        /// </summary>
        public static string DictionaryData = System.IO.Path.Combine(ApplicationBasePath, "Dictionary");
        /// <summary>
        /// 深色主题的图标
        /// </summary>
        public static string IconPath = "/cyleLio;component/Images/LogoDark.png";

        /// <summary>
        /// 按主题设置窗口图标（同登录窗口）
        /// </summary>
        public static void TypeIface_OK(Window window)
        {
            // Only a Themes value exactly equal to "Style1" (ordinal, case-sensitive) selects
            // IconPath; any other value, including null, selects EnumLogoPath.ENUM_MessageBox.
            // Both paths are appended to the pack application prefix, so each must be an
            // application-relative path starting with "/".
            window.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,," + (Themes == "Style1" ? IconPath : EnumLogoPath.ENUM_MessageBox), UriKind.Absolute));
        }
        #region 变量
        /// <summary>
        /// 日志文件路径
        /// </summary>
        public static string LogPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + VS.P6oWXCWBvwh(1434);
        /// <summary>
        /// 医生端病人ID
        /// </summary>           
        public static int PatientID_Web = 0;

        /// <summary>
        /// 登录时间
        /// </summary>
        public static string LoginTime;
        #endregion
        #region 通用参数
        /// <summary>
        /// Mac地址
        /// </summary>
        public static string MacAddress = GetMacAddress();
        /// <summary>
        /// 旋转 最小绝对值
        /// </summary>
        public static readonly double RotateMinAbsValue = 1;
        /// <summary>
        /// 旋转 最大绝对值
        /// </summary>
        public static readonly double RotateMaxAbsValue = 20;
        /// <summary>
        /// 移动 最小值
        /// </summary>
        public static readonly double TranslationMinValue = 0.1;
        /// <summary>
        /// 移动 最大值
        /// </summary>
        public static readonly double TranslationMaxValue = 2;
        /// <summary>
        /// IPR间隙(单位mm)的绝对值最小值
        /// </summary>
        public static readonly double IPROrSpaceMinAbsValue = 0.2;
        /// <summary>
        /// 最小双精度值
        /// </summary>
        public static readonly double MinDoubleValue = 0.001;
        /// <summary>
        /// 显示错误信息开关
        /// </summary>
        public static bool IsShowError = false;
        /// <summary>
        /// The staging view last built; it registers itself here (kept as object: nothing reads it, and the
        /// helper's other members then load without the WPF assemblies).
        /// </summary>
        public static object StageTreatInfoView;
        #endregion
    }
}
