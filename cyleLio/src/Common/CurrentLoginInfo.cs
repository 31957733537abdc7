namespace cyleLio.Common
{
    /// <summary>
    /// The logged-in user's session data. user_from and role_id use different codes for the same
    /// roles: a doctor is 1 and 2, a reviewer is 2 and 3.
    /// </summary>
    public class CurrentLoginInfo
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// token
        /// </summary>
        public string token { get; set; }
        /// <summary>
        /// 用户来源 1医生 2审核员
        /// </summary>
        public string user_from { get; set; }
        /// <summary>
        /// 角色ID 2 医生 3审核员
        /// </summary>
        public string role_id { get; set; }
        /// <summary>
        /// 登录名
        /// </summary>
        public string login_name { get; set; }

    }
}
