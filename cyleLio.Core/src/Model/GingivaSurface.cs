/*
 * Wraps Eyeshot NURBS surfaces as gingiva entities for one dental arch, each with an Id created on
 * first read and a dental type fixed at construction. A GingivaSurface holds a companion
 * GingivaCover and passes viewport add and remove, visibility, transformation, recompilation and
 * material changes on to it, so the pair stays together on screen. Adding to a viewport
 * regenerates both surfaces and creates the named layer when it is missing. Deep clones rebuild
 * the geometry from copied knot-vector and control-point arrays. PositionChangedEventArgs carries
 * a relative transformation and an upper/lower flag for position-change listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
    public abstract class GingivaBase : Surface, IIdObject, IDentalType, IEntityCompileAsync
    {
        /// <summary>
        /// Stays empty until Id is first read; the getter then stores a new GUID string once and
        /// returns that same value on every later read.
        /// </summary>
        private string id = string.Empty;

        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString();
                }
                return id;
            }
        }

        private DentalType dentalType;

        public DentalType DentalType
        {
            get { return dentalType; }
        }

        /// <summary>
        /// Takes the geometry of another through the Surface copy constructor and sets coloring to
        /// per-entity, so this entity's own color and material are used rather than its layer's.
        /// </summary>
        public GingivaBase(Surface another, DentalType dentalType)
            : base(another)
        {
            this.dentalType = dentalType;
            ColorMethod = colorMethodType.byEntity;
        }

        /// <summary>
        /// Compiles on a thread-pool thread with the viewport's compile parameters, then
        /// invalidates the viewport so the next paint uses the new render data; the task completes
        /// after both steps.
        /// </summary>
        public virtual Task ReCompileAsync(ViewportLayout viewportLayout)
        {
            return Task.Run(() =>
            {
                Compile(new CompileParams(viewportLayout));
                viewportLayout.Invalidate();
            });
        }
    }

    public class GingivaSurface : GingivaBase
    {
        public List<Point3D> IntersectionPoints { get; set; } = new List<Point3D>(); //交线点集
        public int StepIndex { get; set; } //序号
        /// <summary>
        /// Optional companion surface; RemoveFromViewport, AddIntoViewport and SetVisible skip it
        /// when null, while the material setters, TransformBy, ReCompileAsync and DeepClone expect
        /// it to be set.
        /// </summary>
        public GingivaCover Cover { get; set; }

        /// <summary>
        /// "Max" for the maxillary surface, "Mand" for the mandibulary one.
        /// </summary>
        public string flag { get; set; }

        public GingivaSurface(Surface another, DentalType dentalType) : base(another, dentalType)
        {
            // Any dental type other than Maxillary gives "Mand".
            flag = dentalType == DentalType.Maxillary ? "Max" : "Mand";

        }

        /// <summary>
        /// 从视图中移除牙龈
        /// </summary>
        /// <param name="viewportLayout"></param>
        /// <param name="layerName"></param>
        public void RemoveFromViewport(ViewportLayout viewportLayout, string layerName = null)
        {
            // Removes this surface and its cover; the layer itself is deleted only when a name is
            // given, and Recompile calls this without one so the layer is kept for re-adding.
            viewportLayout.Entities.Remove(this);
            if (Cover != null)
            {
                viewportLayout.Entities.Remove(Cover);
            }
            if (string.IsNullOrEmpty(layerName))
                return;

            viewportLayout.Layers.Remove(layerName);
        }

        /// <summary>
        /// 将牙龈添加到绘制视图中
        /// </summary>
        /// <param name="viewportLayout"></param>
        /// <param name="layerName"></param>
        public void AddIntoViewport(ViewportLayout viewportLayout, string layerName)
        {
            // Regenerates both surfaces with a tolerance of 0.2 before adding them, so the
            // viewport gets current tessellation.
            this.Regen(0.2);
            Cover?.Regen(0.2);

            // SingleOrDefault throws if two layers share this name; when none has it, the layer is
            // created so Entities.Add can refer to it by name.
            Layer layer = viewportLayout.Layers.SingleOrDefault(lyr => lyr.Name == layerName);
            if (layer == null)
            {
                layer = new Layer(layerName);
                viewportLayout.Layers.Add(layer);
            }

            viewportLayout.Entities.Add(this, layerName);

            if (Cover != null)
            {
                viewportLayout.Entities.Add(Cover, layerName);
            }
        }

        /// <summary>
        /// 将牙龈添加到视图中并设置其材质
        /// </summary>
        /// <param name="viewportLayout"></param>
        /// <param name="layerName"></param>
        /// <param name="materialName"></param>
        public void AddIntoViewport(ViewportLayout viewportLayout, string layerName, string materialName)
        {
            // Material is set before adding, so the first regeneration and render already use it.
            MaterialName = materialName;
            AddIntoViewport(viewportLayout, layerName);
        }

        /// <summary>
        /// 为牙龈及牙龈盖设置分开的材质
        /// </summary>
        /// <param name="gingivaMaterialName"></param>
        /// <param name="gingivaCoverMaterialName"></param>
        public void SetGingivaMaterialWithSurface(string gingivaMaterialName, string gingivaCoverMaterialName)
        {
            // The first name goes to the gingiva and the second to the cover.
            Cover.MaterialName = gingivaCoverMaterialName;
            this.MaterialName = gingivaMaterialName;
        }

        /// <summary>
        /// 为牙龈及牙龈盖设置分开的材质，并设置材质中的材质偏移及比例
        /// </summary>
        /// <param name="gingivaMaterialName"></param>
        /// <param name="gingivaCoverMaterialName"></param>
        /// <param name="textureScaleU"></param>
        /// <param name="textureScaleV"></param>
        /// <param name="textureOffsetU"></param>
        /// <param name="textureOffsetV"></param>
        public void SetGingivaMaterialWithSurface(string gingivaMaterialName, string gingivaCoverMaterialName, float textureScaleU, float textureScaleV, float textureOffsetU, float textureOffsetV)
        {
            // Texture scale and offset are set only on this surface; the cover keeps its own
            // texture settings.
            SetGingivaMaterialWithSurface(gingivaMaterialName, gingivaCoverMaterialName);
            TextureScaleU = textureScaleU;
            TextureScaleV = textureScaleV;
            TextureOffsetU = textureOffsetU;
            TextureOffsetV = textureOffsetV;
        }


        /// <summary>
        /// 为牙龈及牙龈盖设置分开的材质，并设置材质中的材质偏移及比例换逗号分割为比例U,比例V,偏移U,偏移V
        /// </summary>
        /// <param name="gingivaMaterialName"></param>
        /// <param name="gingivaCoverMaterialName"></param>
        /// <param name="textureStr"></param>
        public void SetGingivaMaterialWithSurface(string gingivaMaterialName, string gingivaCoverMaterialName, string textureStr)
        {
            // Needs at least four comma-separated values in the order scale U, scale V, offset U,
            // offset V; for example "1,1,0,0.5" gives scales 1 and 1 and offsets 0 and 0.5. Values
            // after the fourth are ignored, and fewer than four throw IndexOutOfRangeException.
            string[] strs = textureStr.Split(',');
            float u = strs[0].ToFloat();
            float v = strs[1].ToFloat();
            float u1 = strs[2].ToFloat();
            float v1 = strs[3].ToFloat();
            SetGingivaMaterialWithSurface(gingivaMaterialName, gingivaCoverMaterialName, u, v, u1, v1);
        }

        /// <summary>
        /// 转变视图绘制
        /// </summary>
        /// <param name="xForm"></param>
        public override void TransformBy(Transformation xForm)
        {
            // The same transformation is applied to the cover so both surfaces stay aligned.
            base.TransformBy(xForm);
            Cover.TransformBy(xForm);
        }
        /// <summary>
        /// 将牙龈的材质各方面属性复制成与另一个牙龈一样
        /// </summary>
        /// <param name="gingivaSurface"></param>
        public void CopyMaterialInfoWithAnother(GingivaSurface gingivaSurface)
        {
            // Texture offsets and scales of the other gingiva are copied only to this surface, not
            // to its cover.
            SetGingivaMaterialWithSurface(gingivaSurface.MaterialName, gingivaSurface.Cover.MaterialName);
            this.TextureOffsetU = gingivaSurface.TextureOffsetU;
            this.TextureOffsetV = gingivaSurface.TextureOffsetV;

            this.TextureScaleU = gingivaSurface.TextureScaleU;
            this.TextureScaleV = gingivaSurface.TextureScaleV;
        }

        /// <summary>
        /// Also compiles the cover before the single invalidate, so both surfaces show their new
        /// state in one redraw.
        /// </summary>
        public override Task ReCompileAsync(ViewportLayout viewportLayout)
        {
            return Task.Run(() =>
            {
                Compile(new CompileParams(viewportLayout));
                Cover.Compile(new CompileParams(viewportLayout));
                viewportLayout.Invalidate();
            });
        }

        public void Recompile(ViewportLayout viewportLayout)
        {
            // The layer name is read before removal and reused for re-adding; when LayerIndex is
            // -1 no layer is looked up and the empty name is passed on as it stands.
            string layerName = string.Empty;
            if (LayerIndex != -1)
            {
                layerName = viewportLayout.Layers[LayerIndex].Name;
            }
            this.RemoveFromViewport(viewportLayout);
            AddIntoViewport(viewportLayout, layerName);
        }

        public void SetVisible(bool visible)
        {
            // The cover follows the gingiva's visibility whenever one is attached.
            Visible = visible;
            if (Cover != null)
                Cover.Visible = visible;
        }
        /// <summary>
        /// 深拷贝
        /// </summary>
        /// <returns></returns>
        public GingivaSurface DeepClone()
        {
            // The knot vectors and the control-point array are cloned rather than shared with this
            // instance.
            Surface another = new Surface(DegreeU, KnotVectorU.Clone() as Double[], DegreeV, KnotVectorV.Clone() as Double[], ControlPoints.Clone() as Point4D[,]);
            another.ColorMethod = ColorMethod;
            another.MaterialName = MaterialName;
            // The constructor recomputes flag from the dental type, IntersectionPoints starts as a
            // new empty list, and the cover is copied through its own DeepClone.
            return new GingivaSurface(another, this.DentalType)
            {
                Visible = this.Visible,
                Cover = this.Cover.DeepClone(),
                StepIndex = StepIndex,
                TextureOffsetU = TextureOffsetU,
                TextureOffsetV = TextureOffsetV,
                TextureScaleU = TextureScaleU,
                TextureScaleV = TextureScaleV,
            };
        }
    }

    public class GingivaCover : GingivaBase
    {
        public GingivaCover(Surface another, DentalType dentalType) : base(another, dentalType)
        {

        }

        public GingivaCover DeepClone()
        {
            // Builds the copy the same way as GingivaSurface.DeepClone, passing color method,
            // material and visibility through the source surface handed to the constructor.
            Surface another = new Surface(DegreeU, KnotVectorU.Clone() as Double[], DegreeV, KnotVectorV.Clone() as Double[], ControlPoints.Clone() as Point4D[,]);
            another.ColorMethod = ColorMethod;
            another.MaterialName = MaterialName;
            another.Visible = Visible;
            return new GingivaCover(another, this.DentalType);
        }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public Transformation LastRelativeTransformation { get; set; }

        public bool IsUpper { get; set; }

        public PositionChangedEventArgs(Transformation relativeTransformation, bool isUpper)
        {
            LastRelativeTransformation = relativeTransformation;
            IsUpper = isUpper;
        }
    }
}
