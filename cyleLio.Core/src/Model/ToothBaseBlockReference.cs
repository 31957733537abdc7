/*
 * Wraps a ToothBase record in an Eyeshot BlockReference so one tooth can sit in a 3D scene with
 * its own landmark points, local axis vectors and tooth numbering. Most landmark and axis getters
 * copy the matching value from EntityRefed by reflection the first time they are read, and from
 * then on return the copy held here. Edits made through these setters therefore leave the
 * ToothBase untouched. Setters on landmark points raise PropertyChanged only when a different
 * reference is assigned. Num and every member derived from it read through EntityRefed, so
 * EntityRefed must be set before any of them is used.
 */
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// 牙体结构
    /// </summary>
    public class ToothBaseBlockReference : BlockReference, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Cache for Quad. Zero means not yet computed. Once filled it is not recomputed, even if
        /// EntityRefed changes later.
        /// </summary>
        private int quad;
        /// <summary>
        /// 原始牙体结构信息（为方面快速冷备份）
        /// </summary>

        private ToothBase entityRefed;
        /// <summary>
        /// Raised by OnPropertyChanged from the notifying setters. Position, the three axis vectors
        /// and BeautifySurfaceToothCopy change without raising it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check lets setters run safely when nothing has subscribed yet, such as during
        /// construction.
        /// </summary>
        protected void OnPropertyChanged(string propertyChanged)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
        }
        /// <summary>
        /// Num is a sequential number stored as a string. It is read straight from entityRefed with
        /// no null guard, so it fails until EntityRefed is set.
        /// </summary>
        public string Num
        {
            get
            {
                return this.entityRefed.Num;
            }
        }

        public string FDINum
        {
            get
            {
                return ConvertNumToFDINum(this.Num);
            }
        }
        public int Quad
        {
            get
            {
                if (this.quad == 0)
                {
                    // Groups each run of eight numbers into one quadrant. For example, Num 12
                    // gives (11 / 8) + 1 = 2, and Num 17 gives (16 / 8) + 1 = 3.
                    this.quad = (this.Num.ToInt32() - 1) / 8 + 1;
                }
                return this.quad;
            }
        }
        /// <summary>
        /// 牙体信息参照
        /// </summary>
        public ToothBase EntityRefed
        {
            get
            {
                return this.entityRefed;
            }
            set
            {
                // Only reference inequality is tested. Assigning the same instance again raises no
                // event.
                if (this.entityRefed != value)
                {
                    this.entityRefed = value;
                    OnPropertyChanged("EntityRefed");
                }
            }
        }

        private Surface surTooth = null;
        /// <summary>
        /// 牙体模型
        /// </summary>
        public Surface SurTooth
        {
            get
            {
                return this.surTooth;
            }
            set
            {
                if (this.surTooth != value)
                {
                    this.surTooth = value;
                    OnPropertyChanged("SurTooth");
                }
            }
        }

        #region 美化部分



        private List<Surface> beautifySurfaceTooth = null;
        /// <summary>
        /// 处理后的牙体模型集合。
        /// </summary>
        public List<Surface> BeautifySurfaceTooth
        {
            get
            {
                return this.beautifySurfaceTooth;
            }
            set
            {
                // Notification fires only when a new list instance is assigned. Adding or removing
                // surfaces in the existing list raises nothing.
                if (this.beautifySurfaceTooth != value)
                {
                    this.beautifySurfaceTooth = value;
                    OnPropertyChanged("BeautifySurfaceTooth");
                }
            }
        }
        /// <summary>
        /// A public field, so assigning it bypasses PropertyChanged.
        /// </summary>
        public Surface BeautifySurfaceToothCopy = null;



        private Point3D mesialPoint;
        public Point3D MesialPoint
        {
            get
            {
                // On first read, the point is copied from EntityRefed rather than shared. Once the
                // copy exists, later changes to the ToothBase point are not seen here. If
                // EntityRefed or its point is null, this getter returns null and tries again on
                // the next read.
                if ((this.mesialPoint == null) && this.EntityRefed != null && this.EntityRefed.MesialPoint != null)
                    this.mesialPoint = CloneObject(this.EntityRefed.MesialPoint) as Point3D;
                return this.mesialPoint;
            }
            set
            {
                if (this.mesialPoint != value)
                {
                    this.mesialPoint = value;
                    OnPropertyChanged("MesialPoint");
                }
            }
        }
        private Point3D distalPoint;
        public Point3D DistalPoint
        {
            get
            {
                if ((this.distalPoint == null) && this.EntityRefed != null && this.EntityRefed.DistalPoint != null)
                    this.distalPoint = CloneObject(this.EntityRefed.DistalPoint) as Point3D;
                return this.distalPoint;
            }
            set
            {
                if (this.distalPoint != value)
                {
                    this.distalPoint = value;
                    OnPropertyChanged("DistalPoint");
                }
            }
        }
        private Point3D mesialEdgePoint;
        public Point3D MesialEdgePoint
        {
            get
            {
                if ((this.mesialEdgePoint == null) && this.EntityRefed != null && this.EntityRefed.MesialEdgePoint != null)
                    this.mesialEdgePoint = CloneObject(this.EntityRefed.MesialEdgePoint) as Point3D;
                return this.mesialEdgePoint;
            }
            set
            {
                if (this.mesialEdgePoint != value)
                {
                    this.mesialEdgePoint = value;
                    OnPropertyChanged("MesialEdgePoint");
                }
            }
        }
        private Point3D distalEdgePoint;
        public Point3D DistalEdgePoint
        {
            get
            {
                if ((this.distalEdgePoint == null) && this.EntityRefed != null && this.EntityRefed.DistalEdgePoint != null)
                    this.distalEdgePoint = CloneObject(this.EntityRefed.DistalEdgePoint) as Point3D;
                return this.distalEdgePoint;
            }
            set
            {
                if (this.distalEdgePoint != value)
                {
                    this.distalEdgePoint = value;
                    OnPropertyChanged("DistalEdgePoint");
                }
            }
        }

        private Point3D facialAxisPoint;
        public Point3D FacialAxisPoint
        {
            get
            {
                if ((this.facialAxisPoint == null) && this.EntityRefed != null && this.EntityRefed.FacialAxisPoint != null)
                    this.facialAxisPoint = CloneObject(this.EntityRefed.FacialAxisPoint) as Point3D;
                return this.facialAxisPoint;
            }
            set
            {
                if (this.facialAxisPoint != value)
                {
                    this.facialAxisPoint = value;
                    OnPropertyChanged("FacialAxisPoint");
                }
            }
        }
        /// <summary>
        /// 切缘中心点
        /// </summary>
        private Point3D cutEdgeCenterPoint;
        public Point3D CutEdgeCenterPoint
        {
            get
            {
                if ((this.cutEdgeCenterPoint == null) && this.EntityRefed != null && this.EntityRefed.CutEdgeCenterPoint != null)
                    this.cutEdgeCenterPoint = CloneObject(this.EntityRefed.CutEdgeCenterPoint) as Point3D;
                return this.cutEdgeCenterPoint;
            }
            set
            {
                if (this.cutEdgeCenterPoint != value)
                {
                    this.cutEdgeCenterPoint = value;
                    OnPropertyChanged("CurEdgeCenterPoint");
                }
            }
        }
        private Point3D gingivaEdgeCenterPoint;
        /// <summary>
        /// 龈边缘中心点
        /// </summary>
        public Point3D GingivaEdgeCenterPoint
        {
            get
            {
                if ((this.gingivaEdgeCenterPoint == null) && this.EntityRefed != null && this.EntityRefed.GingivaEdgeCenterPoint != null)
                    this.gingivaEdgeCenterPoint = CloneObject(this.EntityRefed.GingivaEdgeCenterPoint) as Point3D;
                return this.gingivaEdgeCenterPoint;
            }
            set
            {
                if (this.gingivaEdgeCenterPoint != value)
                {
                    this.gingivaEdgeCenterPoint = value;
                    OnPropertyChanged("GingivaEdgeCenterPoint");
                }
            }
        }
        /// <summary>
        ///  牙根阻力中心
        /// </summary>
        private Point3D rootResistanceCenter;
        public Point3D RootResistanceCenter
        {
            get
            {
                if ((this.rootResistanceCenter == null) && this.EntityRefed != null && this.EntityRefed.RootResistanceCenter != null)
                    this.rootResistanceCenter = CloneObject(this.EntityRefed.RootResistanceCenter) as Point3D;
                return this.rootResistanceCenter;
            }
            set
            {
                if (this.rootResistanceCenter != value)
                {
                    this.rootResistanceCenter = value;
                    OnPropertyChanged("RootAssumeCenterPoint");
                }
            }
        }
        /// <summary>
        /// 近中颊尖中心点
        /// </summary>
        private Point3D molarMesialCuspPoint;
        public Point3D MalorMesialCuspPoint
        {
            get
            {
                // Unlike the other landmark getters, this one recopies from EntityRefed whenever
                // the cached value is null or differs from the ToothBase point under !=. A value
                // assigned through the setter can therefore be replaced on the next read while the
                // ToothBase holds a non-null point. EntityRefed is dereferenced without a check,
                // so it must be set.
                if (this.molarMesialCuspPoint == null ||
                   (this.EntityRefed.MolarMesialCuspPoint != null && this.molarMesialCuspPoint != this.EntityRefed.MolarMesialCuspPoint))
                    this.molarMesialCuspPoint = CloneObject(this.EntityRefed.MolarMesialCuspPoint) as Point3D;
                return this.molarMesialCuspPoint;
            }
            set
            {
                if (this.molarMesialCuspPoint != value)
                {
                    this.molarMesialCuspPoint = value;
                    OnPropertyChanged("MalorMesialCuspPoint");
                }
            }
        }
        /// <summary>
        /// 远中颊尖中心点
        /// </summary>
        private Point3D molarDistalCusPoint;
        public Point3D MalorDistalCuspPoint
        {
            get
            {
                // Same refresh rule as MalorMesialCuspPoint. The cached point is recopied whenever
                // it is null or differs from EntityRefed's MolarDistalCuspPoint, and EntityRefed
                // must be set.
                if (this.molarDistalCusPoint == null ||
                   (this.EntityRefed.MolarDistalCuspPoint != null && this.molarDistalCusPoint != this.EntityRefed.MolarDistalCuspPoint))
                    this.molarDistalCusPoint = CloneObject(this.EntityRefed.MolarDistalCuspPoint) as Point3D;
                return this.molarDistalCusPoint;
            }
            set
            {
                if (this.molarDistalCusPoint != value)
                {
                    this.molarDistalCusPoint = value;
                    OnPropertyChanged("MalorDistalPoint");
                }
            }
        }

        /// <summary>
        /// 近中舌嵴中心点
        /// </summary>

        private Point3D gingivaMesialLingualPoint;
        public Point3D GingivaMesialLigualPoint
        {
            get
            {
                // These four gingiva ridge points have no fallback to EntityRefed. They stay null
                // until something assigns them.
                return this.gingivaMesialLingualPoint;
            }
            set
            {
                if (this.gingivaMesialLingualPoint != value)
                {
                    this.gingivaMesialLingualPoint = value;
                    OnPropertyChanged("GingivaMesialLigualPoint");
                }
            }
        }
        /// <summary>
        /// 近中唇嵴中心点
        /// </summary>
        private Point3D gingivaMesialLipPoint;
        public Point3D GingivaMesialLipPoint
        {
            get
            {
                return this.gingivaMesialLipPoint;
            }
            set
            {
                if (this.gingivaMesialLipPoint != value)
                {
                    this.gingivaMesialLipPoint = value;
                    OnPropertyChanged("GingivaMesialLipPoint");
                }
            }
        }
        /// <summary>
        /// 远中舌嵴中心点
        /// </summary>
        private Point3D gingivaDistalLigualPoint;
        public Point3D GingivaDistalLigualPoint
        {
            get
            {
                return this.gingivaDistalLigualPoint;
            }
            set
            {
                if (this.gingivaDistalLigualPoint != value)
                {
                    this.gingivaDistalLigualPoint = value;
                    OnPropertyChanged("GingivaDistalLigualPoint");
                }
            }
        }
        /// <summary>
        /// 远中唇嵴中心点
        /// </summary>
        private Point3D gingivaDistalLipPoint;
        public Point3D GingivaDistalLipPoint
        {
            get
            {
                return this.gingivaDistalLipPoint;
            }
            set
            {
                if (this.gingivaDistalLipPoint != value)
                {
                    this.gingivaDistalLipPoint = value;
                    OnPropertyChanged("GingivaDistalLipPoint");
                }
            }
        }

        /// <summary>
        /// 牙位所有面切割索引
        /// </summary>
        public List<int> IntersectionIndexSet
        {
            get
            {
                // Returns the ToothBase's own list instance, not a copy. Changes made through it
                // alter EntityRefed directly.
                return this.entityRefed.IntersectionIndex;
            }
        }
        /// <summary>
        /// 牙位面切割点集
        /// </summary>
        public List<Point3D> IntersectionPointSet
        {
            get
            {
                // Like IntersectionIndexSet, this returns the ToothBase's list itself.
                return this.entityRefed.IntersectionPoints;
            }
        }

        private Point3D position;

        public Point3D Position
        {
            get
            {
                // Lazily cloned like the landmark points. The setter stores the value without
                // notification, and storing null makes the next read copy from EntityRefed again.
                if ((this.position == null) && this.EntityRefed != null)
                    this.position = CloneObject(this.EntityRefed.Position) as Point3D;
                return this.position;
            }
            set { this.position = value; }
        }
        private Vector3D extrusionVector;
        public Vector3D ExtrusionVectorAxisZ
        {
            get
            {
                // The cached vector is reloaded from EntityRefed when it is null or still equals
                // the default Z axis. The cast compares components as points. As a result,
                // explicitly setting AxisZ here is indistinguishable from "unset", and the next
                // read returns the ToothBase vector instead.
                if (this.extrusionVector == null || (Point3D)this.extrusionVector == (Point3D)Vector3D.AxisZ)
                {
                    if (this.EntityRefed != null)
                        this.extrusionVector = CloneObject(this.EntityRefed.ExtrusionVector) as Vector3D;
                }
                return this.extrusionVector;

            }
            set
            {
                this.extrusionVector = value;
            }
        }
        private Vector3D buccalVector;
        public Vector3D BuccalVectorAxisX
        {
            get
            {
                // Same fallback as ExtrusionVectorAxisZ. A null value or the default X axis is
                // treated as unset and is replaced by a copy of EntityRefed's BuccalVector.
                if (this.buccalVector == null || (Point3D)this.buccalVector == (Point3D)Vector3D.AxisX)
                {
                    if (this.EntityRefed != null)
                        this.buccalVector = CloneObject(this.EntityRefed.BuccalVector) as Vector3D;
                }
                return this.buccalVector;

            }
            set
            {
                this.buccalVector = value;
            }
        }
        private Vector3D distalVector;
        public Vector3D DistalVectorAxisY
        {
            get
            {
                // Same fallback as the other two axes. A null value or the default Y axis is
                // treated as unset and is replaced by a copy of EntityRefed's DistalVector.
                if (this.distalVector == null || (Point3D)this.distalVector == (Point3D)Vector3D.AxisY)
                {
                    if (this.EntityRefed != null)
                        this.distalVector = CloneObject(this.EntityRefed.DistalVector) as Vector3D;
                }
                return this.distalVector;

            }
            set
            {
                this.distalVector = value;
            }
        }
        private double? toothWidth;
        /// <summary>
        /// 获得牙体的宽度
        /// </summary>
        public double ToothWidth
        {
            get
            {
                // Computed once and kept. Later edits to the mesial or distal points do not update
                // the width.
                if (!this.toothWidth.HasValue)
                    this.toothWidth = GetToothWidth();
                return (double)this.toothWidth;
            }
        }
        private DentalUpperLowerKind location;
        /// <summary>
        /// 位置  上颌牙或者下颌牙
        /// </summary>
        public DentalUpperLowerKind DentalLocation
        {
            get
            {
                // When the stored value counts as empty, it is derived from Num. Numbers up to 16
                // are Upper and the rest are Lower, so Num 16 is Upper and Num 17 is Lower. The
                // derived value is stored without raising PropertyChanged.
                if (this.location.IsEmpty())
                    this.location = this.Num.ToInt32() <= 16 ? DentalUpperLowerKind.Upper : DentalUpperLowerKind.Lower;
                return this.location;
            }
            set
            {
                if (this.location != value)
                {
                    this.location = value;
                    OnPropertyChanged("DentalLocation");
                }
            }
        }
        public ToothType Type
        {
            get
            {
                int toothNumB = this.Num.ToInt32();
                // Yields the position inside the quadrant, using the same formula as
                // ConvertNumToFDINum. Odd quadrants count down and even ones count up. For
                // example, Num 3 is in quadrant 1 (odd), so the position is 8 - 2 = 6. Num 12 is
                // in quadrant 2 (even), so the position is (11 % 8) + 1 = 4.
                int toothNumP = ((((toothNumB - 1) / 8) + 1) % 2) == 0 ? ((toothNumB - 1) % 8) + 1 : 8 - ((toothNumB - 1) % 8);
                // Turns position p into a single bit flag. For example, position 6 gives 1 << 5 =
                // 32, and position 1 gives 1.
                return (ToothType)(1 << (toothNumP - 1));
            }

        }

        private AgeGroup ageStage;
        /// <summary>
        /// 获取牙齿的年龄阶段
        /// </summary>
        public AgeGroup AgeStage
        {
            get
            {
                return this.ageStage;
            }
        }
        #endregion


        #region Construct
        /// <summary>
        /// initialize  instance object
        /// </summary>
        public ToothBaseBlockReference()
            : base(new Identity(), Guid.NewGuid().ToString())
        {
        }
        public ToothBaseBlockReference(Transformation trans, string blockName)
            : base(trans, blockName)
        {
        }
        /// <summary>
        /// Uses an identity transformation. The temporary GUID block name passed to the base
        /// constructor is immediately replaced below.
        /// </summary>
        public ToothBaseBlockReference(ToothBase tbr)
            :base(new Identity(),Guid.NewGuid().ToString())
        {
            // Block name becomes "Tooth_" followed by Num, for example "Tooth_12". Reading tbr.Num
            // here requires tbr to be non-null.
            this.BlockName = "Tooth_" + tbr.Num;
            // Assigned through the property, so PropertyChanged is raised. No handler can be
            // attached yet at this point.
            this.EntityRefed = tbr;
        }
        #endregion

        #region Move
        /// <summary>相对TransMax坐标转换</summary>

        public event PositionChangedEventHandler PositionChanged;

        /// <summary>
        /// Forwards the relative transformation and the upper/lower flag to PositionChanged
        /// subscribers, and does nothing when there are none.
        /// </summary>
        protected void OnPositionChanged(Transformation relativeTransformation, bool isUpper)
        {
            if (this.PositionChanged != null)
                PositionChanged(this, new PositionChangedEventArgs(relativeTransformation, isUpper));
        }
        #endregion


        #region ConvertMethod
        /// <summary>
        /// Num to FDINum
        /// </summary>
        public static string ConvertNumToFDINum(string num)
        {
            // Num must parse to an integer through the ToInt32 extension.
            int numB = num.ToInt32();
            int quad = (numB - 1) / 8 + 1;
            // Produces "quadrant.position". For example, Num 3 gives "1.6", Num 12 gives "2.4",
            // and Num 17 gives "3.8". Values 1 to 32 keep both parts to one digit, which is the
            // form ConvertFDINumToNum accepts.
            return string.Format("{0}.{1}", quad, quad % 2 == 0 ? ((numB - 1) % 8) + 1 : 8 - ((numB - 1) % 8));
        }
        /// <summary>
        /// FDINum to Num
        /// </summary>
        public static string ConvertFDINumToNum(string FDINum)
        {
            // Accepts only the three-character form "d.d". Anything else, including null, returns
            // an empty string rather than throwing.
            if (string.IsNullOrEmpty(FDINum)
            || FDINum.Length != 3
            || FDINum.ToCharArray()[1] != '.')
            {
                return string.Empty;
            }

            char[] chars = FDINum.ToCharArray();
            // Convert.ToInt32 throws FormatException if either outer character is not a digit. The
            // length and dot checks do not cover that case.
            int left = Convert.ToInt32(chars[0].ToString());
            int right = Convert.ToInt32(chars[2].ToString());
            int num = 0;


            // Inverts ConvertNumToFDINum. In even quadrants the position counts up, and in odd
            // ones it counts down from 8. For example, "2.4" gives 8 + 4 = 12, and "1.6" gives 0 +
            // 9 - 6 = 3. Both round-trip with the forward conversion.
            if (left % 2 == 0)
            {
                num = (left - 1) * 8 + right;
            }
            else
            {
                num = (left - 1) * 8 + 9 - right;
            }
            return num.ToString();

        }
        #endregion
        #region LocalAxis
        public cymeTo.MethodAlgorithm.LocalAxis GetLocalAxis()
        {
            // Reading these four properties triggers their lazy copies from EntityRefed. Any of
            // them can be null if neither this instance nor the ToothBase supplies a value.
            return new LocalAxis(this.Position, this.BuccalVectorAxisX, this.DistalVectorAxisY, this.ExtrusionVectorAxisZ);
        }
        #endregion

        #region GetToothWidth
        /// <summary>
        /// 获取牙齿的宽度
        /// </summary>
        /// <returns></returns>
        private double GetToothWidth()
        {
            Point3D mesial, distal;
            // Prefers the edge points and falls back to the plain mesial/distal pair only when an
            // edge point is missing. The two sources are never mixed. With neither pair complete,
            // the width is 0.
            if (this.MesialEdgePoint != null && this.DistalEdgePoint != null)
            {
                mesial = this.MesialEdgePoint;
                distal = this.DistalEdgePoint;
            }
            else if (this.MesialPoint != null && this.DistalPoint != null)
            {
                mesial = this.MesialPoint;
                distal = this.DistalPoint;
            }
            else
                return 0;
            // Z is dropped, so the width is the distance in the XY plane only. For example, mesial
            // (0,0,5) and distal (3,4,-2) give sqrt(9 + 16) = 5.
            return Point3D.Distance(new Point3D(mesial.X, mesial.Y, 0), new Point3D(distal.X, distal.Y, 0));
        }
        #endregion

        #region AutoCopy
        protected object CloneObject(object o)
        {
            if (o == null)
                return null;
            //通过反射，获取对象的类
            Type type = o.GetType();

            //根据对象中的属性列表，赋值属性

            PropertyInfo[] properties = type.GetProperties();

            // Builds the copy through the type's public parameterless constructor. A type without
            // one cannot be cloned here.
            object oclone = type.InvokeMember("", BindingFlags.CreateInstance, null, o, null);

            foreach (PropertyInfo p in properties)
            {
                // Copies only public properties that have setters, one level deep. Read-only state
                // is left at the constructor's defaults, and reference-typed values end up shared
                // between the original and the copy.
                if (p.CanWrite)
                {
                    object objV = p.GetValue(o, null);
                    p.SetValue(oclone, objV, null);
                }
            }

            return oclone;
        }
        #endregion
    }
}
