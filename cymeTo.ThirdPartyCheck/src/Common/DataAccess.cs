/*
 * Fetches and submits patient, photo, comment and plan-approval data over HTTP with WebClient,
 * decoding each UTF-8 JSON reply first into a Result envelope and then into the nested types
 * declared here. Read calls append a path to URL and send no headers. Write calls swap "ifaces/"
 * for "ifacesrole/" in URL and attach the shared header collection, which GetHeaderInfo fills from
 * the view-model singleton's login data whenever it is empty. The readers turn a null envelope or
 * a non-zero code into an empty object or list, except patient info, which then parses the whole
 * reply. Network failures are not caught here, and the class also carries helpers that toggle the
 * main window's right column and empty a folder tree.
 */
using cymeTo.Core.Model;
using cymeTo.ThirdPartyCheck.Properties;
using cymeTo.ThirdPartyCheck.ViewModel;
using cyleLio.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace cymeTo.ThirdPartyCheck.Common
{
    public class DataAccess
    {
        /// <summary>
        /// Base prefix for every request: the path and query are appended directly to it, and the
        /// write methods derive their own prefix by replacing "ifaces/" inside it.
        /// </summary>
        public static string URL = "";
        /// <summary>
        /// Shared by SetCommentInfoBy and ApprovePlan; each rebuilds it through GetHeaderInfo when
        /// it is null or has no entries.
        /// </summary>
        public static WebHeaderCollection header = new WebHeaderCollection();

        #region 视频查看属性
        public class VideoInfo
        {
            public string Name { get; set; }//名
            public string Value { get; set; }//值
        }
        #endregion 视频查看属性

        #region 评论组
        public class CommentGroup
        {
            public string title { get; set; }//组名，如评论1、评论2、治疗方案1……分组
            public bool IsExpand { get; set; }//展开状态
            public List<CommentInfo> Items { get; set; }//组内容列表

            /// <summary>
            /// On a fresh instance Items is always null here, so the check always creates an empty
            /// list and callers can add comments without testing for null.
            /// </summary>
            public CommentGroup()
            {
                if (Items == null)
                    Items = new List<CommentInfo>();
            }
        }
        #endregion 评论组

        #region 评论属性
        public class CommentInfo
        {
            public int patient_id { get; set; }
            public int advice_user { get; set; }
            /// <summary>
            /// An advice_user of 2 selects the "Comments_MyOpinion" resource string; any other
            /// value, including the default 0, selects "Comments_CompanyOpinion".
            /// </summary>
            public string advice_user_name
            {
                get
                {
                    if (advice_user == 2)
                        return ResourceStrings.GetStringValue("Comments_MyOpinion");
                    else
                        return ResourceStrings.GetStringValue("Comments_CompanyOpinion");
                }
            }
            public int user_id { get; set; }
            public int model_ver { get; set; }
            public string cur_stage { get; set; }
            public string ver_num { get; set; }
            public string content { get; set; }
            public string content_auto { get; set; }
            public string confirm_flag { get; set; }
            public int is_watch { get; set; }
            public DateTime sub_time { get; set; }


            private string programme_time_ = string.Empty;
            public string programme_time
            {
                get
                {
                    // The fallback string keeps DateTime.Parse in title from failing when no time
                    // was received; title then shows "1111-11-11 00:00".
                    if (string.IsNullOrEmpty(programme_time_)) programme_time_ = "1111-11-11 00:00:00";
                    return programme_time_;
                }
                set { programme_time_ = value; }
            }
            public string name { get; set; }
            public string title
            {
                get
                {
                    // ver_num is zero-padded only below 10: "3" gives "No.03" and "12" stays
                    // "No.12"; a non-numeric ver_num makes Convert.ToInt32 throw inside the
                    // getter.
                    return string.Format("No.{0} {1}         {2}", Convert.ToInt32(ver_num) >= 10 ? ver_num : "0"+ver_num, ResourceStrings.GetStringValue("Comments_CompanyPlan"), DateTime.Parse(programme_time).ToString("yyyy-MM-dd HH:mm"));
                }
            }
        }
        #endregion 评论属性

        #region 登录信息类
        public class CurrentLoginInfo
        {
            public int user_id { get; set; }
            public string name { get; set; }
            public string token { get; set; }
            public string user_from { get; set; }
            public string role_id { get; set; }
            public string login_name { get; set; }
        }
        #endregion 登录信息类

        #region  方案文件类
        public class PlanDownloadPath
        {
            public int id { get; set; }//	int	talk文件id
            public string remark { get; set; }//	String	remark            file_type 为1是为视频的名字
            public string file { get; set; }//	String	file
            public int file_type { get; set; }//	int	文件类型
            public string placeholder { get; set; }//	String	占位符名
            public bool uploaded { get; set; }//	boolean	是否上传成功
        }
        #endregion  方案文件类

        #region  病人照片类
        /// <summary>
        /// Filled from the getToothPhoto reply; the string members hold image addresses and the
        /// BitmapImage properties below wrap them for display.
        /// </summary>
        public class PatientPhoto
        {
            public int id { get; set; }//库中id
            public string tooth_photo0 { get; set; }//正脸微笑照
            public string tooth_photo1 { get; set; }//牙齿特写
            public string tooth_photo2 { get; set; }//侧面照片
            public string tooth_photo3 { get; set; }//上面照片
            public string tooth_photo4 { get; set; }//下面照片
            public string tooth_photo5 { get; set; }//左侧面像
            public string tooth_photo6 { get; set; }//右侧面像
            public string tooth_photo7 { get; set; }//咬颌面图像1
            public string tooth_photo8 { get; set; }//咬颌面图像2
            public string tooth_photo9 { get; set; }//微笑时露龈合面像
            public string tooth_photo10 { get; set; }//非微笑时露龈合面像
            public string x_photo1 { get; set; }//曲面体层片
            public string x_photo2 { get; set; }//头颅侧位片
            public string x_photo3 { get; set; }//头颅正位片

            /// <summary>
            /// Each image property follows the same pattern: it is built once from its address on
            /// first read and cached, so later changes to the address string are not picked up; an
            /// empty address yields null, and a string that is not an absolute URI makes the Uri
            /// constructor throw inside the getter.
            /// </summary>
            private BitmapImage photoHead1;
            /// <summary>
            /// PhotoHead1 to PhotoHead5 read tooth_photo0 to tooth_photo4, one index lower than the
            /// property number.
            /// </summary>
            public BitmapImage PhotoHead1
            {
                get
                {
                    if (photoHead1 == null && !string.IsNullOrEmpty(this.tooth_photo0))
                        photoHead1 = new BitmapImage(new Uri(this.tooth_photo0));
                    return photoHead1;
                }
            }

            private BitmapImage photoHead2;
            public BitmapImage PhotoHead2
            {
                get
                {
                    if (photoHead2 == null && !string.IsNullOrEmpty(this.tooth_photo1))
                        photoHead2 = new BitmapImage(new Uri(this.tooth_photo1));
                    return photoHead2;
                }
            }

            private BitmapImage photoHead3;
            public BitmapImage PhotoHead3
            {
                get
                {
                    if (photoHead3 == null && !string.IsNullOrEmpty(this.tooth_photo2))
                        photoHead3 = new BitmapImage(new Uri(this.tooth_photo2));
                    return photoHead3;
                }
            }

            private BitmapImage photoHead4;
            public BitmapImage PhotoHead4
            {
                get
                {
                    if (photoHead4 == null && !string.IsNullOrEmpty(this.tooth_photo3))
                        photoHead4 = new BitmapImage(new Uri(this.tooth_photo3));
                    return photoHead4;
                }
            }

            private BitmapImage photoHead5;
            public BitmapImage PhotoHead5
            {
                get
                {
                    if (photoHead5 == null && !string.IsNullOrEmpty(this.tooth_photo4))
                        photoHead5 = new BitmapImage(new Uri(this.tooth_photo4));
                    return photoHead5;
                }
            }

            private BitmapImage photoTooth1;
            /// <summary>
            /// PhotoTooth1 to PhotoTooth6 continue the sequence, reading tooth_photo5 to
            /// tooth_photo10.
            /// </summary>
            public BitmapImage PhotoTooth1
            {
                get
                {
                    if (photoTooth1 == null && !string.IsNullOrEmpty(this.tooth_photo5))
                        photoTooth1 = new BitmapImage(new Uri(this.tooth_photo5));
                    return photoTooth1;
                }
            }

            private BitmapImage photoTooth2;
            public BitmapImage PhotoTooth2
            {
                get
                {
                    if (photoTooth2 == null && !string.IsNullOrEmpty(this.tooth_photo6))
                        photoTooth2 = new BitmapImage(new Uri(this.tooth_photo6));
                    return photoTooth2;
                }
            }

            private BitmapImage photoTooth3;
            public BitmapImage PhotoTooth3
            {
                get
                {
                    if (photoTooth3 == null && !string.IsNullOrEmpty(this.tooth_photo7))
                        photoTooth3 = new BitmapImage(new Uri(this.tooth_photo7));
                    return photoTooth3;
                }
            }

            private BitmapImage photoTooth4;
            public BitmapImage PhotoTooth4
            {
                get
                {
                    if (photoTooth4 == null && !string.IsNullOrEmpty(this.tooth_photo8))
                        photoTooth4 = new BitmapImage(new Uri(this.tooth_photo8));
                    return photoTooth4;
                }
            }

            private BitmapImage photoTooth5;
            public BitmapImage PhotoTooth5
            {
                get
                {
                    if (photoTooth5 == null && !string.IsNullOrEmpty(this.tooth_photo9))
                        photoTooth5 = new BitmapImage(new Uri(this.tooth_photo9));
                    return photoTooth5;
                }
            }

            private BitmapImage photoTooth6;
            public BitmapImage PhotoTooth6
            {
                get
                {
                    if (photoTooth6 == null && !string.IsNullOrEmpty(this.tooth_photo10))
                        photoTooth6 = new BitmapImage(new Uri(this.tooth_photo10));
                    return photoTooth6;
                }
            }

            private BitmapImage photoXRay1;
            /// <summary>
            /// PhotoXRay1 to PhotoXRay3 read x_photo1 to x_photo3 with matching numbers.
            /// </summary>
            public BitmapImage PhotoXRay1
            {
                get
                {
                    if (photoXRay1 == null && !string.IsNullOrEmpty(this.x_photo1))
                        photoXRay1 = new BitmapImage(new Uri(this.x_photo1));
                    return photoXRay1;
                }
            }

            private BitmapImage photoXRay2;
            public BitmapImage PhotoXRay2
            {
                get
                {
                    if (photoXRay2 == null && !string.IsNullOrEmpty(this.x_photo2))
                        photoXRay2 = new BitmapImage(new Uri(this.x_photo2));
                    return photoXRay2;
                }
            }

            private BitmapImage photoXRay3;
            public BitmapImage PhotoXRay3
            {
                get
                {
                    if (photoXRay3 == null && !string.IsNullOrEmpty(this.x_photo3))
                        photoXRay3 = new BitmapImage(new Uri(this.x_photo3));
                    return photoXRay3;
                }
            }
        }
        #endregion   病人照片类

        #region   病人信息类
        /// <summary>
        /// Only cure_number and expire_date raise OnPropertyChanged; changes to the other
        /// auto-properties are not reported to bindings.
        /// </summary>
        public class PatientInfo : ViewModelBase
        {
            public int id { get; set; }
            public string case_number { get; set; }//病历编号
            public string image { get; set; }//URL
            private string Cure_number;
            public string cure_number { get { return Cure_number; } set { if (Cure_number != value) { Cure_number = value; OnPropertyChanged("cure_number"); } } }//疗程编号
            public string full_name { get; set; }//姓名
            public string item0 { get; set; }//国籍代码
            public string year { get; set; }//出生年代码
            public string month { get; set; }//出生月代码
            public string day { get; set; }//出生日代码
            public string work_hospital { get; set; }//工作单位
            public string clinical_setting { get; set; }//诊断结论
            public string sub_time { get; set; }//添加时间

            public string birthday { get; set; }//生日
            private string Expire_date;
            /// <summary>
            /// When the stored value is null or empty the getter returns the "StepInfo_ExpireDate"
            /// resource text; setting the same value again raises no notification.
            /// </summary>
            public string expire_date { get { if (!string.IsNullOrEmpty(Expire_date)) return Expire_date; else return ResourceStrings.GetStringValue("StepInfo_ExpireDate"); } set { if (Expire_date != value) { Expire_date = value; OnPropertyChanged("expire_date"); } } }//有效期

        }
        #endregion    病人信息类



        #region  评论信息获取
        /// <summary>
        /// Returns an empty list rather than null for a null envelope or a non-zero code, so
        /// callers can enumerate the result directly.
        /// </summary>
        public static List<CommentInfo> GetCommentInfoByPatientID(int patient_id, string ver_num)
        {

            WebClient wc = new WebClient();
            // Sent without headers and with language fixed at 1; a network failure or a non-JSON
            // body throws to the caller.
            Result re = JsonConvert.DeserializeObject<Result>(UTF8Encoding.UTF8.GetString(wc.DownloadData(new Uri(string.Format("{0}advice/getAdvice&patient_id={1}&ver_num={2}&language={3}", URL, patient_id, ver_num, 1)))));
            if (re == null)
                return new List<CommentInfo>();
            if (re.code== 0)
            {
                // The envelope's data member is turned back into text and parsed again as a
                // CommentInfo array.
                return JsonConvert.DeserializeObject<CommentInfo[]>(re.data.ToString()).ToList();
            }
            else
            {
                return new List<CommentInfo>();
            }
        }
        #endregion

        #region  提交评论
        /// <summary>
        /// Unlike the readers, returns the server's Result unchanged, so the caller must inspect
        /// its code.
        /// </summary>
        public static Result SetCommentInfoBy(int patient_id, int advice_user, int user_id, string content, string content_auto, string model_ver, int ver_num)
        {
            // Both texts are placed in the query string, so they are URL-encoded first to keep
            // characters such as "&" or spaces from splitting the query.
            content = HttpUtility.UrlEncode(content);
            content_auto = HttpUtility.UrlEncode(content_auto);
            WebClient wc = new WebClient();
            // If URL does not contain "ifaces/", Replace leaves it unchanged and the request goes
            // to the plain prefix.
            string RolerURL = URL.Replace("ifaces/", "ifacesrole/");
            // The authorization headers are built lazily on first use and reused while the shared
            // collection still has entries.
            if (header == null || header.Count == 0) { header = GetHeaderInfo(); }
            wc.Headers = header;
            string URL2 = string.Format("{0}advice/addAdvice&patient_id={1}&advice_user={2}&user_id={3}&content={4}&content_auto={5}&model_ver={6}&ver_num={7}", RolerURL, patient_id, advice_user, user_id, content, content_auto, model_ver, ver_num);
            string jsonString = UTF8Encoding.UTF8.GetString(wc.DownloadData(new Uri(URL2)));
            // Headers are cleared once the reply has been read; if DownloadData throws first, this
            // line is skipped.
            wc.Headers.Clear();
            return JsonConvert.DeserializeObject<Result>(jsonString);
        }
        #endregion

        #region  审批方案  pass=1 通过  pass=2 打回
        /// <summary>
        /// true calls doctor/confirmStep with pass=1, false calls doctor/RejectStep with pass=2;
        /// both branches send the shared headers and return the server's Result as is.
        /// </summary>
        public static Result ApprovePlan(int sid, int patient_id, bool pass)
        {
            string RolerURL = URL.Replace("ifaces/", "ifacesrole/");
            WebClient wc = new WebClient();
            if (pass)
            {
                if (header == null || header.Count == 0) { header = GetHeaderInfo(); }
                wc.Headers = header;
                Result re = JsonConvert.DeserializeObject<Result>(UTF8Encoding.UTF8.GetString(wc.DownloadData(new Uri(string.Format("{0}doctor/confirmStep&sid={1}&patient_id={2}&pass={3}", RolerURL, sid, patient_id, 1)))));
                wc.Headers.Clear();
                return re;
            }
            else
            {
                if (header == null || header.Count == 0) { header = GetHeaderInfo(); }
                wc.Headers = header;
                Result re = JsonConvert.DeserializeObject<Result>(UTF8Encoding.UTF8.GetString(wc.DownloadData(new Uri(string.Format("{0}doctor/RejectStep&sid={1}&patient_id={2}&pass={3}", RolerURL, sid, patient_id, 2)))));
                wc.Headers.Clear();
                return re;
            }

        }
        #endregion

        #region 获取病人照片信息
        /// <summary>
        /// Returns an empty PatientPhoto, whose image properties then yield null, when there is no
        /// envelope, no data, data reading "false" in any letter case, or a non-zero code.
        /// </summary>
        public static PatientPhoto GetPhotoByPatientID(int patient_id)
        {
            WebClient wc = new WebClient();
            Result re = JsonConvert.DeserializeObject<Result>(UTF8Encoding.UTF8.GetString(wc.DownloadData(new Uri(string.Format("{0}patient/getToothPhoto&patient_id={1}", URL, patient_id)))));
            // The data member is tested for "false" so that such a reply is not handed to the
            // PatientPhoto deserializer.
            if (re == null || re.data == null || re.data.ToString().ToLower() == "false")
                return new PatientPhoto();
            if (re.code == 0)
            {
                return JsonConvert.DeserializeObject<PatientPhoto>(re.data.ToString());
            }
            else
            {
                return new PatientPhoto();
            }
        }
        #endregion

        #region 获取病人信息
        /// <summary>
        /// 获取病人信息
        /// </summary>
        /// <param name="patient_id">病人ID</param>
        /// <returns></returns>
        public static PatientInfo GetPatientInfoByPatientId(int patient_id)
        {
            WebClient wc = new WebClient();
            // The raw reply is kept because the failure branch below parses it a second time.
            string responseJson = UTF8Encoding.UTF8.GetString(wc.DownloadData(new Uri(string.Format("{0}patient/getPatientInfo&patient_id={1}&language={2}", URL, patient_id, 1))));
            Result re = JsonConvert.DeserializeObject<Result>(responseJson);
            if (re == null)
                return new PatientInfo();
            if (re.code == 0)
            {
                return JsonConvert.DeserializeObject<PatientInfo>(re.data.ToString());
            }
            else
            {
                // With a non-zero code the whole reply is parsed as PatientInfo, so only top-level
                // fields whose names match are filled and the rest keep their defaults.
                return JsonConvert.DeserializeObject<PatientInfo>(responseJson);
            }
        }
        #endregion
        
        #region 获取Header信息
        /// <summary>
        /// 获取Header信息
        /// </summary>
        /// <returns></returns>
        public static WebHeaderCollection GetHeaderInfo()
        {
            // Adds to the existing static collection rather than a new one and returns that same
            // collection.
            header.Add("Authorization", "Bearer " + ThirdPartyCheckViewModel.getInstance().Token);
            // Joins login name, user source and role id with underscores, e.g. "a", "b" and "c"
            // give "a_b_c", before hashing.
            string rooler = ThirdPartyCheckViewModel.getInstance().Login_name + "_" + ThirdPartyCheckViewModel.getInstance().User_from + "_" + ThirdPartyCheckViewModel.getInstance().Role_id;
            string md5 = "";
            MD5 getmd5 = MD5.Create();
            byte[] md5s = getmd5.ComputeHash(Encoding.UTF8.GetBytes(rooler));
            for (int i = 0; i < md5s.Length; i++)
            {
                // Each of the 16 MD5 bytes becomes two lowercase hex digits, e.g. 0x0A gives "0a",
                // so the Auth value is 32 characters.
                md5 += md5s[i].ToString("x2");
            }
            header.Add("Auth", md5);
            return header;
        }

        #endregion

        #region "下载文件"
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <returns></returns>
        public static bool DownloadFile(string url, string path)
        {
            // Returns true only after WebClient.DownloadFile completes; a failed download throws
            // instead of returning false.
            WebClient wc = new WebClient();
            wc.DownloadFile(url, path);
            return true;
        }
        #endregion

        #region 界面显示操作
        /// <summary>
        /// 合并右边的Grid
        /// </summary>
        public static void MergeRightGrid()
        {
            // Hides the right column and widens the middle and bottom areas across two columns;
            // OpenRightGrid restores the reverse state.
            ThirdPartyCheck mw = ThirdPartyCheckViewModel.GetMainWindow();
            mw.rightMerge.Visibility = Visibility.Collapsed;
            Grid.SetColumnSpan(mw.middleMerge, 2);
            Grid.SetColumnSpan(mw.bottomMerge, 2);
        }

        public static void OpenRightGrid()
        {
            ThirdPartyCheck mw = ThirdPartyCheckViewModel.GetMainWindow();
            mw.rightMerge.Visibility = Visibility.Visible;
            Grid.SetColumnSpan(mw.middleMerge, 1);
            Grid.SetColumnSpan(mw.bottomMerge, 1);

        }
        #endregion

        #region "删除文件夹下的内容"
        /// <summary> 
        /// 删除文件夹下的内容
        /// </summary> 
        /// <param name="path"></param> 
        public static void DeleteDir(string path)
        {
            // Deletes every file below path, recursing into subfolders, but removes no folder, so
            // the empty directory tree remains; a path that does not exist does nothing.
            try
            {
                if (Directory.Exists(path))
                {
                    string[] Entries = Directory.GetFileSystemEntries(path);
                    foreach (var item in Entries)
                    {
                        // An entry that is not an existing file is taken to be a folder and
                        // emptied by the recursive call.
                        if (File.Exists(item))
                        {
                            File.Delete(item);//直接删除其中的文件   
                            Console.WriteLine(item);
                        }
                        else
                        {
                            DeleteDir(item);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                // Any failure is only written to the console, and the loop at the level where it
                // occurred stops, leaving the remaining entries there in place.
                Console.WriteLine(er.Message.ToString());
            }
        }
        #endregion
    }



}
