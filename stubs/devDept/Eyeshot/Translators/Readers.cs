// Stand-in for Eyeshot (devDept.Eyeshot.Translators), a commercial CAD control that no registry serves.
// STL, OBJ and ASC files are parsed for real; IGES and STEP readers are plain stand-ins that read nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    /// <summary>Reads a file into entities when DoWork runs; Result tells whether it succeeded.</summary>
    public abstract class ReadFileAsynch : WorkUnit
    {
        protected readonly string fileName;
        protected readonly Stream stream;

        protected ReadFileAsynch(string fileName) { this.fileName = fileName; }
        protected ReadFileAsynch(Stream stream) { this.stream = stream; }

        public Entity[] Entities { get; protected set; } = new Entity[0];

        public override void DoWork()
        {
            try
            {
                if (stream != null)
                    Read(stream);
                else
                    using (var s = File.OpenRead(fileName))
                        Read(s);
                Result = true;
            }
            catch (Exception)
            {
                Entities = new Entity[0];
                Result = false;
            }
        }

        protected abstract void Read(Stream s);

        protected static double Num(string s) { return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// STL (binary or ASCII) into one mesh, three vertices per facet as in the file (corners are
    /// not merged).
    /// </summary>
    public class ReadSTL : ReadFileAsynch
    {
        private readonly Mesh.natureType _nature = Mesh.natureType.Plain;

        public ReadSTL(string fileName) : base(fileName) { }
        public ReadSTL(string fileName, Mesh.natureType meshNature) : base(fileName) { _nature = meshNature; }

        protected override void Read(Stream s)
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                data = ms.ToArray();
            }
            var verts = new List<Point3D>();
            bool binary = data.Length >= 84 && 84 + 50L * BitConverter.ToUInt32(data, 80) == data.Length;
            if (binary)
            {
                uint count = BitConverter.ToUInt32(data, 80);
                for (int i = 0; i < count; i++)
                {
                    int o = 84 + 50 * i + 12;
                    for (int k = 0; k < 3; k++, o += 12)
                        verts.Add(new Point3D(BitConverter.ToSingle(data, o), BitConverter.ToSingle(data, o + 4), BitConverter.ToSingle(data, o + 8)));
                }
            }
            else
            {
                var text = Encoding.ASCII.GetString(data);
                if (!text.TrimStart().StartsWith("solid", StringComparison.OrdinalIgnoreCase)) throw new InvalidDataException("Not an STL file.");
                foreach (var raw in text.Split('\n'))
                {
                    var parts = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 4 && parts[0] == "vertex")
                        verts.Add(new Point3D(Num(parts[1]), Num(parts[2]), Num(parts[3])));
                }
            }
            var tris = new List<IndexTriangle>();
            for (int i = 0; i + 2 < verts.Count; i += 3) tris.Add(new IndexTriangle(i, i + 1, i + 2));
            Entities = new Entity[] { new Mesh(verts, tris, _nature) };
        }
    }

    /// <summary>OBJ vertices and faces (polygons fanned into triangles) into one mesh.</summary>
    public class ReadOBJ : ReadFileAsynch
    {
        private readonly Mesh.edgeStyleType _edgeStyle = Mesh.edgeStyleType.Sharp;

        public ReadOBJ(string fileName) : base(fileName) { }
        public ReadOBJ(Stream stream, Mesh.edgeStyleType edgeStyle) : base(stream) { _edgeStyle = edgeStyle; }

        protected override void Read(Stream s)
        {
            var verts = new List<Point3D>();
            var tris = new List<IndexTriangle>();
            bool hasNormals = false;
            using (var reader = new StreamReader(s))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0) continue;
                    if (parts[0] == "v" && parts.Length >= 4)
                        verts.Add(new Point3D(Num(parts[1]), Num(parts[2]), Num(parts[3])));
                    else if (parts[0] == "vn")
                        hasNormals = true;
                    else if (parts[0] == "f" && parts.Length >= 4)
                    {
                        // Only the vertex index before the first slash is kept, so the mesh gets
                        // no texture coordinates or per-vertex normals from the file, unlike
                        // Eyeshot's OBJ reader, which keeps them.
                        var idx = parts.Skip(1).Select(p =>
                        {
                            int i = int.Parse(p.Split('/')[0], CultureInfo.InvariantCulture);
                            return i < 0 ? verts.Count + i : i - 1;
                        }).ToArray();
                        for (int k = 1; k + 1 < idx.Length; k++) tris.Add(new IndexTriangle(idx[0], idx[k], idx[k + 1]));
                    }
                }
            }
            var nature = hasNormals ? Mesh.natureType.Smooth : Mesh.natureType.Plain;
            Entities = new Entity[] { new Mesh(verts, tris, nature, _edgeStyle) };
        }
    }

    /// <summary>ASCII point list (x y z per line, optional extra columns) into a point cloud.</summary>
    public class ReadASC : ReadFileAsynch
    {
        public ReadASC(string fileName) : base(fileName) { }

        protected override void Read(Stream s)
        {
            var pts = new List<Point3D>();
            using (var reader = new StreamReader(s))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var parts = line.Trim().Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    double x, y, z;
                    if (parts.Length >= 3
                        && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                        && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                        && double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
                        pts.Add(new Point3D(x, y, z));
                }
            }
            Entities = new Entity[] { new PointCloud(pts) };
        }
    }

    /// <summary>Plain stand-in: IGES is not parsed, so DoWork yields no entities and Result stays false.</summary>
    public class ReadIGES : ReadFileAsynch
    {
        public ReadIGES(string fileName, bool stitch) : base(fileName) { }
        public override void DoWork() { }
        protected override void Read(Stream s) { }
    }

    /// <summary>Plain stand-in: STEP is not parsed, so DoWork yields no entities and Result stays false.</summary>
    public class ReadSTEP : ReadFileAsynch
    {
        public ReadSTEP(string fileName, bool stitch) : base(fileName) { }
        public override void DoWork() { }
        protected override void Read(Stream s) { }
    }
}
