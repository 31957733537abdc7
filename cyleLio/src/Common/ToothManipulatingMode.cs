/*
 * Lists the tooth movement modes, with None as zero so a default-initialized value means no
 * movement is selected.
 */
using System.Windows;

namespace cyleLio.Common
{
    #region 牙齿运动模式

    public enum ToothManipulatingMode
    {
        None = 0,
        /// <summary>
        /// Members after None take implicit values 1 to 7 in declaration order, so reordering them
        /// changes their numeric values.
        /// </summary>
        IntrusionExtrusion,                     //升降
        TranslationBuccalLingual,               //颊舌移动 -拔牙间隙大小调整+佩戴初期
        TranslationMesialDistal,                 //近远中方向移动
        RotationMesialDistal,                    //近远中轴向旋转
        AngulationMesialDistal,                 //近远中向倾斜转矩
        RootTorqueInclinationBuccalLingual,      //颊舌向牙根转矩
        CrownTipInclinationBuccalLingual,        //颊舌向牙冠倾斜转矩
    }

    #endregion //牙齿运动模式
}
