/*
 * Draws, over the 3D viewport, a dot at each tooth's mesial and distal points and a line joining
 * them, for the teeth chosen by the current dental showing mode. Each render rebuilds
 * ToothInfoList from the viewport's ToothBaseBlockReference entities, projects the points with
 * WorldToScreen and converts them into this control's coordinates. Redraws come from the
 * viewport's DrawTriggerChanged event and the view model's DentalShowingModeChanged event, both
 * hooked on Loaded, so VM must be set before the control loads.
 */
using cyleLio.Core.Model;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Resources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using cyleLio.Core;
using System.Resources;
using Point = System.Windows.Point;

namespace cymeTo.ClinicalDiagnosis
{
	/// <summary>
	/// BoltonIndexLinesView.xaml 的交互逻辑
	/// </summary>
	public partial class BoltonIndexLinesView : UserControl
	{
		#region 变量
		private bool isNeedRefresh = false;
		/// <summary>
		/// 牙齿信息
		/// </summary>
		public class ToothInfo
		{
			public int Number { set; get; }
			public Point3D MesialPoint { set; get; }
			public Point3D DistalPoint { set; get; }
			public double Distance { set; get; }
		}

		#endregion

		#region 依赖属性
		public ClinicalDiagnosisViewModel VM
		{
			get { return (ClinicalDiagnosisViewModel)GetValue(VMProperty); }
			set { SetValue(VMProperty, value); }
		}

		public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM",
			typeof(ClinicalDiagnosisViewModel), typeof(BoltonIndexLinesView),
			new PropertyMetadata(new PropertyChangedCallback(OnVMChanged)));

		private static void OnVMChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			BoltonIndexLinesView linesUV = obj as BoltonIndexLinesView;
			ClinicalDiagnosisViewModel vm = args.NewValue as ClinicalDiagnosisViewModel;
		}

		#endregion

		#region 构造函数
		public BoltonIndexLinesView()
		{
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(BoltonIndexLinesView_Loaded);
		}

		#endregion

		#region 牙齿显示模式触发事件
		public event RoutedEventHandler DentalShowingModeChanged
		{
			add { AddHandler(DentalShowingModeChangedEvent, value); }
			remove { RemoveHandler(DentalShowingModeChangedEvent, value); }
		}
		public static readonly RoutedEvent DentalShowingModeChangedEvent =
			EventManager.RegisterRoutedEvent("DentalShowingModeChanged",
			RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BoltonIndexLinesView));

		private void OnDentalShowingChanged()
		{
			RoutedEventArgs args = new RoutedEventArgs();
			args.RoutedEvent = BoltonIndexLinesView.DentalShowingModeChangedEvent;
			RaiseEvent(args);
		}
		#endregion

		/// <summary>
		/// VM.ViewportLayout must be a DrawTriggerViewportLayout here, or the cast yields null and
		/// the subscription throws; each draw trigger of the 3D view then invalidates this overlay
		/// so the lines follow the current projection.
		/// </summary>
		private void BoltonIndexLinesView_Loaded(object sender, RoutedEventArgs e)
		{
			(VM.ViewportLayout as DrawTriggerViewportLayout).DrawTriggerChanged +=
				(object s, EventArgs args) =>
				{
					RefreshView();
				};

			VM.DentalShowingModeChanged += VM_DentalShowingModeChanged;
		}

		/// <summary>
		/// 牙齿显示模式改变，刷新界面
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void VM_DentalShowingModeChanged(object sender,
		ClinicalDiagnosisViewModel.DentalShowingModeChangedEventArgs args)
		{
			RefreshView();
		}

		public bool IsNeedRefresh
		{
			get { return isNeedRefresh; }
			set
			{
				if (isNeedRefresh != value)
				{
					isNeedRefresh = value;
				}
			}
		}

		public List<ToothInfo> ToothInfoList { set; get; }

		/// <summary>
		/// 强制刷新界面
		/// </summary>
		public void RefreshView()
		{
			// InvalidateVisual only schedules a new OnRender pass, which is where the tooth list
			// is rebuilt and drawn.
			this.InvalidateVisual();
		}

		/// <summary>
		/// 渲染
		/// </summary>
		/// <param name="drawingContext"></param>
		protected override void OnRender(DrawingContext drawingContext)
		{
			// Clearing and refilling on each render lets teeth hidden by a mode change drop out;
			// if no tooth was ever found the list stays null and the loop below runs over an empty
			// list.
			if (ToothInfoList != null)
			{
				ToothInfoList.Clear();
			}

			GetToothInfosWithDentalShowingMode(VM.DentalShowingMode);

			Brush distalBrush = Brushes.SkyBlue;
			Brush mesialBrush = Brushes.LightSeaGreen;

			Pen distalPen = new Pen(distalBrush, 1);
			Pen mesialPen = new Pen(mesialBrush, 1);

			Pen linePen = new Pen(Brushes.MediumOrchid, 2);

			foreach (ToothInfo item in ToothInfoList ?? new List<ToothInfo>())
			{
				// The conversion flips Y against this control's height, as the code treats the
				// projected Y as counted from the bottom.
				var distalPointInView = ConvertPoint3DToPoint(VM.ViewportLayout.WorldToScreen(item.DistalPoint), VM.ViewportLayout.ActualHeight);
				var mesialPointInView = ConvertPoint3DToPoint(VM.ViewportLayout.WorldToScreen(item.MesialPoint), VM.ViewportLayout.ActualHeight);

				//绘制近远中点
				drawingContext.DrawEllipse(distalBrush, distalPen, distalPointInView, 2, 2);
				drawingContext.DrawEllipse(mesialBrush, mesialPen, mesialPointInView, 2, 2);

				//画线
				drawingContext.DrawLine(linePen, mesialPointInView, distalPointInView);
			}

			base.OnRender(drawingContext);
		}

		/// <summary>
		/// 将屏幕坐标点转换为界面坐标点
		/// </summary>
		/// <param name="point3d"></param>
		/// <returns></returns>
		private Point ConvertPoint3DToPoint(Point3D point3d, double actualHeight)
		{
			// Example: with CurrentSystemDPI 1.25 and ActualHeight 400, a projected point (250,
			// 100) becomes X = 250 / 1.25 = 200 and Y = (400 * 1.25 - 100) / 1.25 = 320; the
			// height used is this control's own ActualHeight.
			double pointX = point3d.X / SystemSetting.CurrentSystemDPI;
			double pointY = (this.ActualHeight * SystemSetting.CurrentSystemDPI - point3d.Y) / SystemSetting.CurrentSystemDPI;
			return new Point(pointX, pointY);
		}

		/// <summary>
		/// 根据牙齿显示模式获取牙齿信息
		/// </summary>
		/// <param name="dentalShowingMode"></param>
		private void GetToothInfosWithDentalShowingMode(DentalShowingMode dentalShowingMode)
		{
			#region 列出需要的牙齿
			List<ToothBaseBlockReference> ToothList = new List<ToothBaseBlockReference>();
			for (int i = 0; i < VM.ViewportLayout.Entities.Count; i++)
			{
				Entity item = VM.ViewportLayout.Entities[i];
				if (item is ToothBaseBlockReference)
				{
					ToothBaseBlockReference p = item as ToothBaseBlockReference;
					// Numbers above 16 count as lower and 16 or below as upper, so Num 21 is kept
					// only for Lower or Both and Num 5 only for Upper or Both; any other mode adds
					// no teeth.
					switch (dentalShowingMode)
					{
						case DentalShowingMode.DentalShowingUpper:
							if (Convert.ToInt32(p.Num) > 16)
							{
								continue;
							}
							else
							{
								ToothList.Add(p);
								continue;
							}
						case DentalShowingMode.DentalShowingLower:
							if (Convert.ToInt32(p.Num) > 16)
							{
								ToothList.Add(p);
								continue;
							}
							else
							{
								continue;
							}
						case DentalShowingMode.DentalShowingBoth:
							ToothList.Add(p);
							break;
						default:
							break;
					}
				}
			}
			#endregion

			#region 遍历牙齿
			// Each selected tooth becomes one ToothInfo in the order the entities appear in the
			// viewport, and the list is created on the first tooth.
			ToothList.ForEach((ToothBaseBlockReference item) =>
			 {
				 int number = Convert.ToInt32(item.Num);
				 Point3D mesialPoint = item.MesialPoint;
				 Point3D distalPoint = item.DistalPoint;
				 double distance = item.ToothWidth;
				 if (ToothInfoList == null)
				 {
					 ToothInfoList = new List<ToothInfo>();
				 }
				 ToothInfoList.Add(new ToothInfo()
				 {
					 Number = number,
					 MesialPoint = mesialPoint,
					 DistalPoint = distalPoint,
					 Distance = distance
				 });
			 });
			#endregion
		}
	}
}
