// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: mesh triangles as indices into the vertex (and normal/texture) arrays,
// and IndexLine, an edge between two vertex indices.
using System;

namespace devDept.Geometry
{
    public class IndexTriangle : ICloneable, IEquatable<IndexTriangle>
    {
        public int V1 { get; set; }
        public int V2 { get; set; }
        public int V3 { get; set; }

        public IndexTriangle() { }

        public IndexTriangle(int v1, int v2, int v3) { V1 = v1; V2 = v2; V3 = v3; }

        public virtual object Clone() => new IndexTriangle(V1, V2, V3);

        public bool Equals(IndexTriangle other) =>
            !(other is null) && other.GetType() == GetType() && V1 == other.V1 && V2 == other.V2 && V3 == other.V3;

        public override bool Equals(object obj) => Equals(obj as IndexTriangle);

        public override int GetHashCode()
        {
            unchecked { return (V1 * 397 ^ V2) * 397 ^ V3; }
        }

        public override string ToString() => V1 + ", " + V2 + ", " + V3;
    }

    public class SmoothTriangle : IndexTriangle
    {
        public int N1 { get; set; }
        public int N2 { get; set; }
        public int N3 { get; set; }

        public SmoothTriangle() { }

        /// <summary>Normal indices equal to the vertex indices.</summary>
        public SmoothTriangle(int v1, int v2, int v3) : base(v1, v2, v3) { N1 = v1; N2 = v2; N3 = v3; }

        public override object Clone() => new SmoothTriangle { V1 = V1, V2 = V2, V3 = V3, N1 = N1, N2 = N2, N3 = N3 };
    }

    public class ColorTriangle : IndexTriangle
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public ColorTriangle() { }

        public override object Clone() => new ColorTriangle { V1 = V1, V2 = V2, V3 = V3, R = R, G = G, B = B };
    }

    public class RichTriangle : IndexTriangle
    {
        public int T1 { get; set; }
        public int T2 { get; set; }
        public int T3 { get; set; }

        public RichTriangle() { }

        public override object Clone() => new RichTriangle { V1 = V1, V2 = V2, V3 = V3, T1 = T1, T2 = T2, T3 = T3 };
    }

    public class ColorSmoothTriangle : SmoothTriangle
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public ColorSmoothTriangle() { }

        public override object Clone() =>
            new ColorSmoothTriangle { V1 = V1, V2 = V2, V3 = V3, N1 = N1, N2 = N2, N3 = N3, R = R, G = G, B = B };
    }

    public class RichSmoothTriangle : SmoothTriangle
    {
        public int T1 { get; set; }
        public int T2 { get; set; }
        public int T3 { get; set; }

        public RichSmoothTriangle() { }

        public override object Clone() =>
            new RichSmoothTriangle { V1 = V1, V2 = V2, V3 = V3, N1 = N1, N2 = N2, N3 = N3, T1 = T1, T2 = T2, T3 = T3 };
    }

    public class IndexLine
    {
        public int V1 { get; set; }
        public int V2 { get; set; }

        public IndexLine() { }

        public IndexLine(int v1, int v2) { V1 = v1; V2 = v2; }

        public override string ToString() => V1 + ", " + V2;
    }
}
