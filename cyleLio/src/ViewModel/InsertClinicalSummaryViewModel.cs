/*
 * Keeps a clinical summary made of many observable collections, one per examined item, where every
 * entry is tagged with the insert step it came from. LoadData() fetches every InsertClinical
 * record for Helper.PatientInfo.id, caches them and shows step 0. LoadData(int, bool) then adds a
 * step by turning its record and photos into one entry per collection, or removes a step through
 * ClearData(int). All collections share one ordering by step Id, so a single insert position found
 * in the facial photo list is reused for every collection. Numeric check codes become text through
 * GetClinicalCheckString, which reads a LocalizableDescriptionAttribute off the matching enum
 * member. ClearData() has to run before any step is loaded, because it is what creates the list of
 * loaded step indices.
 */
using cyleLio.Common;
using cyleLio.Model;
using cyleLio.Properties;
using cymeTo.ClinicalDiagnosis;
using cymeTo.ClinicalDiagnosis.Commons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// Holds the summary the view binds to and the step bookkeeping behind it; change notifications
    /// go through OnPropertyChanged from ViewModelBase for its two settable properties.
    /// </summary>
    public class InsertClinicalSummaryViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for ClinicalSummaryDatas; it stays null until the getter first runs or a
        /// value is set, and ClearData() replaces it as a whole.
        /// </summary>
        private ClinicalSummary clinicalSummaryDatas;
        /// <summary>
        /// Every InsertClinical record of the current patient as returned by DAL in LoadData().
        /// LoadData(int, bool) looks a step up here by step_num, so this list has to be filled
        /// before any step is added, or that lookup fails on a null source.
        /// </summary>
        private List<InsertClinical> insertClinicalDatas;

        /// <summary>
        /// 保存插入诊断的Id，用来插入诊断扩展用
        /// </summary>
        private List<int> insertStepIndex;

        /// <summary>
        /// Free text exposed to the view; no other member of this class reads or writes it.
        /// </summary>
        private string description;

        public ClinicalSummary ClinicalSummaryDatas
        {
            get
            {
                // Lazy creation means bindings and the loaders always get an instance, even before
                // ClearData() or a setter has run.
                if (clinicalSummaryDatas == null)
                {
                    clinicalSummaryDatas = new ClinicalSummary();
                }
                return clinicalSummaryDatas;
            }

            set
            {
                // Notification is raised only when a different instance is assigned, so setting
                // the same summary again does not refresh the view.
                if (clinicalSummaryDatas != value)
                {
                    clinicalSummaryDatas = value;
                    OnPropertyChanged("ClinicalSummaryDatas");
                }
            }
        }

        /// <summary>
        /// Looked up through Helper.GetMainWindow() on every access rather than stored;
        /// LoadData(int, bool) reads the patient photos and the list of insert steps from its VM.
        /// </summary>
        private MainWindow MainWindow
        {
            get
            {
                // Because nothing is cached, each read sees whatever window Helper returns at that
                // moment.
                return Helper.GetMainWindow();
            }
        }

        /// <summary>
        /// Plain notifying property: the event fires only when the new text differs from the
        /// current one.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Refreshes the display text of every loaded entry. Each entry gets a new Title from the
        /// title template with its Id as {0} and its Time as {1}, and each coded ClinicalResult
        /// entry also gets Value recomputed from Value_Id with the same check type LoadData(int,
        /// bool) used for that collection. The two tooth space collections are not touched here, so
        /// their Value, which holds a formatted number rather than a code, keeps its loaded text,
        /// and they get no Title from this handler.
        /// </summary>
        private void ClinicalSummaryDatas_PropertyChanged(object sender, EventArgs e)
        {
            // Left and right molar collections both decode with IntraoralMolarRelationShips, as
            // both jaw collections use ClinicalJawType; each pairing here has to match the type
            // used when the entry was built, or Value would show the text of a different enum.
            this.LoadLaterTooth(ClinicalSummaryDatas.MouthCheckDatas.MalorRelationShipLeftSide, ClinicalCheckType.IntraoralMolarRelationShips);
            this.LoadLaterTooth(ClinicalSummaryDatas.MouthCheckDatas.InsicorConver, ClinicalCheckType.IntraoralIncisorCoverTypes);
            // Photo and Wrong collections carry no code to translate, so only their Title is
            // rebuilt.
            this.LoadLaterTime(ClinicalSummaryDatas.FacialCheckDatas.Photos);
            this.LoadLaterTooth(ClinicalSummaryDatas.MouthCheckDatas.IncisorCenterLineLower, ClinicalCheckType.IntraoralIncisorCenterLineTypes);
            this.LoadLaterTooth(ClinicalSummaryDatas.FacialCheckDatas.LipContour, ClinicalCheckType.ClinicalLipContour);
            this.LoadLaterTooth(ClinicalSummaryDatas.FacialCheckDatas.ChinCenterLine, ClinicalCheckType.ClinicalChinCenterLine);
            this.LoadLaterTooth(ClinicalSummaryDatas.FacialCheckDatas.JawMandibulary, ClinicalCheckType.ClinicalJawType);
            this.LoadLaterTooth(ClinicalSummaryDatas.FacialCheckDatas.SideFaceTypes, ClinicalCheckType.ClinicalSideFaceType);
            this.LoadLaterTooth(ClinicalSummaryDatas.MouthCheckDatas.Dentition, ClinicalCheckType.IntraoralDentitionTypes);
            this.LoadLaterTooth(ClinicalSummaryDatas.FacialCheckDatas.UnderSurface, ClinicalCheckType.ClinicalOneThirdUnderSurface);
            this.LoadLaterTooth(ClinicalSummaryDatas.OtherCheckDatas.OralHygiene, ClinicalCheckType.OralHygiene);
            this.LoadLaterTooth(ClinicalSummaryDatas.OtherCheckDatas.GingivalRecession, ClinicalCheckType.GingivalRecession);
            this.LoadLaterTooth(ClinicalSummaryDatas.FacialCheckDatas.FaceTypes, ClinicalCheckType.ClinicalFaceTypes);
            this.LoadLaterTooth(ClinicalSummaryDatas.OtherCheckDatas.JointActivity, ClinicalCheckType.JointActivity);
            this.LoadLaterTooth(ClinicalSummaryDatas.FacialCheckDatas.LipClosed, ClinicalCheckType.ClinicalLipsClosed);
            this.LoadLaterTooth(ClinicalSummaryDatas.OtherCheckDatas.PeriodontalStone, ClinicalCheckType.PeriodontalStone);
            this.LoadLaterTooth(ClinicalSummaryDatas.MouthCheckDatas.IncisorOverbite, ClinicalCheckType.IntraoralIncisorOverbiteTypes);
            this.LoadLaterTime(ClinicalSummaryDatas.MouthCheckDatas.Wrong);
            this.LoadLaterTime(ClinicalSummaryDatas.MouthCheckDatas.Photos);
            this.LoadLaterTooth(ClinicalSummaryDatas.OtherCheckDatas.GingivalHyperplasia, ClinicalCheckType.GingivalHyperplasia);
            this.LoadLaterTooth(ClinicalSummaryDatas.MouthCheckDatas.MalorRelationShipRightSide, ClinicalCheckType.IntraoralMolarRelationShips);
            this.LoadLaterTooth(ClinicalSummaryDatas.MouthCheckDatas.IncisorCenterLineUpper, ClinicalCheckType.IntraoralIncisorCenterLineTypes);
            this.LoadLaterTooth(ClinicalSummaryDatas.OtherCheckDatas.MouseOpeningDegree, ClinicalCheckType.MouthOpeningDegree);
            this.LoadLaterTooth(ClinicalSummaryDatas.OtherCheckDatas.MouseOpeningType, ClinicalCheckType.MouthOpeningType);
            this.LoadLaterTooth(ClinicalSummaryDatas.OtherCheckDatas.JointMurmur, ClinicalCheckType.JointMurmur);
            this.LoadLaterTooth(ClinicalSummaryDatas.OtherCheckDatas.Joint_Pain, ClinicalCheckType.Pain);
            this.LoadLaterTooth(ClinicalSummaryDatas.FacialCheckDatas.JawMaxillary, ClinicalCheckType.ClinicalJawType);
            this.LoadLaterTooth(ClinicalSummaryDatas.FacialCheckDatas.FacialSymmetry, ClinicalCheckType.ClinicalFacialSymmetry);
        }

        /// <summary>
        /// Starting point of a load: fetches the patient's records once, then adds step 0 with
        /// IsAdd true. Nothing is rethrown from here; a WebException goes to
        /// Helper.WebExceptionHandle and anything else to Helper.ExceptionHandle. The summary is
        /// not emptied first, so ClearData() has to be called beforehand to start from an empty
        /// summary and a fresh step list.
        /// </summary>
        public void LoadData()
        {
            try
            {
                // Replaces the cached records; entries already shown for other steps keep the
                // values built from the earlier records.
                this.insertClinicalDatas = DAL.GetAllInsertClinical(Helper.PatientInfo.id);
                this.LoadData(0, true);
            }
            catch (WebException webEx)
            {
                // The break happens only with a debugger attached, so a normal run goes straight
                // to the handler.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Adds (IsAdd true) or removes (IsAdd false) the entries of one insert step, where index
        /// is the step number. Index 0 takes its photos from MainWindow.VM.PatientPhotos and also
        /// fills the Bolton data; any other index takes photos from the matching entry of
        /// MainWindow.VM.AllInsertSteps. The check codes come from the cached record whose step_num
        /// equals index, and with no such record nothing is added. Exceptions go back to the caller
        /// after breaking into an attached debugger.
        /// </summary>
        public void LoadData(int index, bool IsAdd)
        {
            try
            {
                // Five facial and six intraoral image strings are gathered in both branches below;
                // each set becomes the Items of one ClinicalPhoto.
                ObservableCollection<string> facePhotos = new ObservableCollection<string>();
                ObservableCollection<string> photos = new ObservableCollection<string>();
                // Insert position shared by every collection: the position of the first facial
                // photo entry whose Id is greater than index, or the end when there is none. With
                // photo Ids [0, 2, 5] and index 3 the loop stops at i = 2, so the step lands
                // between 2 and 5; with index 7 it stays 3 and the step is appended. This keeps
                // each collection sorted by Id only while all collections hold the same steps in
                // the same order.
                int insertIndex = this.ClinicalSummaryDatas.FacialCheckDatas.Photos.Count;

                for (int i = 0; i < this.ClinicalSummaryDatas.FacialCheckDatas.Photos.Count; i++)
                {
                    if (this.ClinicalSummaryDatas.FacialCheckDatas.Photos[i].Id > index)
                    {
                        insertIndex = i;
                        break;
                    }
                }

                // Removal path: the position found above is not needed, since ClearData(int) finds
                // entries by Id and also drops the step from the list.
                if (!IsAdd)
                {
                    this.ClearData(index);
                    return;
                }

                // SingleOrDefault throws when two records share a step_num; a missing record gives
                // null, and the method then returns with the summary unchanged.
                var insertClinical = this.insertClinicalDatas.SingleOrDefault(t => t.step_num == index);
                if (insertClinical == null)
                {
                    return;
                }

                // Step 0 splits the patient photo set by position: tooth_photo0 to tooth_photo4 go
                // to the facial entry, tooth_photo5 to tooth_photo10 to the intraoral entry.
                if (index == 0)
                {
                    var patientPhoto = MainWindow.VM.PatientPhotos;

                    facePhotos.Add(patientPhoto.tooth_photo0);
                    facePhotos.Add(patientPhoto.tooth_photo1);
                    facePhotos.Add(patientPhoto.tooth_photo2);
                    facePhotos.Add(patientPhoto.tooth_photo3);
                    facePhotos.Add(patientPhoto.tooth_photo4);

                    photos.Add(patientPhoto.tooth_photo5);
                    photos.Add(patientPhoto.tooth_photo6);
                    photos.Add(patientPhoto.tooth_photo7);
                    photos.Add(patientPhoto.tooth_photo8);
                    photos.Add(patientPhoto.tooth_photo9);
                    photos.Add(patientPhoto.tooth_photo10);

                    // Bolton values are set only for step 0 and are not kept per step, so later
                    // steps never change them and ClearData(int) leaves them in place.
                    this.ClinicalSummaryDatas.ClinicalBoltonDatas.IncisorTooth = insertClinical.mouth_check_bolton_index_front;
                    this.ClinicalSummaryDatas.ClinicalBoltonDatas.AllTooth = insertClinical.mouth_check_bolton_index_all;
                    // The per-tooth width strings go through ConvertStringToDictionary on the same
                    // Bolton object before being stored.
                    this.ClinicalSummaryDatas.ClinicalBoltonDatas.UpperBolton = this.ClinicalSummaryDatas.ClinicalBoltonDatas.ConvertStringToDictionary(insertClinical.mouth_check_bolton_teeth_width_up);
                    this.ClinicalSummaryDatas.ClinicalBoltonDatas.LowerBolton = this.ClinicalSummaryDatas.ClinicalBoltonDatas.ConvertStringToDictionary(insertClinical.mouth_check_bolton_teeth_width_down);
                }
                else
                {
                    // Other steps look their photos up in AllInsertSteps by step_insert;
                    // SingleOrDefault throws if two steps share that number.
                    var insertStepInfo = MainWindow.VM.AllInsertSteps.Where(t => t.step_insert == index).SingleOrDefault();

                    facePhotos.Add(insertStepInfo.head_photo.faceImage1);
                    facePhotos.Add(insertStepInfo.head_photo.faceImage2);
                    facePhotos.Add(insertStepInfo.head_photo.faceImage3);
                    facePhotos.Add(insertStepInfo.head_photo.faceImage4);
                    facePhotos.Add(insertStepInfo.head_photo.faceImage5);

                    photos.Add(insertStepInfo.tooth_photo.mouthImage1);
                    photos.Add(insertStepInfo.tooth_photo.mouthImage2);
                    photos.Add(insertStepInfo.tooth_photo.mouthImage3);
                    photos.Add(insertStepInfo.tooth_photo.mouthImage4);
                    photos.Add(insertStepInfo.tooth_photo.mouthImage5);
                    photos.Add(insertStepInfo.tooth_photo.mouthImage6);
                }

                #region 面部照片

                // Each entry is stamped with index as Id, which ClearData(int) later matches on,
                // and with the load time formatted by the "f" pattern (long date and short time in
                // the current culture), not with a time taken from the record.
                this.ClinicalSummaryDatas.FacialCheckDatas.Photos.Insert(insertIndex, new ClinicalPhoto()
                {
                    Id = index,
                    Items = facePhotos,
                    Time = DateTime.Now.ToString("f")
                });
                #endregion

                #region 口内照片

                // The intraoral photo entry goes to the same position as the facial one, so both
                // photo lists stay aligned by step.
                this.ClinicalSummaryDatas.MouthCheckDatas.Photos.Insert(insertIndex, new ClinicalPhoto()
                {
                    Id = index,
                    Items = photos,
                    Time = System.DateTime.Now.ToString("f")
                });

                #endregion

                // Each coded check keeps the raw code in Value_Id and its text in Value;
                // ClinicalSummaryDatas_PropertyChanged rebuilds Value from Value_Id, so Value_Id
                // is the field that has to be right.
                this.ClinicalSummaryDatas.FacialCheckDatas.FacialSymmetry.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.face_view_front_face_symmetry,
                    Value = GetClinicalCheckString(ClinicalCheckType.ClinicalFacialSymmetry, insertClinical.face_view_front_face_symmetry),
                    Time = DateTime.Now.ToString("f")
                });

                this.ClinicalSummaryDatas.FacialCheckDatas.FaceTypes.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.face_view_front_face_type,
                    Value = GetClinicalCheckString(ClinicalCheckType.ClinicalFaceTypes, insertClinical.face_view_front_face_type),
                    Time = DateTime.Now.ToString("f")
                });

                // Upper and lower jaw both decode with ClinicalJawType; only the source field of
                // the record differs.
                this.ClinicalSummaryDatas.FacialCheckDatas.JawMaxillary.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.face_view_side_jaw_up,
                    Value = GetClinicalCheckString(ClinicalCheckType.ClinicalJawType, insertClinical.face_view_side_jaw_up),
                    Time = DateTime.Now.ToString("f")
                });

                this.ClinicalSummaryDatas.FacialCheckDatas.JawMandibulary.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.face_view_side_jaw_down,
                    Value = GetClinicalCheckString(ClinicalCheckType.ClinicalJawType, insertClinical.face_view_side_jaw_down),
                    Time = DateTime.Now.ToString("f")
                });

                this.ClinicalSummaryDatas.FacialCheckDatas.UnderSurface.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.face_view_front_face_height,
                    Value = GetClinicalCheckString(ClinicalCheckType.ClinicalOneThirdUnderSurface, insertClinical.face_view_front_face_height),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.FacialCheckDatas.ChinCenterLine.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.face_view_front_chin_midline,
                    Value = GetClinicalCheckString(ClinicalCheckType.ClinicalChinCenterLine, insertClinical.face_view_front_chin_midline),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.FacialCheckDatas.SideFaceTypes.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.face_view_side_face_shape,
                    Value = GetClinicalCheckString(ClinicalCheckType.ClinicalSideFaceType, insertClinical.face_view_side_face_shape),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.FacialCheckDatas.LipContour.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.face_view_front_lip_outline,
                    Value = GetClinicalCheckString(ClinicalCheckType.ClinicalLipContour, insertClinical.face_view_front_lip_outline),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.FacialCheckDatas.LipClosed.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.face_view_front_lip_close,
                    Value = GetClinicalCheckString(ClinicalCheckType.ClinicalLipsClosed, insertClinical.face_view_front_lip_close),
                    Time = DateTime.Now.ToString("f")
                });
                // Intraoral coded checks follow the same pattern as the facial ones, each with its
                // own check type.
                this.ClinicalSummaryDatas.MouthCheckDatas.Dentition.Insert(insertIndex,
                    new ClinicalResult()
                    {
                        Id = index,
                        Value_Id = insertClinical.mouth_check_tooth_row,
                        Value = GetClinicalCheckString(ClinicalCheckType.IntraoralDentitionTypes, insertClinical.mouth_check_tooth_row),
                        Time = DateTime.Now.ToString("f")
                    });

                this.ClinicalSummaryDatas.MouthCheckDatas.InsicorConver.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.mouth_check_tooth_cover,
                    Value = GetClinicalCheckString(ClinicalCheckType.IntraoralIncisorCoverTypes, insertClinical.mouth_check_tooth_cover),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.MouthCheckDatas.MalorRelationShipLeftSide.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.mouth_check_tooth_rub_left,
                    Value = GetClinicalCheckString(ClinicalCheckType.IntraoralMolarRelationShips, insertClinical.mouth_check_tooth_rub_left),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.MouthCheckDatas.MalorRelationShipRightSide.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.mouth_check_tooth_rub_right,
                    Value = GetClinicalCheckString(ClinicalCheckType.IntraoralMolarRelationShips, insertClinical.mouth_check_tooth_rub_right),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.MouthCheckDatas.IncisorCenterLineLower.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.mouth_check_tooth_middle_down,
                    Value = GetClinicalCheckString(ClinicalCheckType.IntraoralIncisorCenterLineTypes, insertClinical.mouth_check_tooth_middle_down),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.MouthCheckDatas.IncisorCenterLineUpper.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.mouth_check_tooth_middle_up,
                    Value = GetClinicalCheckString(ClinicalCheckType.IntraoralIncisorCenterLineTypes, insertClinical.mouth_check_tooth_middle_up),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.MouthCheckDatas.IncisorOverbite.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.mouth_check_tooth_jaw_cover,
                    Value = GetClinicalCheckString(ClinicalCheckType.IntraoralIncisorOverbiteTypes, insertClinical.mouth_check_tooth_jaw_cover),
                    Time = DateTime.Now.ToString("f")
                });
                // Tooth space has no code table: Value is the gap value written out with
                // string.Format and Value_Id is left unset, which is why the refresh handler skips
                // these two collections.
                this.ClinicalSummaryDatas.MouthCheckDatas.ToothSpaceLower.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value = string.Format("{0}", insertClinical.mouth_check_tooth_gap_down_value),
                    Time = System.DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.MouthCheckDatas.ToothSpaceUpper.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value = string.Format("{0}", insertClinical.mouth_check_tooth_gap_up_value),
                    Time = System.DateTime.Now.ToString("f")
                });
                // ClinicalWrong copies the five finding fields straight from the record with no
                // decoding.
                this.ClinicalSummaryDatas.MouthCheckDatas.Wrong.Insert(insertIndex, new ClinicalWrong()
                {
                    Id = index,
                    Time = System.DateTime.Now.ToString("f"),
                    Lip = insertClinical.mouth_check_tooth_false_lip,
                    Tongue = insertClinical.mouth_check_tooth_false_tongue,
                    Twist = insertClinical.mouth_check_tooth_false_reverse,
                    Missing = insertClinical.mouth_check_tooth_false_missing,
                    Caries = insertClinical.mouth_check_tooth_false_bad
                });
                // Function, joint and periodontal checks are stored under OtherCheckDatas but are
                // built the same way as the coded checks above.
                this.ClinicalSummaryDatas.OtherCheckDatas.MouseOpeningDegree.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.function_check_open_mouth_degree,
                    Value = GetClinicalCheckString(ClinicalCheckType.MouthOpeningDegree, insertClinical.function_check_open_mouth_degree),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.OtherCheckDatas.MouseOpeningType.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.function_check_open_mouth_type,
                    Value = GetClinicalCheckString(ClinicalCheckType.MouthOpeningType, insertClinical.function_check_open_mouth_type),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.OtherCheckDatas.JointMurmur.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.temporal_jaw_check_joint_noise,
                    Value = GetClinicalCheckString(ClinicalCheckType.JointMurmur, insertClinical.temporal_jaw_check_joint_noise),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.OtherCheckDatas.Joint_Pain.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.temporal_jaw_check_pain,
                    Value = GetClinicalCheckString(ClinicalCheckType.Pain, insertClinical.temporal_jaw_check_pain),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.OtherCheckDatas.JointActivity.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.temporal_jaw_check_activity_degree,
                    Value = GetClinicalCheckString(ClinicalCheckType.JointActivity, insertClinical.temporal_jaw_check_activity_degree),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.OtherCheckDatas.PeriodontalStone.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.periodontal_situation_periodontal_stone,
                    Value = GetClinicalCheckString(ClinicalCheckType.PeriodontalStone, insertClinical.periodontal_situation_periodontal_stone),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.OtherCheckDatas.GingivalHyperplasia.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.periodontal_situation_gum_hyperplasia,
                    Value = GetClinicalCheckString(ClinicalCheckType.GingivalHyperplasia, insertClinical.periodontal_situation_gum_hyperplasia),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.OtherCheckDatas.OralHygiene.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.periodontal_situation_oral_health,
                    Value = GetClinicalCheckString(ClinicalCheckType.OralHygiene, insertClinical.periodontal_situation_oral_health),
                    Time = DateTime.Now.ToString("f")
                });
                this.ClinicalSummaryDatas.OtherCheckDatas.GingivalRecession.Insert(insertIndex, new ClinicalResult()
                {
                    Id = index,
                    Value_Id = insertClinical.periodontal_situation_gum_shrinking,
                    Value = GetClinicalCheckString(ClinicalCheckType.GingivalRecession, insertClinical.periodontal_situation_gum_shrinking),
                    Time = DateTime.Now.ToString("f")
                });

                // The step is recorded only after every collection got its entry. insertStepIndex
                // exists only once ClearData() has created it, so that call has to come first.
                // Each step index is expected to be loaded once: a second load adds a second entry
                // with the same Id to every collection, and ClearData(int) would then throw from
                // SingleOrDefault.
                this.insertStepIndex.Add(index);
            }
            catch (Exception ex)
            {
                // The exception is passed on; LoadData() is the caller that hands such errors to
                // the Helper handlers.
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Removes the single entry whose Id equals id. When there is none, Remove gets null and
        /// the collection is left unchanged; when there are several, SingleOrDefault throws before
        /// anything is removed. The three overloads differ only in entry type.
        /// </summary>
        private void ClearData(ObservableCollection<ClinicalPhoto> col, int id)
        {
            var v = col.Where(t => t.Id == id).SingleOrDefault();
            col.Remove(v);
        }

        private void ClearData(ObservableCollection<ClinicalResult> col, int id)
        {
            var v = col.Where(t => t.Id == id).SingleOrDefault();
            col.Remove(v);
        }

        private void ClearData(ObservableCollection<ClinicalWrong> col, int id)
        {
            var v = col.Where(t => t.Id == id).SingleOrDefault();
            col.Remove(v);
        }

        /// <summary>
        /// Full reset: a new empty summary, which replaces every collection at once and raises the
        /// ClinicalSummaryDatas notification, and a new empty step list. The cached records in
        /// insertClinicalDatas are kept.
        /// </summary>
        public void ClearData()
        {
            this.ClinicalSummaryDatas = new ClinicalSummary();
            this.insertStepIndex = new List<int>();
        }

        /// <summary>
        /// Removes one step from all 30 collections that LoadData(int, bool) fills, matching
        /// entries by Id, then drops the first occurrence of index from insertStepIndex. Bolton
        /// data from step 0 is not touched. Calling it for a step that is not loaded changes
        /// nothing.
        /// </summary>
        public void ClearData(int index)
        {
            //正面
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.Photos, index);
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.FacialSymmetry, index);
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.FaceTypes, index);
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.ChinCenterLine, index);
            //侧面
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.JawMaxillary, index);
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.JawMandibulary, index);
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.SideFaceTypes, index);
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.UnderSurface, index);
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.LipContour, index);
            this.ClearData(this.ClinicalSummaryDatas.FacialCheckDatas.LipClosed, index);
            //口内
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.Photos, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.Dentition, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.InsicorConver, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.MalorRelationShipLeftSide, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.MalorRelationShipRightSide, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.IncisorCenterLineLower, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.IncisorCenterLineUpper, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.IncisorOverbite, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.ToothSpaceLower, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.ToothSpaceUpper, index);
            this.ClearData(this.ClinicalSummaryDatas.MouthCheckDatas.Wrong, index);
            //牙周
            this.ClearData(this.ClinicalSummaryDatas.OtherCheckDatas.OralHygiene, index);
            this.ClearData(this.ClinicalSummaryDatas.OtherCheckDatas.GingivalHyperplasia, index);
            this.ClearData(this.ClinicalSummaryDatas.OtherCheckDatas.GingivalRecession, index);
            this.ClearData(this.ClinicalSummaryDatas.OtherCheckDatas.PeriodontalStone, index);
            //颞下颌
            this.ClearData(this.ClinicalSummaryDatas.OtherCheckDatas.MouseOpeningDegree, index);
            this.ClearData(this.ClinicalSummaryDatas.OtherCheckDatas.MouseOpeningType, index);
            this.ClearData(this.ClinicalSummaryDatas.OtherCheckDatas.JointActivity, index);
            this.ClearData(this.ClinicalSummaryDatas.OtherCheckDatas.JointMurmur, index);
            this.ClearData(this.ClinicalSummaryDatas.OtherCheckDatas.Joint_Pain, index);
            // This removal shrinks the list returned by GetInsertStepIndex(), which the loop in
            // ClearData(List<int>) relies on.
            this.insertStepIndex.Remove(index);
        }

        /// <summary>
        /// 清除多个插入步骤
        /// </summary>
        /// <param name="insertStepIndex">要删除的序号列表</param>
        public void ClearData(List<int> insertStepIndex)
        {
            // Every positive index is cleared and 0 is skipped, so step 0 stays in the summary.
            // After a clear the counter steps back to read position i again, because
            // ClearData(int) removes that index from the field list; this lines up when the
            // argument is that same list from GetInsertStepIndex(). Example with [0, 3, 5]: i = 0
            // skips 0, i = 1 clears 3 and the list becomes [0, 5], i = 1 again clears 5, leaving
            // [0].
            for (int i = 0; i < insertStepIndex.Count; i++)
            {
                // The parameter hides the field of the same name, so insertStepIndex here is the
                // argument.
                if (insertStepIndex[i] > 0)
                {
                    this.ClearData(insertStepIndex[i]);
                    i--;
                }
            }
        }

        /// <summary>
        /// Rebuilds each photo entry's Title from the title template with Id as {0} and Time as
        /// {1}; Items are left as they are.
        /// </summary>
        private void LoadLaterTime(ObservableCollection<ClinicalPhoto> col)
        {
            foreach (var item in col)
            {
                // The key is built by concatenation, giving the full key
                // "SystemLanguage.Insert.ClinicalFrom.TitleTemplate" used by all three refresh
                // helpers.
                item.Title = string.Format(Rs.GetStringValue("SystemLanguage.Insert.ClinicalFrom." + ("TitleTemplate")), item.Id, item.Time);
            }
        }

        /// <summary>
        /// Rebuilds Title the same way and re-decodes Value from Value_Id with the given type, so
        /// the text follows whatever GetDescription returns at the time of the call.
        /// </summary>
        private void LoadLaterTooth(ObservableCollection<ClinicalResult> col, ClinicalCheckType type)
        {
            foreach (var item in col)
            {
                item.Title = string.Format(Rs.GetStringValue("SystemLanguage.Insert.ClinicalFrom." + ("TitleTemplate")), item.Id, item.Time);
                item.Value = this.GetClinicalCheckString(type, item.Value_Id);
            }
        }

        /// <summary>
        /// Same Title rebuild for ClinicalWrong entries; their finding fields have no text to
        /// refresh.
        /// </summary>
        private void LoadLaterTime(ObservableCollection<ClinicalWrong> col)
        {
            foreach (var item in col)
            {
                item.Title = string.Format(Rs.GetStringValue("SystemLanguage.Insert.ClinicalFrom." + ("TitleTemplate")), item.Id, item.Time);
            }
        }

        /// <summary>
        /// Picks the enum that belongs to a check type, casts the stored int to it and returns that
        /// member's description. Example: for IntraoralMolarRelationShips and value 2 it reads the
        /// attribute of the member whose value is 2; if no member has that value the cast still
        /// succeeds, but GetDescription finds no field and returns an empty string. Check types
        /// without a case also return an empty string.
        /// </summary>
        private string GetClinicalCheckString(ClinicalCheckType type, int value)
        {
            Type t;
            string back;
            // t always equals the type of the cast value; both are passed so GetDescription can
            // look the member up by name on that type.
            switch (type)
            {
                case ClinicalCheckType.MouthOpeningType:
                    t = typeof(MouthOpeningType);
                    back = this.GetDescription(t, (MouthOpeningType)value);
                    break;
                case ClinicalCheckType.MouthOpeningDegree:
                    t = typeof(MouthOpeningDegree);
                    back = this.GetDescription(t, (MouthOpeningDegree)value);
                    break;
                case ClinicalCheckType.ClinicalJawType:
                    t = typeof(ClinicalJawType);
                    back = this.GetDescription(t, (ClinicalJawType)value);
                    break;
                case ClinicalCheckType.ClinicalLipContour:
                    t = typeof(ClinicalLipContour);
                    back = this.GetDescription(t, (ClinicalLipContour)value);
                    break;
                case ClinicalCheckType.PeriodontalStone:
                    t = typeof(PeriodontalStone);
                    back = this.GetDescription(t, (PeriodontalStone)value);
                    break;
                case ClinicalCheckType.ClinicalFacialSymmetry:
                    t = typeof(ClinicalFacialSymmetry);
                    back = this.GetDescription(t, (ClinicalFacialSymmetry)value);
                    break;
                case ClinicalCheckType.JointMurmur:
                    t = typeof(JointMurmur);
                    back = this.GetDescription(t, (JointMurmur)value);
                    break;
                case ClinicalCheckType.OralHygiene:
                    t = typeof(OralHygiene);
                    back = this.GetDescription(t, (OralHygiene)value);
                    break;
                case ClinicalCheckType.GingivalRecession:
                    t = typeof(GingivalRecession);
                    back = this.GetDescription(t, (GingivalRecession)value);
                    break;
                case ClinicalCheckType.IntraoralMolarRelationShips:
                    t = typeof(IntraoralMolarRelationShips);
                    back = this.GetDescription(t, (IntraoralMolarRelationShips)value);
                    break;
                case ClinicalCheckType.IntraoralDentitionTypes:
                    t = typeof(IntraoralDentitionTypes);
                    back = this.GetDescription(t, (IntraoralDentitionTypes)value);
                    break;
                case ClinicalCheckType.IntraoralIncisorCoverTypes:
                    t = typeof(IntraoralIncisorCoverTypes);
                    back = this.GetDescription(t, (IntraoralIncisorCoverTypes)value);
                    break;
                case ClinicalCheckType.ClinicalFaceTypes:
                    t = typeof(ClinicalFaceTypes);
                    back = this.GetDescription(t, (ClinicalFaceTypes)value);
                    break;
                case ClinicalCheckType.ClinicalOneThirdUnderSurface:
                    t = typeof(ClinicalOneThirdUnderSurface);
                    back = this.GetDescription(t, (ClinicalOneThirdUnderSurface)value);
                    break;
                case ClinicalCheckType.JointActivity:
                    t = typeof(JointActivity);
                    back = this.GetDescription(t, (JointActivity)value);
                    break;
                case ClinicalCheckType.GingivalHyperplasia:
                    t = typeof(GingivalHyperplasia);
                    back = this.GetDescription(t, (GingivalHyperplasia)value);
                    break;
                case ClinicalCheckType.ClinicalChinCenterLine:
                    t = typeof(ClinicalChinCenterLine);
                    back = this.GetDescription(t, (ClinicalChinCenterLine)value);
                    break;
                case ClinicalCheckType.ClinicalLipsClosed:
                    t = typeof(ClinicalLipsClosed);
                    back = this.GetDescription(t, (ClinicalLipsClosed)value);
                    break;
                case ClinicalCheckType.ClinicalSideFaceType:
                    t = typeof(ClinicalSideFaceType);
                    back = this.GetDescription(t, (ClinicalSideFaceType)value);
                    break;
                case ClinicalCheckType.Pain:
                    t = typeof(Pain);
                    back = this.GetDescription(t, (Pain)value);
                    break;
                case ClinicalCheckType.IntraoralIncisorOverbiteTypes:
                    t = typeof(IntraoralIncisorOverbiteTypes);
                    back = this.GetDescription(t, (IntraoralIncisorOverbiteTypes)value);
                    break;
                case ClinicalCheckType.IntraoralIncisorCenterLineTypes:
                    t = typeof(IntraoralIncisorCenterLineTypes);
                    back = this.GetDescription(t, (IntraoralIncisorCenterLineTypes)value);
                    break;
                default:
                    back = string.Empty;
                    break;
            }

            return back;
        }

        /// <summary>
        /// Returns the live list, not a copy, so ClearData(List&lt;int&gt;) can be given it and see
        /// it shrink; it is null until ClearData() has run.
        /// </summary>
        public List<int> GetInsertStepIndex()
        {
            return insertStepIndex;
        }

        private string GetDescription(Type type, object value)
        {
            // For a defined value ToString() gives the member name, which GetField finds among the
            // enum's public static fields; an undefined value prints as a number, no field has
            // that name, and the result is an empty string.
            FieldInfo field = type.GetField(value.ToString());
            if (field == null)
            {
                return string.Empty;
            }

            // Inherited attributes are skipped, the first LocalizableDescriptionAttribute found
            // wins, and a member without one also yields an empty string.
            foreach (var item in field.GetCustomAttributes(false))
            {
                if (item is LocalizableDescriptionAttribute)
                {
                    return (item as LocalizableDescriptionAttribute).Description;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Never returns null: a new empty list before LoadData() has filled the field, otherwise
        /// the cached list itself, so changes made by the caller reach this view model.
        /// </summary>
        public List<InsertClinical> GetInsertClinicalDatas()
        {
            if (this.insertClinicalDatas == null)
            {
                return new List<InsertClinical>();
            }
            else
            {
                return this.insertClinicalDatas;
            }
        }
    }
}
