/*
 * Declares an attached bool property, Is3DControlAnimation, that any DependencyObject can carry,
 * with the static Get and Set pair WPF expects for attached properties.
 */
using System.Runtime.CompilerServices;
using System.Windows;
namespace cyleLio.View
{
    public class AnimationManager : DependencyObject
    {
        /// <summary>
        /// Registered without PropertyMetadata, so the getter returns false on objects where
        /// nothing was set.
        /// </summary>
        public static readonly DependencyProperty Is3DControlAnimationProperty =
            DependencyProperty.RegisterAttached("Is3DControlAnimation", typeof(bool), typeof(AnimationManager));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetIs3DControlAnimation(DependencyObject obj)
        {
            return (bool)obj.GetValue(Is3DControlAnimationProperty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetIs3DControlAnimation(DependencyObject obj, bool value)
        {
            obj.SetValue(Is3DControlAnimationProperty, value);
        }
    }
}
