/*
 * Sends every server request as an HTTP GET or POST built from the configured URL, an action path
 * and key/value pairs, and turns each JSON reply into a Result. Requests flagged as role calls go
 * to the ifacesrole/ path with headers made from CurrentInfo, so CurrentInfo must be set before
 * any of them runs. Typed helpers then unpack Result.data with Json.NET. When the code is not 0
 * they fall back to an empty list, an empty object or null. The network checks look at the local
 * adapters and at a TCP connection to the server's host and port.
 */
using cymeTo.Core.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace cyleLio.Common
{
    /// <summary>
    /// 服务器数据访问：{URL}ctrl/action&amp;k=v，返回 Result {code, msg, data}；
    /// 需要权限的调用走 ifacesrole/，带 Authorization: Bearer token 和 Auth: md5(login_name_user_from_role_id)
    /// </summary>
    public static class DAL
    {
        /// <summary>
        /// 服务器地址（配置文件 appSettings 的 ServerUrl，例如 http://127.0.0.1:8080/ifaces/）
        /// </summary>
        public static string URL = ConfigurationManager.AppSettings["ServerUrl"];

        /// <summary>
        /// 下载用的WebClient（更新包、模型包）
        /// </summary>
        public static WebClient client = new WebClient();

        /// <summary>
        /// 当前登录信息
        /// </summary>
        public static CurrentLoginInfo CurrentInfo;

        #region 网络状态
        /// <summary>
        /// 本机网络是否连接（本机地址的服务器不需要网络）
        /// </summary>
        public static bool LocalConnectionStatus()
        {
            Uri uri;
            if (Uri.TryCreate(URL, UriKind.Absolute, out uri) && uri.IsLoopback)
                return true;
            // This only reports that some network interface is up, not that the server can be
            // reached; PingIpOrDomainName tests the server itself.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// 服务器是否可以连接
        /// </summary>
        public static bool PingIpOrDomainName()
        {
            try
            {
                Uri uri = new Uri(URL);
                using (TcpClient tcp = new TcpClient())
                {
                    // Wait returns false if the connect has not finished after 3000 ms. The port
                    // comes from the URL, so an http URL with no port uses 80. A refused or failed
                    // connect surfaces from Wait as an exception and lands in the catch.
                    return tcp.ConnectAsync(uri.Host, uri.Port).Wait(3000) && tcp.Connected;
                }
            }
            catch (Exception)
            {
                // Any failure, including a null or unparsable URL, reads as unreachable.
                return false;
            }
        }
        #endregion

        #region 登录、版本、语言
        /// <summary>
        /// 登录，成功时 data 为 CurrentLoginInfo
        /// </summary>
        public static Result Login(string userName, string password)
        {
            // Sent without auth headers, because RoleClient reads CurrentInfo and would fail while
            // it is still null.
            return Call(false, "user/login", "login_name", userName, "password", password);
        }

        /// <summary>
        /// 最新版本，没有时 id 为 0
        /// </summary>
        public static VersionCheck GetNewVersion(int softType)
        {
            Result re = Call(false, "version/getNewVersion", "soft_type", softType);
            if (re.code == 0 && re.data != null)
                return JsonConvert.DeserializeObject<VersionCheck>(re.data.ToString());
            return new VersionCheck();
        }

        /// <summary>
        /// 服务器的语言类型：1 中文，2 其它
        /// </summary>
        public static int GetLanguageType()
        {
            // Chosen from the calling thread's UI culture, not asked of the server. zh-CN or zh-TW
            // give 1; en-US, or the invariant culture's empty name, give 2.
            return Thread.CurrentThread.CurrentUICulture.Name.StartsWith("zh") ? 1 : 2;
        }
        #endregion

        #region 病人
        /// <summary>
        /// 分页的病人列表，state 1 待处理 2 已完成
        /// </summary>
        public static PatientListInfomation GetPatientListInfoByPageIndex(int user_id, int state, int pageIndex, int pageSize, string search)
        {
            Result re = Call(false, "patient/getPatientList", "user_id", user_id, "state", state, "page_index", pageIndex, "page_size", pageSize, "search", search);
            // A failed call gives null here, unlike GetPatientInfoByPatientId and
            // GetPhotoByPatientID, which give empty objects, so callers must test for null.
            return re.code == 0 ? JsonConvert.DeserializeObject<PatientListInfomation>(re.data.ToString()) : null;
        }

        public static List<PatientListInfo> GetPatientListInfoByDoctorID(int user_id, int state)
        {
            // ListOf turns a failed call or missing data into an empty list rather than null.
            return ListOf<PatientListInfo>(Call(false, "patient/getPatientListByDoctor", "user_id", user_id, "state", state));
        }

        public static PatientInfo GetPatientInfoByPatientId(int patient_id)
        {
            Result re = Call(false, "patient/getPatientInfo", "patient_id", patient_id, "language", GetLanguageType());
            return re.code == 0 ? JsonConvert.DeserializeObject<PatientInfo>(re.data.ToString()) : new PatientInfo();
        }

        public static PatientPhoto GetPhotoByPatientID(int patient_id)
        {
            Result re = Call(false, "patient/getToothPhoto", "patient_id", patient_id);
            return re.code == 0 ? JsonConvert.DeserializeObject<PatientPhoto>(re.data.ToString()) : new PatientPhoto();
        }
        #endregion

        #region 方案、模型、插入步骤、临床数据
        /// <summary>
        /// 方案列表，type 2 方案 3 反馈
        /// </summary>
        public static List<StepInfo> GetStepByPaientID(int type, int patient_id)
        {
            return ListOf<StepInfo>(Call(false, "step/getStep", "type", type, "patient_id", patient_id));
        }

        public static List<PrepareModelInfo> GetPrepareModelPathByPaientID(int type, int patient_id)
        {
            return ListOf<PrepareModelInfo>(Call(false, "model/getPrepareModel", "type", type, "patient_id", patient_id));
        }

        public static List<InsertStepInfo> GetHalfList(int patient_id)
        {
            return ListOf<InsertStepInfo>(Call(false, "step/getHalfList", "patient_id", patient_id));
        }

        public static List<InsertClinical> GetAllInsertClinical(int patient_id)
        {
            return ListOf<InsertClinical>(Call(false, "clinical/getAllInsertClinical", "patient_id", patient_id));
        }

        /// <summary>
        /// data 为 {space_json21: 间隙文件地址}
        /// </summary>
        public static Result GetSpaceDownLoadInfo(int step_id)
        {
            return Call(false, "step/getSpace", "step_id", step_id);
        }

        /// <summary>
        /// data 为 {url: 附件表地址}
        /// </summary>
        public static Result GetAttachmentDownLoadInfo(int patient_id, int step_id)
        {
            return Call(false, "step/getAttachment", "patient_id", patient_id, "step_id", step_id);
        }
        #endregion

        #region 评论
        public static List<CommentInfo> GetCommentInfoByPatientID(int patient_id, string ver_num)
        {
            return ListOf<CommentInfo>(Call(false, "advice/getAdvice", "patient_id", patient_id, "ver_num", ver_num, "language", GetLanguageType()));
        }

        public static Result SetCommentInfoBy(int patient_id, int advice_user, int user_id, string content, string content_auto, string model_ver, int ver_num)
        {
            // A role call, so CurrentInfo must already be set or RoleClient throws on the null
            // reference.
            return Call(true, "advice/addAdvice", "patient_id", patient_id, "advice_user", advice_user, "user_id", user_id,
                "content", content, "content_auto", content_auto, "model_ver", model_ver, "ver_num", ver_num);
        }
        #endregion

        #region 审批
        /// <summary>
        /// 审批阶段，status 0 成功 1 修改次数已满 2 数据流程错误
        /// </summary>
        public static Result ApprovePlan(int type, int patient_id, out int status)
        {
            Result re = Call(true, "doctor/approveStage", "type", type, "patient_id", patient_id);
            // status is -1 when the call failed or carried no data. Otherwise it is read from
            // data.status, so a reply whose data is {"status":1} gives 1.
            status = re.code == 0 && re.data != null ? (int)JObject.Parse(re.data.ToString())["status"] : -1;
            return re;
        }

        /// <summary>
        /// 审批咬合（type 1）或最后一步（type 2），pass 1 通过 2 打回
        /// </summary>
        public static Result ApprovePlan(int type, int patient_id, int pass)
        {
            return Call(true, "doctor/approve", "type", type, "patient_id", patient_id, "pass", pass);
        }

        /// <summary>
        /// 审批方案 pass=true 通过 false 打回
        /// </summary>
        public static Result ApprovePlan(int sid, int patient_id, bool pass)
        {
            // Picks the action from pass and still sends pass as 1 or 2, the same 1 = approve, 2 =
            // reject coding the int overload uses.
            return Call(true, pass ? "doctor/confirmStep" : "doctor/RejectStep", "sid", sid, "patient_id", patient_id, "pass", pass ? 1 : 2);
        }

        public static Result PatientCheckAnimation(int patient_id, int step, int pass)
        {
            return Call(true, "patient/checkAnimation", "patient_id", patient_id, "step", step, "pass", pass);
        }

        public static Result DoctorCheckAnimation(int type, int patient_id, int pass)
        {
            return Call(true, "doctor/checkAnimation", "type", type, "patient_id", patient_id, "pass", pass);
        }
        #endregion

        #region 上传、下载
        /// <summary>
        /// 上传文件，data 为文件在服务器上的地址
        /// </summary>
        public static Result UploadFileToServer(string path, int patient_id)
        {
            // Posts the whole file, read into memory, as the raw request body rather than a
            // multipart form. Only the file name, not the local folder, goes into the query
            // string.
            using (WebClient wc = RoleClient())
            {
                string url = Address(true, "upload/uploadFile", "patient_id", patient_id, "file_name", Path.GetFileName(path));
                return Parse(wc.UploadData(new Uri(url), "POST", File.ReadAllBytes(path)));
            }
        }

        /// <summary>
        /// 登记上传的方案文件（path 为 UploadFileToServer 返回的地址）
        /// </summary>
        public static Result UploadFile(int patient_id, int user_id, int ver_num, int step, string model_ver, int cur_stage, string path)
        {
            return Call(true, "step/uploadStep", "patient_id", patient_id, "user_id", user_id, "ver_num", ver_num, "step", step,
                "model_ver", model_ver, "cur_stage", cur_stage, "path", path);
        }

        public static bool DownloadFile(string url, string path)
        {
            // A fresh client with no auth headers fetches url exactly as given, with no server
            // prefix. Errors surface as exceptions, so the method either returns true or throws.
            using (WebClient wc = new WebClient())
            {
                wc.DownloadFile(url, path);
            }
            return true;
        }
        #endregion

        #region 请求
        private static Result Call(bool role, string action, params object[] args)
        {
            // role selects both the path rewrite in Address and the client that carries the auth
            // headers. HTTP errors raise WebException from DownloadData rather than coming back as
            // a Result.
            using (WebClient wc = role ? RoleClient() : new WebClient())
            {
                return Parse(wc.DownloadData(new Uri(Address(role, action, args))));
            }
        }

        /// <summary>
        /// {URL}ctrl/action&amp;k=v&amp;k=v，权限调用把 ifaces/ 换成 ifacesrole/
        /// </summary>
        private static string Address(bool role, string action, params object[] args)
        {
            // Arguments are read as key, value pairs and each one is joined with '&'. For example,
            // with role true, action step/getSpace and ("step_id", 5), a URL ending in ifaces/
            // becomes one ending in ifacesrole/step/getSpace&step_id=5. Values are escaped ("a b"
            // gives a%20b) but keys are not. A null value gives an empty value, and an odd
            // trailing key is dropped by the i + 1 bound.
            StringBuilder sb = new StringBuilder(role ? URL.Replace("ifaces/", "ifacesrole/") : URL).Append(action);
            for (int i = 0; i + 1 < args.Length; i += 2)
                sb.Append('&').Append(args[i]).Append('=').Append(Uri.EscapeDataString(Convert.ToString(args[i + 1]) ?? ""));
            return sb.ToString();
        }

        private static WebClient RoleClient()
        {
            WebClient wc = new WebClient();
            // Throws NullReferenceException while CurrentInfo is null, so every role call depends
            // on CurrentInfo being set first.
            wc.Headers.Add("Authorization", "Bearer " + CurrentInfo.token);
            string rooler = CurrentInfo.login_name + "_" + CurrentInfo.user_from + "_" + CurrentInfo.role_id;
            using (MD5 md5 = MD5.Create())
            {
                // Auth is the MD5 of the UTF-8 text login_name_user_from_role_id, written as 32
                // lowercase hex digits. For login_name doc, user_from 1 and role_id 2, the hashed
                // text is doc_1_2.
                wc.Headers.Add("Auth", string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(rooler)).Select(b => b.ToString("x2"))));
            }
            return wc;
        }

        private static Result Parse(byte[] answer)
        {
            // The body is decoded as UTF-8. A body that deserializes to null, such as the JSON
            // literal null, becomes a Result with code 1, while malformed JSON throws.
            return JsonConvert.DeserializeObject<Result>(Encoding.UTF8.GetString(answer)) ?? new Result { code = 1 };
        }

        private static List<T> ListOf<T>(Result re)
        {
            if (re.code != 0 || re.data == null)
                return new List<T>();
            // data is written back to JSON text and parsed again as a list of T.
            return JsonConvert.DeserializeObject<List<T>>(re.data.ToString());
        }
        #endregion
    }
}
