using System;
using System.Windows;

namespace cymeTo.Resources
{
    /// <summary>
    /// Implements attached properties for animation.
    /// </summary>
    public class AnimationManager : DependencyObject
    {
        // If true, this control will animate upon selection, i.e., it has
        // the IsChecked property set to true.
        public static readonly DependencyProperty Is3DControlAnimationProperty = DependencyProperty.RegisterAttached("Is3DControlAnimation",
            typeof(Boolean), typeof(AnimationManager));

        /// <summary>
        /// An unset value reads as false, since default(bool) applies. Only controls that set it
        /// explicitly animate.
        /// </summary>
        public static Boolean GetIs3DControlAnimation(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(AnimationManager.Is3DControlAnimationProperty);
        }

        /// <summary>
        /// The flag is meant to be set on the control whose IsChecked state triggers the animation.
        /// </summary>
        public static void SetIs3DControlAnimation(DependencyObject obj, Boolean value)
        {
            obj.SetValue(AnimationManager.Is3DControlAnimationProperty, value);
        }


        /// <summary>
        /// This is registered under the same name as DependencyPropertySet.TextService but on a
        /// different owner type, so they are distinct properties. A value set through one is not
        /// visible through the other.
        /// </summary>
        public static readonly DependencyProperty TextServiceProperty = DependencyProperty.RegisterAttached("TextService",
            typeof(string), typeof(AnimationManager));

        /// <summary>
        /// Returns the value of the text dependency property.
        /// </summary>
        /// <param name="obj">Get or Set the text.</param>
        /// <returns>the text value</returns>
        public static string GetTextService(DependencyObject obj)
        {
            // This returns null when unset.
            return (string)obj.GetValue(AnimationManager.TextServiceProperty);
        }

        public static void SetTextService(DependencyObject obj, string text)
        {
            obj.SetValue(AnimationManager.TextServiceProperty, text);
        }
    }
}
