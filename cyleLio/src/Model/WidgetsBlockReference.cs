/*
 * An Eyeshot block reference that carries arch flags with change notification. MakeVisible shows
 * or hides the entity by comparing its Location with a requested location.
 */
using devDept.Eyeshot.Entities;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using cyleLio.Core;

namespace cyleLio.Model
{
    /// <summary>
    /// 组件块引用
    /// </summary>
    public class WidgetsBlockReference : BlockReference, INotifyPropertyChanged
    {
        #region 绑定相关

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyChanged) { this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChanged)); }

        /// <summary>
        /// MakeVisible does not read IsUpper; it reads only Location.
        /// </summary>
        private bool mIsUpper = true;
        /// <summary>
        /// 上颌标识
        /// </summary>
        public bool IsUpper
        {
            get { return this.mIsUpper; }
            set
            {
                if (mIsUpper != value)
                {
                    mIsUpper = value;
                    OnPropertyChanged(nameof(IsUpper));
                }
            }
        }

        /// <summary>
        /// With the default Both, the widget is hidden when Upper or Lower alone is requested,
        /// because Both never equals either value.
        /// </summary>
        DentalUpperLowerKind mLocation = DentalUpperLowerKind.Both;
        /// <summary>
        /// 牙弓位置类型标识
        /// </summary>
        public DentalUpperLowerKind Location
        {
            get { return this.mLocation; }
            set
            {
                if (this.mLocation != value)
                {
                    this.mLocation = value;
                    OnPropertyChanged(nameof(Location));
                }
            }
        }

        #endregion

        /// <summary>
        /// A request for Both shows every widget. Otherwise the match must be exact: Location Upper
        /// with request Lower hides the widget. The sender argument is not read.
        /// </summary>
        public void MakeVisible(object sender, DentalUpperLowerKind location)
        {
            if (location == DentalUpperLowerKind.Both)
                this.Visible = true;
            else
                this.Visible = Location == location;
        }
    }
}
