namespace cymeTo.Core.Model
{
    /// <summary>
    /// 服务器返回结果
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Status code; 0 means success.
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// Message from the server.
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// Payload, usually JSON the caller parses further.
        /// </summary>
        public object data { get; set; }
    }
}
