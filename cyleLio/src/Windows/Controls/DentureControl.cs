/*
 * Hosts an Eyeshot grid viewport layout that exposes a denture, a view mode and two collections of
 * overlay drawables as bindable dependency properties. The constructor marks certain Ctrl key
 * presses as handled before they reach the viewport. When the scene draws its overlay, DrawOverlay
 * runs the base pass first. It then loads the camera matrices and the first viewport's frame into
 * one DrawParams. That DrawParams goes to each manipulator and then to each indicator.
 */
using System.Collections.Generic;
using System.Windows;
using cyleLio.Core.Model;
using cyleLio.ViewModel;
using cyleLio.Common;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using Color = System.Drawing.Color;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using devDept.Eyeshot;
using cyleLio.Core;
using System.Windows.Input;
using Point3D = devDept.Geometry.Point3D;
namespace cyleLio.Windows.Controls
{
	public class DentureControl : GridViewportLayout
    {
        #region DP
        /// <summary>
        /// Defaults to ToothViewMode.Both when nothing is bound or set.
        /// </summary>
        public static DependencyProperty ViewModeProperty = DependencyProperty.Register("ViewMode", typeof(ToothViewMode), typeof(DentureControl),
                                        new PropertyMetadata(ToothViewMode.Both));

        public ToothViewMode ViewMode
		{
			get => (ToothViewMode)GetValue(ViewModeProperty);
			set => SetValue(ViewModeProperty, value);
		}

        public static DependencyProperty DentureProperty =
            DependencyProperty.Register("Denture", typeof(Dent), typeof(DentureControl), new PropertyMetadata((a, b) =>
            {
                var g = (DentureControl)a;
			}));

        public Dent Denture
        {
            get => (Dent)GetValue(DentureProperty);
            set => SetValue(DentureProperty, value);
        }


		public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(object), typeof(DentureControl));
		public object Context
        {
            get => GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        /// <summary>
        /// Registered without metadata, so it starts as false.
        /// </summary>
        public static DependencyProperty DentureChangedTriggerProperty = DependencyProperty.Register("DentureChangedTrigger", typeof(bool), typeof(DentureControl));

        public bool DentureChangedTrigger
        {
            get => (bool)GetValue(DentureChangedTriggerProperty);
            set => SetValue(DentureChangedTriggerProperty, value);
        }

        /// <summary>
        /// Drawn first in DrawOverlay; a null value skips the loop rather than failing.
        /// </summary>
        public static DependencyProperty ManipulatorsProperty = DependencyProperty.Register("Manipulators", typeof(IEnumerable<IDrawableInOverlay>), typeof(DentureControl));
        /// <summary>
        /// 使用者可以继承 IDrawableInOverlay 类型绘制任何本地的3D 图形。
        /// </summary>
        public IEnumerable<IDrawableInOverlay> Manipulators
        {
            get => (IEnumerable<IDrawableInOverlay>)GetValue(ManipulatorsProperty);
            set => SetValue(ManipulatorsProperty, value);
        }

        /// <summary>
        /// Drawn after all manipulators, using the same DrawParams.
        /// </summary>
        public static DependencyProperty IndicatorsProperty = DependencyProperty.Register("Indicators", typeof(IEnumerable<IDrawableInOverlay>), typeof(DentureControl));
        /// <summary>
        /// 使用者可以继承 IDrawableInOverlay 类型绘制任何本地的3D 图形。
        /// </summary>
        public IEnumerable<IDrawableInOverlay> Indicators
        {
            get => (IEnumerable<IDrawableInOverlay>)GetValue(IndicatorsProperty);
            set => SetValue(IndicatorsProperty, value);
        }
        #endregion

        #region EVENT
        public event ToothUpperOrLowerViewModeChangedEventHandler ToothUpperOrLowerViewModeChanged;
		/// <summary>
		/// Raises the event with this control as the sender; with no subscribers, the
		/// null-conditional call does nothing.
		/// </summary>
		public void OnToothUpperOrLowerViewModeChanged(DentalUpperLowerKind dentalShowingMode)
		{
			ToothUpperOrLowerViewModeChanged?.Invoke(this, dentalShowingMode);
		}
		#endregion

		public DentureControl()
        {
            // Setting Handled on a preview event keeps the matching key event from reaching
            // ordinary handlers further along the route, including the viewport's own.
            PreviewKeyDown += (s, e) =>
            {
                //1)复制、粘贴
                if (e.KeyStates == Keyboard.GetKeyStates(Key.C)
                    && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    e.Handled = true;
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.V)
                    && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    e.Handled = true;
                }
                //2)ctrl+选择
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.A)
                    || e.KeyStates == Keyboard.GetKeyStates(Key.X))
                {
                    // Unlike the C and V branches, the modifier test sits inside this branch. So A
                    // or X without Ctrl still ends the else-if chain, but the key is left
                    // unhandled.
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        e.Handled = true;
                    }
                }
            };
        }
        /// <summary>
        /// 重写的绘制方法,将DrawInOverlay执行绘制
        /// 此方法会被自动调用
        /// </summary>
        /// <param name="myParams"></param>
        protected override void DrawOverlay(DrawSceneParams myParams)
        {
            //首先调用，各元素默认的DrawInOverlay方法
            base.DrawOverlay(myParams);

            // One DrawParams instance, built from this layout and the scene's viewport and render
            // context, is shared by every overlay item.
            DrawParams drawParams = new DrawParams(this, myParams.Viewport)
            {
                RenderContext = myParams.RenderContext
            };

            // Loading the camera's projection and model-view matrices lets overlay items draw with
            // coordinates that line up with the rendered scene.
            drawParams.RenderContext.SetMatrices(Camera.ProjectionMatrix, Camera.ModelViewMatrix);
            // Only the first viewport's frame is used, so in a layout with several viewports the
            // overlay targets Viewports[0].
            drawParams.RenderContext.SetViewport(Viewports[0].GetViewFrame(), 0.001f, 1f);

            //执行此处操作的前提条件是，元素所在得ViewportLayout 与控件是同一个
            if (Manipulators != null)
            {
                foreach (var item in Manipulators)
                {
                    item.DrawInOverlay(drawParams);
                }
            }

            if (Indicators!= null)
            {
                foreach (var item in Indicators)
                {
                    item.DrawInOverlay(drawParams);
                }
            }
        }
    }
}
