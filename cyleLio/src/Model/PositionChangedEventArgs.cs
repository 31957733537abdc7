/*
 * Packs a geometry transformation and a boolean flag into event arguments; both stay settable
 * after construction, so handlers can change them.
 */
using System;
using devDept.Geometry;

namespace cyleLio.Model
{
    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(devDept.Geometry.Transformation relativeTransformation, bool isUpper)
        {
            LastRelativeTransformation = relativeTransformation;
            IsUpper = isUpper;
        }
        /// <summary>
        /// Backs two properties, so assigning either one replaces what the other returns.
        /// </summary>
        Transformation _transform;
        public Transformation LastRelativeTransformation { get => _transform; set => _transform = value; }
        /// <summary>
        /// The same transformation, as the change of the moved object's coordinate system.
        /// </summary>
        public Transformation SCSTrans { get => _transform; set => _transform = value; }
        bool _isUpper;
        public bool IsUpper { get => _isUpper; set => _isUpper = value; }
    }
}
