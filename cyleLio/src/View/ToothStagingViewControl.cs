/*
 * A WPF user control that exposes the alignment data it shows as two dependency properties: the
 * whole plan, and the index of the stage being viewed. The nested model classes describe that plan
 * as teeth, each with one set of flags per stage, plus a separate list of IPR values keyed by
 * stage and tooth index. Each model setter calls OnPropertyChanged only when the stored value
 * actually changes. The stage count is not stored; it is read from the first tooth's stage array.
 */
using System.Windows;
using System.Windows.Controls;
using cyleLio.Core.Model;

namespace cyleLio.View
{
    /// <summary>
    /// ToothStagingViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class ToothStagingViewControl : UserControl
    {
        /// <summary>
        /// Because this is backed by a dependency property rather than a field, it can be a binding
        /// target; the getter casts whatever the property system holds.
        /// </summary>
        public DentalAlignInfo AlignInfo
        {
            get { return (DentalAlignInfo)GetValue(AlignInfoProperty); }
            set { SetValue(AlignInfoProperty, value); }
        }
        
        /// <summary>
        /// Registered without metadata, so the default is null and there is no change callback:
        /// assigning a new plan only stores it.
        /// </summary>
        public static readonly DependencyProperty AlignInfoProperty = DependencyProperty.Register("AlignInfo", typeof(DentalAlignInfo), typeof(ToothStagingViewControl));

        public int CurrentStageIndex
        {
            get { return (int)GetValue(CurrentStageIndexProperty); }
            set { SetValue(CurrentStageIndexProperty, value); }
        }

        /// <summary>
        /// The default is 0 and there is no validation or coercion, so negative values or values
        /// past StageCount are accepted as they are.
        /// </summary>
        public static readonly DependencyProperty CurrentStageIndexProperty = DependencyProperty.Register("CurrentStageIndex", typeof(int), typeof(ToothStagingViewControl));

        #region 临床数据

        /// <summary>
        /// One tooth at one stage, as five independent flags; nothing keeps them mutually
        /// exclusive, so IsAttachmentAdded and IsAttachmentRemoved can both be true.
        /// </summary>
        public class ToothStagingAlignInfo : ModelBase
        {
            private bool _isAbsent;
            public bool IsAbsent
            {
                get => _isAbsent;
                set
                {
                    // Notifies only on a real change; every setter in the classes below follows
                    // the same check-assign-notify order.
                    if (_isAbsent != value)
                    {
                        _isAbsent = value;
                        OnPropertyChanged(nameof(IsAbsent));
                    }
                }
            }

            private bool _isOver;
            public bool IsOver
            {
                get => _isOver;
                set
                {
                    if(_isOver != value)
                    {
                        _isOver = value;
                        OnPropertyChanged(nameof(IsOver));
                    }
                }
            }

            private bool _isInitiative;
            public bool IsInitiative
            {
                get => _isInitiative;
                set
                {
                    if(_isInitiative != value)
                    {
                        _isInitiative = value;
                        OnPropertyChanged(nameof(IsInitiative));
                    }
                }
            }

            private bool _isAttachmentAdded;
            public bool IsAttachmentAdded
            {
                get => _isAttachmentAdded;
                set
                {
                    if(_isAttachmentAdded != value)
                    {
                        _isAttachmentAdded = value;
                        OnPropertyChanged(nameof(IsAttachmentAdded));
                    }
                }
            }

            private bool _isAttachmentRemoved;
            public bool IsAttachmentRemoved
            {
                get => _isAttachmentRemoved;
                set
                {
                    if (_isAttachmentRemoved != value)
                    {
                        _isAttachmentRemoved = value;
                        OnPropertyChanged(nameof(IsAttachmentRemoved));
                    }
                }
            }
        }

        /// <summary>
        /// One tooth, whose StagingAlignInfos holds one entry per stage, in stage order.
        /// </summary>
        public class ToothAlignInfo : ModelBase
        {
            private string _toothNum;
            public string ToothNum
            {
                get => _toothNum;
                set
                {
                    if(_toothNum != value)
                    {
                        _toothNum = value;
                        OnPropertyChanged(nameof(ToothNum));
                    }
                }
            }
            
            private ToothStagingAlignInfo[] _alignInfos;
            public ToothStagingAlignInfo[] StagingAlignInfos
            {
                get => _alignInfos;
                set
                {
                    // This compares array references, so replacing elements inside the existing
                    // array raises no notification; assign a new array to get one.
                    if (_alignInfos != value)
                    {
                        _alignInfos = value;
                        OnPropertyChanged(nameof(StagingAlignInfos));
                    }
                }
            }
        }

        /// <summary>
        /// One IPR value tied to a stage and a tooth by plain indexes; neither index is
        /// range-checked against the plan.
        /// </summary>
        public class IPRInfo : ModelBase
        {
            private int _stageIndex;
            public int StageIndex
            {
                get => _stageIndex;
                set
                {
                    if (_stageIndex != value)
                    {
                        _stageIndex = value;
                        OnPropertyChanged(nameof(StageIndex));
                    }
                }
            }

            private int _toothIndex;
            public int ToothIndex
            {
                get => _toothIndex;
                set
                {
                    if (_toothIndex != value)
                    {
                        _toothIndex = value;
                        OnPropertyChanged(nameof(ToothIndex));
                    }
                }
            }

            private double _value;
            public double Value
            {
                get => _value;
                set
                {
                    if(_value != value)
                    {
                        _value = value;
                        OnPropertyChanged(nameof(Value));
                    }
                }
            }
        }

        public class DentalAlignInfo : ModelBase
        {
            /// <summary>
            /// Fixed at 32 and never checked against the length of ToothAlignInfos.
            /// </summary>
            public const int TOOTH_COUNT = 32;

            public int ToothCount { get => TOOTH_COUNT; }

            private ToothAlignInfo[] _toothAlignInfos;
            public ToothAlignInfo[] ToothAlignInfos
            {
                get => _toothAlignInfos;
                set
                {
                    if (_toothAlignInfos != value)
                    {
                        _toothAlignInfos = value;
                        OnPropertyChanged(nameof(ToothAlignInfos));
                        // StageCount is computed, so it is raised here alongside the array. This
                        // is its only notification, so replacing tooth 0's StagingAlignInfos
                        // directly leaves anything watching StageCount stale.
                        OnPropertyChanged(nameof(StageCount));
                    }
                }
            }

            public int StageCount
            {
                get
                {
                    // StageCount is 0 when there are no teeth or the first tooth has no stages.
                    // Otherwise it is the first tooth's stage count: for example, 32 teeth with 20
                    // stages each gives 20. Other teeth's lengths are not checked.
                    if(ToothAlignInfos != null && ToothAlignInfos.Length != 0)
                    {
                        if(ToothAlignInfos[0].StagingAlignInfos != null && ToothAlignInfos[0].StagingAlignInfos.Length != 0)
                        {
                            return ToothAlignInfos[0].StagingAlignInfos.Length;
                        }
                    }
                    return 0;
                }
            }

            /// <summary>
            /// The IPR list is independent of ToothAlignInfos; setting it does not affect
            /// StageCount.
            /// </summary>
            private IPRInfo[] _iprs;
            public IPRInfo[] IPRInfos
            {
                get => _iprs;
                set
                {
                    if(_iprs != value)
                    {
                        _iprs = value;
                        OnPropertyChanged(nameof(IPRInfos));
                    }
                }
            }
        }
        #endregion

        public ToothStagingViewControl()
        {
            // Loads the control's XAML-defined content; named elements from the markup are not
            // available until this has run.
            InitializeComponent();
        }
    }
}
