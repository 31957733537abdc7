/*
 * Exposes the denture viewer's mode switches, panel visibility flags, tooth lists and lazily
 * created gingiva, IPR and measurement helpers as bindable properties of the view model. Most
 * setters store the new value and then call OnPropertyChanged, and many raise that notification
 * even when the value did not change. IPRSpaceManager, SkullMeasurementVM, CurveToothList and
 * IsMeasureOn notify only on an actual change, and AttachmentTables and SpaceRecs never notify.
 * Worker and manager getters build their object on first read and keep it in the backing field, so
 * later reads share that instance. ToothList is read from ActiveViewportLayout on every access,
 * and CurveToothList falls back to a copy of it when nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using Eyeshot = devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
#region
using cyleLio.Model;
using cyleLio.Core;
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.View;
using cyleLio.Core.Model;
using devDept.Eyeshot;
using cyleLio.Windows.Controls;
using cymeTo.ClinicalDiagnosis;
using cymeTo.MethodAlgorithm;
#endregion

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        /// <summary>
        /// 是否启动测量
        /// </summary>
        public bool IsMeasureOn
        {
            get
            {
                return isMeasureOn;
            }
            protected internal set
            {
                // The guard keeps the history toggle and the measure handlers from running again
                // when the same value is assigned twice.
                if (isMeasureOn != value)
                {
                    isMeasureOn = value;

                    // History is disabled while measuring is on and enabled again when it is
                    // switched off, so setting true makes IsHistoryEnabled false.
                    WorkAreaVM.MainWindowVM.ToolBarVM.IsHistoryEnabled = !value;
                    // OnMeasureChanged runs before ToggleMeasure, and the notification is raised
                    // last, after the history flag and both handlers have run.
                    OnMeasureChanged();
                    ToggleMeasure(value);
                    OnPropertyChanged("IsMeasureOn");
                }
            }
        }

        /// <summary>
        /// 插入模型
        /// </summary>
        public bool IsInsertModelOn
        {
            get
            {
                return insertModelOn;
            }
            protected internal set
            {
                if (insertModelOn != value)
                {
                    insertModelOn = value;
                }
                // The notification is raised even when the value is unchanged, so bindings are
                // refreshed on every assignment.
                OnPropertyChanged("IsInsertModelOn");
            }
        }

        /// <summary>
        /// 是否启动去除牙缝效果
        /// </summary>
        public bool IsVacuoles
        {
            get
            {
                return isVacuoles;
            }
            set
            {
                //由于此处有问题会导致报错，如果设置的属性和之前不一样才执行如下的代码
                if (value)
                {
                    // ToggleIPR runs on every assignment of true, even when the flag is already
                    // true; assigning false never reaches it here.
                    ToggleIPR(value);
                }
                if (isVacuoles != value)
                {
                    isVacuoles = value;
                    // OnVacuolesChanged receives the new value and true, and it runs only when the
                    // stored flag actually changes.
                    OnVacuolesChanged(value, true);
                }
                OnPropertyChanged("IsVacuoles");

            }
        }

        /// <summary>
        /// The setter only stores the flag and notifies; no other action is tied to it here.
        /// </summary>
        public bool IsBoltonIndex
        {
            get
            {
                return isBoltonIndex;
            }
            protected internal set
            {
                if (isBoltonIndex != value)
                {
                    isBoltonIndex = value;
                }
                OnPropertyChanged("IsBoltonIndex");

            }
        }

        /// <summary>
        /// 上颌静态牙龈数据
        /// </summary>
        public cymeTo.StaticGingiva.StaticGingivaWorker UpperStaticGingivaWorker
        {
            get
            {
                // The upper worker is created on first read, so callers of this getter never
                // receive null, and with no setter here the same instance is returned afterwards.
                if (upperStaticGingivaWorker == null)
                {
                    upperStaticGingivaWorker = new cymeTo.StaticGingiva.StaticGingivaWorker();
                }
                return upperStaticGingivaWorker;
            }
        }
        /// <summary>
        /// 下颌静态牙龈数据
        /// </summary>
        public cymeTo.StaticGingiva.StaticGingivaWorker LowerStaticGingivaWorker
        {
            get
            {
                if (lowerStaticGingivaWorker == null)
                {
                    // Same lazy creation as the upper worker, with a separate instance for the
                    // lower jaw.
                    lowerStaticGingivaWorker = new cymeTo.StaticGingiva.StaticGingivaWorker();
                }
                return lowerStaticGingivaWorker;
            }
        }

        /// <summary>
        /// Ipr 相关数据
        /// </summary>
        public IPRSpaceManager IPRSpaceManager
        {
            get
            {
                // A null assigned through the setter makes the next read build a fresh, empty
                // manager.
                if (iprSpaceManager == null)
                {
                    iprSpaceManager = new IPRSpaceManager();
                }
                return iprSpaceManager;
            }
            set
            {
                // The comparison is by reference, so assigning the instance already held raises no
                // notification.
                if (iprSpaceManager != value)
                {
                    iprSpaceManager = value;
                    OnPropertyChanged("IPRSpaceManager");
                }
            }
        }

        /// <summary>
        /// 牙龈数据（临床诊断模块现在只有动态牙龈）
        /// </summary>
        public GingivaWorkerManager GingivaWorkerManager
        {
            get
            {
                if (gingivaWorkerManager == null)
                {
                    // The manager captures ActiveViewportLayout as it is at the first read; later
                    // reads return the cached manager without passing it a newer layout.
                    gingivaWorkerManager = new GingivaWorkerManager(ActiveViewportLayout);
                }
                return gingivaWorkerManager;
            }
        }

        /// <summary>
        /// 临床诊断数据
        /// </summary>
        public ClinicalDiagnosisViewModel ClinicalDiagnosisVM
        {
            get
            {
                return clinicalDiagnosisVM;
            }
            set
            {
                // The notification below is raised even when the same view model is assigned
                // again.
                if (clinicalDiagnosisVM != value)
                {
                    clinicalDiagnosisVM = value;
                }
                OnPropertyChanged("ClinicalDiagnosisVM");
            }
        }

        /// <summary>
        /// 各种测量数据
        /// </summary>
        public cymeTo.SkullMeasurements.SkullMeasurementViewModel SkullMeasurementVM
        {
            get
            {
                return skullMeasurementVM;
            }
            set
            {
                if (skullMeasurementVM != value)
                {
                    skullMeasurementVM = value;
                    OnPropertyChanged("SkullMeasurementVM");
                }
            }
        }

        /// <summary>
        /// 牙齿列表
        /// </summary>
        public List<ToothBlockReference> ToothList
        {
            get
            {
                // Nothing is cached, so every read calls ToothBlockReferenceList on the current
                // layout.
                return ActiveViewportLayout.ToothBlockReferenceList();
            }
        }

        /// <summary>
        /// 重绘牙体的时候动态牙龈用
        /// ToothList包含临床诊断的高复杂度模型,会导致重绘时内存溢出
        /// 这个存相应的简易牙体  导入牙体的时候赋值
        /// </summary>
        public List<ToothBaseBlockReference> CurveToothList
        {
            get
            {
                // When no list is stored or the stored list is empty, a new list copying ToothList
                // is returned; it is not kept, so each read builds another list and edits to it
                // are lost. With 28 teeth and nothing stored, every read yields a fresh 28-element
                // list.
                if (curveToothList == null || curveToothList.Count <= 0)
                {
                    var lstTmp = new List<ToothBaseBlockReference>();
                    foreach (var item in ToothList)
                    {
                        // Each ToothBlockReference is added as its ToothBaseBlockReference base
                        // type.
                        lstTmp.Add(item);
                    }
                    return lstTmp;
                }
                else
                {
                    return curveToothList;
                }
            }
            set
            {
                // The check compares references, so changing the contents of the stored list and
                // assigning it again raises no notification.
                if (curveToothList != value)
                {
                    curveToothList = value;
                    OnPropertyChanged("CurveToothList");
                }
            }
        }

        /// <summary>
        /// 牙体编辑栏显示
        /// </summary>
        public Visibility EditBarVisiable
        {
            get
            {
                return editBarVisible;
            }
            set
            {
                if (editBarVisible != value)
                {
                    editBarVisible = value;
                }
                OnPropertyChanged("EditBarVisiable");
            }
        }

        /// <summary>
        /// 请求保存的接口地址
        /// </summary>
        public string UpdataClinicalUri
        {
            get
            {
                // The value is read from DAL.URL on each access, with no backing field.
                return DAL.URL;
            }
        }

        public Visibility ApproveVisible
        {
            get
            {
                return approveVisible;
            }
            set
            {
                if (approveVisible != value)
                {
                    approveVisible = value;
                }
                OnPropertyChanged("ApproveVisible");
            }
        }


        public Visibility CommentsVisible
        {
            get
            {
                return commentsVisible;
            }
            set
            {   
                // The main window is looked up on every assignment, before the change check.
                MainWindow mainWin = cyleLio.Common.Helper.GetMainWindow(); 
                if (commentsVisible != value)
                {
                    commentsVisible = value;
                }
                // The storyboard is started on every assignment of Visible, even when the panel is
                // already visible; other values start nothing.
                if (value == Visibility.Visible)
                { 
                    (mainWin.wa.viewportLayouts.FindName("AnnotationCollapsed") as Storyboard).Begin();     
                }
                OnPropertyChanged("CommentsVisible");
            }
        }

        public Visibility PhotosVisible
        {
            get
            {
                return photosVisible;
            }
            set
            {
                if (photosVisible != value)
                {
                    photosVisible = value;
                }
                OnPropertyChanged("PhotosVisible");
            }
        }

        public Visibility SummaryVisible
        {
            get
            {
                return summaryVisible;
            }
            set
            {
                if (summaryVisible != value)
                {
                    summaryVisible = value;
                }
                OnPropertyChanged("SummaryVisible");
            }
        }

        /// <summary>
        /// 排牙阶段Visibility
        /// </summary>
        public Visibility StagingVisible
        {
            get
            {
                return stagingVisible;
            }
            set
            {
                if (stagingVisible != value)
                {
                    stagingVisible = value;
                }
                OnPropertyChanged("StagingVisible");
            }
        }

        /// <summary>
        /// 插入模型中  测量菜单
        /// </summary>
        public Visibility InsertMeasureVisible
        {
            get
            {
                return insertMeasureVisible;
            }
            set
            {
                if (insertMeasureVisible != value)
                {
                    insertMeasureVisible = value;
                }
                OnPropertyChanged("InsertMeasureVisible");
            }
        }

        /// <summary>
        /// 插入模型中 临床诊断菜单
        /// </summary>
        public Visibility InsertClinicalVisible
        {
            get
            {
                return insertClinicalVisible;
            }
            set
            {
                if (insertClinicalVisible != value)
                {
                    insertClinicalVisible = value;
                }
                OnPropertyChanged("InsertClinicalVisible");
            }
        }

        /// <summary>
        /// 临床诊断和测量菜单
        /// </summary>
        public Visibility DiagnonsisOrMeasureVisiable
        {
            get
            {
                return diagnosisOrMeasureVisible;
            }
            set
            {
                if (diagnosisOrMeasureVisible != value)
                {
                    diagnosisOrMeasureVisible = value;
                }
                OnPropertyChanged("DiagnonsisOrMeasureVisiable");
            }
        }
        /// <summary>
        /// 牙体编辑的提示
        /// </summary>
        public Visibility ToothEditingTipVisibility
        {
            get
            {
                return toothEditingTipVisibility;
            }
            set
            {
                if (toothEditingTipVisibility != value)
                {
                    toothEditingTipVisibility = value;
                    // IsToothRootOn follows the tip: Visible sets it true, while Hidden or
                    // Collapsed set it false, and only when the tip visibility actually changes.
                    IsToothRootOn = value == Visibility.Visible;
                }
                OnPropertyChanged("ToothEditingTipVisibility");
            }
        } 

        public Thickness ControlMargin
        {
            get
            {
                return controlMargin;
            }
            set
            {
                // Thickness is a struct, so the static object.Equals compares the boxed values
                // field by field.
                if (!Equals(controlMargin,value))
                {
                    controlMargin = value;
                }
                OnPropertyChanged("ControlMargin");
            }
        }

        /// <summary>
        /// 牙释附近列表
        /// </summary>
        public List<cyleLio.Core.Model.ToothAttachmentTable> AttachmentTables
        {
            get
            {
                // A null assigned through the setter is replaced by a new empty list on the next
                // read, so this getter never returns null.
                if (toothAttachmentTableList == null)
                {
                    toothAttachmentTableList = new List<ToothAttachmentTable>();
                }
                return toothAttachmentTableList;
            }
            set
            {
                if (toothAttachmentTableList != value)
                {
                    // No notification is raised here, so bound views do not learn of a replaced
                    // list.
                    toothAttachmentTableList = value;
                }
            }
        }

        /// <summary>
        /// 牙缝
        /// </summary>
        public List<cyleLio.Core.Model.SpaceRec> SpaceRecs
        {
            get
            {
                // Unlike AttachmentTables, no empty list is created here, so the field is returned
                // exactly as stored.
                return neighboorSpaceRecList;
            }
            set
            {
                if (neighboorSpaceRecList != value)
                {
                    // As with AttachmentTables, replacing the list raises no property change
                    // notification.
                    neighboorSpaceRecList = value;
                }
            }
        }
    }
}
