using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using cymeTo.Core.Model;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Algorithm3D;
using cymeTo.Core;
using cymeTo.MeshAlgorithm;
using System.Xml.Linq;
using cymeTo.Core.Extensions;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Xml.Schema;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// Abstract base for one tooth: landmark points, axes, planes, movement values and fitted
    /// surfaces, kept in step with the mesh by TransformBy, saved as XML attributes and deep-copied
    /// by Clone.
    /// </summary>
    [Serializable()]
    public abstract class ToothBase : DentalObjectBase
    {
        #region properties
        private string num;
        private double intrusionExtrusion;
        private double translationBuccalLingual;
        private double translationMesialDistal;      
        private double rotationMesialDistal;      
        private double angulationMesialDistal; 
        private double inclinationBuccalLingual;
        private double overturnCrownTipAngle;
        private double overturnRootTorqueAngle;
        private DentalUpperLowerKind location;
        private DentalLeftRightKind side;
        private Point3D centroid;
        private double boundingSphereRadius;
        private Point3D mesialPoint;
        private Point3D distalPoint;
        private Point3D mesialEdgePoint;
        private Point3D distalEdgePoint;
        private Point3D cutEdgeCenterPoint;
        private Point3D gingivaEdgeCenterPoint;
        private Point3D rootResistanceCenter;
        private Point3D molarMesialCuspPoint;
        private Point3D molarDistalCuspPoint;
        private Vector3D facialNormalVector;
        private Point3D position;
        private Vector3D extrusionVector;
        private Vector3D buccalVector;
        private Vector3D distalVector;
        private Point3D facialAxisPoint;
        private Point3D facialOcclusalPoint;
        private Point3D facialGingivaPoint;       
        private List<int> intersectionIndex = new List<int>();
        private List<Point3D> intersectionPoints = new List<Point3D>();
        private Plane mpccPlane;
        private Vector3D facialAxisVector;
        private Plane fpccPlane;
        private Point3D[] gingivaPoints;
        public Dictionary<int, List<IndexTriangle>> p2tri = new Dictionary<int, List<IndexTriangle>>();
        private int toothIndex = -1;
        private bool isNewSurface = true;
        private ToothSurface toothSur;
        private List<ToothSurface> toothSurList;
        private List<Surface> surfaceToothList;
        private List<Point3D> boundPoints;
        private Surface surfaceTooth;

        public string Num
        {
            get { return num; }
            set
            {
                if (num != value)
                {
                    num = value;
                    OnPropertyChanged("Num");
                }
            }
        }
        public double IntrusionExtrusion
        {
            get
            {
                return intrusionExtrusion;
            }
            set
            {
                if (intrusionExtrusion != value)
                {
                    intrusionExtrusion = value;
                    OnPropertyChanged("IntrusionExtrusion");
                }
            }
        }
        public double TranslationBuccalLingual
        {
            get
            {
                return translationBuccalLingual;
            }
            set
            {
                if (translationBuccalLingual != value)
                {
                    translationBuccalLingual = value;
                    OnPropertyChanged("TranslationBuccalLingual");
                }
            }
        }
        public double TranslationMesialDistal
        {
            get
            {
                return translationMesialDistal;
            }
            set
            {
                if (translationMesialDistal != value)
                {
                    translationMesialDistal = value;
                    OnPropertyChanged("TranslationMesialDistal");
                }
            }
        }
        public double RotationMesialDistal
        {
            get
            {
                return rotationMesialDistal;
            }
            set
            {
                if (rotationMesialDistal != value)
                {
                    rotationMesialDistal = value;
                    OnPropertyChanged("RotationMesialDistal");
                }
            }
        }
        public double AngulationMesialDistal
        {
            get
            {
                return angulationMesialDistal;
            }
            set
            {
                if (angulationMesialDistal != value)
                {
                    angulationMesialDistal = value;
                    OnPropertyChanged("AngulationMesialDistal");
                }
            }
        }
        public double OverturnCrownTipAngle
        {
            get
            {
                return overturnCrownTipAngle;
            }
            set
            {
                if (overturnCrownTipAngle != value)
                {
                    overturnCrownTipAngle = value;
                    OnPropertyChanged("OverturnCrownTipAngle");
                }
            }
        }
        public double OverturnRootTorqueAngle
        {
            get
            {
                return overturnRootTorqueAngle;
            }
            set
            {
                if (overturnRootTorqueAngle != value)
                {
                    overturnRootTorqueAngle = value;
                    OnPropertyChanged("OverturnRootTorqueAngle");
                }
            }

        }
        /// <summary>
        /// Derived from Num alone; the stored location field is never read. Numbers below 17 are
        /// upper: "12" gives Upper, "17" and "30" give Lower.
        /// </summary>
        public DentalUpperLowerKind Location
        {
            get
            {
                if (Num.ToInt32() < 17)
                    return DentalUpperLowerKind.Upper;
                else
                    return DentalUpperLowerKind.Lower;
            }
            set
            {
                location = value;
            }
        }
        /// <summary>
        /// Derived from Num alone; the stored side field is never read. Numbers 9 to 24 inclusive
        /// are right: "10" and "24" give Right, "8" and "25" give Left.
        /// </summary>
        public DentalLeftRightKind Side
        {
            get
            {
                if (Num.ToInt32() > 8 && Num.ToInt32() < 25)
                    return DentalLeftRightKind.Right;
                else
                    return DentalLeftRightKind.Left;
            }
            set
            {
                side = value;
            }
        }

        /// <summary>
        /// Computed on first read from the mesh vertices, which also fills BoundingSpereRadius.
        /// </summary>
        public Point3D Centroid
        {
            get
            {
                if (centroid == null)
                    BoundingSphere();
                return centroid;
            }
            protected set
            {
                if (centroid != value)
                {
                    centroid = value;
                    OnPropertyChanged("Centroid");
                }
            }
        }
        public double BoundingSpereRadius
        {
            get { return boundingSphereRadius; }
            set { boundingSphereRadius = value; }
        }
        /// <summary>
        /// On first read the position is computed from the tooth by DentalAlgorithms and stored
        /// through the setter, so a change notification is raised then.
        /// </summary>
        public Point3D Position
        {
            get
            {
                if (position == null)
                    Position = DentalAlgorithms.GetPosition(this);
                return position;
            }
            set
            {
                if (position != value)
                {
                    position = value;
                    OnPropertyChanged("Position");                 
                }
            }
        }

        /// <summary>
        /// Falls back to the Z axis when unset, so this getter never returns null.
        /// </summary>
        public Vector3D ExtrusionVector
        {
            get
            {
                return extrusionVector == null ? Vector3D.AxisZ : extrusionVector;
            }
            set
            {
                if (extrusionVector != value)
                {
                    extrusionVector = value;
                    OnPropertyChanged("ExtrusionVector");                
                }
            }
        }
        /// <summary>
        /// Falls back to the X axis when unset, so this getter never returns null.
        /// </summary>
        public Vector3D BuccalVector
        {
            get
            {
                return buccalVector == null ? Vector3D.AxisX : buccalVector;
            }
            set
            {
                if (buccalVector != value)
                {
                    buccalVector = value;
                    OnPropertyChanged("BuccalVector");              
                }
            }
        }
        /// <summary>
        /// Falls back to the Y axis when unset, so this getter never returns null.
        /// </summary>
        public Vector3D DistalVector
        {
            get
            {
                return distalVector == null ? Vector3D.AxisY : distalVector;
            }
            set
            {
                if (distalVector != value)
                {
                    distalVector = value;
                    OnPropertyChanged("DistalVector");    
                }
            }
        }
        public Point3D MesialPoint
        {
            get
            {
                return mesialPoint;
            }
            set
            {
                if (mesialPoint != value)
                {
                    mesialPoint = value;
                    OnPropertyChanged("MesialPoint");
                }
            }
        }
        public Point3D DistalPoint
        {
            get
            {
                return distalPoint;
            }
            set
            {
                if (distalPoint != value)
                {
                    distalPoint = value;
                    OnPropertyChanged("DistalPoint");
                }
            }
        }
        public Point3D MesialEdgePoint
        {
            get
            {
                return mesialEdgePoint;
            }
            set
            {
                if (mesialEdgePoint != value)
                {
                    mesialEdgePoint = value;
                    OnPropertyChanged("MesialEdgePoint");
                }
            }
        }
        public Point3D DistalEdgePoint
        {
            get
            {
                return distalEdgePoint;
            }
            set
            {
                if (distalEdgePoint != value)
                {
                    distalEdgePoint = value;
                    OnPropertyChanged("DistalEdgePoint");
                }
            }
        }
        public Point3D CutEdgeCenterPoint
        {
            get
            {
                return cutEdgeCenterPoint;
            }
            set
            {
                if (cutEdgeCenterPoint != value)
                {
                    cutEdgeCenterPoint = value;
                    OnPropertyChanged("CutEdgeCenterPoint");
                }
            }
        }
        public Point3D GingivaEdgeCenterPoint
        {
            get
            {
                return gingivaEdgeCenterPoint;
            }
            set
            {
                if (gingivaEdgeCenterPoint != value)
                {
                    gingivaEdgeCenterPoint = value;
                    OnPropertyChanged("GingivaEdgeCenterPoint");
                }
            }
        }
        public Point3D RootResistanceCenter
        {
            get
            {
                return rootResistanceCenter;
            }
            set
            {
                if (rootResistanceCenter != value)
                {
                    rootResistanceCenter = value;
                    OnPropertyChanged("RootResistanceCenter");
                }
            }
        }
        public Point3D MolarMesialCuspPoint
        {
            get
            {
                return molarMesialCuspPoint;
            }
            set
            {
                if (molarMesialCuspPoint != value)
                {
                    molarMesialCuspPoint = value;
                    OnPropertyChanged("MolarMesialCuspPoint");
                }
            }
        }
        public Point3D MolarDistalCuspPoint
        {
            get
            {
                return molarDistalCuspPoint;
            }
            set
            {
                if (molarDistalCuspPoint != value)
                {
                    molarDistalCuspPoint = value;
                    OnPropertyChanged("MolarDistalCuspPoint");
                }
            }
        }
        public Point3D FacialAxisPoint
        {
            get
            {
                return facialAxisPoint;
            }
            set
            {
                if (facialAxisPoint != value)
                {
                    facialAxisPoint = value;
                    OnPropertyChanged("FacialAxisPoint");
                }
            }
        }
        public Point3D FacialOcclusalPoint
        {
            get
            {
                return facialOcclusalPoint;
            }
            set
            {
                if (facialOcclusalPoint != value)
                {
                    facialOcclusalPoint = value;
                    OnPropertyChanged("FacialOcclusalPoint");
                }
            }
        }
        public Point3D FacialGingivaPoint
        {
            get
            {
                return facialGingivaPoint;
            }
            set
            {
                if (facialGingivaPoint != value)
                {
                    facialGingivaPoint = value;
                    OnPropertyChanged("FacialGingivaPoint");
                }
            }
        }

        public List<int> IntersectionIndex
        {
            get
            {
                return intersectionIndex;
            }
            set
            {
                if (intersectionIndex != value)
                {
                    intersectionIndex = value;
                    OnPropertyChanged("IntersectionIndex");
                }
            }
        }

        public List<Point3D> IntersectionPoints
        {
            get
            {
                return intersectionPoints;
            }
            set
            {
                if (intersectionPoints != value)
                {
                    intersectionPoints = value;
                    OnPropertyChanged("IntersectionPoints");
                }
            }
        }
        public Plane MpccPlane
        {
            get
            {
                return mpccPlane;
            }
            set
            {
                if (mpccPlane != value)
                {
                    mpccPlane = value;
                    OnPropertyChanged("MpccPlane");
                }
            }
        }
        public Vector3D FacialAxisVector
        {
            get
            {
                if (facialAxisVector == null && Vertices.Length > 0 && Triangles.Length > 0)
                {
                    if (FacialAxisPoint == null)
                        return null;
                    facialAxisVector = ComputableMesh.PointNormal(FacialAxisPoint, new ComputableMesh(new Mesh(Vertices, Triangles)));
                }
                return facialAxisVector;
            }
            set
            {
                if (facialAxisVector != value)
                {
                    facialAxisVector = value;
                    OnPropertyChanged("FacialAxisVector");
                }
            }
        }
        public Plane FpccPlane
        {
            get
            {
                return fpccPlane;
            }
            set
            {
                if (fpccPlane != value)
                {
                    fpccPlane = value;
                    OnPropertyChanged("FpccPlane");
                }
            }
        }
        public Vector3D FacialNormalVector
        {
            get
            {
                return facialNormalVector;
            }
            set
            {
                if (facialNormalVector != value)
                { 
                    facialNormalVector = value;
                    OnPropertyChanged("FacialNormalVector");
                }
            }
        }
        public Point3D[] GingivaPoints
        {
            get
            {
                return gingivaPoints;
            }
            set
            {
                if (gingivaPoints != value)
                {
                    gingivaPoints = value;
                    OnPropertyChanged("GingivaPoints");
                }
            }
        }
        /// <summary>
        /// Index of the step the tooth (a copy) belongs to.
        /// </summary>
        public int StepIndex { get; set; }

        public int ToothIndex
        {
            get { return toothIndex; }
            set
            {
                if (toothIndex != value)
                {
                    toothIndex = value;
                    OnPropertyChanged("ToothIndex");
                }
            }
        }

        public ToothSurface ToothSur
        {
            get
            {
                return toothSur;
            }
            set
            {
                if (toothSur != value)
                {
                    toothSur = value;
                    OnPropertyChanged("ToothSur");
                }
            }
        }
        public List<ToothSurface> ToothSurList
        {
            get
            {
                return toothSurList;
            }
            set
            {
                if (toothSurList != value)
                {
                    toothSurList = value;
                    OnPropertyChanged("ToothSurList");
                }
            }
        }
        public List<Point3D> BoundPoints
        {
            get
            {
                return boundPoints;
            }
            set
            {
                if (boundPoints != value)
                {
                    boundPoints = value;
                    OnPropertyChanged("BoundPoints");
                }
            }
        }

        /// <summary>
        /// IsNewSurface decides the surface format: true uses ToothSurList, false uses the single
        /// ToothSur. It is not stored in the XML, so it must match the file before reading and is
        /// honored the same way when writing.
        /// </summary>
        public bool IsNewSurface
        {
            get { return isNewSurface; }
            set
            {
                if (isNewSurface != value)
                {
                    isNewSurface = value;
                }
            }
        }

        /// <summary>
        /// Builds a new Surface from ToothSur on every read and keeps no reference to it. Returns
        /// null when ToothSur is null.
        /// </summary>
        public Surface SurfaceTooth
        {
            get
            {
                if (ToothSur == null)
                    return null;
                return new Surface(ToothSur.DegreeU, ToothSur.KnotVectorU, ToothSur.DegreeV, ToothSur.KnotVectorV, ToothSur.Points);
            }
        }
        /// <summary>
        /// Built once from ToothSurList and then cached. ResetSurface clears the cache so the next
        /// read rebuilds from the current ToothSurList. When ToothSurList is null the cache is an
        /// empty list.
        /// </summary>
        public List<Surface> SurfaceToothList
        {
            get
            {
                if (surfaceToothList == null)
                {
                    surfaceToothList = new List<Surface>();
                    if (ToothSurList != null)
                    {
                        foreach (var item in toothSurList)
                        {
                            surfaceToothList.Add(new Surface(item.DegreeU, item.KnotVectorU, item.DegreeV, item.KnotVectorV, item.Points));
                        }
                    }
                }
                return surfaceToothList;
            }
        }

        #endregion
        /// <summary>
        /// Only attributes present in the element are applied. An absent attribute leaves the
        /// current value, except IntersectionPoints, which is reset to an empty list. Numbers are
        /// read with a decimal point first, then with the current culture, so a file written
        /// under either number format reads back.
        /// </summary>
        protected override void ReadProperties(XElement element)
        {
            base.ReadProperties(element);
            if (element == null)
                return;
            if (element.HasAttributes)
            {
                var XNum = element.Attribute("Num");
                if (XNum != null)
                    Num = XNum.Value.ToString();

                var XIntrusionExtrusion = element.Attribute("IntrusionExtrusion");
                if (XIntrusionExtrusion != null)
                    IntrusionExtrusion = XIntrusionExtrusion.Value.ToDouble();

                var XTranslationBuccalLingual = element.Attribute("TranslationBuccalLingual");
                if (XTranslationBuccalLingual != null)
                    TranslationBuccalLingual = XTranslationBuccalLingual.Value.ToDouble();

                var XTranslationMesialDistal = element.Attribute("TranslationMesialDistal");
                if (XTranslationMesialDistal != null)
                    TranslationMesialDistal = XTranslationMesialDistal.Value.ToDouble();

                var XRotationMesialDistal = element.Attribute("RotationMesialDistal");
                if (XRotationMesialDistal != null)
                    RotationMesialDistal = XRotationMesialDistal.Value.ToDouble();

                var XAngulationMesialDistal = element.Attribute("AngulationMesialDistal");
                if (XAngulationMesialDistal != null)
                    AngulationMesialDistal = XAngulationMesialDistal.Value.ToDouble();

                var XOverturnRootTorqueAngle = element.Attribute("OverturnRootTorqueAngle");
                if (XOverturnRootTorqueAngle != null)
                    OverturnRootTorqueAngle = XOverturnRootTorqueAngle.Value.ToDouble();

                var XOverturnCrownTipAngle = element.Attribute("OverturnCrownTipAngle");
                if (XOverturnCrownTipAngle != null)
                    OverturnCrownTipAngle = XOverturnCrownTipAngle.Value.ToDouble();

                var XLocation = element.Attribute("Location");
                if (XLocation != null)
                    Location = (DentalUpperLowerKind)Enum.Parse(typeof(DentalUpperLowerKind), XLocation.Value);

                var XSide = element.Attribute("Side");
                if (XSide != null)
                    Side = (DentalLeftRightKind)Enum.Parse(typeof(DentalLeftRightKind), XSide.Value);

                var XPosition = element.Attribute("Position");
                if (XPosition != null)
                    Position = Point3DExtensions.Parse(XPosition.Value);

                var XExtrusionVector = element.Attribute("ExtrusionVector");
                if (XExtrusionVector != null)
                    ExtrusionVector = Vector3DExtensions.Parse(XExtrusionVector.Value);

                var XBuccalVector = element.Attribute("BuccalVector");
                if (XBuccalVector != null)
                    BuccalVector = Vector3DExtensions.Parse(XBuccalVector.Value);

                var XDistalVector = element.Attribute("DistalVector");
                if (XDistalVector != null)
                    DistalVector = Vector3DExtensions.Parse(XDistalVector.Value);

                var XMesialPoint = element.Attribute("MesialPoint");
                if (XMesialPoint != null)
                    MesialPoint = Point3DExtensions.Parse(XMesialPoint.Value);

                var XDistalPoint = element.Attribute("DistalPoint");
                if (XDistalPoint != null)
                    DistalPoint = Point3DExtensions.Parse(XDistalPoint.Value);

                var XMesialEdgePoint = element.Attribute("MesialEdgePoint");
                if (XMesialEdgePoint != null)
                    MesialEdgePoint = Point3DExtensions.Parse(XMesialEdgePoint.Value);

                var XDistalEdgePoint = element.Attribute("DistalEdgePoint");
                if (XDistalEdgePoint != null)
                    DistalEdgePoint = Point3DExtensions.Parse(XDistalEdgePoint.Value);

                var XCutEdgeCenterPoint = element.Attribute("CutEdgeCenterPoint");
                if (XCutEdgeCenterPoint != null)
                    CutEdgeCenterPoint = Point3DExtensions.Parse(XCutEdgeCenterPoint.Value);

                var XGingivaEdgeCenterPoint = element.Attribute("GingivaEdgeCenterPoint");
                if (XGingivaEdgeCenterPoint != null)
                    GingivaEdgeCenterPoint = Point3DExtensions.Parse(XGingivaEdgeCenterPoint.Value);

                var XRootResistanceCenter = element.Attribute("RootResistanceCenter");
                if (XRootResistanceCenter != null)
                    RootResistanceCenter = Point3DExtensions.Parse(XRootResistanceCenter.Value);

                var XFacialAxisPoint = element.Attribute("FacialAxisPoint");
                if (XFacialAxisPoint != null)
                    FacialAxisPoint = Point3DExtensions.Parse(XFacialAxisPoint.Value);

                var XMolarDistalCuspPoint = element.Attribute("MolarDistalCuspPoint");
                if (XMolarDistalCuspPoint != null)
                    MolarDistalCuspPoint = Point3DExtensions.Parse(XMolarDistalCuspPoint.Value);

                var XMolarMesialCuspPoint = element.Attribute("MolarMesialCuspPoint");
                if (XMolarMesialCuspPoint != null)
                    MolarMesialCuspPoint = Point3DExtensions.Parse(XMolarMesialCuspPoint.Value);

                // Stored as comma-separated integers, for example "3,7,9".
                var XIntersectionIndex = element.Attribute("IntersectionIndex");
                if (XIntersectionIndex != null)
                    IntersectionIndex = ConvertStringToList(XIntersectionIndex.Value);

                // Stored as "x,y,z" triples separated by semicolons, for example "1,2,3;4,5,6".
                var XIntersectionPoints = element.Attribute("IntersectionPoints");
                if (XIntersectionPoints == null)
                    IntersectionPoints = new List<Point3D>();
                else
                    IntersectionPoints = ConvertStringToPoint3DList(XIntersectionPoints.Value);

                var XFacialOcclusalPoint = element.Attribute("FacialOcclusalPoint");
                if (XFacialOcclusalPoint != null)
                    FacialOcclusalPoint = Point3DExtensions.Parse(XFacialOcclusalPoint.Value);
                var XFacialGingivaPoint = element.Attribute("FacialGingivaPoint");
                if (XFacialGingivaPoint != null)
                    FacialGingivaPoint = Point3DExtensions.Parse(XFacialGingivaPoint.Value);
                var XMpccPlane = element.Attribute("MpccPlane");
                if (XMpccPlane != null)
                    MpccPlane = PlaneExtensions.Parse(XMpccPlane.Value);
                var XFacialAxisVector = element.Attribute("FacialAxisVector");
                if (XFacialAxisVector != null)
                    FacialAxisVector = Vector3DExtensions.Parse(XFacialAxisVector.Value);
                var XFpccPlane = element.Attribute("FpccPlane");
                if (XFpccPlane != null)
                    FpccPlane = PlaneExtensions.Parse(XFpccPlane.Value);
                var XFacialNormalVector = element.Attribute("FacialNormalVector");
                if (XFacialNormalVector != null)
                    FacialNormalVector = Vector3DExtensions.Parse(XFacialNormalVector.Value);
                // Stored as points separated by '|'.
                var XGingivaPoints = element.Attribute("GingivaPoints");
                if (XGingivaPoints != null)
                    GingivaPoints = XGingivaPoints.Value.Split('|').Select(p => Point3DExtensions.Parse(p)).ToArray();
            }
            if (element.HasElements)
            {
                var xToothSur = element.Element("Surface");
                // With the list format, every child of "Surface" becomes one ToothSurface. The
                // list is replaced only when "Surface" has children.
                if (isNewSurface)
                {
                    if (xToothSur != null)
                    {
                        if (xToothSur.HasElements)
                        {
                            var paras = xToothSur.Elements();
                            ToothSurList = new List<ToothSurface>();
                            foreach (var para in paras)
                            {
                                ToothSurface surface = new ToothSurface();
                                surface.ReadXml(para);
                                ToothSurList.Add(surface);
                            }
                        }
                    }
                }
                else
                {
                    // With the single format, ToothSur is created when missing even if the XML has
                    // no surface, and only the "ToothSurface" child is read.
                    if (ToothSur == null)
                        ToothSur = new ToothSurface();
                    if (xToothSur != null)
                    {
                        if (xToothSur.HasElements)
                        {
                            var paras = xToothSur.Element("ToothSurface");
                            if (paras != null)
                                ToothSur.ReadXml(paras);
                        }
                    }   
                }
                // The "Points" attribute must exist when a BoundPoints element is present. The
                // field is set directly, so no change notification is raised.
                var boundSource = element.Element("BoundPoints");
                if (boundSource != null)
                {
                    string points = boundSource.Attribute("Points").Value;
                    boundPoints = points.StringToList();
                }
            }
           
        }
        /// <summary>
        /// Reads attributes only; DentalObjectBase.ReadXml hands the Surface and BoundPoints children
        /// to ReadProperties(XElement).
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            var XNum = reader["Num"];
            if (XNum != null)
                Num = XNum;

            var XIntrusionExtrusion = reader["IntrusionExtrusion"];
            if (XIntrusionExtrusion != null)
                IntrusionExtrusion = XIntrusionExtrusion.ToDouble();

            var XTranslationBuccalLingual = reader["TranslationBuccalLingual"];
            if (XTranslationBuccalLingual != null)
                TranslationBuccalLingual = XTranslationBuccalLingual.ToDouble();

            var XTranslationMesialDistal = reader["TranslationMesialDistal"];
            if (XTranslationMesialDistal != null)
                TranslationMesialDistal = XTranslationMesialDistal.ToDouble();

            var XRotationMesialDistal = reader["RotationMesialDistal"];
            if (XRotationMesialDistal != null)
                RotationMesialDistal = XRotationMesialDistal.ToDouble();

            var XAngulationMesialDistal = reader["AngulationMesialDistal"];
            if (XAngulationMesialDistal != null)
                AngulationMesialDistal = XAngulationMesialDistal.ToDouble();

            var XOverturnRootTorqueAngle = reader["OverturnRootTorqueAngle"];
            if (XOverturnRootTorqueAngle != null)
                OverturnRootTorqueAngle = XOverturnRootTorqueAngle.ToDouble();

            var XOverturnCrownTipAngle = reader["OverturnCrownTipAngle"];
            if (XOverturnCrownTipAngle != null)
                OverturnCrownTipAngle = XOverturnCrownTipAngle.ToDouble();

            var XLocation = reader["Location"];
            if (XLocation != null)
                Location = (DentalUpperLowerKind)Enum.Parse(typeof(DentalUpperLowerKind), XLocation);

            var XSide = reader["Side"];
            if (XSide != null)
                Side = (DentalLeftRightKind)Enum.Parse(typeof(DentalLeftRightKind), XSide);

            var XPosition = reader["Position"];
            if (XPosition != null)
                Position = Point3DExtensions.Parse(XPosition);

            var XExtrusionVector = reader["ExtrusionVector"];
            if (XExtrusionVector != null)
                ExtrusionVector = Vector3DExtensions.Parse(XExtrusionVector);

            var XBuccalVector = reader["BuccalVector"];
            if (XBuccalVector != null)
                BuccalVector = Vector3DExtensions.Parse(XBuccalVector);

            var XDistalVector = reader["DistalVector"];
            if (XDistalVector != null)
                DistalVector = Vector3DExtensions.Parse(XDistalVector);

            var XMesialPoint = reader["MesialPoint"];
            if (XMesialPoint != null)
                MesialPoint = Point3DExtensions.Parse(XMesialPoint);

            var XDistalPoint = reader["DistalPoint"];
            if (XDistalPoint != null)
                DistalPoint = Point3DExtensions.Parse(XDistalPoint);

            var XMesialEdgePoint = reader["MesialEdgePoint"];
            if (XMesialEdgePoint != null)
                MesialEdgePoint = Point3DExtensions.Parse(XMesialEdgePoint);

            var XDistalEdgePoint = reader["DistalEdgePoint"];
            if (XDistalEdgePoint != null)
                DistalEdgePoint = Point3DExtensions.Parse(XDistalEdgePoint);

            var XCutEdgeCenterPoint = reader["CutEdgeCenterPoint"];
            if (XCutEdgeCenterPoint != null)
                CutEdgeCenterPoint = Point3DExtensions.Parse(XCutEdgeCenterPoint);

            var XGingivaEdgeCenterPoint = reader["GingivaEdgeCenterPoint"];
            if (XGingivaEdgeCenterPoint != null)
                GingivaEdgeCenterPoint = Point3DExtensions.Parse(XGingivaEdgeCenterPoint);

            var XRootResistanceCenter = reader["RootResistanceCenter"];
            if (XRootResistanceCenter != null)
                RootResistanceCenter = Point3DExtensions.Parse(XRootResistanceCenter);

            var XFacialAxisPoint = reader["FacialAxisPoint"];
            if (XFacialAxisPoint != null)
                FacialAxisPoint = Point3DExtensions.Parse(XFacialAxisPoint);

            var XMolarDistalCuspPoint = reader["MolarDistalCuspPoint"];
            if (XMolarDistalCuspPoint != null)
                MolarDistalCuspPoint = Point3DExtensions.Parse(XMolarDistalCuspPoint);

            var XMolarMesialCuspPoint = reader["MolarMesialCuspPoint"];
            if (XMolarMesialCuspPoint != null)
                MolarMesialCuspPoint = Point3DExtensions.Parse(XMolarMesialCuspPoint);

            var XFacialOcclusalPoint = reader["FacialOcclusalPoint"];
            if (XFacialOcclusalPoint != null)
                FacialOcclusalPoint = Point3DExtensions.Parse(XFacialOcclusalPoint);
            var XFacialGingivaPoint = reader["FacialGingivaPoint"];
            if (XFacialGingivaPoint != null)
                FacialGingivaPoint = Point3DExtensions.Parse(XFacialGingivaPoint);
            var XMpccPlane = reader["MpccPlane"];
            if (XMpccPlane != null)
                MpccPlane = PlaneExtensions.Parse(XMpccPlane);
            var XFacialAxisVector = reader["FacialAxisVector"];
            if (XFacialAxisVector != null)
                FacialAxisVector = Vector3DExtensions.Parse(XFacialAxisVector);
            var XFpccPlane = reader["FpccPlane"];
            if (XFpccPlane != null)
                FpccPlane = PlaneExtensions.Parse(XFpccPlane);
            var XFacialNormalVector = reader["FacialNormalVector"];
            if (XFacialNormalVector != null)
                FacialNormalVector = Vector3DExtensions.Parse(XFacialNormalVector);
            var XGingivaPoints = reader["GingivaPoints"];
            if (XGingivaPoints != null)
                GingivaPoints = XGingivaPoints.Split('|').Select(p => Point3DExtensions.Parse(p)).ToArray();
            var XIntersectionIndex = reader["IntersectionIndex"];
            if (XIntersectionIndex != null)
                IntersectionIndex = ConvertStringToList(XIntersectionIndex);
            var XIntersectionPoints = reader["IntersectionPoints"];
            if (XIntersectionPoints != null)
                IntersectionPoints = ConvertStringToPoint3DList(XIntersectionPoints);
        }

        /// <summary>
        /// Movement values equal to 0.0 are skipped. Since reading leaves absent attributes
        /// unchanged, zeros load correctly only into a tooth whose values start at zero. Location
        /// is not written, because it is always derived from Num.
        /// </summary>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Reading Position here computes it on demand if it is still unset.
            if (Num != null)
                writer.WriteAttributeString("Num", Num);
            if (IntrusionExtrusion != 0.0)
                writer.WriteAttributeString("IntrusionExtrusion", IntrusionExtrusion.ToString(CultureInfo.InvariantCulture));
            if (TranslationBuccalLingual != 0.0)
                writer.WriteAttributeString("TranslationBuccalLingual", TranslationBuccalLingual.ToString(CultureInfo.InvariantCulture));
            if (TranslationMesialDistal != 0.0)
                writer.WriteAttributeString("TranslationMesialDistal", TranslationMesialDistal.ToString(CultureInfo.InvariantCulture));
            if (RotationMesialDistal != 0.0)
                writer.WriteAttributeString("RotationMesialDistal", RotationMesialDistal.ToString(CultureInfo.InvariantCulture));
            if (AngulationMesialDistal != 0.0)
                writer.WriteAttributeString("AngulationMesialDistal", AngulationMesialDistal.ToString(CultureInfo.InvariantCulture));
            if (OverturnRootTorqueAngle != 0.0)
                writer.WriteAttributeString("OverturnRootTorqueAngle", OverturnRootTorqueAngle.ToString(CultureInfo.InvariantCulture));
            if (OverturnCrownTipAngle != 0.0)
                writer.WriteAttributeString("OverturnCrownTipAngle", OverturnCrownTipAngle.ToString(CultureInfo.InvariantCulture));
            if (Side != DentalLeftRightKind.None)
                writer.WriteAttributeString("Side", Side.ToString());
            if (Position != null)
                writer.WriteAttributeString("Position", Point3DExtensions.ToString(Position));
            if (ExtrusionVector != null)
                writer.WriteAttributeString("ExtrusionVector", Vector3DExtensions.ToString(ExtrusionVector));
            if (BuccalVector != null)
                writer.WriteAttributeString("BuccalVector", Vector3DExtensions.ToString(BuccalVector));
            if (DistalVector != null)
                writer.WriteAttributeString("DistalVector", Vector3DExtensions.ToString(DistalVector));
            if (MesialPoint != null)
                writer.WriteAttributeString("MesialPoint", Point3DExtensions.ToString(MesialPoint));
            if (DistalPoint != null)
                writer.WriteAttributeString("DistalPoint", Point3DExtensions.ToString(DistalPoint));
            if (MesialEdgePoint != null)
                writer.WriteAttributeString("MesialEdgePoint", Point3DExtensions.ToString(MesialEdgePoint));
            if (DistalEdgePoint != null)
                writer.WriteAttributeString("DistalEdgePoint", Point3DExtensions.ToString(DistalEdgePoint));
            if (RootResistanceCenter != null)
                writer.WriteAttributeString("RootResistanceCenter", Point3DExtensions.ToString(RootResistanceCenter));
            if (CutEdgeCenterPoint != null)
                writer.WriteAttributeString("CutEdgeCenterPoint", Point3DExtensions.ToString(CutEdgeCenterPoint));
            if (GingivaEdgeCenterPoint != null)
                writer.WriteAttributeString("GingivaEdgeCenterPoint", Point3DExtensions.ToString(GingivaEdgeCenterPoint));
            if (FacialAxisPoint != null)
                writer.WriteAttributeString("FacialAxisPoint", Point3DExtensions.ToString(FacialAxisPoint));
            if (MolarDistalCuspPoint != null)
                writer.WriteAttributeString("MolarDistalCuspPoint", Point3DExtensions.ToString(MolarDistalCuspPoint));
            if (MolarMesialCuspPoint != null)
                writer.WriteAttributeString("MolarMesialCuspPoint", Point3DExtensions.ToString(MolarMesialCuspPoint));
            if (FacialOcclusalPoint != null)
                writer.WriteAttributeString("FacialOcclusalPoint", Point3DExtensions.ToString(FacialOcclusalPoint));
            if (FacialGingivaPoint != null)
                writer.WriteAttributeString("FacialGingivaPoint", Point3DExtensions.ToString(FacialGingivaPoint));
            // A plane is written as its equation coefficients X, Y, Z and D, separated by commas.
            if (MpccPlane != null)
                writer.WriteAttributeString("MpccPlane", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", MpccPlane.Equation.X, MpccPlane.Equation.Y, MpccPlane.Equation.Z, MpccPlane.Equation.D));
            if (FacialAxisVector != null)
                writer.WriteAttributeString("FacialAxisVector", Vector3DExtensions.ToString(FacialAxisVector));
            if (FpccPlane != null)
                writer.WriteAttributeString("FpccPlane", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", FpccPlane.Equation.X, FpccPlane.Equation.Y, FpccPlane.Equation.Z, FpccPlane.Equation.D));
            if (FacialNormalVector != null)
                writer.WriteAttributeString("FacialNormalVector", Vector3DExtensions.ToString(FacialNormalVector));
            if (GingivaPoints != null)
                writer.WriteAttributeString("GingivaPoints", string.Join("|", GingivaPoints.Select(p => Point3DExtensions.ToString(p))));
            if (IntersectionIndex != null)
                writer.WriteAttributeString("IntersectionIndex", ConvertListToString(IntersectionIndex));
            if (IntersectionPoints != null)
                writer.WriteAttributeString("IntersectionPoints", ConvertPoint3DListToString(IntersectionPoints));

            try
            {

                // The surface element name "Surface" is shared by both formats. The reader tells
                // them apart only through IsNewSurface, so both sides must use the same setting.
                if (isNewSurface)
                {
                    if (toothSurList != null && toothSurList.Count > 0)
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(ToothSurface));
                        writer.WriteStartElement("Surface");
                        toothSurList.ForEach(item =>
                        {
                            xs.Serialize(writer, item);
                        });
                        writer.WriteEndElement();
                    }
                }
                else
                {
                    if (ToothSur != null)
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(ToothSurface));
                        writer.WriteStartElement("Surface");
                        xs.Serialize(writer, ToothSur);
                        writer.WriteEndElement();
                    }
                }
                if (boundPoints != null)
                {
                    writer.WriteStartElement("BoundPoints");
                    writer.WriteAttributeString("Points", boundPoints.ListToString());
                    writer.WriteEndElement();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public ToothBase()
        { }
        /// <summary>
        /// Computes the centroid and radius on a worker task so the caller is not blocked. The
        /// Centroid getter computes them itself if this has not finished yet.
        /// </summary>
        public void InitialToothInfo()
        {
            Task.Factory.StartNew(() =>
            {
                BoundingSphere();
            });
        }

        /// <summary>
        /// Centroid is the plain average of all vertices, and the radius is the largest distance
        /// from it to any vertex. An empty Vertices array divides by zero. The fields are set
        /// directly, so no change notification is raised.
        /// </summary>
        private void BoundingSphere()
        {
            Point3D center = new Point3D(0, 0, 0);
            foreach (Point3D p in Vertices)
                center += p;
            center /= Vertices.Length;
            // The radius starts at double.MinValue so the first vertex always replaces it.
            double radius = double.MinValue;
            foreach (Point3D p in Vertices)
                if (center.DistanceTo(p) > radius)
                    radius = center.DistanceTo(p);
            centroid = center;
            boundingSphereRadius = radius;
        }

        /// <summary>
        /// Maps each vertex index to every triangle that uses it. A vertex in no triangle gets no
        /// key. Calling this twice adds each triangle again, so it is meant to run once per mesh.
        /// </summary>
        public void InitialP2TriDic()
        {
            for (int i = 0; i < Triangles.Length; i++)
            {
                IndexTriangle tri = Triangles[i];
                if (!p2tri.Keys.Contains(tri.V1))
                    p2tri[tri.V1] = new List<IndexTriangle>();
                p2tri[tri.V1].Add(tri);
                if (!p2tri.Keys.Contains(tri.V2))
                    p2tri[tri.V2] = new List<IndexTriangle>();
                p2tri[tri.V2].Add(tri);
                if (!p2tri.Keys.Contains(tri.V3))
                    p2tri[tri.V3] = new List<IndexTriangle>();
                p2tri[tri.V3].Add(tri);
            }
        }

        /// <summary>
        /// Returns the triangles that share the mesh vertex matching the given point.
        /// </summary>
        public List<IndexTriangle> GetTrianglesByPoint(Point3D point)
        {
            List<Point3D> vertices = ConvertVertices();
            // Coordinates are rounded to whole numbers before matching, with banker's rounding
            // from Convert.ToInt32: (2.5, 3.5, -1.2) becomes (2, 4, -1). Two vertices that round
            // to the same triple cannot be told apart, and the first one in Vertices wins.
            Point3D pointFloatToInt = ConvertPointCoordinateTypeFromFloatToInt(point);
            // If no vertex rounds to the same triple, IndexOf gives -1 and the dictionary lookup
            // throws. InitialP2TriDic must have run first, or every lookup throws.
            int index = vertices.IndexOf(pointFloatToInt);
            return p2tri[index];
        }

        private List<Point3D> ConvertVertices()
        {
            List<Point3D> vertices = new List<Point3D>();
            for (int i = 0; i < Vertices.Length; i++)
                vertices.Add(ConvertPointCoordinateTypeFromFloatToInt(Vertices[i]));
            return vertices;
        }

        private Point3D ConvertPointCoordinateTypeFromFloatToInt(Point3D point)
        {
            Point3D newPoint = new Point3D()
            {
                X = Convert.ToInt32(point.X),
                Y = Convert.ToInt32(point.Y),
                Z = Convert.ToInt32(point.Z),
            };
            return newPoint;
        }

        #region override functions
        /// <summary>
        /// Moves every stored point, vector, plane and point list along with the mesh, then raises
        /// one combined change notification. Centroid, Position and FacialAxisVector are moved only
        /// when already worked out; a missing one is worked out later from the moved mesh.
        /// </summary>
        public override void TransformBy(Transformation transform)
        {
            base.TransformBy(transform);

            if (centroid != null)
                centroid.TransformBy(transform);
            if (position != null)
                position.TransformBy(transform);
            if (ExtrusionVector != null)
                ExtrusionVector.TransformBy(transform);
            if (BuccalVector != null)
                BuccalVector.TransformBy(transform);
            if (DistalVector != null)
                DistalVector.TransformBy(transform);
            if (FacialAxisPoint != null)
                FacialAxisPoint.TransformBy(transform);
            if (MesialPoint != null)
                MesialPoint.TransformBy(transform);
            if (DistalPoint != null)
                DistalPoint.TransformBy(transform);
            if (MesialEdgePoint != null)
                MesialEdgePoint.TransformBy(transform);
            if (DistalEdgePoint != null)
                DistalEdgePoint.TransformBy(transform);
            if (CutEdgeCenterPoint != null)
                CutEdgeCenterPoint.TransformBy(transform);
            if (GingivaEdgeCenterPoint != null)
                GingivaEdgeCenterPoint.TransformBy(transform);
            if (MolarDistalCuspPoint != null)
                MolarDistalCuspPoint.TransformBy(transform);
            if (MolarMesialCuspPoint != null)
                MolarMesialCuspPoint.TransformBy(transform);
            if (RootResistanceCenter != null)
                RootResistanceCenter.TransformBy(transform);
            if (FacialOcclusalPoint != null)
                FacialOcclusalPoint.TransformBy(transform);
            if (FacialGingivaPoint != null)
                FacialGingivaPoint.TransformBy(transform);
            if (MpccPlane != null)
                MpccPlane.TransformBy(transform);
            if (facialAxisVector != null)
                facialAxisVector.TransformBy(transform);
            if (FpccPlane != null)
                FpccPlane.TransformBy(transform);
            if (FacialNormalVector != null)
                FacialNormalVector.TransformBy(transform);
            if (IntersectionPoints != null)
                IntersectionPoints.ForEach(item =>
                {
                    item.TransformBy(transform);
                });
            if (SurfaceTooth != null)
                SurfaceTooth.TransformBy(transform);
            // The cached list is transformed in place, and it is built first if it was not
            // already.
            if (SurfaceToothList != null)
            {
                foreach (var item in surfaceToothList)
                {
                    item.TransformBy(transform);
                }
            }
            if (BoundPoints != null)
                BoundPoints.ForEach(item =>
                {
                    item.TransformBy(transform);
                });
            OnPropertyChanged("Centroid", "Position", "ExtrusionVector", "BuccalVector", "DistalVector", "MesialPoint", "DistalPoint", "MesialEdgePoint", "DistalEdgePoint", "FacialAxisPoint", "CutEdgeCenterPoint", "GingivaEdgeCenterPoint", "MolarDistalCuspPoint", "MolarMesialCuspPoint", "FacialOcclusalPoint", "FacialGingivaPoint", "MpccPlane", "FacialAxisVector", "FpccPlane", "FacialNormalVector", "BoundPoints");
        }

        /// <summary>
        /// Deep copy: points, vectors, planes, lists and surfaces get new instances, so moving the
        /// copy leaves the source unchanged. Reading Centroid and Position may compute them on the
        /// source first.
        /// </summary>
        public override object Clone()
        {
            // From Entity:
            ToothBase result = (ToothBase)base.Clone();

            result.Num = Num;
            result.IntrusionExtrusion = IntrusionExtrusion;
            result.TranslationBuccalLingual = TranslationBuccalLingual;
            result.TranslationMesialDistal = TranslationMesialDistal;
            result.RotationMesialDistal = RotationMesialDistal;
            result.AngulationMesialDistal = AngulationMesialDistal;
            result.Location = Location;
            result.Side = Side;
            result.ToothIndex = ToothIndex;
            result.IsNewSurface = IsNewSurface;
            // Clone Extended Centroid:
            if (Centroid != null)
                result.Centroid = (Point3D)Centroid.Clone();

            // Assigned to the field directly so the source's radius is kept without recomputing
            // it.
            result.boundingSphereRadius = boundingSphereRadius;

            // Clone Extended Position:
            if (Position != null)
                result.Position = (Point3D)Position.Clone();

            if (ExtrusionVector != null)
                result.ExtrusionVector = (Vector3D)ExtrusionVector.Clone();

            if (BuccalVector != null)
                result.BuccalVector = (Vector3D)BuccalVector.Clone();

            if (DistalVector != null)
                result.DistalVector = (Vector3D)DistalVector.Clone();

            if (MesialPoint != null)
                result.MesialPoint = (Point3D)MesialPoint.Clone();

            if (DistalPoint != null)
                result.DistalPoint = (Point3D)DistalPoint.Clone();

            if (MesialEdgePoint != null)
                result.MesialEdgePoint = (Point3D)MesialEdgePoint.Clone();

            if (DistalEdgePoint != null)
                result.DistalEdgePoint = (Point3D)DistalEdgePoint.Clone();

            if (FacialAxisPoint != null)
                result.FacialAxisPoint = (Point3D)FacialAxisPoint.Clone();

            if (CutEdgeCenterPoint != null)
                result.CutEdgeCenterPoint = (Point3D)CutEdgeCenterPoint.Clone();

            if (GingivaEdgeCenterPoint != null)
                result.GingivaEdgeCenterPoint = (Point3D)GingivaEdgeCenterPoint.Clone();

            if (MolarMesialCuspPoint != null)
                result.MolarMesialCuspPoint = (Point3D)MolarMesialCuspPoint.Clone();

            if (MolarDistalCuspPoint != null)
                result.MolarDistalCuspPoint = (Point3D)MolarDistalCuspPoint.Clone();

            if (RootResistanceCenter != null)
                result.RootResistanceCenter = (Point3D)RootResistanceCenter.Clone();

            if (FacialGingivaPoint != null)
                result.FacialGingivaPoint = (Point3D)FacialGingivaPoint.Clone();

            if (FacialOcclusalPoint != null)
                result.FacialOcclusalPoint = (Point3D)FacialOcclusalPoint.Clone();

            if (MpccPlane != null)
                result.MpccPlane = (Plane)MpccPlane.Clone();

            if (FacialAxisVector != null)
                result.FacialAxisVector = (Vector3D)FacialAxisVector.Clone();

            if (FpccPlane != null)
                result.FpccPlane = (Plane)FpccPlane.Clone();

            if (FacialNormalVector != null)
                result.FacialNormalVector = (Vector3D)FacialNormalVector.Clone();

            if (IntersectionIndex != null)
                result.IntersectionIndex = CopyIntList(IntersectionIndex);

            if (IntersectionPoints != null)
                result.IntersectionPoints = CopyPoint3DList(IntersectionPoints);

            if (BoundPoints != null)
                result.BoundPoints = CopyPoint3DList(BoundPoints);

            if (GingivaPoints != null)
                result.GingivaPoints = GingivaPoints.Select(p => (Point3D)p.Clone()).ToArray();


            if (ToothSur != null)
                result.ToothSur = ToothSur.Clone() as ToothSurface;
            if (ToothSurList != null)
            {
                result.ToothSurList = new List<ToothSurface>();
                foreach (var item in toothSurList)
                {
                    result.toothSurList.Add(item.Clone() as ToothSurface);
                }
            }
            return result;

        }

        /// <summary>
        /// Drops the cached surfaces so the next read of SurfaceToothList rebuilds them from
        /// ToothSurList.
        /// </summary>
        public void ResetSurface()
        {
            try
            {
                if (surfaceTooth != null)
                {
                    surfaceTooth = null;
                }
                if (surfaceToothList != null)
                {
                    surfaceToothList = null;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        #endregion

        #region copy list
        /// <summary>
        /// Null or empty input gives an empty list. Any item that is not an integer throws.
        /// </summary>
        private List<int> ConvertStringToList(string datas)
        {
            if (string.IsNullOrEmpty(datas))
                return new List<int>();
            List<int> list = new List<int>();
            string[] source = datas.Split(',');
            foreach (var item in source)
            {
                list.Add(Convert.ToInt32(item));
            }
            return list;
        }

        /// <summary>
        /// Joins with commas: [3, 7, 9] gives "3,7,9", and an empty list gives "", which reads back
        /// as an empty list.
        /// </summary>
        private string ConvertListToString(List<int> list)
        {
            string source = string.Empty;
            foreach (var item in list)
            {
                if (string.IsNullOrEmpty(source))
                {
                    source = item.ToString();
                }
                else
                {
                    source = string.Format("{0},{1}", source, item);
                }
            }
            return source;
        }

        /// <summary>
        /// Returns a new list with the same values.
        /// </summary>
        public List<int> CopyIntList(List<int> intList)
        {
            List<int> newIntList = new List<int>();
            for (int i = 0; i < intList.Count; i++)
            {
                newIntList.Add(intList[i]);
            }
            return newIntList;
        }

        /// <summary>
        /// Each semicolon-separated item must hold at least three comma-separated numbers, or
        /// indexing throws.
        /// </summary>
        private List<Point3D> ConvertStringToPoint3DList(string datas)
        {
            if (string.IsNullOrEmpty(datas))
                return new List<Point3D>();
            List<Point3D> list = new List<Point3D>();
            string[] source = datas.Split(';');
            foreach (var item in source)
            {
                string[] source2 = item.Split(',');
                list.Add(new Point3D(Convert.ToDouble(source2[0], CultureInfo.InvariantCulture), Convert.ToDouble(source2[1], CultureInfo.InvariantCulture), Convert.ToDouble(source2[2], CultureInfo.InvariantCulture)));
            }
            return list;
        }

        /// <summary>
        /// Writes "x,y,z" per point joined by ';': two points give "1,2,3;4,5,6". Values use the
        /// invariant culture, so no decimal comma gives the reader extra fields.
        /// </summary>
        private string ConvertPoint3DListToString(List<Point3D> list)
        {
            string source = string.Empty;
            foreach (var item in list)
            {
                if (string.IsNullOrEmpty(source))
                {
                    source = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", item.X, item.Y, item.Z);
                }
                else
                {
                    source = string.Format(CultureInfo.InvariantCulture, "{0};{1},{2},{3}", source, item.X, item.Y, item.Z);
                }
            }
            return source;
        }

        /// <summary>
        /// Builds new points from the coordinates, so later changes to the copy do not reach the
        /// source points.
        /// </summary>
        public List<Point3D> CopyPoint3DList(List<Point3D> point3DList)
        {
            List<Point3D> newPoint3DList = new List<Point3D>();
            foreach (var item in point3DList)
            {
                newPoint3DList.Add(new Point3D(item.X, item.Y, item.Z));
            }
            return newPoint3DList;
        }

        #endregion
    }
}
