using cyleLio.Properties;
using System;

namespace cyleLio.Common
{
    /// <summary>
    /// One review comment on a patient case, with display text derived from the stored fields.
    /// </summary>
    public class CommentInfo
    {
        /// <summary>
        /// 病例id
        /// </summary>
        public int patient_id { get; set; }
        /// <summary>
        /// 意见建议的用户类型  1医生 2审核方
        /// </summary>
        public int advice_user { get; set; }
        /// <summary>
        /// 根据advice_user取相应的值
        /// </summary>
        public string advice_user_name
        {
            get
            {
                // Any value other than 2, including 0 or an unset field, is labelled as the
                // doctor; only 2 gets the reviewer-side label.
                if (advice_user != 2)
                {
                    return Rs.GetStringValue("advice_user_name_doctor");//医生
                }
                else
                {
                    return Rs.GetStringValue("advice_user_name_1");//公司  
                }

            }
        }
        /// <summary>
        /// 用户id
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// 模型版本号
        /// </summary>
        public int model_ver { get; set; }
        /// <summary>
        /// 当前阶段
        /// </summary>
        public string cur_stage { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string ver_num { get; set; }
        /// <summary>
        /// 正式的内容
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 自动建议的内容
        /// </summary>
        public string content_auto { get; set; }
        /// <summary>
        /// 确认标志（0：未确认 1 ：确认）
        /// </summary>
        public string confirm_flag { get; set; }
        /// <summary>
        /// 关注标志(1:关注 0：不关注)
        /// </summary>
        public int is_watch { get; set; }
        /// <summary>
        /// 提交时间
        /// </summary>
        public DateTime sub_time { get; set; }
        /// <summary>
        /// 方案版本时间
        /// yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string programme_time
        {
            get
            {
                // An empty or null stored value is replaced by "--" on first read and kept, so
                // later reads return "--" rather than empty.
                if (string.IsNullOrEmpty(_programme_time))
                    _programme_time = "--";
                return _programme_time;
            }
            set { _programme_time = value; }
        }
        private string _programme_time = string.Empty;
        /// <summary>
        /// 工头的名字
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 方案流程 - 版本号v1- 审核意见 - 提交时间："+ver_sub_time
        /// </summary>
        public string title
        {
            get
            {
                // Version numbers below 10 get a "v" prefix and larger ones are shown bare:
                // ver_num "3" gives "v3", "12" gives "12". ver_num must parse as an integer and
                // programme_time as a date (or be the "--" placeholder), or this getter throws.
                return string.Format(Rs.GetStringValue("title_format"),
                Convert.ToInt32(ver_num) >= 10 ? ver_num : ("v" + ver_num),
                Rs.GetStringValue("verison_review_comment"),
                programme_time == "--" ? programme_time : Convert.ToDateTime(programme_time).ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }
    }
}
