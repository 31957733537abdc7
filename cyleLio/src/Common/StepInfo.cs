/*
 * Shared model for a step and for a sub-step of a case. Most members are plain auto-properties
 * with no change notification. `Sub_time` wraps the raw `sub_time` string: reading it parses and
 * reformats the text, and writing it stores the text as given and notifies. `IsChecked` is a
 * view-only selection flag that notifies when it changes.
 */
using cyleLio.ViewModel;
using System;

namespace cyleLio.Common
{
    /// <summary>
    /// 步骤/子步骤 信息
    ///   通用数据模型
    ///   步骤和子步骤公用
    /// </summary>
    public class StepInfo : ViewModelBase
    {
        // 步骤id
        public int step_id { get; set; }

        /// <summary>
        /// 类型
        /// 1、设计 2、排牙 3、自动
        /// </summary>
        public int type { get; set; }

        // 病例id
        public int patient_id { get; set; }

        // 操作者
        public int user_id { get; set; }

        // 方案数
        public int programs_num { get; set; }

        // 版本号
        public int ver_num { get; set; }

        // 类型编号
        public string item0 { get; set; }

        // 类型编号名称
        public string item0_name { get; set; }

        // 阶段数
        public int cur_stage { get; set; }

        // 阶段数名称
        public string cur_stage_name { get; set; }

        // 牙位
        public int step { get; set; }

        // 步骤保存位置
        public string path { get; set; }

        // 上颌的图片路径
        public string gum_path { get; set; }

        // 步骤是否被确认 add 2021.11.01
        public int confirm_flag { get; set; }

        // （设计）模板来源
        public string model_ver { get; set; }

        // 保存时间
        public string sub_time { get; set; }

        // 子步骤是否被删除 add 2021.11.01
        public int del_flag { get; set; }

        /// <summary>
        /// 病例类型 0：牙齿矫正，1：颅面矫正，2：治疗辅助
        /// 老方法：在每个病例文件夹建立一个cpinfo.txt，存这个数据
        /// 新任务：
        ///   原本在SQLite数据库中新建表时，"病例表"应该把这个数据加上，偷懒不想改了算了，
        ///   新写一套数据模型：步骤/子步骤一致，都用这个
        /// </summary>
        public int pro_type { get; set; }

        /// <summary>
        /// 排序时间（最后修改时间）
        ///   换种写法，改成真的时间类型
        /// </summary>
        public string Sub_time
        {
            // Parsing uses the current culture. For example, "2021-11-01 08:30:45" reads back as
            // "2021-11-01 08:30", dropping the seconds. A null `sub_time` gives DateTime.MinValue,
            // shown as "0001-01-01 00:00". Unparseable text throws a FormatException.
            get => Convert.ToDateTime(this.sub_time).ToString("yyyy-MM-dd HH:mm");

            set
            {
                // The comparison is against the raw stored string, not the formatted one. So
                // writing back a formatted value that differs from the stored text still counts as
                // a change.
                if (sub_time != value)
                {
                    // The value is stored unformatted; formatting happens only on read.
                    sub_time = value;
                    // The event carries the raw field's name, "sub_time", not "Sub_time".
                    OnPropertyChanged("sub_time");
                }
            }
        }

        /// <summary>
        /// 界面用，判断CheckBox复选框
        /// </summary>
        private bool _checked;

        public bool IsChecked
        {
            get
            {
                return _checked;
            }
            set
            {
                // Notifies only on a real change, so setting an already checked box to checked
                // again fires no event.
                if (_checked != value)
                {
                    _checked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }
    }
}
