/*
 * Holds one tooth's movement settings (target number, angle, direction and distance) and raises
 * PropertyChanged whenever a setter receives a value that differs from the stored one. The angle,
 * direction and distance setters also append a labelled entry to a shared log string, which
 * ToString returns. The log only grows, so it records every accepted change in order rather than
 * the current state.
 */
using System.ComponentModel;

namespace cymeTo.MethodAlgorithm.Models
{
    /// <summary>
    /// 牙齿运动数据类
    /// </summary>
    public class ToothTransData : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared change log for the three movement setters, never cleared; starting empty lets the
        /// first entry go in without a separator.
        /// </summary>
        private string infoStr = string.Empty;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached, so setters can call it unconditionally.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private string targetToothNumber;
        /// <summary>
        /// 目标牙齿编号
        /// </summary>
        public string TargetToothNumner
        {
            get { return targetToothNumber; }
            set
            {
                // A repeated value is ignored entirely, so no event fires; the target number is
                // never written to the log.
                if (targetToothNumber != value)
                {
                    targetToothNumber = value;
                    OnPropertyChanged("TargetToothNumner");
                }
            }
        }

        private double translateAngle;
        public double TranslateAngle
        {
            get
            {
                return translateAngle;
            }
            set
            {
                if (translateAngle != value)
                {
                    translateAngle = value;
                    string tempStr = "Angle:" + value.ToString();
                    // The separator goes only between entries: setting angle 5 then distance 2
                    // yields "Angle:5| Distance:2".
                    if (infoStr.Length > 0)
                    {
                        infoStr += "| ";
                    }
                    infoStr += tempStr;
                    OnPropertyChanged("TranslateAngle");
                }
            }
        }

        private devDept.Geometry.Vector3D translateDirection;
        /// <summary>
        /// 牙齿运动方向
        /// </summary>
        public devDept.Geometry.Vector3D TranslateDirection
        {
            get { return translateDirection; }
            set
            {
                if (translateDirection != value)
                {
                    translateDirection = value;
                    string tempStr = "Diretion:"+value.ToString();
                    if (infoStr.Length > 0)
                    {
                        infoStr += "| ";
                    }
                    infoStr += tempStr;
                    OnPropertyChanged("TranslateDirection");
                }
            }
        }

        private double translateDistance;
        /// <summary>
        /// 牙齿运动距离
        /// </summary>
        public double TranslateDistance
        {
            get { return translateDistance; }
            set
            {
                if (translateDistance != value)
                {
                    translateDistance = value;
                    string tempStr = "Distance:" + value.ToString();
                    if (infoStr.Length > 0)
                    {
                        infoStr += "| ";
                    }
                    infoStr += tempStr;
                    OnPropertyChanged("TranslateDistance");
                }
            }
        }

        /// <summary>
        /// Returns the accumulated log, which stays empty until an angle, direction or distance
        /// change has been accepted.
        /// </summary>
        public override string ToString()
        {
            return infoStr;
        }
    }
}
