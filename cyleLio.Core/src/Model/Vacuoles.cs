/*
 * A ToothBase subclass that is never made selectable by either constructor, built empty or as a
 * copy of another ToothBase. The copy constructor assigns scalar settings directly and copies each
 * non-null geometric value (points, vectors, planes, lists, surfaces, vertices and triangles)
 * through Clone calls or copy helpers. Once every field is assigned it calls InitialToothInfo. XML
 * reading, XML writing and Clone only forward to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using devDept.Geometry;
using cymeTo.Core;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// 牙齿牙槽
    /// </summary>
    public class Vacuoles : ToothBase
    {
        #region Method Overried Property

        protected override void ReadProperties(XElement element)
        {
            base.ReadProperties(element);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
        }

        #endregion

        #region Teen Constructor

        /// <summary>
        /// 构造一个形体
        /// </summary>
        public Vacuoles()
        {
            // Both constructors set this before anything else.
            Selectable = false;
        }

        /// <summary>
        /// 从源码进行转换(基础模型，平面图形)
        /// </summary>
        /// <param name="source"></param>
        public Vacuoles(ToothBase source)
        {
            Selectable = false;
            // Plain values such as numbers, flags and Num are taken over as they are; the checked
            // copies below build new objects instead of sharing the source's.
            Num = source.Num;
            IntrusionExtrusion = source.IntrusionExtrusion;
            TranslationBuccalLingual = source.TranslationBuccalLingual;
            TranslationMesialDistal = source.TranslationMesialDistal;
            RotationMesialDistal = source.RotationMesialDistal;
            AngulationMesialDistal = source.AngulationMesialDistal;
            Location = source.Location;
            Side = source.Side;
            ToothIndex = source.ToothIndex;
            IsNewSurface = source.IsNewSurface;
            // Each null check leaves the matching property at its default instead of calling Clone
            // on null, which would throw NullReferenceException.
            if (source.Position != null) this.Position = (Point3D)source.Position.Clone();
            if (source.ExtrusionVector != null) this.ExtrusionVector = (Vector3D)source.ExtrusionVector.Clone();
            if (source.BuccalVector != null) this.BuccalVector = (Vector3D)source.BuccalVector.Clone();
            if (source.DistalVector != null) this.DistalVector = (Vector3D)source.DistalVector.Clone();
            if (source.MesialPoint != null) this.MesialPoint = (Point3D)source.MesialPoint.Clone();
            if (source.DistalPoint != null) this.DistalPoint = (Point3D)source.DistalPoint.Clone();
            if (source.FacialAxisPoint != null) this.FacialAxisPoint = (Point3D)source.FacialAxisPoint.Clone();
            if (source.CutEdgeCenterPoint != null) this.CutEdgeCenterPoint = (Point3D)source.CutEdgeCenterPoint.Clone();
            if (source.GingivaEdgeCenterPoint != null) this.GingivaEdgeCenterPoint = (Point3D)source.GingivaEdgeCenterPoint.Clone();
            if (source.MolarMesialCuspPoint != null) MolarMesialCuspPoint = (Point3D)source.MolarMesialCuspPoint.Clone();
            if (source.MolarDistalCuspPoint != null) MolarDistalCuspPoint = (Point3D)source.MolarDistalCuspPoint.Clone();
            if (source.RootResistanceCenter != null) RootResistanceCenter = (Point3D)source.RootResistanceCenter.Clone();
            if (source.FacialGingivaPoint != null) FacialGingivaPoint = (Point3D)source.FacialGingivaPoint.Clone();
            if (source.FacialOcclusalPoint != null) FacialOcclusalPoint = (Point3D)source.FacialOcclusalPoint.Clone();
            if (source.MpccPlane != null) this.MpccPlane = (Plane)source.MpccPlane.Clone();
            if (source.FacialAxisVector != null) this.FacialAxisVector = (Vector3D)source.FacialAxisVector.Clone();
            if (source.FpccPlane != null) this.FpccPlane = (Plane)source.FpccPlane.Clone();
            if (source.FacialNormalVector != null) this.FacialNormalVector = (Vector3D)source.FacialNormalVector.Clone();
            if (source.IntersectionIndex != null) IntersectionIndex = CopyIntList(source.IntersectionIndex);
            if (source.IntersectionPoints != null) IntersectionPoints = CopyPoint3DList(source.IntersectionPoints);

            if (source.BoundPoints != null) BoundPoints = CopyPoint3DList(source.BoundPoints);
            // GingivaPoints is an array, so each point is cloned with LINQ instead of going
            // through a list helper.
            if (source.GingivaPoints != null) GingivaPoints = source.GingivaPoints.Select(p => (Point3D)p.Clone()).ToArray();

            // ToothSurface.Clone rebuilds its knot and point arrays through text, so the copy
            // shares none of them with the source.
            if (source.ToothSur != null)
                ToothSur = source.ToothSur.Clone() as ToothSurface;

            if (source.ToothSurList != null)
            {
                // A fresh list is filled with a clone of each surface. A null item in the source
                // list would throw at item.Clone.
                ToothSurList = new List<ToothSurface>();
                foreach (ToothSurface item in source.ToothSurList)
                {
                    ToothSurList.Add(item.Clone() as ToothSurface);
                }
            }

            // Vertices and Triangles are arrays; they are turned into lists for the copy helpers
            // and back into arrays afterwards.
            if (source.Vertices != null)
                Vertices = CopyPoint3DList(source.Vertices.ToList()).ToArray();

            if (source.Triangles != null)
                Triangles = CopyIndexTriangleList(source.Triangles.ToList()).ToArray();
            // This runs only after every field above is assigned, so it sees the copied values
            // rather than defaults.
            InitialToothInfo();
        }

        #region Custom CopyList

        /// <summary>
        /// Each triangle is rebuilt from its three vertex indices, so (0,1,2) becomes a new
        /// triangle (0,1,2); only V1, V2 and V3 are passed on.
        /// </summary>
        private List<IndexTriangle> CopyIndexTriangleList(List<IndexTriangle> source)
        {
            var result = new List<IndexTriangle>();
            foreach (var item in source)
            {
                result.Add(new IndexTriangle(item.V1, item.V2, item.V3));
            }
            return result;
        }

        #endregion

        #endregion

        #region Interface Method

        /// <summary>
        /// Block Clone
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The cast requires base.Clone to return a Vacuoles; if it returns any other type,
            // this throws InvalidCastException.
            return (Vacuoles)base.Clone();
        }

        #endregion
    }
}
