/*
 * Tracks a trial licence's time window for data binding and derives from it how much time is left,
 * whether it has expired and whether a purchase prompt should show. The start, end and server time
 * setters, and the flag setter, each store the new value, recompute the derived state, then raise
 * change notification. Recomputation waits until all three time strings are non-empty, so the
 * derived values keep their previous state (zero or false at first) until then. ShowTip is read
 * from ShoudPurchased, which the recomputation sets.
 */
using cyleLio.ViewModel;
using System;
using System.Windows;

namespace cyleLio.Common
{
    /// <summary>
    /// 试用版信息
    /// </summary>
    public class ActivationInfo : ViewModelBase
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public string start_time
        {
            get { return _start_time; }
            set
            {
                // The field is assigned before CompareRestTime runs so the recomputation sees the
                // new value.
                _start_time = value;
                CompareRestTime();
                OnPropertyChanged(nameof(start_time));
            }
        }

        /// <summary>
        /// 截止时间
        /// </summary>
        public string end_time
        {
            get { return _end_time; }
            set
            {
                _end_time = value;
                CompareRestTime();
                OnPropertyChanged(nameof(end_time));
            }
        }

        /// <summary>
        /// 服务器时间
        /// </summary>
        public string server_time
        {
            get { return _server_time; }
            set
            {
                _server_time = value;
                CompareRestTime();
                OnPropertyChanged(nameof(server_time));
            }
        }

        /// <summary>
        /// License码
        /// </summary>
        public string license_key
        {
            get { return _license_key; }
            set
            {
                _license_key = value;
            }
        }

        private bool _shoudPurchased;
        private bool _isTimeOver;
        private int _flag;
        private string _start_time;
        private string _end_time;
        private string _server_time;
        private int _RestDays;
        private int _RestHours;
        private string _license_key;

        ///剩余天数
        public int RestDays
        {
            get { return _RestDays; }
        }

        /// <summary>
        /// 剩余小时
        /// </summary>
        public int RestHours
        {
            get { return _RestHours; }
        }

        public int flag
        {
            get { return _flag; }
            set
            {
                _flag = value;
                CompareRestTime();
                OnPropertyChanged(nameof(flag));
            }
        }

        /// <summary>
        /// 是否需要购买
        /// </summary>
        public bool ShoudPurchased
        {
            get { return _shoudPurchased; }
            set
            {
                _shoudPurchased = value;
                OnPropertyChanged(nameof(ShoudPurchased));
            }
        }

        /// <summary>
        /// 到期时间和服务器时间的比较，是否已经过期
        /// </summary>
        public bool IsTimeOver
        {
            get { return _isTimeOver; }
            set
            {
                _isTimeOver = value;
                OnPropertyChanged(nameof(IsTimeOver));
            }
        }


        /// <summary>
        /// 其他的可视内容，提示语隐藏或者显示
        /// </summary>
        public Visibility ShowTip
        {
            get
            {
                // Collapsed when no purchase is needed, otherwise Visible, so the tip follows the
                // 15-day rule applied in CompareRestTime.
                if (ShoudPurchased == false)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// 比较时间
        /// </summary>
        private void CompareRestTime()
        {
            if (!string.IsNullOrEmpty(start_time))
            {
                // If any of the three strings is null or empty, nothing is recomputed and earlier
                // results stay as they were.
                if (!string.IsNullOrEmpty(end_time) && !string.IsNullOrEmpty(server_time))
                {
                    DateTime.Parse(start_time);
                    // Any string that DateTime.Parse cannot read throws a FormatException out of
                    // the setter that triggered this.
                    var endTime = DateTime.Parse(end_time);
                    var serverTime = DateTime.Parse(server_time);
                    var restTime = endTime - serverTime;
                    // Negative parts are clamped to zero, so a window that ended 2 days 3 hours
                    // ago gives RestDays 0 and RestHours 0.
                    _RestDays = restTime.Days > 0 ? restTime.Days : 0;
                    _RestHours = restTime.Hours > 0 ? restTime.Hours : 0;
                    // Expired when server time equals or passes the end time, so exactly zero time
                    // left already counts as over.
                    IsTimeOver = DateTime.Compare(serverTime, endTime) >= 0 ? true : false;
                    // Counts whole days only: 16 days 5 hours left gives false, 15 days 23 hours
                    // gives true, and any expired window gives true.
                    ShoudPurchased = _RestDays <= 15;
                }
            }
        }
    }
}
