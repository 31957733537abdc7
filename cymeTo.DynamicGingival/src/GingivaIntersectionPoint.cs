/*
 * Saves two lists of 3D points as one text file in the shared Documents folder and reads them
 * back. Each point is written as "x,y,z;", and a "|" separates the first list from the second.
 * Reading splits the text on "|" and then on ";" and "," to rebuild the points.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using devDept.Geometry;

namespace cymeTo.DynamicGingival
{
    public class GingivaIntersectionPoint
    {
        /// <summary>
        /// Overwrites the fixed file on each call; for example, lists [(1,2,3),(4.5,0,-1)] and
        /// [(0,0,0)] produce "1,2,3;4.5,0,-1;|0,0,0;".
        /// </summary>
        public static void WritePointsToLocal(List<Point3D> pointList1, List<Point3D> pointList2)
        {

            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "InsersectionPoints");
            var ssage = string.Empty;
            foreach (var point in pointList1)
            {
                ssage += WriteSinglePoint(point);
            }
            // Splitting on this marker is how reading tells the two lists apart; an empty list
            // writes nothing on its side.
            ssage += "|";
            foreach (var point in pointList2)
            {
                ssage += WriteSinglePoint(point);
            }

            File.WriteAllText(path, ssage);
        }

        public static void ReadPointsFromLocal(out List<Point3D> pointSet1, out List<Point3D> pointSet2, string fileName = "InsersectionPoints")
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), fileName);

            var setStrings = File.ReadAllText(path).Split('|');
            pointSet1 = GetSinglePoint3DList(setStrings[0]);
            // Text with no "|" gives only one part, so this index throws.
            pointSet2 = GetSinglePoint3DList(setStrings[1]);
        }
        private static List<Point3D> GetSinglePoint3DList(string str)
        {
            // Dropping empty entries removes the blank piece after the final ";" and turns an
            // empty side into an empty list.
            var pointStrs = str.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            List<Point3D> pointlist = new List<Point3D>();
            foreach (var pointStr in pointStrs)
            {
                var point = ReadSinglePoint(pointStr);
                pointlist.Add(point);
            }
            return pointlist;

        }
        private static string WriteSinglePoint(Point3D point)
        {
            // Invariant culture keeps "." as the decimal mark, so it never clashes with the ","
            // between coordinates.
            return string.Format("{0},{1},{2};", point.X.ToString(CultureInfo.InvariantCulture), point.Y.ToString(CultureInfo.InvariantCulture), point.Z.ToString(CultureInfo.InvariantCulture));
        }

        private static Point3D ReadSinglePoint(string str)
        {
            var strs = str.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            var x = Convert.ToDouble(strs[0], CultureInfo.InvariantCulture);
            var y = Convert.ToDouble(strs[1], CultureInfo.InvariantCulture);
            var z = Convert.ToDouble(strs[2], CultureInfo.InvariantCulture);
            return new Point3D(x, y, z);
        }

    }
}
