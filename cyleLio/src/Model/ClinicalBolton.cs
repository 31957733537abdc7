/*
 * Holds the Bolton values for one clinical record as a bindable model: two numeric standards, an
 * upper and a lower string map, and two status codes derived from the numbers. The numeric getters
 * substitute a default when the stored value is zero. IncisorStatus and AllStatus read those
 * getters, so a status reflects the default until a nonzero value is set. Both maps are created on
 * first read, and ConvertStringToDictionary parses JSON text into the same map shape without
 * touching either property.
 */
using System.Collections.Generic;
using cyleLio.ViewModel;
using Newtonsoft.Json;

namespace cyleLio.Model
{
    public class ClinicalBolton : ViewModelBase
    {

        /// <summary>
        /// Zero means unset: the getter replaces it with 92 and writes that back to this field.
        /// </summary>
        private double incisorTooth;
        /// <summary>
        /// 前牙排准备 标准
        /// </summary>
        public double IncisorTooth
        {
            get 
            {
                if (incisorTooth == 0)
                {
                    incisorTooth = 92;
                }
                return incisorTooth;
            }
            set 
            {
                // Only a differing value raises the notification. Assigning 0 stores zero and
                // notifies, but the next read returns 92 again, so zero can never be kept.
                if (incisorTooth != value)
                {
                    incisorTooth = value;
                    OnPropertyChanged("IncisorTooth");
                }
            }
        }

        private double allTooth;
        /// <summary>
        /// 全部牙准备 标准
        /// </summary>
        public double AllTooth
        {
            get 
            {
                // Same zero rule as IncisorTooth, with 82 as the default.
                if (allTooth == 0)
                {
                    allTooth = 82;
                }
                return allTooth;
            }
            set 
            {
                if (allTooth != value)
                {
                    allTooth = value;
                    OnPropertyChanged("AllTooth");
                }
            }
        }
        private Dictionary<string, string> upperBolton;
        /// <summary>
        /// 上颌牙弓膨隆
        /// </summary>
        public Dictionary<string, string> UpperBolton
        {
            get 
            {
                // Created lazily, so callers can add entries without a null check; LowerBolton
                // follows the same pattern.
                if (upperBolton == null)
                {
                    upperBolton = new Dictionary<string, string>();
                }
                return upperBolton; 
            }
            set 
            {
                // Notifies even when the same instance is assigned; assigning null makes the next
                // read hand out a fresh empty map.
                upperBolton = value;
                OnPropertyChanged("UpperBolton");
            }
        }
        private Dictionary<string, string> lowerBolton;
        /// <summary>
        /// 下颌牙弓膨隆
        /// </summary>
        public Dictionary<string, string> LowerBolton
        {
            get 
            {
                if (lowerBolton == null)
                {
                    lowerBolton = new Dictionary<string, string>();
                }
                return lowerBolton; 
            }
            set 
            {
                lowerBolton = value;
                OnPropertyChanged("LowerBolton");
            }
        }


        /// <summary>
        /// 前牙排状态值
        /// </summary>
        public int IncisorStatus
        {
            get 
            {
                int status = 0;
                // Values below 77.08 give -1, values above 80.52 give 1, and the band between
                // them, ends included, gives 0; with the default 92 this returns 1.
                if (IncisorTooth < 77.08)
                {
                    status = -1;
                }
                else if (IncisorTooth > 80.52)
                {
                    status = 1;
                }
                else
                {
                    status = 0;
                }
                return status;
            }
        }

        /// <summary>
        /// 全牙列状态值
        /// </summary>
        public int AllStatus
        {
            get 
            {
                int status = 0;
                // Same three-way rule with the band 89.99 to 93.01; the default 82 falls below it,
                // so an unset record reports -1.
                if (AllTooth < 89.99)
                {
                    status = -1;
                }
                else if (AllTooth > 93.01)
                {
                    status = 1;
                }
                else
                {
                    status = 0;
                }
                return status;
            }
        }

        /// <summary>
        /// 字符串格式 转化  <string,string>格式
        /// </summary>
        /// <param name="str">json字符串</param>
        /// <returns>返回 <string,string>格式</returns>
        public Dictionary<string, string> ConvertStringToDictionary(string str)
        {
            // Json.NET throws on a null argument and on text that is not a JSON object of
            // string-convertible values.
            return JsonConvert.DeserializeObject<Dictionary<string,string>>(str);
        }
    }
}
