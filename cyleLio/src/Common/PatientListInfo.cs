/*
 * Holds one patient case for a list view. Only `index` raises a change notification, through
 * ViewModelBase's OnPropertyChanged. All other members are plain auto-properties that notify
 * nothing when changed. Clone builds a new instance and copies each of the fourteen properties
 * across by assignment.
 */
using cyleLio.ViewModel;

namespace cyleLio.Common
{
    //病例数据
    public class PatientListInfo : ViewModelBase
    {
        /// <summary>
        /// Backing field for `index`. It starts at 0, and only the `index` setter writes it.
        /// </summary>
        private int _index;

        // 序号
        public int index
        {
            get { return _index; }

            set
            {
                // 加上下面的if, 界面才能选中行首
                if (value != _index)
                {
                    // Storing and notifying happen only on a real change, so assigning the same
                    // index twice fires one event at most.
                    _index = value;
                    // The name string must match the lowercase property name `index` exactly, or
                    // views bound to it will not refresh.
                    OnPropertyChanged("index");
                }
            }
        }

        // 病例id
        public int id { get; set; }

        // 病例图片
        public string image { get; set; }

        // 病例姓名
        public string full_name { get; set; }

        // 病例创建日期
        public string add_date { get; set; }

        // 病例列表排序时间
        public string sub_time { get; set; }

        // 病例类型
        public string item0 { get; set; }

        // 病例类型--备注
        public string clinical_remark { get; set; }

        // 病例所属活动名称
        public string event_name { get; set; }

        // 病例所属活动id
        public int event_id { get; set; }

        // 开始计算日期
        public string event_time { get; set; }

        // 病例颜色
        public string color { get; set; }

        // 状态 1:规划中 2：规划完成 3：首次交付 ] 4：调整交付
        public PatientStatus status { get; set; }

        // 是否第三方病例：0非，1是
        public int third_company_id { get; set; }

        /// <summary>
        /// 加上克隆功能
        /// </summary>
        /// <returns></returns>
        public PatientListInfo Clone()
        {
            // `index` is set through its setter here. Because the new field starts at 0, a nonzero
            // copied index raises a notification on the fresh object.
            PatientListInfo patientInfo = new PatientListInfo()
            {
                index = this.index,
                id = this.id,
                image = this.image,
                full_name = this.full_name,
                add_date = this.add_date,
                sub_time = this.sub_time,
                item0 = this.item0,
                clinical_remark = this.clinical_remark,
                event_name = this.event_name,
                event_id = this.event_id,
                event_time = this.event_time,
                color = this.color,
                status = this.status,
                third_company_id = this.third_company_id,
            };
            // Reassigning a property on the returned copy leaves the original untouched, because
            // the two are separate objects.
            return patientInfo;
        }
    }
}
