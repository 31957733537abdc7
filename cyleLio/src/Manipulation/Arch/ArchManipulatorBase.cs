/*
 * Declares the state that arch manipulators share: identity and name, the tooth and handle block
 * references, location, drag delta, relative and absolute transformations, before and after
 * colors, the viewport and a selected handle. In this class only the constructor assigns anything,
 * giving each instance a fresh identifier and starting with IsDragOver true.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Core.Model;
using cyleLio.Model;
using System;
using Point = System.Windows.Point;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation.Arch
{
    public class ArchManipulatorBase
    {
        private string id;
        private string _name;
        private ToothBlockReference _toothBlockReference;
        private ManipulatorBlockReference _manipulatorObject;
        private Point3D _location;
        private double _delta;
        public bool IsDragOver;
        public bool IsModify;
        private Transformation _relativeTransform ;
        private Transformation _absoluteTransform ;
        private Color _colorBefore;
        private Color _colorAfter;
        private ViewportLayout _viewportLayout;
        private ManipulatorBlockReference _selectedObject;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArchManipulatorBase()
        {
            // Each instance gets a new GUID string, so identifiers differ between instances.
            id = Guid.NewGuid().ToString();
            IsDragOver = true;
        }
    }
}
