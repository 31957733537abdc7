// Stand-in for Eyeshot (devDept.Eyeshot.Translators), a commercial CAD control that no registry serves.
// Writes the visible meshes of a viewport (through block references) to an STL file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public class WriteSTL : WorkUnit
    {
        private readonly ViewportLayout _viewportLayout;
        private readonly string _fileName;
        private readonly bool _ascii;

        /// <summary>ascii picks the text format; the other flag (selected-only in the original) is kept and ignored.</summary>
        public WriteSTL(ViewportLayout viewportLayout, string fileName, bool ascii, bool selectedOnly)
        {
            _viewportLayout = viewportLayout;
            _fileName = fileName;
            _ascii = ascii;
        }

        public override void DoWork()
        {
            var tris = _viewportLayout.VisibleTriangles().ToList();
            if (_ascii)
            {
                var sb = new StringBuilder("solid model\n");
                foreach (var t in tris)
                {
                    var n = new Vector3D(t[0], t[1], t[2]);
                    sb.AppendFormat(CultureInfo.InvariantCulture, "facet normal {0} {1} {2}\n outer loop\n", n.X, n.Y, n.Z);
                    foreach (var p in t)
                        sb.AppendFormat(CultureInfo.InvariantCulture, "  vertex {0} {1} {2}\n", p.X, p.Y, p.Z);
                    sb.Append(" endloop\nendfacet\n");
                }
                sb.Append("endsolid model\n");
                File.WriteAllText(_fileName, sb.ToString());
            }
            else
            {
                using (var w = new BinaryWriter(File.Create(_fileName)))
                {
                    w.Write(new byte[80]);
                    w.Write((uint)tris.Count);
                    foreach (var t in tris)
                    {
                        var n = new Vector3D(t[0], t[1], t[2]);
                        w.Write((float)n.X); w.Write((float)n.Y); w.Write((float)n.Z);
                        foreach (var p in t) { w.Write((float)p.X); w.Write((float)p.Y); w.Write((float)p.Z); }
                        w.Write((ushort)0);
                    }
                }
            }
            Result = true;
        }
    }
}
