using System;
using System.Collections.Generic;
using System.Windows;
using devDept.Eyeshot.Entities;
using cyleLio.Common;
using cyleLio.Core.Model;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 其余各部分按原名读写、却没有声明的字段（类型按其用法）
    /// </summary>
    public partial class DentureViewerViewModel
    {
        // 属性的后备字段
        private int S2Glt5XClW;                  // StepIndex
        private int NpklXx8xWh;                  // StepIndex 改变前的步骤
        private int tyelrmteYE;                  // SuperStepIndex
        private int uYClIh3ZHZ;                  // SuperAlpha
        private double CsAdoqtEZx;               // ZoomFactor
        private Thickness VGHlpIqNo2;            // ControlMargin
        private List<ToothBaseBlockReference> LAmlLUd5p1;   // CurveToothList

        private bool Q2hlQllwwJ;                 // IsGridOn
        private bool QZGlshIKZg;                 // IsAttachmentOn
        private bool iwYlBaJkUi;                 // IsCuttingOn
        private bool TXklqERXEe;                 // IsIPROn
        private bool cHrlTLV5tb;                 // IsOverOn
        private bool TgJlHDRenv;                 // IsNumberOn
        private bool wDYlWv4wjb;                 // IsPonticOn
        private bool lnllMfWbl6;                 // IsTeenOn
        private bool qWXlcslVt6;                 // IsArchWidthOn
        private bool nZNljxW3c0;                 // IsOverjetAndOverbiteOn
        private bool gKglVL3Nv9;                 // IsSuperimposedOn
        private bool dtollt3oLQ;                 // IsOcclusalContactsOn
        private bool y68l1NejlD;                 // IsToothRootOn
        private bool tSqlO47DgN;                 // IsPhotosOn
        private bool UtnlU9Y0yv;                 // IsApproveOn
        private bool b4dl2LGyWR;                 // IsCommentsOn
        private bool bhDlEKhdYn;                 // IsSummaryOn
        private bool w4xln2iYwx;                 // IsStagingOn
        private bool lYxl9hI2Qg;                 // IsDiagnosticsOn
        private bool MgkliiRNKe;                 // IsInsertModelOn
        private bool grglh8g8cn;                 // IsBoltonIndex

        private Visibility Bw4VAMpnQ9 = Visibility.Collapsed;   // ApproveVisible
        private Visibility XiGlorg0UP = Visibility.Collapsed;   // PhotosVisible
        private Visibility rUjVzlwWdG = Visibility.Collapsed;   // CommentsVisible
        private Visibility jUslmp8koJ = Visibility.Collapsed;   // SummaryVisible
        private Visibility RQMla0TUIl = Visibility.Collapsed;   // StagingVisible
        private Visibility MmNlFOyAfH = Visibility.Collapsed;   // InsertMeasureVisible
        private Visibility uaNl3nMMF3 = Visibility.Collapsed;   // InsertClinicalVisible
        private Visibility qH5l0vw8Fm = Visibility.Collapsed;   // DiagnonsisOrMeasureVisiable
        private Visibility VHwlvkXott = Visibility.Collapsed;   // ToothEditingTipVisibility
        private Visibility pabVx9pps6 = Visibility.Collapsed;   // EditBarVisiable

        // 其余状态
        private bool onXl4qSQn7;                 // 载入后回到默认视图
        private DateTime e4BlZL2UK3;             // 上次滚轮缩放的时间
        private double FFalkbsxTX = double.NaN;  // 记下的相机缩放
        private Curve B1ulA4HZsS;                // 上颌牙的 Z 轴偏移曲线
        private Curve YDUlzQGLNh;                // 下颌牙的 Z 轴偏移曲线
        private List<string> yjPlSR18r3;         // 锁定的牙号
        private Dictionary<int, double> zaplxiNP75 = new Dictionary<int, double>();   // 牙号 → 实际 IPR 值
        private List<ToothBase> yFRlyAidcC = new List<ToothBase>();      // 生成牙龈所用的基础牙
        /// <summary>
        /// 每隔几步保留一份牙龈（作除数，不为 0）
        /// </summary>
        private int ILSdmM82jT = 1;
        private Dictionary<int, Entity> Wnldaq6jG2 = new Dictionary<int, Entity>();   // 步骤 → 上颌牙龈
        private Dictionary<int, Entity> SLZdFnNrOE = new Dictionary<int, Entity>();   // 步骤 → 下颌牙龈
    }

    public partial class DentureEditorViewModel
    {
        private readonly object NS3jvvwZgA = new object();   // 附件模型读取锁
        private AttachmentObj aE4j09s1o7;        // 附件坐标系/移动撤销前的状态
        private string gHocZ40Qrk;               // 查找中的牙 Id / 块名
        private ToothBase yAbjoENK8o;            // 当前牙
    }
}
