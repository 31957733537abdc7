/*
 * Keeps a set of dental curves, two arch-curve variants, a bite plane and a center line in sync
 * with an Eyeshot ViewportLayout as WPF dependency properties change. Setting ToothList is the
 * entry point: it rebuilds all of them from the teeth and subscribes to each tooth's
 * PositionChanged, so moving a tooth rebuilds the real-time arch curve of its arch. Each curve
 * callback removes the old entity from the viewport, adds the new one and carries over its Visible
 * flag, so ViewportLayout must be set before ToothList. IsShowing flags and the current showing
 * mode together decide visibility, and Bury tears everything down.
 */
using devDept.Eyeshot.Entities;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model.Curves;
using cyleLio.Model.Marks;
using cyleLio.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DependencyPropertyChangedEventArgs = System.Windows.DependencyPropertyChangedEventArgs;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Threading;
using Point3D = devDept.Geometry.Point3D;
using Point2D = devDept.Geometry.Point2D;
using Plane = devDept.Geometry.Plane;
using devDept.Eyeshot;
using cymeTo.Core.Extensions;

namespace cyleLio.View
{
    /// <summary>
    /// CurveRenderView.xaml 的交互逻辑
    /// </summary>
    public partial class CurveRenderView : UserControl, IComponentConnector
    {
        //曲线颜色
        private Color _curveSpeeColor = Color.Red; //Spee曲线颜色
        /// <summary>
        /// SetDentalCurve applies this color to both Wilson curves, upper and lower, while the red
        /// field above is shared by the Spee and compensation curves.
        /// </summary>
        private Color _curveWilsonUpperColor = Color.FromArgb(255, 63, 206, 0);//Wilson曲线颜色

        //当前牙弓显示模式
        #region Show Code 7- 4.29 恢复 //隐藏显示
        private DentalShowingMode CurrentDentalShowingMode;
        #endregion

        #region Show Code 7- 4.30 恢复 // 显示所有细节
        /// <summary>
        /// Backing fields for the origin arch curves; only the CLR setters below write them, and
        /// those setters also swap the entities in the viewport.
        /// </summary>
        private ArchCurve _ArchCurveOriginUpper = null;
        private ArchCurve _ArchCurveOriginLower = null;

        /// <summary>
        /// Holds the center line most recently added to the viewport, so ToothListSetter can remove
        /// it before creating the next one.
        /// </summary>
        private DentalCenterLine _CenterLine = null;
        #endregion

        /// <summary>
        /// One delegate shared by every tooth of the current list; it is kept in a field because
        /// unsubscribing with -= needs the same delegate instance that was subscribed, both in
        /// ToothListSetter for the old list and in Bury.
        /// </summary>
        private PositionChangedEventHandler _positionChangedHandler;

        #region Dependency Property
        /// <summary>
        /// WPF raises the change callback only when a different value is assigned; List does not
        /// override Equals, so mutating the same list in place triggers no rebuild.
        /// </summary>
        public static readonly DependencyProperty ToothListProperty =
            DependencyProperty.Register(nameof(ToothList), typeof(List<ToothBaseBlockReference>), typeof(CurveRenderView), new PropertyMetadata(new PropertyChangedCallback(ToothListSetter)));
        /// <summary>
        /// The six curve properties share CurveSetter, which swaps the displayed entity whenever a
        /// new curve object is assigned.
        /// </summary>
        public static readonly DependencyProperty SpeeCurveProperty =
            DependencyProperty.Register(nameof(SpeeCurve), typeof(DentalCurve), typeof(CurveRenderView), new PropertyMetadata(new PropertyChangedCallback(CurveSetter)));
        public static readonly DependencyProperty CompensationCurveProperty =
            DependencyProperty.Register(nameof(CompensationCurve), typeof(DentalCurve), typeof(CurveRenderView), new PropertyMetadata(new PropertyChangedCallback(CurveSetter)));
        public static readonly DependencyProperty WilsonCurveUpperProperty =
            DependencyProperty.Register(nameof(WilsonCurveUpper), typeof(DentalCurve), typeof(CurveRenderView), new PropertyMetadata(new PropertyChangedCallback(CurveSetter)));
        public static readonly DependencyProperty WilsonCurveLowerProperty =
            DependencyProperty.Register(nameof(WilsonCurveLower), typeof(DentalCurve), typeof(CurveRenderView), new PropertyMetadata(new PropertyChangedCallback(CurveSetter)));
        public static readonly DependencyProperty RTArchCurveUpperProperty =
            DependencyProperty.Register(nameof(RTArchCurveUpper), typeof(ArchCurve), typeof(CurveRenderView), new PropertyMetadata(new PropertyChangedCallback(CurveSetter)));
        public static readonly DependencyProperty RTArchCurveLowerProperty =
            DependencyProperty.Register(nameof(RTArchCurveLower), typeof(ArchCurve), typeof(CurveRenderView), new PropertyMetadata(new PropertyChangedCallback(CurveSetter)));
        public static readonly DependencyProperty DentalBitePlaneProperty =
            DependencyProperty.Register(nameof(DentalBitePlane), typeof(DentalBitePlane), typeof(CurveRenderView), new PropertyMetadata(new PropertyChangedCallback(DentalBitePlaneSetter)));
        /// <summary>
        /// The IsShowing flags default to false and each has its own callback that writes Visible
        /// on the matching entity; since callbacks run only on change, assigning false while
        /// already false does nothing.
        /// </summary>
        public static readonly DependencyProperty IsShowingDentalBitePlaneProperty =
            DependencyProperty.Register(nameof(IsShowingDentalBitePlane), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingDentalBitePlaneSetter)));
        public static readonly DependencyProperty IsShowingDentalCenterLineProperty =
            DependencyProperty.Register(nameof(IsShowingDentalCenterLine), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingDentalCenterLineSetter)));
        public static readonly DependencyProperty IsShowingOriginArchCurveUpperProperty =
            DependencyProperty.Register(nameof(IsShowingOriginArchCurveUpper), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingOriginArchCurveUpperSetter)));
        public static readonly DependencyProperty IsShowingOriginArchCurveLowerProperty =
            DependencyProperty.Register(nameof(IsShowingOriginArchCurveLower), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingOriginArchCurveLowerSetter)));
        public static readonly DependencyProperty IsShowingSpeeCurveProperty =
            DependencyProperty.Register(nameof(IsShowingSpeeCurve), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingSpeeCurveSetter)));
        public static readonly DependencyProperty IsShowingCompensationCurveProperty =
            DependencyProperty.Register(nameof(IsShowingCompensationCurve), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingCompensationCurveSetter)));
        public static readonly DependencyProperty IsShowingWilsonCurveUpperProperty =
            DependencyProperty.Register(nameof(IsShowingWilsonCurveUpper), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingWilsonCurveUpperSetter)));
        public static readonly DependencyProperty IsShowingWilsonCurveLowerProperty =
            DependencyProperty.Register(nameof(IsShowingWilsonCurveLower), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingWilsonCurveLowerSetter)));
        public static readonly DependencyProperty IsShowingRTArchCurveUpperProperty =
            DependencyProperty.Register(nameof(IsShowingRTArchCurveUpper), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingRTArchCurveUpperSetter)));
        public static readonly DependencyProperty IsShowingRTArchCurveLowerProperty =
            DependencyProperty.Register(nameof(IsShowingRTArchCurveLower), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false, new PropertyChangedCallback(IsShowingRTArchCurveLowerSetter)));
        /// <summary>
        /// ViewportLayout has no change callback, yet the other callbacks read it, so it has to be
        /// set before ToothList or any curve is assigned.
        /// </summary>
        public static readonly DependencyProperty ViewportLayoutProperty =
            DependencyProperty.Register(nameof(ViewportLayout), typeof(ViewportLayout), typeof(CurveRenderView));
        /// <summary>
        /// No callback: these two values are written by the constructor and by the IsShowing
        /// callbacks after each arch or Wilson toggle.
        /// </summary>
        public static readonly DependencyProperty IsAnyArchCurveShowingProperty =
            DependencyProperty.Register(nameof(IsAnyArchCurveShowing), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false));
        public static readonly DependencyProperty IsAnyWilsonCurveShowingProperty =
            DependencyProperty.Register(nameof(IsAnyWilsonCurveShowing), typeof(bool), typeof(CurveRenderView), new PropertyMetadata(false));

        /// <summary>
        /// The CLR wrappers only forward to GetValue and SetValue; WPF bindings bypass them, so any
        /// logic belongs in the static callbacks rather than here.
        /// </summary>
        public List<ToothBaseBlockReference> ToothList
        {
            get { return (List<ToothBaseBlockReference>)GetValue(ToothListProperty); }
            set { SetValue(ToothListProperty, value); }
        }
        public DentalCurve SpeeCurve
        {
            get { return (DentalCurve)GetValue(SpeeCurveProperty); }
            set { SetValue(SpeeCurveProperty, value); }
        }
        public DentalCurve CompensationCurve
        {
            get { return (DentalCurve)GetValue(CompensationCurveProperty); }
            set { SetValue(CompensationCurveProperty, value); }
        }
        public DentalCurve WilsonCurveUpper
        {
            get { return (DentalCurve)GetValue(WilsonCurveUpperProperty); }
            set { SetValue(WilsonCurveUpperProperty, value); }
        }
        public DentalCurve WilsonCurveLower
        {
            get { return (DentalCurve)GetValue(WilsonCurveLowerProperty); }
            set { SetValue(WilsonCurveLowerProperty, value); }
        }
        public ArchCurve RTArchCurveUpper
        {
            get { return (ArchCurve)GetValue(RTArchCurveUpperProperty); }
            set { SetValue(RTArchCurveUpperProperty, value); }
        }
        public ArchCurve RTArchCurveLower
        {
            get { return (ArchCurve)GetValue(RTArchCurveLowerProperty); }
            set { SetValue(RTArchCurveLowerProperty, value); }
        }
        public DentalBitePlane DentalBitePlane
        {
            get { return (DentalBitePlane)GetValue(DentalBitePlaneProperty); }
            set { SetValue(DentalBitePlaneProperty, value); }
        }
        public bool IsShowingDentalBitePlane
        {
            get { return (bool)GetValue(IsShowingDentalBitePlaneProperty); }
            set { SetValue(IsShowingDentalBitePlaneProperty, value); }
        }
        public bool IsShowingDentalCenterLine
        {
            get { return (bool)GetValue(IsShowingDentalCenterLineProperty); }
            set { SetValue(IsShowingDentalCenterLineProperty, value); }
        }

        public bool IsShowingOriginArchCurveUpper
        {
            get { return (bool)GetValue(IsShowingOriginArchCurveUpperProperty); }
            set { SetValue(IsShowingOriginArchCurveUpperProperty, value); }
        }
        public bool IsShowingOriginArchCurveLower
        {
            get { return (bool)GetValue(IsShowingOriginArchCurveLowerProperty); }
            set { SetValue(IsShowingOriginArchCurveLowerProperty, value); }
        }
        public bool IsShowingSpeeCurve
        {
            get { return (bool)GetValue(IsShowingSpeeCurveProperty); }
            set { SetValue(IsShowingSpeeCurveProperty, value); }
        }
        public bool IsShowingCompensationCurve
        {
            get { return (bool)GetValue(IsShowingCompensationCurveProperty); }
            set { SetValue(IsShowingCompensationCurveProperty, value); }
        }
        public bool IsShowingWilsonCurveUpper
        {
            get { return (bool)GetValue(IsShowingWilsonCurveUpperProperty); }
            set { SetValue(IsShowingWilsonCurveUpperProperty, value); }
        }
        public bool IsShowingWilsonCurveLower
        {
            get { return (bool)GetValue(IsShowingWilsonCurveLowerProperty); }
            set { SetValue(IsShowingWilsonCurveLowerProperty, value); }
        }
        public bool IsShowingRTArchCurveUpper
        {
            get { return (bool)GetValue(IsShowingRTArchCurveUpperProperty); }
            set { SetValue(IsShowingRTArchCurveUpperProperty, value); }
        }
        public bool IsShowingRTArchCurveLower
        {
            get { return (bool)GetValue(IsShowingRTArchCurveLowerProperty); }
            set { SetValue(IsShowingRTArchCurveLowerProperty, value); }
        }

        public ViewportLayout ViewportLayout
        {
            get { return (ViewportLayout)GetValue(ViewportLayoutProperty); }
            set { SetValue(ViewportLayoutProperty, value); }
        }

        public bool IsAnyArchCurveShowing
        {
            get { return (bool)GetValue(IsAnyArchCurveShowingProperty); }
            set { SetValue(IsAnyArchCurveShowingProperty, value); }
        }

        public bool IsAnyWilsonCurveShowing
        {
            get { return (bool)GetValue(IsAnyWilsonCurveShowingProperty); }
            set { SetValue(IsAnyWilsonCurveShowingProperty, value); }

        }
        #endregion

        #region Show Code 7- 4.30 恢复 // 显示所有细节
        /// <summary>
        /// Plain CLR property, not a dependency property: assigning a different instance runs
        /// ArchCurveAddIntoViewportLayout to replace the old entity in the viewport, while
        /// assigning the same reference does nothing.
        /// </summary>
        public ArchCurve ArchCurveOriginUpper
        {
            get { return _ArchCurveOriginUpper; }
            set
            {
                if (_ArchCurveOriginUpper != value)
                {
                    // The old value is captured before the overwrite because the helper needs it
                    // to remove the stale entity and copy its Visible state.
                    ArchCurve oldValue = this._ArchCurveOriginUpper;
                    this._ArchCurveOriginUpper = value;

                    ArchCurveAddIntoViewportLayout(oldValue, _ArchCurveOriginUpper);
                }
            }
        }
        public ArchCurve ArchCurveOriginLower
        {
            get { return _ArchCurveOriginLower; }
            set
            {
                if (_ArchCurveOriginLower != value)
                {
                    ArchCurve oldValue = this._ArchCurveOriginLower;
                    this._ArchCurveOriginLower = value;

                    ArchCurveAddIntoViewportLayout(oldValue, _ArchCurveOriginLower);


                }
            }
        }
        /// <summary>
        /// Unlike the arch curve setters, this setter only stores the reference; adding to the
        /// viewport happens in GenerateDentalCenterLine and removal in ToothListSetter and Bury.
        /// </summary>
        public DentalCenterLine CenterLine
        {
            get { return _CenterLine; }
            set
            {
                if (_CenterLine != value)
                {
                    this._CenterLine = value;
                }
            }
        }

        #endregion

        public CurveRenderView()
        {
            InitializeComponent();
            // With all IsShowing flags at their default false, both derived flags start false;
            // computing them here keeps them tied to the flags.
            IsAnyArchCurveShowing = IsAnyArchCurveLowerOrUpperShowing();
            IsAnyWilsonCurveShowing = IsAnyWilsonCurveLowerOrUpperShowing();
        }

        #region Setter
        /// <summary>
        /// Full rebuild. Order matters: old subscriptions are dropped with the previous handler
        /// before the field is overwritten, then curves, bite plane and center line are rebuilt,
        /// and one Invalidate redraws at the end. Each curve assignment runs its own callback,
        /// which swaps entities in the viewport.
        /// </summary>
        private static void ToothListSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;
            List<ToothBaseBlockReference> oldToothList = args.OldValue as List<ToothBaseBlockReference>;
            List<ToothBaseBlockReference> toothListNew = args.NewValue as List<ToothBaseBlockReference>;

            // The previous handler is still in the field at this point; overwriting the field
            // first would make these -= calls remove nothing and leave the old teeth wired to this
            // view.
            if (oldToothList != null)
            {
                oldToothList.ForEach(item => { item.PositionChanged -= renderView._positionChangedHandler; });
            }

            // The handler captures toothListNew, so it rebuilds from the list captured at
            // subscription time; Dispatcher.BeginInvoke with Send priority queues the rebuild on
            // the UI thread ahead of lower-priority queued work.
            renderView._positionChangedHandler = (sender, pce) =>
            {
                renderView.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Tooth numbers above 16 are treated as the lower arch throughout this file,
                    // so only the moved tooth's arch is rebuilt. Example: Num 22 rebuilds
                    // RTArchCurveLower, Num 11 rebuilds RTArchCurveUpper; the assignment runs
                    // CurveSetter, which swaps the entity and keeps its visibility.
                    if ((sender as ToothBaseBlockReference).Num.ToInt32() > 16)
                    {
                        renderView.RTArchCurveLower = renderView.SetRTArchCurve(Dent.LowerArchCurve, toothListNew, false);
                    }
                    else
                    {
                        renderView.RTArchCurveUpper = renderView.SetRTArchCurve(Dent.UpperArchCurve, toothListNew, false);
                    }
                }), DispatcherPriority.Send, new object[0]);
            };

            // Subscribing with the delegate stored in the field lets Bury and the next ToothList
            // change remove it again.
            toothListNew.ForEach(item => { item.PositionChanged += renderView._positionChangedHandler; });

            // Each assignment triggers CurveSetter; once a previous curve exists, the new one
            // inherits its Visible value, so a toggled-on curve stays on across rebuilds. All four
            // use tension 10.
            renderView.SpeeCurve = renderView.SetDentalCurve(CurveTypes.SpeeCurve, toothListNew, 10);
            renderView.CompensationCurve = renderView.SetDentalCurve(CurveTypes.CompensationCurve, toothListNew, 10);
            renderView.WilsonCurveUpper = renderView.SetDentalCurve(CurveTypes.WilsonCurveUpper, toothListNew, 10);
            renderView.WilsonCurveLower = renderView.SetDentalCurve(CurveTypes.WilsonCurveLower, toothListNew, 10);

            string defaultUpperArchCurve = "";
            string defaultLowerArchCurve = "";
            if (string.IsNullOrEmpty(Dent.UpperArchCurve))
            {
                Dent.UpperArchCurve = defaultUpperArchCurve;
            }
            if (string.IsNullOrEmpty(Dent.LowerArchCurve))
            {
                Dent.LowerArchCurve = defaultLowerArchCurve;
            }

            // Origin and real-time arch curves come from the same arch strings and teeth; the
            // origin pair passes true for showControlPoints and goes through the CLR setters, the
            // real-time pair passes false and goes through CurveSetter. Only the real-time pair is
            // rebuilt later when a tooth moves.
            renderView.ArchCurveOriginUpper = renderView.SetRTArchCurve(Dent.UpperArchCurve, toothListNew, true);
            renderView.ArchCurveOriginLower = renderView.SetRTArchCurve(Dent.LowerArchCurve, toothListNew, true);
            renderView.RTArchCurveUpper = renderView.SetRTArchCurve(Dent.UpperArchCurve, toothListNew, false);
            renderView.RTArchCurveLower = renderView.SetRTArchCurve(Dent.LowerArchCurve, toothListNew, false);

            // The bite plane is built from upper teeth only (numbers up to 16); it is null when
            // that set lacks two central incisors or two canines, and DentalBitePlaneSetter then
            // just removes the old plane.
            List<ToothBaseBlockReference> upperToothList = toothListNew.Where(tooth => tooth.Num.ToInt32() <= 16).ToList();
            renderView.DentalBitePlane = renderView.GetDentalBitePlane(upperToothList, renderView.IsShowingDentalBitePlane);
            // Null on the first ToothList; afterwards the old line must be removed here because
            // the CenterLine setter only stores the new reference.
            if (renderView.CenterLine != null)
            {
                renderView.CenterLine.RemoveFromViewportLayout(renderView.ViewportLayout);
            }
            renderView.CenterLine = renderView.GetDentalCenterLine(renderView.ViewportLayout, renderView.IsShowingDentalCenterLine);
            // Curve and plane callbacks already invalidate; this final call also covers the center
            // line, whose creation here makes no Invalidate call of its own.
            renderView.ViewportLayout.Invalidate();
        }

        /// <summary>
        /// Shared by all six curve properties. Either old or new value may be null; only the
        /// non-null side touches the viewport, and Invalidate runs either way. Example: replacing a
        /// visible SpeeCurve copies Visible true to the new curve, removes the old entity and adds
        /// the new one.
        /// </summary>
        private static void CurveSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;
            CurveBase oldCurve = args.OldValue as CurveBase;
            CurveBase newCurve = args.NewValue as CurveBase;

            if (oldCurve != null && newCurve != null)
            {
                // Copying Visible before the add means a rebuild does not reset what the user
                // toggled.
                newCurve.Visible = oldCurve.Visible;
            }

            if (oldCurve != null)
            {
                // An ArchCurve gets its ArchCurve-typed RemoveFromViewportLayout call and then the
                // CurveBase-typed one on the next line, so both run; the add path below mirrors
                // this.
                if (oldCurve is ArchCurve)
                {
                    (oldCurve as ArchCurve).RemoveFromViewportLayout(renderView.ViewportLayout);
                }
                oldCurve.RemoveFromViewportLayout(renderView.ViewportLayout);
            }

            if (newCurve != null)
            {
                if (newCurve is ArchCurve)
                {
                    (newCurve as ArchCurve).AddIntoViewportLayout(renderView.ViewportLayout);
                }
                newCurve.AddIntoViewportLayout(renderView.ViewportLayout);
            }
            renderView.ViewportLayout.Invalidate();

        }

        /// <summary>
        /// Same swap pattern as CurveSetter, but the plane is a plain entity added to and removed
        /// from the Entities collection directly. A null new value only removes the old plane.
        /// </summary>
        private static void DentalBitePlaneSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            DentalBitePlane oldDentalBitePlane = args.OldValue as DentalBitePlane;
            DentalBitePlane dentalBitePlane = args.NewValue as DentalBitePlane;

            // When an old plane exists, its visibility overwrites the initial Visible that
            // GetDentalBitePlane took from IsShowingDentalBitePlane.
            if (oldDentalBitePlane != null && dentalBitePlane != null)
            {
                dentalBitePlane.Visible = oldDentalBitePlane.Visible;
            }

            if (oldDentalBitePlane != null)
            {
                (obj as CurveRenderView).ViewportLayout.Entities.Remove(oldDentalBitePlane);
            }

            if (dentalBitePlane != null)
            {
                (obj as CurveRenderView).ViewportLayout.Entities.Add(dentalBitePlane);
            }

            (obj as CurveRenderView).ViewportLayout.Invalidate();


        }
        #endregion

        #region IsShowing
        /// <summary>
        /// Visibility is the flag ANDed with the showing mode: the Spee curve is hidden while only
        /// the upper arch is shown. Example: mode DentalShowingUpper with NewValue true gives
        /// false; any other mode with true gives true. SpeeCurve is read directly, so ToothList
        /// must have built it first.
        /// </summary>
        private static void IsShowingSpeeCurveSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;
            renderView.SpeeCurve.Visible = renderView.CurrentDentalShowingMode != DentalShowingMode.DentalShowingUpper && (bool)args.NewValue;
            renderView.ViewportLayout.Invalidate();
        }
        /// <summary>
        /// The compensation curve follows the opposite rule to the Spee curve: it is hidden while
        /// only the lower arch is shown.
        /// </summary>
        private static void IsShowingCompensationCurveSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = (obj as CurveRenderView);
            renderView.CompensationCurve.Visible = renderView.CurrentDentalShowingMode != DentalShowingMode.DentalShowingLower && (bool)args.NewValue;
            renderView.ViewportLayout.Invalidate();
        }
        /// <summary>
        /// Upper-arch items are hidden in DentalShowingLower mode; IsAnyWilsonCurveShowing is then
        /// recomputed from the raw flags, not from the resulting Visible values.
        /// </summary>
        private static void IsShowingWilsonCurveUpperSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;
            renderView.WilsonCurveUpper.Visible = renderView.CurrentDentalShowingMode != DentalShowingMode.DentalShowingLower && (bool)args.NewValue;
            renderView.ViewportLayout.Invalidate();
            renderView.IsAnyWilsonCurveShowing = renderView.IsAnyWilsonCurveLowerOrUpperShowing();
        }
        /// <summary>
        /// Mirror of the upper Wilson setter, hidden in DentalShowingUpper mode.
        /// </summary>
        private static void IsShowingWilsonCurveLowerSetter(object obj, DependencyPropertyChangedEventArgs args)
        {

            CurveRenderView renderView = obj as CurveRenderView;
            renderView.WilsonCurveLower.Visible = renderView.CurrentDentalShowingMode != DentalShowingMode.DentalShowingUpper && (bool)args.NewValue;
            renderView.ViewportLayout.Invalidate();
            renderView.IsAnyWilsonCurveShowing = renderView.IsAnyWilsonCurveLowerOrUpperShowing();
        }
        /// <summary>
        /// Same flag-and-mode rule as the Wilson setters; IsAnyArchCurveShowing covers the
        /// real-time and origin flags of both arches.
        /// </summary>
        private static void IsShowingRTArchCurveUpperSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;

            renderView.RTArchCurveUpper.Visible = renderView.CurrentDentalShowingMode != DentalShowingMode.DentalShowingLower && (bool)args.NewValue;
            renderView.ViewportLayout.Invalidate();
            renderView.IsAnyArchCurveShowing = renderView.IsAnyArchCurveLowerOrUpperShowing();

        }
        private static void IsShowingRTArchCurveLowerSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;
            renderView.RTArchCurveLower.Visible = renderView.CurrentDentalShowingMode != DentalShowingMode.DentalShowingUpper && (bool)args.NewValue;
            renderView.ViewportLayout.Invalidate();
            renderView.IsAnyArchCurveShowing = renderView.IsAnyArchCurveLowerOrUpperShowing();

        }


        /// <summary>
        /// Writes Visible on the origin curve held in the CLR field; the next ToothList rebuild
        /// carries this value to the new curve through ArchCurveAddIntoViewportLayout.
        /// </summary>
        private static void IsShowingOriginArchCurveUpperSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;
            renderView.ArchCurveOriginUpper.Visible = renderView.CurrentDentalShowingMode != DentalShowingMode.DentalShowingLower && (bool)args.NewValue;
            renderView.ViewportLayout.Invalidate();
            renderView.IsAnyArchCurveShowing = renderView.IsAnyArchCurveLowerOrUpperShowing();
        }

        private static void IsShowingOriginArchCurveLowerSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;
            renderView.ArchCurveOriginLower.Visible = (renderView.CurrentDentalShowingMode != DentalShowingMode.DentalShowingUpper) && (bool)args.NewValue;
            renderView.ViewportLayout.Invalidate();
            renderView.IsAnyArchCurveShowing = renderView.IsAnyArchCurveLowerOrUpperShowing();
        }

        /// <summary>
        /// Unlike the curve setters, this ignores the showing mode and checks for null, since
        /// GenerateDentalPlane can return null.
        /// </summary>
        private static void IsShowingDentalBitePlaneSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;
            if (renderView.DentalBitePlane != null)
            {
                renderView.DentalBitePlane.Visible = (bool)args.NewValue;
            }
            renderView.ViewportLayout.Invalidate();
        }

        /// <summary>
        /// Center line visibility depends only on the flag, never on the showing mode.
        /// </summary>
        private static void IsShowingDentalCenterLineSetter(object obj, DependencyPropertyChangedEventArgs args)
        {
            CurveRenderView renderView = obj as CurveRenderView;
            renderView.CenterLine.Visible = (bool)args.NewValue;
            renderView.ViewportLayout.Invalidate();
        }
        #endregion

        #region Curve - Set
        /// <summary>
        /// Concatenates the feature points of the relevant teeth in list order: Wilson curves first
        /// narrow the teeth through DentalCurveManager, teeth of the other arch are skipped by the
        /// curve's DentalType, and teeth without feature points add nothing. Points, tension and a
        /// type-based color go into a new DentalCurve not yet in the viewport.
        /// </summary>
        private DentalCurve SetDentalCurve(CurveTypes curveType, IList<ToothBaseBlockReference> lstTooth, int tension = 10)
        {
            List<Point3D> lstPt = new List<Point3D>();

            // The DentalType derived from the curve type decides which arch's teeth the loop
            // keeps.
            DentalType dentalType = CurveBase.SetDentalType(curveType);

            if (curveType == CurveTypes.WilsonCurveUpper)
            {
                lstTooth = DentalCurveManager.GetToothForWilsonCurveUpper(lstTooth);
            }
            if (curveType == CurveTypes.WilsonCurveLower)
            {
                lstTooth = DentalCurveManager.GetToothForWilsonCurveLower(lstTooth);
            }

            Color c;

            for (int i = 0; i < lstTooth.Count; i++)
            {
                ToothBaseBlockReference tooth = lstTooth[i];

                // Maxillary keeps numbers up to 16 and Mandibulary keeps numbers above 16; any
                // other DentalType keeps every tooth.
                if (dentalType == DentalType.Maxillary && tooth.Num.ToInt32() > 16)
                {
                    continue;
                }
                if (dentalType == DentalType.Mandibulary && tooth.Num.ToInt32() <= 16)
                {
                    continue;
                }

                // Points are appended in the order of lstTooth, so the caller's tooth order
                // becomes the curve's point order.
                List<Point3D> lstFeaturePt = DentalCurveManager.GetFearurePointWithToothForCurve(curveType, tooth);
                if (lstFeaturePt != null)
                {
                    lstPt.AddRange(lstFeaturePt);
                }

            }
            // Wilson curves get an extra point at the midpoint of the first and last points,
            // lowered by 10 in Z and inserted just before the last. Example: [A(0,0,5), B,
            // C(40,0,5)] becomes [A, B, (20,0,-5), C]. First and Last throw when no feature points
            // were collected.
            if (curveType == CurveTypes.WilsonCurveUpper || curveType == CurveTypes.WilsonCurveLower)
            {
                var first = lstPt.First();
                var last = lstPt.Last();
                var middle = (first + last) / 2;
                middle.Z -= 10;
                lstPt.Insert(lstPt.Count - 1, middle);

            }
            // Curve types outside the four handled cases keep the default Color.
            c = default(Color);
            switch (curveType)
            {
                case CurveTypes.SpeeCurve:
                case CurveTypes.CompensationCurve:
                    c = _curveSpeeColor;
                    break;
                case CurveTypes.WilsonCurveUpper:
                case CurveTypes.WilsonCurveLower:
                    c = _curveWilsonUpperColor;
                    break;
                default:
                    break;
            }

            // Only constructed here; adding it to the viewport is left to the property callback
            // that receives it.
            DentalCurve dentalCurve = new DentalCurve(curveType, tension, lstPt) { Color = c };
            return dentalCurve;
        }

        /// <summary>
        /// Passes the arch string, teeth and showControlPoints flag straight to
        /// ArchCurve.ArchCurveWithArchString.
        /// </summary>
        private ArchCurve SetRTArchCurve(String arch, IList<ToothBaseBlockReference> lstTooth, Boolean showControlPoints)
        {
            return ArchCurve.ArchCurveWithArchString(arch, lstTooth, showControlPoints);
        }

        /// <summary>
        /// Resolves a plane and four 2D points through DentalBitePlane.ResolveParams from the
        /// cut-edge center points of two central incisors and two canines, with the viewport layout
        /// also passed in. Ordering by Quad makes First and Last the lowest and highest quadrant of
        /// each type.
        /// </summary>
        private DentalBitePlane GenerateDentalPlane(IList<ToothBaseBlockReference> lstTooth)
        {
            //根据前牙区的牙齿过滤一次
            var central = lstTooth.Where(item => item.Type == ToothType.CentralIncisor).OrderBy(item => item.Quad);
            var canine = lstTooth.Where(item => item.Type == ToothType.Canine).OrderBy(item => item.Quad);

            // Fewer than two of either type yields null; more than two is accepted, and only the
            // first and last after ordering are used.
            if (central.Count() < 2 || canine.Count() < 2)
            {
                return null;
            }

            Plane plane = null;
            Point2D MRCP;
            Point2D MLCP;
            Point2D distalRC;
            Point2D distalLC;
            // Arguments pair the central incisor and canine of the lowest quadrant first, then
            // those of the highest quadrant.
            DentalBitePlane.ResolveParams(
                                                    central.First().CutEdgeCenterPoint,
                                                    canine.First().CutEdgeCenterPoint,
                                                    central.Last().CutEdgeCenterPoint,
                                                    canine.Last().CutEdgeCenterPoint,
                                                    this.ViewportLayout,
                                                    out plane,
                                                    out MRCP, out MLCP, out distalRC, out distalLC);

            DentalBitePlane denatlBitePlane = new DentalBitePlane(plane, MRCP, MLCP, distalRC, distalLC);

            return denatlBitePlane;


        }

        /// <summary>
        /// Seeds Visible from the current flag; a null plane propagates so the property callback
        /// simply removes the old one.
        /// </summary>
        private DentalBitePlane GetDentalBitePlane(IList<ToothBaseBlockReference> lstTooth, Boolean isShowingDentalBitePlane)
        {
            DentalBitePlane dentalBitePlane = GenerateDentalPlane(lstTooth);
            if (dentalBitePlane == null)
            {
                return null;
            }

            dentalBitePlane.Visible = isShowingDentalBitePlane;
            return dentalBitePlane;

        }

        private DentalCenterLine GenerateDentalCenterLine(ViewportLayout vpl)
        {
            // The center line is added to the viewport as it is created. Each ToothList change
            // removes the previous one first, and only the latest is held in CenterLine.
            DentalCenterLine dentalCenterLine = DentalCenterLine.GenerateDentalCenterLine();
            dentalCenterLine.AddIntoViewportLayout(vpl);

            return dentalCenterLine;
        }

        /// <summary>
        /// The new line takes its visibility from the current IsShowingDentalCenterLine value
        /// rather than from the line it replaces, unlike the curves and the bite plane.
        /// </summary>
        private DentalCenterLine GetDentalCenterLine(ViewportLayout vpl, bool isShowingDentalCenterLine)
        {
            DentalCenterLine dentalCenterLine = GenerateDentalCenterLine(vpl);
            dentalCenterLine.Visible = isShowingDentalCenterLine;
            return dentalCenterLine;
        }

        /// <summary>
        /// Adds a curve unless a CurveBase with the same Id is already among the entities; only
        /// CurveBase entities are compared, and a match returns silently. A null curve throws
        /// ArgumentNullException, and no Invalidate is made here.
        /// </summary>
        private void AddIntoViewportLayout(CurveBase curve, ViewportLayout viewportLayout)
        {
            //如果参数为空
            if (curve == null)
            {
                throw new ArgumentNullException("描述 未将对象引用设置到对象的实例");
            }
            //判断要添加的线条的id是否已经在entities中存在
            bool alreadyAdded = false;

            string id = curve.Id;
            foreach (CurveBase c in viewportLayout.Entities.OfType<CurveBase>())
            {
                if (id == c.Id)
                {
                    alreadyAdded = true;
                    break;
                }
            }
            //已经存在就return
            if (alreadyAdded)
            {
                return;
            }

            viewportLayout.Entities.Add(curve);
        }
        #endregion
        /// <summary>
        /// Swap helper for the origin arch curves: copies Visible from old to new, removes the old
        /// entity, adds the new one and redraws; it reads this.ViewportLayout, so the layout must
        /// be set before the origin properties change.
        /// </summary>
        private void ArchCurveAddIntoViewportLayout(ArchCurve oldArchCurve, ArchCurve newArchCurve)
        {
            if (oldArchCurve != null && newArchCurve != null)
            {
                newArchCurve.Visible = oldArchCurve.Visible;
            }
            if (oldArchCurve != null)
            {
                this.ViewportLayout.Entities.Remove(oldArchCurve);
            }
            if (newArchCurve != null)
            {
                this.ViewportLayout.Entities.Add(newArchCurve);
            }
            this.ViewportLayout.Invalidate();

        }

        #region Cocoa_method
        /// <summary>
        /// Stores the mode for later IsShowing callbacks, then re-derives each curve entity's
        /// visibility in two steps: from its IsShowing flag by curve type, then forced off if the
        /// mode hides that curve's arch. Example: in DentalShowingUpper mode a Mandibulary curve
        /// with flag true is set visible, then hidden. No Invalidate is made here.
        /// </summary>
        public void Curve_DentalShowingModeChanged(object sender, DentalCurveManager.DentalShowingModeEventArgs args)
        {
            DentalShowingMode mode = args.CurrentDentalShowingMode;
            CurrentDentalShowingMode = mode;

            // Iterating viewport entities reaches every displayed curve, origin and real-time
            // alike, without going through the properties.
            foreach (CurveBase curve in ViewportLayout.Entities.OfType<CurveBase>())
            {
                switch (curve.CurveType)
                {
                    case CurveTypes.SpeeCurve:
                        curve.Visible = IsShowingSpeeCurve;
                        break;
                    case CurveTypes.CompensationCurve:
                        curve.Visible = IsShowingCompensationCurve;
                        break;
                    case CurveTypes.WilsonCurveUpper:
                        curve.Visible = IsShowingWilsonCurveUpper;
                        break;
                    case CurveTypes.WilsonCurveLower:
                        curve.Visible = IsShowingWilsonCurveLower;
                        break;
                    case CurveTypes.OriginalArchCurveUpper:
                        curve.Visible = IsShowingOriginArchCurveUpper;
                        break;
                    case CurveTypes.OriginalArchCurveLower:
                        curve.Visible = IsShowingOriginArchCurveLower;
                        break;
                    case CurveTypes.RealTimeArchCurveUpper:
                        (curve as ArchCurve).Visible = IsShowingRTArchCurveUpper;
                        break;
                    case CurveTypes.RealTimeArchCurveLower:
                        (curve as ArchCurve).Visible = IsShowingRTArchCurveLower;
                        break;
                    default:
                        break;
                }

                // Curves whose DentalType is neither Maxillary nor Mandibulary are never hidden by
                // the mode.
                bool hide = (mode == DentalShowingMode.DentalShowingUpper && curve.DentalType == DentalType.Mandibulary)
                    || (mode == DentalShowingMode.DentalShowingLower && curve.DentalType == DentalType.Maxillary);
                if (!hide)
                {
                    continue;
                }

                if (curve is ArchCurve)
                {
                    (curve as ArchCurve).Visible = false;
                }
                else
                {
                    curve.Visible = false;
                }
            }
        }

        /// <summary>
        /// Teardown: removes every curve and bite plane entity from the viewport, unsubscribes the
        /// shared handler from the current teeth and removes the center line; returns early when no
        /// layout is set.
        /// </summary>
        public void Bury()
        {
            if (ViewportLayout == null)
            {
                return;
            }

            for (int i = 0; i < ViewportLayout.Entities.Count; i++)
            {
                var entity = ViewportLayout.Entities[i];
                if (entity is CurveBase || entity is DentalBitePlane)
                {
                    ViewportLayout.Entities.Remove(entity);
                    // Stepping the index back after a removal keeps the loop from skipping the
                    // entity that shifts into the freed slot.
                    i--;
                }
            }

            foreach (ToothBaseBlockReference t in ToothList)
            {
                t.PositionChanged -= _positionChangedHandler;
            }

            CenterLine.RemoveFromViewportLayout(ViewportLayout);

            ViewportLayout.Invalidate();
        }
        /// <summary>
        /// 是否有上下弓的任一弓曲线
        /// </summary>
        /// <returns></returns>
        private bool IsAnyArchCurveLowerOrUpperShowing()
        {
            // Combines the raw flags of both arches and both variants; the showing mode is not
            // considered, so a curve hidden by mode still counts.
            return IsShowingRTArchCurveUpper || IsShowingOriginArchCurveUpper || IsShowingRTArchCurveLower || IsShowingOriginArchCurveLower;

        }
        /// <summary>
        /// 是否有上下Wilson曲线
        /// </summary>
        /// <returns></returns>
        private bool IsAnyWilsonCurveLowerOrUpperShowing()
        {
            // Raw flags only, as above, so the showing mode does not affect the result.
            return IsShowingWilsonCurveUpper || IsShowingWilsonCurveLower;
        }
        #endregion
    }
}
