namespace cyleLio.Common
{
    //预备牙模购买记录（数据表）
    public class PrepareModelInfo
    {
        // 购买记录Id
        public int Id { get; set; }

        // 病例id
        public int patient_id { get; set; }

        // 操作者id
        public int worker_id { get; set; }

        // 版本号 (文件夹里的device_register.key 和 register_info.key的修改日期，以“-”分割 )
        public string ver_num { get; set; }

        // 预备牙模储存位置
        public string model_path { get; set; }

        // 购买时间
        public string sub_time { get; set; }

        // 删除标志(0 未删除， 1 已删除)
        public int del_flag { get; set; }

        #region 构造函数

        /// <summary>
        /// 默认构造
        /// </summary>
        public PrepareModelInfo()
        {
            // New records start as not deleted; a value of 1 marks the record deleted.
            this.del_flag = 0;

            // The version is taken from RegisterInfo when the record is built, so every new
            // purchase record carries the current registration version string.
            this.ver_num = RegisterInfo.GetInstance().GetVerNum();
        }

        #endregion 构造函数
    }
}
