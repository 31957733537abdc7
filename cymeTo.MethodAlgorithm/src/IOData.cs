/*
 * Plain container that carries typed lists of teeth, geometry, transformations and scalar values
 * into or out of an algorithm step. Every list is created with the object, so none starts null and
 * all start empty.
 */
using devDept.Geometry;
using cymeTo.MethodAlgorithm.Models;
using System.Collections.Generic;

namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// 输入输出数据
    /// </summary>
    public class IOData
    {
        public List<Tooth> toothList = new List<Tooth>();
        public List<Plane> planeList = new List<Plane>();
        public List<Arc> arcList = new List<Arc>();
        public List<int> intList = new List<int>();
        public List<double> doubleList = new List<double>();
        public List<Point3D> pointList = new List<Point3D>();
        public List<Vector3D> vectorList = new List<Vector3D>();
        public List<bool> boolList = new List<bool>();
        public List<string> stringList = new List<string>();
        public List<SliceCut> sliceCutList = new List<SliceCut>();
        public List<Transformation> transList = new List<Transformation>();

        public IOData() { 
        
        }
    }
}
