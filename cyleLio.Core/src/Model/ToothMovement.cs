/*
 * Holds one tooth's designed movement as three translation amounts and four rotation angles, each
 * a double field behind a get/set property. No setter validates, converts or raises a
 * notification, so values are stored exactly as given. Every field reads zero until it is
 * assigned. Nothing in the class fixes units or sign conventions, so the code that writes these
 * values and the code that reads them must agree on both.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core;
using cymeTo.Core.Helpers;
using cymeTo.MethodAlgorithm;
using System.Windows;


namespace cyleLio.Core.Model
{
    /// <summary>
    /// There is no constructor that sets values, so a new instance describes no movement until its
    /// properties are assigned.
    /// </summary>
    public class ToothMovement
    {

        #region 设计移动信息
        /// <summary>
        /// Mesial Translation 近中-远中移动量
        /// </summary>
        private double translationMesialDeltaDesigned;
        /// <summary>
        /// Has no range check, so negative and very large values pass through unchanged.
        /// </summary>
        public double TranslationMesialDeltaDesigned
        {
            get
            {
                return this.translationMesialDeltaDesigned;
            }

            set
            {
                this.translationMesialDeltaDesigned = value;
            }
        }

        /// <summary>
        /// Extrusion Translation 伸长-压低移动量
        /// </summary>
        private double translationExtrusionDeltaDesigned;
        public double TranslationExtrusionDeltaDesigned
        {
            get
            {
                return this.translationExtrusionDeltaDesigned;
            }

            set
            {
                this.translationExtrusionDeltaDesigned = value;
            }
        }

        /// <summary>
        /// Buccal Translation 颊-舌移动量
        /// </summary>
        private double translationBuccalDeltaDesigned;
        public double TranslationBuccalDeltaDesigned
        {
            get
            {
                return this.translationBuccalDeltaDesigned;
            }

            set
            {
                this.translationBuccalDeltaDesigned = value;
            }
        }

        /// <summary>
        /// Traverse Rotation 旋转矫正的旋转角度
        /// </summary>
        private double rotationTraverseAngleDesigned;
        /// <summary>
        /// Nothing here fixes whether the angle is in degrees or radians, so writers and readers
        /// must use the same unit.
        /// </summary>
        public double RotationTraverseAngleDesigned
        {
            get
            {
                return this.rotationTraverseAngleDesigned;
            }

            set
            {
                this.rotationTraverseAngleDesigned = value;
            }
        }

        /// <summary>
        /// Crown Rotation 牙冠轴倾度的旋转角度
        /// </summary>
        private double rotationCrownAxisAngleDesigned;
        public double RotationCrownAxisAngleDesigned
        {
            get
            {
                return this.rotationCrownAxisAngleDesigned;
            }

            set
            {
                this.rotationCrownAxisAngleDesigned = value;
            }
        }

        /// <summary>
        /// Crown tip: 牙冠转矩的旋转角度
        /// </summary>
        private double overturnCrownTipAngleDesigned;
        /// <summary>
        /// Tip and torque are kept in separate fields, so setting one leaves the other untouched.
        /// </summary>
        public double OverturnCrownTipAngleDesigned
        {
            get
            {
                return this.overturnCrownTipAngleDesigned;
            }

            set
            {
                this.overturnCrownTipAngleDesigned = value;
            }
        }

        /// <summary>
        /// Root torque: 根转矩的旋转角度
        /// </summary>
        private double overturnRootTorqueAngleDesigned;
        public double OverturnRootTorqueAngleDesigned
        {
            get
            {
                return this.overturnRootTorqueAngleDesigned;
            }

            set
            {
                this.overturnRootTorqueAngleDesigned = value;
            }
        }
        #endregion
    }

}
