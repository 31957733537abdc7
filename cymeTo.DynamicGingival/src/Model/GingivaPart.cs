using System.Collections.Generic;
using System.Linq;
using cyleLio.Core;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cymeTo.DynamicGingival.Model
{
    /// <summary>
    /// One mesh piece of the dynamic gum: GingivaWorkerGingivaParts numbers the pieces by the gap
    /// between neighbouring teeth (Num) and marks the arch (IsUpper); the viewer keys it by step
    /// (StepIndex) and jaw (DentalType).
    /// </summary>
    public class GingivaPart : Mesh
    {
        public int Num { get; set; }
        public bool? IsUpper { get; set; }
        public DentalType DentalType { get; set; }
        public int StepIndex { get; set; }
        /// <summary>
        /// "Max" for a maxillary piece, "Mand" for a mandibulary one, as GingivaSurface's flag.
        /// </summary>
        public string flag { get { return IsUpper == null ? null : IsUpper.Value ? "Max" : "Mand"; } }

        public GingivaPart(IList<Point3D> vertices, IList<IndexTriangle> triangles)
            : base(vertices, triangles)
        {
        }

        /// <summary>
        /// 将牙龈添加到绘制视图中
        /// </summary>
        public void AddIntoViewport(ViewportLayout viewportLayout, string layerName)
        {
            Layer layer = viewportLayout.Layers.SingleOrDefault(lyr => lyr.Name == layerName);
            if (layer == null)
            {
                layer = new Layer(layerName);
                viewportLayout.Layers.Add(layer);
            }
            viewportLayout.Entities.Add(this, layerName);
        }

        public void SetVisible(bool visible)
        {
            Visible = visible;
        }
    }
}
