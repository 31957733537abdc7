/*
 * Carries a token string and a link string together as one settable, unvalidated pair, so either
 * may be null.
 */
namespace cymeTo.Core.Model
{
    /// <summary>
    /// 七牛存储凭证
    /// </summary>
    public class QNToken
    {
        public string token { get; set; }
        public string link { get; set; }
    }
}
