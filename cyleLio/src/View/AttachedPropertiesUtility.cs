/*
 * Declares two WPF attached properties, CornerRadius and RadiusCornerDirection, that any
 * DependencyObject can carry, plus Get/Set pairs that XAML calls by naming convention to read and
 * write them per element. A separate static CornerDirection property holds one value for the whole
 * process.
 */
namespace cyleLio.View
{
    using System.Windows;

    public class AttachedPropertiesUtility : DependencyObject
    {
        #region 附加属性

        /// <summary>
        /// Registered without metadata, so an element that never sets it reports the type's
        /// default, a CornerRadius of 0 on every corner.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(AttachedPropertiesUtility));
        
        /// <summary>
        /// Shared by all callers and not stored on any element; it is independent of the
        /// per-element RadiusCornerDirection attached property.
        /// </summary>
        private static RadiusCornerDirection cornerDirection;
        public static RadiusCornerDirection CornerDirection
        {
            get
            {
                return cornerDirection;
            }

            set
            {
                cornerDirection = value;
            }
        }

        public static readonly DependencyProperty RadiusCornerDirectionProperty =
           DependencyProperty.RegisterAttached("RadiusCornerDirection", typeof(RadiusCornerDirection), typeof(AttachedPropertiesUtility));

        /// <summary>
        /// The cast unboxes whatever the element holds, or the registered default when it was never
        /// set.
        /// </summary>
        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)(obj.GetValue(CornerRadiusProperty));
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }

        public static RadiusCornerDirection GetRadiusCornerDirection(DependencyObject obj)
        {
            return (RadiusCornerDirection)(obj.GetValue(RadiusCornerDirectionProperty));
        }

        public static void SetRadiusCornerDirection(DependencyObject obj, RadiusCornerDirection value)
        {
            obj.SetValue(RadiusCornerDirectionProperty, value);
        }

        #endregion
    }
}
