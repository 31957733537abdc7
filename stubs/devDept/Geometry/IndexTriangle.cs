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

        /// <summary>A copy of the same kind (every index and colour is a value, so a memberwise copy is whole).</summary>
        public object Clone() => MemberwiseClone();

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
    }

    public class ColorTriangle : IndexTriangle
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    public class RichTriangle : IndexTriangle
    {
        public int T1 { get; set; }
        public int T2 { get; set; }
        public int T3 { get; set; }
    }

    public class ColorSmoothTriangle : SmoothTriangle
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }

    public class RichSmoothTriangle : SmoothTriangle
    {
        public int T1 { get; set; }
        public int T2 { get; set; }
        public int T3 { get; set; }
    }

    public class IndexLine
    {
        public int V1 { get; set; }
        public int V2 { get; set; }

        public IndexLine(int v1, int v2) { V1 = v1; V2 = v2; }

        public override string ToString() => V1 + ", " + V2;
    }
}
