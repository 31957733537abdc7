/*
 * Loads gingiva data for treatment steps from local files in two forms. The first is NURBS
 * surfaces parsed from text entries in a zip archive, keyed by the folder that holds each pair of
 * entries. The second is triangle meshes read from STL file pairs in a folder, keyed by each
 * step's NumStr. Both readers add a step only when both its upper and lower items exist, and each
 * builds its dictionary in one pass. ReadSurface parses a fixed line layout through Numbers, and
 * ReadPart keeps the first mesh that the STL reader produces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using cyleLio.Core;
using cyleLio.Core.Model;
using cymeTo.DynamicGingival;
using cymeTo.DynamicGingival.Model;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 牙龈的本地文件读取。
    /// 牙龈曲面：一个 zip，每步两项 "步骤号/upper.srf" 与 "步骤号/lower.srf"（NURBS 曲面的文本）；
    /// 分段牙龈：一个目录，每步两份 STL "步骤号_upper.stl" 与 "步骤号_lower.stl"。
    /// </summary>
    public class GingivaTransporter : IGingivaReader
    {
        /// <summary>
        /// The class holds no changing fields, so this one shared instance can serve every caller.
        /// </summary>
        public static readonly GingivaTransporter Instance = new GingivaTransporter();

        private const string UpperEntry = "upper.srf";
        private const string LowerEntry = "lower.srf";

        /// <summary>
        /// 读牙龈曲面：步骤号 → (上颌, 下颌)
        /// </summary>
        public Dictionary<string, Tuple<Entity, Entity>> GingivaReaderFromLocalFile(string fileName)
        {
            var result = new Dictionary<string, Tuple<Entity, Entity>>();
            using (ZipArchive zip = ZipFile.OpenRead(fileName))
            {
                // Each entry's folder part becomes a candidate step key. Separators are switched
                // to the platform's before GetDirectoryName, entries at the archive root give an
                // empty folder and are dropped, and Distinct keeps one key per folder even though
                // it holds two entries. For example, "3/upper.srf" gives the key "3".
                foreach (var key in zip.Entries.Select(e => Path.GetDirectoryName(e.FullName.Replace('/', Path.DirectorySeparatorChar))).Where(k => !string.IsNullOrEmpty(k)).Distinct())
                {
                    // The lookup joins with '/', the separator used in zip entry names.
                    var upper = zip.GetEntry(key + "/" + UpperEntry);
                    var lower = zip.GetEntry(key + "/" + LowerEntry);
                    // A folder missing either jaw's file is skipped rather than failing the whole
                    // read.
                    if (upper == null || lower == null)
                        continue;
                    // Add would throw on a repeated key, but Distinct above already makes the keys
                    // unique.
                    result.Add(key, Tuple.Create<Entity, Entity>(
                        new GingivaSurface(ReadSurface(upper), DentalType.Maxillary),
                        new GingivaSurface(ReadSurface(lower), DentalType.Mandibulary)));
                }
            }
            return result;
        }

        /// <summary>
        /// 读分段牙龈：步骤号 → [上颌, 下颌]；缺文件的步骤略过
        /// </summary>
        public Dictionary<string, List<GingivaPart>> GingivaPartReaderFromLocalFile(string folder, List<StepBase> steps)
        {
            var result = new Dictionary<string, List<GingivaPart>>();
            foreach (var step in steps)
            {
                string upper = Path.Combine(folder, step.NumStr + "_upper.stl");
                string lower = Path.Combine(folder, step.NumStr + "_lower.stl");
                // A step is skipped when its file pair is incomplete, or when an earlier step with
                // the same NumStr was already added. In that case the first step wins and Add
                // never throws.
                if (!File.Exists(upper) || !File.Exists(lower) || result.ContainsKey(step.NumStr))
                    continue;
                // List order is fixed: index 0 is the upper jaw and index 1 is the lower jaw.
                result.Add(step.NumStr, new List<GingivaPart> { ReadPart(upper, true), ReadPart(lower, false) });
            }
            return result;
        }

        private static GingivaPart ReadPart(string fileName, bool isUpper)
        {
            var reader = new ReadSTL(fileName);
            // The reader is unlocked before DoWork reads the file.
            reader.Unlock(cyleLio.Common.Helper.Licensed);
            reader.DoWork();
            // First throws if the file yields no Mesh, and any further meshes are ignored.
            var mesh = reader.Entities.OfType<Mesh>().First();
            return new GingivaPart(mesh.Vertices, mesh.Triangles)
            {
                IsUpper = isUpper,
                DentalType = isUpper ? DentalType.Maxillary : DentalType.Mandibulary,
            };
        }

        private static Surface ReadSurface(ZipArchiveEntry entry)
        {
            // The expected layout is: one line with the u and v degrees, one line of u knots, one
            // line of v knots, one line with the control point counts in u and v, then one line of
            // four numbers per control point, with u as the outer loop. For example, counts "4 5"
            // means 20 point lines follow.
            using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
            {
                // Degrees and counts are parsed as doubles and truncated to int.
                int[] degrees = Numbers(reader.ReadLine()).Select(d => (int)d).ToArray();
                double[] knotsU = Numbers(reader.ReadLine());
                double[] knotsV = Numbers(reader.ReadLine());
                int[] counts = Numbers(reader.ReadLine()).Select(d => (int)d).ToArray();
                var points = new Point4D[counts[0], counts[1]];
                for (int i = 0; i < counts[0]; i++)
                {
                    for (int j = 0; j < counts[1]; j++)
                    {
                        double[] p = Numbers(reader.ReadLine());
                        points[i, j] = new Point4D(p[0], p[1], p[2], p[3]);
                    }
                }
                return new Surface(degrees[0], knotsU, degrees[1], knotsV, points);
            }
        }

        /// <summary>
        /// Splits only on spaces and collapses runs of them. The invariant culture makes '.' the
        /// decimal separator whatever the machine locale. A null line, meaning the stream has
        /// ended, throws here.
        /// </summary>
        private static double[] Numbers(string line)
        {
            return line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
