/*
 * Process-wide buffer through which the client and the algorithms exchange teeth, transformations,
 * lists and diagnosis values. Instance creates the single object on first read. Most getters
 * likewise create an empty list or a 32-slot array on first read, so those reads never see null.
 * Several setters report a change by writing one property name into ChangedPropertyNames. That
 * field holds only the latest name, so an observer reading it late sees just the last change.
 * Mutating a returned list, or an element of a returned array, in place never updates it.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cymeTo.MethodAlgorithm.Models;
using System;
using System.Collections.Generic;

namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// PCClient端与算法交互的数据缓存
    /// </summary>
    public class IODataBuffer
    {
        /// <summary>
        /// 使用观察者模式 定义一个字段 用于储存改变的属性名称
        /// </summary>
        private String changedPropertyNames;
        /// <summary>
        /// 单例
        /// </summary>
        private static IODataBuffer instance;
        private Tooth[] toothList;

        /// <summary>
        /// Holds a single name, which each recording handler overwrites; nothing in this class
        /// clears it.
        /// </summary>
        public string ChangedPropertyNames {
            get { return changedPropertyNames; }
            set { changedPropertyNames = value; }
        }
        /// <summary>
        /// The setter lets a caller replace or drop the shared buffer; after setting null, the next
        /// read creates a fresh empty one.
        /// </summary>
        public static IODataBuffer Instance {
            get {
                if (instance == null) {
                    instance = new IODataBuffer();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// Defaults to 32 null slots. The setter records ToothList even when the same array is
        /// assigned again, but it stores an empty array without recording.
        /// </summary>
        public Tooth[] ToothList {
            get {
                if (toothList == null) {
                    toothList = new Tooth[32];
                }                
                return toothList;
            }

            set {
                toothList = value;
                OnToothListChanged(value);
            }
        }
        private List<Plane> planeList;
        /// <summary>
        /// Assigning a list calls OnPlaneListChanged, whose body is empty, so ChangedPropertyNames
        /// stays as it was. The same holds for StringList, BoolList, PointList and SliceCutList.
        /// </summary>
        public List<Plane> PlaneList {
            get {
                if (planeList == null) {
                    planeList = new List<Plane>();
                }
                return planeList;
            }

            set {
                planeList = value;
                OnPlaneListChanged();
            }
        }
        private List<Arc> arcList;
        /// <summary>
        /// Assigning here records no change, as with VectorList, InputDoubleList, InputToothIndexs
        /// and the two arch transformation properties.
        /// </summary>
        public List<Arc> ArcList {
            get {
                if (arcList == null) {
                    arcList = new List<Arc>();
                }
                return arcList;
            }

            set { arcList = value; }
        }
        private List<int> intList;
        public List<int> IntList {
            get {
                if (intList == null) {
                    intList = new List<int>();
                }
                return intList;
            }

            // Only a different list instance is stored and recorded, and reassigning the same list
            // does nothing. A null value is stored but leaves ChangedPropertyNames unchanged, and
            // the next read then creates a new empty list.
            set {
                if (this.intList != value) {
                    intList = value;
                    OnIntListChanged(value);
                }
            }
        }

        public List<int> InputToothIndexs {
            get {
                if (inputToothIndexs == null) {
                    inputToothIndexs = new List<int>();
                }
                return inputToothIndexs;
            }

            set {
                if (inputToothIndexs != value) {
                    inputToothIndexs = value;
                }
            }
        }

        private List<double> doubleList;
        public List<double> DoubleList {
            get {
                if (doubleList == null) {
                    doubleList = new List<double>();
                }
                return doubleList;
            }

            set {
                if (doubleList != value) {
                    doubleList = value;
                    OnDoubleListChanged(value);
                }
            }
        }
        private List<String> stringList;
        public List<String> StringList {
            get {
                if (stringList == null) {
                    stringList = new List<string>();
                }
                return stringList;
            }

            set {
                if(stringList != value){
                    stringList = value;
                    OnStringListChanged();
                }
            }
        }
        private List<Boolean> boolList;
        public List<bool> BoolList {
            get {
                if (boolList == null) {
                    boolList = new List<bool>();
                }
                return boolList;
            }

            set { 
                if(boolList != value){
                    boolList = value;
                    OnBoolListChanged();
                }
            }
        }
        /// <summary>
        /// Has no lazy default, so it reads null until assigned; the setter only stores a different
        /// instance.
        /// </summary>
        private ArchTransformation archTransUpper;
        public ArchTransformation ArchTransUpper {
            get {
                return archTransUpper;
            }

            set {
                if(archTransUpper != value){
                    archTransUpper = value;
                }
            }
        }
        private ArchTransformation archTransLower;
        public ArchTransformation ArchTransLower {
            get {
                return archTransLower;
            }

            set {
                if(archTransLower != value){
                    archTransLower = value;
                }
            }
        }
        private List<Point3D> pointList;
        public List<Point3D> PointList {
            get {
                if (pointList == null) {
                    pointList = new List<Point3D>();
                }
                return pointList;
            }

            set {
                if(pointList !=value){
                    pointList = value;
                    OnPointListChanged();
                }
            }
        }


        private List<Vector3D> vectorList;

        public List<Vector3D> VectorList {
            get {
                if (vectorList == null) {
                    vectorList = new List<Vector3D>();
                }
                return vectorList;
            }

            set {
                if(vectorList != value){
                    vectorList = value;
                }
            }
        }
        private List<SliceCut> sliceCutList;

        public List<SliceCut> SliceCutList {
            get {
                if (sliceCutList == null) {
                    sliceCutList = new List<SliceCut>();
                }
                return sliceCutList;
            }

            set {
                if(sliceCutList != value){
                    sliceCutList = value;
                    OnSliceCutListChanged();
                }
            }
        }
        private ToothTransformation[] transList;
        /// <summary>
        /// Defaults to 32 null slots; assigning a new non-null array records TransList.
        /// </summary>
        public ToothTransformation[] TransList {
            get {
                if (transList == null) {
                    transList = new ToothTransformation[32];
                }
                return transList;
            }

            set { 
                if(transList != value){
                    transList = value;
                    OnTransListChanged(value);
                }
            }
        }
        private List<double> inputDoubleList;
        public List<double> InputDoubleList {
            get {
                if (inputDoubleList == null) {
                    inputDoubleList = new List<double>();
                }
                return inputDoubleList;
            }

            set { 
                if(inputDoubleList != value){
                    inputDoubleList = value;
                }
            }
        }
        private ToothTransData toothTransData;
        private AngleClassification angleClassfication;
        private DeepOverbite deepOverbite;
        private DeepOverjet deepOverjet;

        /// <summary>
        /// Has no lazy default, so it reads null until set; a null assignment is stored without
        /// recording.
        /// </summary>
        public ToothTransData ToothTransData {
            get {
                return toothTransData;
            }

            set {
                if (toothTransData != value) {
                    toothTransData = value;
                    OnToothTransDataChanged(value);
                }
            }
        }
        private List<Int32> inputToothIndexs;

        /// <summary>
        /// Unlike the neighbouring setters, this one has no equality check, so reassigning the same
        /// value records again. Unknow is stored without recording.
        /// </summary>
        public AngleClassification AngleClassification {
            get {
                return angleClassfication;
            }

            set {
                angleClassfication = value;
                OnAngleClassificationChanged(value);
            }
        }
        /// <summary>
        /// A value equal to None is stored but not recorded; the same rule holds for DeepOverbite.
        /// </summary>
        public DeepOverjet DeepOverJet {
            get {
                return deepOverjet;
            }
            set {
                if (deepOverjet != value) {
                    deepOverjet = value;
                    OnDeepOverJet(value);
                }
            }
        }

        public DeepOverbite DeepOverbite {
            get {
                return deepOverbite;
            }

            set {
                if (deepOverbite != value) {
                    deepOverbite = value;
                    OnDeepOverbite(value);
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private IODataBuffer() {
        }
        /// <summary>
        /// Builds a Tooth from raw mesh data and a 1-based index num, and returns it without
        /// storing it in ToothList. The label is quadrant.position with quadrant = (num-1)/8+1; odd
        /// quadrants count down from 8 and even ones count up from 1. For example, num 1 gives 1.8,
        /// num 8 gives 1.1, num 9 gives 2.1, num 17 gives 3.8 and num 32 gives 4.8. Values outside
        /// 1..32 produce labels outside that scheme, such as 1.9 for 0 or 5.8 for 33.
        /// </summary>
        public Tooth CreateSingleTooth(Int32 num, Point3D[] vertices,
                IndexTriangle[] triangles, Point3D originalPoint,
                Vector3D extrualVector, Vector3D buccalVector,
                Vector3D distalVector) {

            Mesh mesh = new Mesh();
            mesh.Vertices = vertices;
            mesh.Triangles = triangles;

            LocalAxis axis = new LocalAxis(originalPoint, distalVector, buccalVector, extrualVector);

            int ci = (num - 1) / 8 + 1;

            return new Tooth(
                String.Format("{0}.{1}", ci, ci % 2 == 0 ? (num - 1) % 8 + 1 : 8 - (num - 1) % 8),
                mesh, originalPoint, buccalVector, distalVector, extrualVector, "Normal");
        }
        /// <summary>
        /// Rebuilds the tooth under the same label that CreateSingleTooth computes, and puts it
        /// into every ToothList slot whose existing tooth has that number. When no slot matches,
        /// nothing is added. Writing into the getter's array bypasses the ToothList setter, so no
        /// change is recorded.
        /// </summary>
        public void UpdateSingleToothData(Int32 num, Point3D[] vertices,
                IndexTriangle[] triangles, Point3D originalPoint,
                Vector3D extrualVector, Vector3D buccalVector,
                Vector3D distalVector) {

            Mesh mesh = new Mesh();
            mesh.Vertices = vertices;
            mesh.Triangles = triangles;

            LocalAxis axis = new LocalAxis(originalPoint, distalVector, buccalVector, extrualVector);

            string toothNo = String.Empty;
            int ci = (num - 1) / 8 + 1;
            toothNo = String.Format("{0}.{1}", ci, ci % 2 == 0 ? (num - 1) % 8 + 1 : 8 - (num - 1) % 8);


            // Reading ToothList creates the 32-slot array if it was null; every slot is then null,
            // so the loop replaces nothing.
            for (int i = 0; i < ToothList.Length; i++) {
                if (ToothList[i] != null && ToothList[i].number.Equals(toothNo)) {
                    ToothList[i] = new Tooth(toothNo,
                    mesh, originalPoint, buccalVector, distalVector, extrualVector, "Normal");
                }
            }
        }
        #region Event
        private void OnSliceCutListChanged() {
        }

        private void OnPointListChanged() {
        }

        private void OnBoolListChanged() {
        }

        private void OnStringListChanged() {

        }

        private void OnPlaneListChanged() {
            
        }

        /// <summary>
        /// Writes through the property rather than the field. The other handlers set the field
        /// directly, with the same effect, because the property setter only assigns.
        /// </summary>
        private void OnToothListChanged(Tooth[] teeth) {
            if (teeth.Length == 0) 
                return;
            ChangedPropertyNames = "ToothList";
        }
        private void OnDoubleListChanged(List<double> value) {
            if (value == null) {
                return;
            }
            changedPropertyNames = "DoubleList";
        }

        private void OnIntListChanged(List<Int32> value) {
            if (value == null) {
                return;
            }
            changedPropertyNames = "IntList";
        }
        private void OnTransListChanged(ToothTransformation[] value) {
            if (value == null) {
                return;
            }
            changedPropertyNames = "TransList";
        }
        private void OnToothTransDataChanged(ToothTransData value) {
            if (value == null) {
                return;
            }
            changedPropertyNames = "ToothTransData";
        }
        private void OnAngleClassificationChanged(AngleClassification value) {
            if(value == (AngleClassification.Unknow )) {
                return;
            }
            changedPropertyNames = "AngleClassification";
        }
        private void OnDeepOverbite(DeepOverbite value) {
            if(value == DeepOverbite.None) {
                return;
            }
            changedPropertyNames = "DeepOverbite";
        }

        private void OnDeepOverJet(DeepOverjet value) {
            if(value == DeepOverjet.None) {
                return;
            }
            changedPropertyNames = "DeepOverJet";
        }
        #endregion
    }

   
}
