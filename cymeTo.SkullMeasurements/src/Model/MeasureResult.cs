/*
 * Holds one measurement result for display: its type, value, status code, and localized remark and
 * status texts. The constructor that takes a resource key stores it and fills ItemRemarks and
 * CurrentStaus from Res.Instance at once. Calling UpdateLocalizableResources again re-reads both
 * texts from the same key. Title, ItemRemarks and CurrentStaus raise change notifications; the
 * auto-properties do not.
 */
using System.Collections.Generic;
using cyleLio.Core.Model;
using System.Text;
using Res = cymeTo.SkullMeasurements.Properties.Rs;
using _Enums = cymeTo.SkullMeasurements.Enums;

namespace cymeTo.SkullMeasurements.Model
{
    public class MeasureResult : ModelBase
    {
        private string itemRemarks;
        private string currentStatus;
        private string title;
        private string localizableResourceKey;

        public string Title
        {
            set
            {
                // Notifies only on an actual change, unlike ItemRemarks and CurrentStaus, which
                // notify on every set.
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
            get { return title; }
        }

        /// <summary>
        /// 测试项目类型
        /// </summary>
        public _Enums.MeasureItemTypes ItemType { get; set; }

        /// <summary>
        /// 测试项目参数（角度为弧度制）
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        ///参数状态 0-低于正常值  1=正常 2-高于正常值
        /// </summary>
        public int Status { get; set; } = 1;

        /// <summary>
        /// 平均指标参考值
        /// </summary>
        public string Average { get; set; }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string ItemRemarks
        {
            set
            {
                itemRemarks = value;
                OnPropertyChanged("ItemRemarks");
            }
            get { return itemRemarks; }
        }

        /// <summary>
        /// 当前数据状态描述
        /// </summary>
        public string CurrentStaus
        {
            set
            {
                currentStatus = value;
                OnPropertyChanged("CurrentStaus");
            }
            get { return currentStatus; }
        }

        /// <summary>
        /// 结果参数参与计算的标志点
        /// </summary>
        public List<MeasurePoint> MeasurePoints { get; set; }

        /// <summary>
        /// Leaves the resource key null and both texts unset.
        /// </summary>
        public MeasureResult()
        {
        }

        public MeasureResult(int status, string remarkResourceKey)
        {
            Status = status;

            // The key is kept so the texts can be looked up again later.
            localizableResourceKey = remarkResourceKey;
            UpdateLocalizableResources();
        }

        public void UpdateLocalizableResources()
        {
            ItemRemarks = Res.Instance.GetString(localizableResourceKey);
            // Status picks one of three suffixed keys. With key "K", Status 0 reads "K_Lower", 1
            // reads "K_Normal" and 2 reads "K_Upper". Any other status leaves CurrentStaus as it
            // was.
            string upperKey = string.Format("{0}_Upper", localizableResourceKey);
            string lowerKey = string.Format("{0}_Lower", localizableResourceKey);
            string normalKey = string.Format("{0}_Normal", localizableResourceKey);

            if (Status == 0)
            {
                CurrentStaus = Res.Instance.GetString(lowerKey);
            }
            else if (Status == 1)
            {
                CurrentStaus = Res.Instance.GetString(normalKey);
            }
            else if (Status == 2)
            {
                CurrentStaus = Res.Instance.GetString(upperKey);
            }
        }
    }
}
