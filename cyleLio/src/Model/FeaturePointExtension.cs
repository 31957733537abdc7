/*
 * Defines a sphere-shaped mesh entity that marks a point on a tooth, plus string-to-number helpers
 * that throw on bad input. Every CreateFeaturePoint overload funnels into the six-argument
 * version, which builds a sphere at the origin, copies its geometry and translates it to the
 * requested location. The stored ViewportLayout is then used by Show, Remove and Update to add the
 * point to that viewport's entity list or take it out, so it must be set before any of them is
 * called.
 */
namespace cyleLio.Model
{
    using cyleLio.Core;
    using devDept.Eyeshot;
    using devDept.Geometry;
    using devDept.Eyeshot.Entities;
    using devDept.Graphics;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using System.Drawing;

    [Serializable]
    public class FeaturePoint : Mesh
    {

        #region property

        public int TargetToothNum { get; set; } = default(int);

        /// <summary>
        /// Kept in the base entity's EntityData slot; the getter yields null when that slot holds
        /// something other than a string, and the setter writes only when the value differs.
        /// </summary>
        public string Name
        {
            get
            {
                return base.EntityData as string;
            }
            set
            {
                if (base.EntityData as string != value)
                {
                    base.EntityData = value;
                }
            }
        }

        /// <summary>
        /// devDept.Eyeshot.Entity.EntityData
        /// </summary>
        public object EntityData
        {
            // Read through a FeaturePoint reference, this hides the base property and returns
            // Name; code holding the object as an Entity reads the base property instead.
            get
            {
                return this.Name;
            }
        }

        public FeaturePointType PointType { get; set; }

        public double Radius { get; set; } = default(double);

        public Point3D Location { get; set; }

        public bool IsShowingOnTop { get; } = default(bool);

        /// <summary>
        /// The midpoint of the bounding box corners, e.g. BoxMin (0,0,0) and BoxMax (2,4,6) give
        /// (1,2,3).
        /// </summary>
        public Point3D BoxCenterPoint
        {
            get
            {
                return (this.BoxMax + this.BoxMin) / 2.0;
            }
        }

        /// <summary>
        /// Tooth numbers 16 and above count as Lower, and anything below, including zero and
        /// negatives, as Upper; e.g. 15 gives Upper and 16 gives Lower.
        /// </summary>
        public cyleLio.Core.DentalUpperLowerKind DentalType
        {
            get
            {
                return (TargetToothNum >= 16) ? Core.DentalUpperLowerKind.Lower : Core.DentalUpperLowerKind.Upper;
            }
        }

        public ViewportLayout ViewportLayout { get; set; } = default(ViewportLayout);

        #endregion



        public FeaturePoint()
        {
        }

        #region create

        /// <summary>
        /// CreateFeaturePoint
        /// </summary>
        public static FeaturePoint CreateFeaturePoint(int targetToothNum, FeaturePointType pointType, double radius, Point3D location, ViewportLayout viewportLayout, Color renderColor)
        {
            // The sphere is built centered at the origin, and only its vertex and triangle arrays
            // are handed to the new point.
            Mesh sphere = Mesh.CreateSphere(radius, 80, 8);

            FeaturePoint result = new FeaturePoint
            {
                Vertices = sphere.Vertices,
                Triangles = sphere.Triangles,
                ColorMethod = colorMethodType.byEntity,
                Color = renderColor,
                TargetToothNum = targetToothNum,
                PointType = pointType,
                Radius = radius,
                Location = location,
                ViewportLayout = viewportLayout,
            };

            // Moving by the vector from the origin to location centers the sphere on location;
            // without it every point would sit at the origin. Location and Radius are recorded
            // values, and later transforms do not change them.
            Vector3D translationVector = new Vector3D(Point3D.Origin, location);
            result.Translate(translationVector);

            return result;
        }

        /// <summary>
        /// CreateFeaturePoint
        /// </summary>
        public static FeaturePoint CreateFeaturePoint(int targetToothNum, FeaturePointType pointType, double radius, Point3D location, ViewportLayout viewportLayout)
        {
            // Overloads without a color render the point black.
            return CreateFeaturePoint(targetToothNum, pointType, radius, location, viewportLayout, Color.Black);
        }


        /// <summary>
        /// CreateFeaturePoint
        /// </summary>
        public static FeaturePoint CreateFeaturePoint(int targetToothNum, FeaturePointType pointType, Point3D location, ViewportLayout viewportLayout, Color renderColor)
        {
            // Overloads without a radius use 0.1.
            return CreateFeaturePoint(targetToothNum, pointType, 0.1, location, viewportLayout, renderColor);
        }


        /// <summary>
        /// CreateFeaturePoint
        /// </summary>
        public static FeaturePoint CreateFeaturePoint(int targetToothNum, FeaturePointType pointType, Point3D location, ViewportLayout viewportLayout)
        {
            return CreateFeaturePoint(targetToothNum, pointType, 0.1, location, viewportLayout, Color.Black);
        }


        /// <summary>
        /// CreateFeaturePoint
        /// </summary>
        public static FeaturePoint CreateFeaturePoint(int targetToothNum, Point3D location, ViewportLayout viewportLayout)
        {
            // Uses the Defualt type, radius 0.1 and black.
            return CreateFeaturePoint(targetToothNum, FeaturePointType.Defualt, 0.1, location, viewportLayout, Color.Black);
        }

        #endregion




        #region method

        public void Show()
        {
            // Adds the point only when it is not already present; SingleOrDefault throws if it
            // appears more than once.
            if (this.ViewportLayout.Entities.SingleOrDefault(a => a.Equals(this)) == null)
            {
                this.ViewportLayout.Entities.Add(this);
            }
        }

        public void Remove()
        {
            // There is nothing to do when the point is not in the viewport.
            if (this.ViewportLayout.Entities.SingleOrDefault(a => a.Equals(this)) == null)
            {
                return;
            }

            this.ViewportLayout.Entities.Remove(this);
        }


        public void Update()
        {
            // Removing first keeps the point from being added twice. The add happens even if the
            // point was never shown, and Invalidate makes the viewport redraw.
            this.Remove();
            this.ViewportLayout.Entities.Add(this);
            this.ViewportLayout.Invalidate();
        }

        public void TransformAndUpdate(Transformation trans)
        {
            // The transformation is applied to the mesh geometry before the viewport refresh.
            this.TransformBy(trans);
            this.Update();
        }


        #endregion
    }


    public static class StringExtension
    {
        /// <summary>
        /// Throws ArgumentException instead of returning a sentinel; "42" gives 42, while "abc", an
        /// empty string or null throw. TryParse always overwrites the -1 start value.
        /// </summary>
        public static int ToInt32_(this string str)
        {
            int res = -1;
            if (int.TryParse(str, out res) == false)
            {
                throw new ArgumentException();
            }
            return res;
        }

        /// <summary>
        /// Follows the same rule for double; parsing uses the current culture's number format, so
        /// "1.5" can fail where the decimal separator is a comma.
        /// </summary>
        public static double ToDouble_(this string str)
        {
            double res = 0;
            if (double.TryParse(str, out res) == false)
            {
                throw new ArgumentException();
            }
            return res;
        }
    }
}
