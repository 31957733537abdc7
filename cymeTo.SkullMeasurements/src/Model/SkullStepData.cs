/*
 * Holds the state of one measuring step: its id, X-ray image, original flag and a set of twelve
 * skull landmarks. It copies those landmarks to and from the static members of MeasurePoints,
 * which every instance shares. SkullStepData creates the landmark set lazily, hands copying into
 * the shared members to SkullFeaturePoints and does copying back itself. Every copy passes each
 * point through StandardMPoint.Clone and skips null source points, so the target keeps whatever it
 * held for that landmark. IsDataIntegrity tells whether all twelve landmarks are present.
 */
using System.Windows.Media.Imaging;
using cyleLio.Core.Model;
using System.Xml.Serialization;

namespace cymeTo.SkullMeasurements.Model
{
    /// <summary>
    /// Notifications go through OnPropertyChanged. IsOriginal, and the landmark copies made by the
    /// sync methods, raise none.
    /// </summary>
    public class SkullStepData : ModelBase
    {
        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        private string currentStepId = string.Empty;

        public string CurrentStepId
        {
            set
            {
                // Raises a notification only when the id actually changes.
                if (currentStepId != value)
                {
                    currentStepId = value;
                    OnPropertyChanged("CurrentStepId");
                }
            }
            get { return currentStepId; }
        }

        private BitmapImage xRayImage;
        private bool isOriginal;

        public bool IsOriginal
        {
            set
            {
                // Stored without a change notification, so bindings do not see updates to this
                // flag.
                isOriginal = value;
            }
            get { return isOriginal; }
        }

        private SkullFeaturePoints skullFeaturePoints;

        public SkullFeaturePoints SkullFeaturePoints
        {
            set
            {
                // Reference comparison, so assigning the same set again raises nothing.
                if (skullFeaturePoints != value)
                {
                    skullFeaturePoints = value;
                    OnPropertyChanged("SkullFeaturePoints");
                }
            }
            get
            {
                // Lazily creates an empty set, so the getter never returns null; creating it
                // raises no notification.
                if (skullFeaturePoints == null)
                {
                    skullFeaturePoints = new SkullFeaturePoints();
                }

                return skullFeaturePoints;
            }
        }

        public BitmapImage XRayImage
        {
            set
            {
                // Notifies only when a different image object is assigned.
                if (xRayImage != value)
                {
                    xRayImage = value;
                    OnPropertyChanged("XRayImage");
                }
            }
            get { return xRayImage; }
        }

        /// <summary>
        /// 将当前骨骼状态特征点同步到MeasurePoints中 用于计算结果
        /// </summary>
        public void SynchroCurrentToMeasurePoints()
        {
            // Goes through the property getter, so an empty set is created first if none exists.
            // It then pushes this step's landmarks into the shared MeasurePoints members.
            SkullFeaturePoints.SyncMeasurePointsWithCurrentData();
        }

        /// <summary>
        /// 将MeasurePoints特征点同步到当前骨骼状态中 
        /// </summary>
        public void SynchroMeasurePointsToCurrent()
        {
            // Pulls each non-null landmark from MeasurePoints into this step's set. Each shared
            // point must be a StandardMPoint; otherwise the 'as' cast gives null and the Clone
            // call throws. The twelve assignments go to plain auto-properties, so nothing is
            // notified even though the set changes.
            if (MeasurePoints.SaddlePoint != null)
            {
                SkullFeaturePoints.SaddlePoint = (MeasurePoints.SaddlePoint as StandardMPoint).Clone() as StandardMPoint;
            }

            if (MeasurePoints.NasalPoint != null)
            {
                SkullFeaturePoints.NasalPoint = (MeasurePoints.NasalPoint as StandardMPoint).Clone() as StandardMPoint;
            }

            if (MeasurePoints.EarPoint != null)
            {
                SkullFeaturePoints.EarPoint = (MeasurePoints.EarPoint as StandardMPoint).Clone() as StandardMPoint;
            }

            if (MeasurePoints.UpperSlotPoint != null)
            {
                SkullFeaturePoints.UpperSlotPoint = (MeasurePoints.UpperSlotPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.UpperIncisorPoint != null)
            {
                SkullFeaturePoints.UpperIncisorPoint = (MeasurePoints.UpperIncisorPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.UpperRootPoint != null)
            {
                SkullFeaturePoints.UpperRootPoint = (MeasurePoints.UpperRootPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.OrbitalPoint != null)
            {
                SkullFeaturePoints.OrbitalPoint = (MeasurePoints.OrbitalPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.LowerSlotPoint != null)
            {
                SkullFeaturePoints.LowerSlotPoint = (MeasurePoints.LowerSlotPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.LowerIncisorPoint != null)
            {
                SkullFeaturePoints.LowerIncisorPoint = (MeasurePoints.LowerIncisorPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.LowerRootPoint != null)
            {
                SkullFeaturePoints.LowerRootPoint = (MeasurePoints.LowerRootPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.ChinPoint != null)
            {
                SkullFeaturePoints.ChinPoint = (MeasurePoints.ChinPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            // A null shared point keeps the step's earlier value instead of clearing it. For
            // example, a step holding a chin point keeps it when MeasurePoints.ChinPoint is null.
            if (MeasurePoints.LowerAnglePoint != null)
            {
                SkullFeaturePoints.LowerAnglePoint = (MeasurePoints.LowerAnglePoint as StandardMPoint).Clone() as StandardMPoint;
            }
        }
    }


    /// <summary>
    /// Twelve landmark slots, one for each StandardMeasurePointType member except UpperCuspPoint.
    /// They are typed MeasurePoint, but every method here casts them to StandardMPoint to copy
    /// them.
    /// </summary>
    public class SkullFeaturePoints
    {
        /// <summary>
        /// 鼻根点
        /// </summary>
        public MeasurePoint SaddlePoint { set; get; }

        /// <summary>
        /// 前鼻棘点
        /// </summary>
        public MeasurePoint NasalPoint { set; get; }

        /// <summary>
        /// 蝶耳点
        /// </summary>
        public MeasurePoint EarPoint { set; get; }

        /// <summary>
        /// 上齿槽凹点
        /// </summary>
        public MeasurePoint UpperSlotPoint { set; get; }

        /// <summary>
        /// 上中切牙切缘点
        /// </summary>
        public MeasurePoint UpperIncisorPoint { set; get; }

        /// <summary>
        /// 上中切牙根点
        /// </summary>
        public MeasurePoint UpperRootPoint { set; get; }

        /// <summary>
        /// 眶点
        /// </summary>
        public MeasurePoint OrbitalPoint { set; get; }

        /// <summary>
        /// 下齿槽凹点
        /// </summary>
        public MeasurePoint LowerSlotPoint { set; get; }

        /// <summary>
        /// 下中切牙切缘点
        /// </summary>
        public MeasurePoint LowerIncisorPoint { set; get; }

        /// <summary>
        /// 下中切牙根点
        /// </summary>
        public MeasurePoint LowerRootPoint { set; get; }

        /// <summary>
        /// 颏前点
        /// </summary>
        public MeasurePoint ChinPoint { set; get; }

        /// <summary>
        /// 下颌角点
        /// </summary>
        public MeasurePoint LowerAnglePoint { set; get; }

        /// <summary>
        /// 数据是否完整
        /// </summary>
        public bool IsDataIntegrity
        {
            get
            {
                // Computed on every read. It is true only when all twelve slots are non-null, so a
                // single missing point, such as a null ChinPoint, makes it false.
                return SaddlePoint != null
                        && NasalPoint != null
                        && EarPoint != null
                        && UpperSlotPoint != null
                        && UpperIncisorPoint != null
                        && UpperRootPoint != null
                        && OrbitalPoint != null
                        && LowerSlotPoint != null
                        && LowerIncisorPoint != null
                        && LowerRootPoint != null
                        && ChinPoint != null
                        && LowerAnglePoint != null;
            }
        }

        /// <summary>
        /// 根据MeasurePoints创建一个特征点集合
        /// </summary>
        /// <returns></returns>
        public static SkullFeaturePoints CreatedFromMeasurePoints()
        {
            // Builds a fresh set from the shared MeasurePoints members. Every slot whose shared
            // point is null stays null in the result, and IsDataIntegrity then shows whether the
            // copy is complete.
            SkullFeaturePoints result = new SkullFeaturePoints();
            if (MeasurePoints.SaddlePoint != null)
            {
                // Each non-null shared point must be a StandardMPoint; otherwise the cast yields
                // null and Clone throws a NullReferenceException.
                result.SaddlePoint = (MeasurePoints.SaddlePoint as StandardMPoint).Clone() as StandardMPoint;
            }

            if (MeasurePoints.NasalPoint != null)
            {
                result.NasalPoint = (MeasurePoints.NasalPoint as StandardMPoint).Clone() as StandardMPoint;
            }

            if (MeasurePoints.EarPoint != null)
            {
                result.EarPoint = (MeasurePoints.EarPoint as StandardMPoint).Clone() as StandardMPoint;
            }

            if (MeasurePoints.UpperSlotPoint != null)
            {
                result.UpperSlotPoint = (MeasurePoints.UpperSlotPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.UpperIncisorPoint != null)
            {
                result.UpperIncisorPoint = (MeasurePoints.UpperIncisorPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.UpperRootPoint != null)
            {
                result.UpperRootPoint = (MeasurePoints.UpperRootPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.OrbitalPoint != null)
            {
                result.OrbitalPoint = (MeasurePoints.OrbitalPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.LowerSlotPoint != null)
            {
                result.LowerSlotPoint = (MeasurePoints.LowerSlotPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.LowerIncisorPoint != null)
            {
                result.LowerIncisorPoint = (MeasurePoints.LowerIncisorPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.LowerRootPoint != null)
            {
                result.LowerRootPoint = (MeasurePoints.LowerRootPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.ChinPoint != null)
            {
                result.ChinPoint = (MeasurePoints.ChinPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (MeasurePoints.LowerAnglePoint != null)
            {
                result.LowerAnglePoint = (MeasurePoints.LowerAnglePoint as StandardMPoint).Clone() as StandardMPoint;
            }

            return result;
        }

        /// <summary>
        /// 将当前特征点同步到MeasurePoints
        /// </summary>
        public void SyncMeasurePointsWithCurrentData()
        {
            // The reverse of CreatedFromMeasurePoints: writes this set's non-null landmarks into
            // the shared MeasurePoints members, replacing what they held. The change is then
            // visible to every SkullStepData and to later CreatedFromMeasurePoints calls.
            if (SaddlePoint != null)
            {
                // Each of this set's points must be a StandardMPoint for the cast and Clone to
                // succeed.
                MeasurePoints.SaddlePoint = (SaddlePoint as StandardMPoint).Clone() as StandardMPoint;
            }

            if (NasalPoint != null)
            {
                MeasurePoints.NasalPoint = (NasalPoint as StandardMPoint).Clone() as StandardMPoint;
            }

            if (EarPoint != null)
            {
                MeasurePoints.EarPoint = (EarPoint as StandardMPoint).Clone() as StandardMPoint;
            }

            if (UpperSlotPoint != null)
            {
                MeasurePoints.UpperSlotPoint = (UpperSlotPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (UpperIncisorPoint != null)
            {
                MeasurePoints.UpperIncisorPoint = (UpperIncisorPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (UpperRootPoint != null)
            {
                MeasurePoints.UpperRootPoint = (UpperRootPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (OrbitalPoint != null)
            {
                MeasurePoints.OrbitalPoint = (OrbitalPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (LowerSlotPoint != null)
            {
                MeasurePoints.LowerSlotPoint = (LowerSlotPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (LowerIncisorPoint != null)
            {
                MeasurePoints.LowerIncisorPoint = (LowerIncisorPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (LowerRootPoint != null)
            {
                MeasurePoints.LowerRootPoint = (LowerRootPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            if (ChinPoint != null)
            {
                MeasurePoints.ChinPoint = (ChinPoint as StandardMPoint).Clone() as StandardMPoint;
            }
            // Null slots leave the matching shared point untouched, so pushing a partial set
            // merges it into MeasurePoints instead of clearing the gaps.
            if (LowerAnglePoint != null)
            {
                MeasurePoints.LowerAnglePoint = (LowerAnglePoint as StandardMPoint).Clone() as StandardMPoint;
            }
        }
    }
}
