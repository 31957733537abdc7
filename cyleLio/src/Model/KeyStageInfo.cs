/*
 * Holds a named, numbered stage and the list of step numbers it covers. It raises PropertyChanged
 * for binding when the name, the index or the list reference changes. The key step is derived from
 * that list as its last entry.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace cyleLio.Model
{
    /// <summary>
    /// 关键阶段信息类
    /// </summary>
    public sealed class KeyStageInfo : INotifyPropertyChanged
    {
        #region 绑定相关

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private string mStageName;
        /// <summary>
        /// 阶段名称
        /// </summary>
        public string StageName
        {
            get { return this.mStageName; }
            set
            {
                // Assigning an equal string raises no notification.
                if(this.mStageName != value)
                {
                    this.mStageName = value;
                    OnPropertyChanged(nameof(this.StageName));
                }
            }
        }

        private int mStageIndex;
        /// <summary>
        /// 阶段序号
        /// </summary>
        public int StageIndex
        {
            get { return this.mStageIndex; }
            set
            {
                if (this.mStageIndex != value)
                {
                    this.mStageIndex = value;
                    OnPropertyChanged(nameof(StageIndex));
                }
            }
        }

        private List<int> mStepIndexSet;
        /// <summary>
        /// 该阶段区间内所有步数集合
        /// </summary>
        public List<int> StepIndexSet
        {
            get 
            {
                // The getter is lazy and never returns null. After setting null, the next read
                // creates an empty list without raising a notification.
                if(this.mStepIndexSet == null)
                {
                    this.mStepIndexSet = new List<int>();
                }
                return this.mStepIndexSet; 
            }
            set 
            { 
                // This compares references. Adding or removing items in the current list raises
                // nothing; only assigning a different list does.
                if(this.mStepIndexSet !=  value)
                {
                    this.mStepIndexSet = value;
                    OnPropertyChanged(nameof(StepIndexSet));
                }
            }
        }

        /// <summary>
        /// 获取关键结束步序数
        /// </summary>
        public int KeyStepIndex
        {
            get 
            { 
                // This reads the field, not the property, so no list is created. It takes the last
                // entry, not the largest: {3,7,5} gives 5, and an empty or null list gives 0.
                if(this.mStepIndexSet != null && this.mStepIndexSet.Count > 0)
                {
                    return this.mStepIndexSet.Last();
                }
                return 0;
            }
        }
    }
}
