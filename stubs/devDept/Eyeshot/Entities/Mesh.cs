// Stand-in for Eyeshot (devDept.Eyeshot.Entities), a commercial CAD control that no registry serves.
// A triangle mesh with its real data (vertices, triangles, normals) and the operations callers use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public enum normalAveragingType { Averaged }
    public enum selectionType { Entity }

    public class Mesh : Entity
    {
        public enum natureType
        {
            Plain = 0, Plastic = 1, TrianglesColorMap = 2, TrianglesRichMap = 3, RichPlain = 4,
            Smooth = 5, SmoothColorMap = 6, SmoothRichMap = 7, RichSmooth = 8, TransparentSmooth = 9
        }

        public enum edgeStyleType { None = 0, Free = 1, Sharp = 2 }

        protected internal natureType nature = natureType.Plain;

        public IndexTriangle[] Triangles { get; set; } = new IndexTriangle[0];
        public Vector3D[] Normals { get; set; } = new Vector3D[0];
        public PointF[] TextureCoords { get; set; }
        public IndexLine[] Edges { get; set; }
        public int[][] Faces { get; set; }
        public edgeStyleType EdgeStyle { get; set; } = edgeStyleType.Sharp;
        public double SmoothingAngle { get; set; } = Math.PI / 6;
        public normalAveragingType NormalAveragingMode { get; set; }
        public bool LightWeight { get; set; }
        public selectionType SelectionMode { get; set; }
        public bool Compiling { get; set; }

        public natureType MeshNature
        {
            get { return nature; }
            set { nature = value; }
        }

        public Mesh() { Vertices = new Point3D[0]; }

        public Mesh(natureType meshNature) : this() { nature = meshNature; }

        public Mesh(natureType meshNature, edgeStyleType edgeStyle) : this() { nature = meshNature; EdgeStyle = edgeStyle; }

        public Mesh(IList<Point3D> vertices, IList<IndexTriangle> triangles)
            : this(vertices, triangles, NatureOf(triangles), edgeStyleType.Sharp) { }

        public Mesh(IList<Point3D> vertices, IList<IndexTriangle> triangles, natureType meshNature)
            : this(vertices, triangles, meshNature, edgeStyleType.Sharp) { }

        public Mesh(IList<Point3D> vertices, IList<IndexTriangle> triangles, natureType meshNature, edgeStyleType edgeStyle)
        {
            nature = meshNature;
            EdgeStyle = edgeStyle;
            Vertices = vertices == null ? new Point3D[0] : vertices.ToArray();
            Triangles = triangles == null ? new IndexTriangle[0] : triangles.ToArray();
            UpdateNormals();
        }

        /// <summary>Deep copy of another mesh's data and common properties.</summary>
        public Mesh(Mesh another) : base(another)
        {
            Vertices = new Point3D[0];
            if (another == null) return;
            nature = another.nature;
            EdgeStyle = another.EdgeStyle;
            SmoothingAngle = another.SmoothingAngle;
            NormalAveragingMode = another.NormalAveragingMode;
            LightWeight = another.LightWeight;
            SelectionMode = another.SelectionMode;
            CopyGeometryFrom(another);
        }

        private void CopyGeometryFrom(Mesh another)
        {
            Vertices = another.Vertices?.Select(p => p == null ? null : (Point3D)p.Clone()).ToArray();
            Triangles = another.Triangles?.Select(t => t == null ? null : (IndexTriangle)t.Clone()).ToArray();
            Normals = another.Normals?.Select(n => n == null ? null : (Vector3D)n.Clone()).ToArray();
            TextureCoords = another.TextureCoords == null ? null : (PointF[])another.TextureCoords.Clone();
            Edges = another.Edges == null ? null : (IndexLine[])another.Edges.Clone();
            Faces = another.Faces == null ? null : another.Faces.Select(f => f == null ? null : (int[])f.Clone()).ToArray();
        }

        private static natureType NatureOf(IList<IndexTriangle> triangles)
        {
            return triangles != null && triangles.Count > 0 && triangles.All(t => t is SmoothTriangle) ? natureType.Smooth : natureType.Plain;
        }

        internal static bool IsSmoothNature(natureType n)
        {
            return n == natureType.Smooth || n == natureType.SmoothColorMap || n == natureType.SmoothRichMap
                || n == natureType.RichSmooth || n == natureType.TransparentSmooth;
        }

        /// <summary>Copy of the same runtime type; vertices, triangles and normals are copied, other fields are shared.</summary>
        public override object Clone()
        {
            var m = (Mesh)MemberwiseClone();
            m.drawData = new devDept.Graphics.EntityGraphicsData();
            m.LineTypePattern = LineTypePattern == null ? null : (float[])LineTypePattern.Clone();
            m.XData = XData == null ? null : new List<KeyValuePair<short, object>>(XData);
            m.CopyGeometryFrom(this);
            return m;
        }

        internal override IEnumerable<Point3D> GetBoxPoints() { return Vertices ?? Enumerable.Empty<Point3D>(); }

        public override void TransformBy(Transformation transform)
        {
            if (transform == null) return;
            if (Vertices != null)
                foreach (var p in Vertices)
                    p?.TransformBy(transform);
            if (Normals != null)
                for (int i = 0; i < Normals.Length; i++)
                    if (Normals[i] != null)
                        Normals[i] = MeshMath.Unit(transform * Normals[i]);
        }

        /// <summary>
        /// Plain meshes get one normal per triangle; smooth ones one area-weighted normal per vertex
        /// (triangles become SmoothTriangles whose normal indices are their vertex indices).
        /// </summary>
        public virtual void UpdateNormals()
        {
            var verts = Vertices ?? new Point3D[0];
            var tris = Triangles ?? new IndexTriangle[0];
            if (IsSmoothNature(nature))
            {
                var acc = new double[verts.Length * 3];
                foreach (var t in tris)
                {
                    if (t == null) continue;
                    var a = verts[t.V1]; var b = verts[t.V2]; var c = verts[t.V3];
                    var n = Vector3D.Cross(Vector3D.Subtract(b, a), Vector3D.Subtract(c, a));
                    foreach (var v in new[] { t.V1, t.V2, t.V3 })
                    {
                        acc[3 * v] += n.X; acc[3 * v + 1] += n.Y; acc[3 * v + 2] += n.Z;
                    }
                }
                var normals = new Vector3D[verts.Length];
                for (int i = 0; i < verts.Length; i++)
                    normals[i] = MeshMath.Unit(new Vector3D(acc[3 * i], acc[3 * i + 1], acc[3 * i + 2]));
                Normals = normals;
                for (int i = 0; i < tris.Length; i++)
                {
                    var t = tris[i];
                    if (t == null) continue;
                    var st = t as SmoothTriangle;
                    if (st == null)
                    {
                        st = new SmoothTriangle { V1 = t.V1, V2 = t.V2, V3 = t.V3 };
                        tris[i] = st;
                    }
                    st.N1 = st.V1; st.N2 = st.V2; st.N3 = st.V3;
                }
            }
            else
            {
                var normals = new Vector3D[tris.Length];
                for (int i = 0; i < tris.Length; i++)
                {
                    var t = tris[i];
                    normals[i] = t == null ? new Vector3D(0, 0, 0) : new Vector3D(verts[t.V1], verts[t.V2], verts[t.V3]);
                }
                Normals = normals;
            }
        }

        /// <summary>Reverses every triangle's winding and every normal.</summary>
        public virtual void FlipNormal()
        {
            if (Triangles != null)
                foreach (var t in Triangles)
                {
                    if (t == null) continue;
                    int v = t.V2; t.V2 = t.V3; t.V3 = v;
                    var st = t as SmoothTriangle;
                    if (st != null) { int n = st.N2; st.N2 = st.N3; st.N3 = n; }
                }
            if (Normals != null)
                for (int i = 0; i < Normals.Length; i++)
                    if (Normals[i] != null) Normals[i] = new Vector3D(-Normals[i].X, -Normals[i].Y, -Normals[i].Z);
        }

        /// <summary>
        /// Makes neighbouring triangles wind the same way (walking shared edges), then turns each
        /// connected piece so that its signed volume is positive, i.e. normals point outward.
        /// </summary>
        public virtual void FlipOutward()
        {
            var tris = Triangles;
            if (tris == null || tris.Length == 0) return;
            var edgeMap = new Dictionary<long, List<int>>();
            long Key(int a, int b) { return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a; }
            for (int i = 0; i < tris.Length; i++)
            {
                var t = tris[i];
                foreach (var e in new[] { Key(t.V1, t.V2), Key(t.V2, t.V3), Key(t.V3, t.V1) })
                {
                    List<int> l;
                    if (!edgeMap.TryGetValue(e, out l)) edgeMap[e] = l = new List<int>();
                    l.Add(i);
                }
            }
            bool HasDirected(IndexTriangle t, int a, int b) { return (t.V1 == a && t.V2 == b) || (t.V2 == a && t.V3 == b) || (t.V3 == a && t.V1 == b); }
            void Flip(IndexTriangle t)
            {
                int v = t.V2; t.V2 = t.V3; t.V3 = v;
                var st = t as SmoothTriangle;
                if (st != null) { int n = st.N2; st.N2 = st.N3; st.N3 = n; }
            }
            var seen = new bool[tris.Length];
            for (int start = 0; start < tris.Length; start++)
            {
                if (seen[start]) continue;
                var component = new List<int>();
                var queue = new Queue<int>();
                queue.Enqueue(start); seen[start] = true;
                while (queue.Count > 0)
                {
                    int i = queue.Dequeue();
                    component.Add(i);
                    var t = tris[i];
                    foreach (var pair in new[] { new[] { t.V1, t.V2 }, new[] { t.V2, t.V3 }, new[] { t.V3, t.V1 } })
                    {
                        foreach (int j in edgeMap[Key(pair[0], pair[1])])
                        {
                            if (seen[j]) continue;
                            seen[j] = true;
                            // A consistently wound neighbour runs the shared edge the other way.
                            if (HasDirected(tris[j], pair[0], pair[1])) Flip(tris[j]);
                            queue.Enqueue(j);
                        }
                    }
                }
                double volume = 0;
                foreach (int i in component)
                {
                    var t = tris[i];
                    volume += Vector3D.Dot(Vertices[t.V1], Vector3D.Cross(Vertices[t.V2], Vertices[t.V3]));
                }
                if (volume < 0)
                    foreach (int i in component) Flip(tris[i]);
            }
            UpdateNormals();
        }

        /// <summary>Appends another mesh's vertices and triangles; weld joins coincident vertices.</summary>
        public void MergeWith(Mesh other, bool weldVertices = false, bool updateNormals = true)
        {
            if (other == null) return;
            int offset = Vertices?.Length ?? 0;
            var verts = new List<Point3D>(Vertices ?? new Point3D[0]);
            verts.AddRange(other.Vertices.Select(p => (Point3D)p.Clone()));
            var tris = new List<IndexTriangle>(Triangles ?? new IndexTriangle[0]);
            foreach (var t in other.Triangles)
            {
                var c = (IndexTriangle)t.Clone();
                c.V1 += offset; c.V2 += offset; c.V3 += offset;
                var st = c as SmoothTriangle;
                if (st != null) { st.N1 += offset; st.N2 += offset; st.N3 += offset; }
                tris.Add(c);
            }
            Vertices = verts.ToArray();
            Triangles = tris.ToArray();
            if (weldVertices) Weld();
            if (updateNormals) UpdateNormals();
        }

        /// <summary>Joins vertices at the same position and drops triangles that collapse.</summary>
        public void Weld()
        {
            var map = new Dictionary<Point3D, int>();
            var newVerts = new List<Point3D>();
            var remap = new int[Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
            {
                int idx;
                if (!map.TryGetValue(Vertices[i], out idx))
                {
                    idx = newVerts.Count;
                    map[Vertices[i]] = idx;
                    newVerts.Add(Vertices[i]);
                }
                remap[i] = idx;
            }
            var tris = new List<IndexTriangle>();
            foreach (var t in Triangles)
            {
                t.V1 = remap[t.V1]; t.V2 = remap[t.V2]; t.V3 = remap[t.V3];
                var st = t as SmoothTriangle;
                if (st != null) { st.N1 = st.V1; st.N2 = st.V2; st.N3 = st.V3; }
                if (t.V1 != t.V2 && t.V2 != t.V3 && t.V3 != t.V1) tris.Add(t);
            }
            Vertices = newVerts.ToArray();
            Triangles = tris.ToArray();
        }

        /// <summary>
        /// Sets the material and computes texture coordinates: planar mapping projects on XY;
        /// cubic mapping projects each vertex on the box face its normal points at most.
        /// </summary>
        public void ApplyMaterial(string materialName, textureMappingType mappingType, double scaleU, double scaleV)
        {
            MaterialName = materialName;
            var verts = Vertices ?? new Point3D[0];
            bool perVertex = Normals != null && Normals.Length == verts.Length && IsSmoothNature(nature);
            var coords = new PointF[verts.Length];
            for (int i = 0; i < verts.Length; i++)
            {
                var p = verts[i];
                int axis = 2;
                if (mappingType != textureMappingType.Plane && perVertex && Normals[i] != null)
                {
                    var n = Normals[i];
                    double ax = Math.Abs(n.X), ay = Math.Abs(n.Y), az = Math.Abs(n.Z);
                    axis = ax >= ay && ax >= az ? 0 : (ay >= az ? 1 : 2);
                }
                double u = axis == 0 ? p.Y : p.X, v = axis == 2 ? p.Y : p.Z;
                coords[i] = new PointF((float)(u * scaleU), (float)(v * scaleV));
            }
            TextureCoords = coords;
        }

        #region Primitives

        internal static T Build<T>(List<Point3D> verts, List<IndexTriangle> tris, natureType nature) where T : Mesh, new()
        {
            var m = new T();
            m.nature = nature;
            m.Vertices = verts.ToArray();
            m.Triangles = tris.ToArray();
            m.UpdateNormals();
            return m;
        }

        private static void AddTri(List<IndexTriangle> tris, int a, int b, int c)
        {
            tris.Add(new IndexTriangle(a, b, c));
        }

        public static Mesh CreateSphere(double radius, int slices, int stacks) { return CreateSphere<Mesh>(radius, slices, stacks, natureType.Smooth); }
        public static T CreateSphere<T>(double radius, int slices, int stacks) where T : Mesh, new() { return CreateSphere<T>(radius, slices, stacks, natureType.Smooth); }

        /// <summary>Sphere about the origin: slices around Z, stacks from pole to pole.</summary>
        public static T CreateSphere<T>(double radius, int slices, int stacks, natureType meshNature) where T : Mesh, new()
        {
            slices = Math.Max(3, slices); stacks = Math.Max(2, stacks);
            var verts = new List<Point3D> { new Point3D(0, 0, -radius) };
            for (int i = 1; i < stacks; i++)
            {
                double phi = -Math.PI / 2 + Math.PI * i / stacks;
                for (int j = 0; j < slices; j++)
                {
                    double th = 2 * Math.PI * j / slices;
                    verts.Add(new Point3D(radius * Math.Cos(phi) * Math.Cos(th), radius * Math.Cos(phi) * Math.Sin(th), radius * Math.Sin(phi)));
                }
            }
            verts.Add(new Point3D(0, 0, radius));
            int top = verts.Count - 1;
            var tris = new List<IndexTriangle>();
            for (int j = 0; j < slices; j++)
                AddTri(tris, 0, 1 + (j + 1) % slices, 1 + j);
            for (int i = 0; i < stacks - 2; i++)
                for (int j = 0; j < slices; j++)
                {
                    int a = 1 + i * slices + j, b = 1 + i * slices + (j + 1) % slices;
                    int c = a + slices, d = b + slices;
                    AddTri(tris, a, b, d);
                    AddTri(tris, a, d, c);
                }
            int last = 1 + (stacks - 2) * slices;
            for (int j = 0; j < slices; j++)
                AddTri(tris, last + j, last + (j + 1) % slices, top);
            return Build<T>(verts, tris, meshNature);
        }

        public static Mesh CreateBox(double width, double depth, double height) { return CreateBox<Mesh>(width, depth, height, natureType.Plain); }

        /// <summary>Box from the origin to (width, depth, height); each face has its own four vertices.</summary>
        public static T CreateBox<T>(double width, double depth, double height, natureType meshNature) where T : Mesh, new()
        {
            var c = new[]
            {
                new Point3D(0, 0, 0), new Point3D(width, 0, 0), new Point3D(width, depth, 0), new Point3D(0, depth, 0),
                new Point3D(0, 0, height), new Point3D(width, 0, height), new Point3D(width, depth, height), new Point3D(0, depth, height)
            };
            int[][] faces =
            {
                new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 },
                new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 }
            };
            var verts = new List<Point3D>();
            var tris = new List<IndexTriangle>();
            foreach (var f in faces)
            {
                int b = verts.Count;
                foreach (int k in f) verts.Add((Point3D)c[k].Clone());
                AddTri(tris, b, b + 1, b + 2);
                AddTri(tris, b, b + 2, b + 3);
            }
            return Build<T>(verts, tris, meshNature);
        }

        public static Mesh CreateCylinder(double radius, double height, int slices) { return CreateCone<Mesh>(radius, radius, height, slices, natureType.Smooth); }
        public static T CreateCylinder<T>(double radius, double height, int slices) where T : Mesh, new() { return CreateCone<T>(radius, radius, height, slices, natureType.Smooth); }

        public static T CreateCone<T>(double baseRadius, double topRadius, double height) where T : Mesh, new() { return CreateCone<T>(baseRadius, topRadius, height, 10, natureType.Smooth); }
        public static T CreateCone<T>(double baseRadius, double topRadius, double height, int slices) where T : Mesh, new() { return CreateCone<T>(baseRadius, topRadius, height, slices, natureType.Smooth); }

        /// <summary>Closed cone (or cylinder) along +Z from z = 0 (baseRadius) to z = height (topRadius).</summary>
        public static T CreateCone<T>(double baseRadius, double topRadius, double height, int slices, natureType meshNature) where T : Mesh, new()
        {
            var verts = new List<Point3D>();
            var tris = new List<IndexTriangle>();
            AddConeSection(verts, tris, new Point3D(0, 0, 0), new Vector3D(0, 0, 1), baseRadius, topRadius, height, slices, true, true);
            return Build<T>(verts, tris, meshNature);
        }

        /// <summary>Adds a capped cone frustum with its axis along dir from base.</summary>
        private static void AddConeSection(List<Point3D> verts, List<IndexTriangle> tris, Point3D basePt, Vector3D dir, double r0, double r1, double h, int slices, bool capBase, bool capTop)
        {
            slices = Math.Max(3, slices);
            var z = MeshMath.Unit(dir);
            var x = z.FindAnyPerpendicular();
            var y = Vector3D.Cross(z, x);
            int b0 = verts.Count;
            for (int ring = 0; ring < 2; ring++)
            {
                double r = ring == 0 ? r0 : r1, zz = ring == 0 ? 0 : h;
                for (int j = 0; j < slices; j++)
                {
                    double th = 2 * Math.PI * j / slices;
                    double cx = r * Math.Cos(th), cy = r * Math.Sin(th);
                    verts.Add(new Point3D(basePt.X + x.X * cx + y.X * cy + z.X * zz, basePt.Y + x.Y * cx + y.Y * cy + z.Y * zz, basePt.Z + x.Z * cx + y.Z * cy + z.Z * zz));
                }
            }
            for (int j = 0; j < slices; j++)
            {
                int a = b0 + j, b = b0 + (j + 1) % slices, c = a + slices, d = b + slices;
                if (r0 > 0) AddTri(tris, a, b, d);
                if (r1 > 0) AddTri(tris, a, d, c);
            }
            if (capBase && r0 > 0)
            {
                int ci = verts.Count;
                verts.Add(new Point3D(basePt.X, basePt.Y, basePt.Z));
                for (int j = 0; j < slices; j++) AddTri(tris, ci, b0 + (j + 1) % slices, b0 + j);
            }
            if (capTop && r1 > 0)
            {
                int ci = verts.Count;
                verts.Add(new Point3D(basePt.X + z.X * h, basePt.Y + z.Y * h, basePt.Z + z.Z * h));
                for (int j = 0; j < slices; j++) AddTri(tris, ci, b0 + slices + j, b0 + slices + (j + 1) % slices);
            }
        }

        public static Mesh CreateArrow(double radius, double length, double headRadius, double headLength, int slices, natureType meshNature)
        {
            return CreateArrow<Mesh>(new Point3D(0, 0, 0), new Vector3D(0, 0, 1), radius, length, headRadius, headLength, slices, meshNature, edgeStyleType.Sharp);
        }

        public static Mesh CreateArrow(Point3D origin, Vector3D direction, double radius, double length, double headRadius, double headLength, int slices, natureType meshNature = natureType.Smooth, edgeStyleType edgeStyle = edgeStyleType.Sharp)
        {
            return CreateArrow<Mesh>(origin, direction, radius, length, headRadius, headLength, slices, meshNature, edgeStyle);
        }

        /// <summary>
        /// Arrow from origin along direction, total length `length`: a shaft of radius `radius`
        /// and a cone head of radius headRadius and length headLength.
        /// </summary>
        public static T CreateArrow<T>(Point3D origin, Vector3D direction, double radius, double length, double headRadius, double headLength, int slices, natureType meshNature = natureType.Smooth, edgeStyleType edgeStyle = edgeStyleType.Sharp) where T : Mesh, new()
        {
            var dir = MeshMath.Unit(direction);
            double shaft = Math.Max(0, length - headLength);
            var verts = new List<Point3D>();
            var tris = new List<IndexTriangle>();
            if (shaft > 0) AddConeSection(verts, tris, origin, dir, radius, radius, shaft, slices, true, true);
            var headBase = new Point3D(origin.X + dir.X * shaft, origin.Y + dir.Y * shaft, origin.Z + dir.Z * shaft);
            AddConeSection(verts, tris, headBase, dir, headRadius, 0, Math.Min(length, headLength), slices, true, false);
            var m = Build<T>(verts, tris, meshNature);
            m.EdgeStyle = edgeStyle;
            return m;
        }

        #endregion
    }
}
