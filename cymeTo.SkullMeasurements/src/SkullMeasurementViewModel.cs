/*
 * View model that keeps one SkullStepData per step ID, each with its own X-ray image and landmark
 * set, and switches the displayed step when CurrentStepId or CurrentStepInfo is set. Steps are
 * registered through SetSkullDataForStep, which adds or updates an entry. Selecting a step looks
 * the entry up, has it copy its landmarks into MeasurePoints, and publishes its image through
 * XRayPhoto. MeasurePointList is rebuilt from MeasurePoints on every read, so raising its change
 * notification is enough for bindings to see the selected step's landmarks.
 */
using cymeTo.SkullMeasurements.Enums;
using cymeTo.SkullMeasurements.Model;
using cyleLio.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
namespace cymeTo.SkullMeasurements
{
    public class SkullMeasurementViewModel : ModelBase
    {
        string currentStepId = string.Empty;
        Tuple<string, int> currentStepInfo;

        List<SkullStepData> skullStepDataSet;
        MeasureMode measureMode;

        List<MeasurePoint> measurePointList;
        BitmapImage xRayPhoto;

        public MeasureMode MeasureMode
        {
            get { return measureMode; }
            set
            {
                if (measureMode != value)
                {
                    measureMode = value;
                    OnPropertyChanged("MeasureMode");
                }
            }
        }

        public string CurrentStepId
        {
            get { return currentStepId; }

            set
            {
                // The step handler runs before the notification, so listeners of CurrentStepId
                // already see the new XRayPhoto and landmarks.
                if (currentStepId != value)
                {
                    currentStepId = value;
                    OnCurrentStepIdChanged(value);
                    OnPropertyChanged("CurrentStepId");
                }
            }
        }

        // Item1: stepId; Item2: stepNum, 0 for original image
        public Tuple<string, int> CurrentStepInfo
        {
            get { return currentStepInfo; }
            // Unlike the other setters, this one has no equality check: assigning the same tuple
            // again repeats the lookup and all notifications.
            set {
                currentStepInfo = value;
                OnCurrentStepInfoChanged(value);
                OnPropertyChanged("CurrentStepInfo");
            }
        }
        

        public List<SkullStepData> SkullStepDataSet {

            get
            {
                // Created lazily on first read so SetSkullDataForStep can always add to it; the
                // step-change handlers check the field instead, so they return early rather than
                // create an empty list.
                if (skullStepDataSet == null)
                {
                    skullStepDataSet = new List<SkullStepData>();
                }
                return skullStepDataSet;
            }
            set
            {
                if (skullStepDataSet != value)
                {
                    skullStepDataSet = value;
                    OnPropertyChanged("SkullStepDataSet");
                }
            }
        }


        public List<MeasurePoint> MeasurePointList
        {
            get
            {
                // Every read returns a new list of the twelve landmarks in this fixed order, taken
                // from MeasurePoints at that moment; a list stored through the setter is
                // overwritten on the next read.
                measurePointList = new List<MeasurePoint>()
                {
                    MeasurePoints.SaddlePoint, 
                    MeasurePoints.NasalPoint, 
                    MeasurePoints.EarPoint,
                    
                    MeasurePoints.UpperSlotPoint,
                    MeasurePoints.UpperIncisorPoint,
                    MeasurePoints.UpperRootPoint, 

                    MeasurePoints.OrbitalPoint,

                    MeasurePoints.LowerSlotPoint,
                    MeasurePoints.LowerRootPoint, 
                    MeasurePoints.LowerIncisorPoint,
                    MeasurePoints.ChinPoint,
                    MeasurePoints.LowerAnglePoint 
                };
                return measurePointList;
            }
            set
            {
                if (measurePointList != value)
                {
                    measurePointList = value;
                    OnPropertyChanged("MeasurePointList");
                }
            }
        }

        public BitmapImage XRayPhoto
        {
            get { return xRayPhoto; }

            set
            {
                if (xRayPhoto != value)
                {
                    xRayPhoto = value;
                    OnPropertyChanged("XRayPhoto");
                }
            }
        }

        void OnCurrentStepIdChanged(string value)
        {
            if (skullStepDataSet == null)
            {
                return;
            }

            // SingleOrDefault returns null when no step has this ID, leaving the display
            // unchanged, and throws if two entries share it; SetSkullDataForStep reuses an
            // existing entry by ID, so it does not add a second one.
            SkullStepData findStepData = skullStepDataSet.SingleOrDefault(item => item.CurrentStepId == value);
            if (findStepData == null)
            {
                return;
            }

            findStepData.SynchroCurrentToMeasurePoints();
            XRayPhoto = findStepData.XRayImage;
            // The XRayPhoto setter only notifies for a new image reference, so XRayPhoto is raised
            // again here for a step whose image is the same object, and MeasurePointList is raised
            // so bindings re-read the landmarks.
            OnPropertyChanged("MeasurePointList");
            OnPropertyChanged("XRayPhoto");
        }

        // stepInfo first is stepId, second is stepNum
        void OnCurrentStepInfoChanged(Tuple<string, int> stepInfo)
        {
            if (skullStepDataSet == null)
            {
                return;
            }

            string stepId = stepInfo.Item1;
            int stepNum = stepInfo.Item2;

            SkullStepData findStepData = null;
            // A step number of 0 selects the entry flagged IsOriginal whatever the ID, e.g.
            // ("any", 0) shows the original; any other number matches by ID, e.g. ("s2", 3) shows
            // step "s2".
            if (stepNum == 0)
            {
                findStepData = skullStepDataSet.SingleOrDefault(item => item.IsOriginal);
            }
            else
            {
                findStepData = skullStepDataSet.SingleOrDefault(item => item.CurrentStepId == stepId || stepNum == 0);
            }

            if (findStepData == null)
            {
                return;
            }

            findStepData.SynchroCurrentToMeasurePoints();
            XRayPhoto = findStepData.XRayImage;
            OnPropertyChanged("MeasurePointList");
            OnPropertyChanged("XRayPhoto");
        }

        public void SetSkullDataForStep(string stepId, bool isOriginal = false,
            SkullFeaturePoints skullFeaturePoints = null, BitmapImage xrayImage = null)
        {
            SkullStepData retStepData = null;

            SkullStepData findStepData = SkullStepDataSet.SingleOrDefault(item => item.CurrentStepId == stepId);
            if (findStepData != null)
            {
                retStepData = findStepData;
            }
            else
            {
                retStepData = new SkullStepData();
                SkullStepDataSet.Add(retStepData);
            }
            // ID and IsOriginal are written on both paths; since isOriginal defaults to false,
            // calling SetSkullDataForStep("s1") on an entry added with isOriginal true clears that
            // flag.
            retStepData.CurrentStepId = stepId;
            retStepData.IsOriginal = isOriginal;

            // A null image or null feature points keeps the entry's previous value, so a later
            // call can update just one of them.
            if (xrayImage != null)
            {
                retStepData.XRayImage = xrayImage;
            }

            if (skullFeaturePoints != null)
            {
                retStepData.SkullFeaturePoints = skullFeaturePoints;
            }
        }
    }
}
