/*
 * Holds the remaining examination findings: oral hygiene, periodontal calculus, gingival
 * overgrowth and recession, mouth opening and opening pattern, and joint movement, noise and pain.
 * Each is an ObservableCollection of ClinicalResult created empty on first read, so callers never
 * get null and may add entries at once. The properties are independent, so setting or clearing one
 * list does not touch the others. The class raises no change notice when a whole list is replaced.
 */
using System.Collections.ObjectModel;

namespace cyleLio.Model
{
    /// <summary>
    /// 其它检查
    /// </summary>
    public class OtherCheck
    {
        #region 口腔卫生

        /// <summary>
        /// The backing field is null until first read or assignment.
        /// </summary>
        private ObservableCollection<ClinicalResult> _oralHygiene;

        /// <summary>
        /// 口腔卫生
        /// </summary>
        public ObservableCollection<ClinicalResult> OralHygiene
        {
            get
            {
                // This is checked on every read, so a null stored through the setter becomes a new
                // empty list the next time OralHygiene is read.
                if (_oralHygiene == null)
                {
                    _oralHygiene = new ObservableCollection<ClinicalResult>();
                }
                return _oralHygiene;
            }
            set { _oralHygiene = value; }
        }

        #endregion

        #region 牙周结石

        private ObservableCollection<ClinicalResult> _periodontalStone;

        /// <summary>
        /// 牙周结石
        /// </summary>
        public ObservableCollection<ClinicalResult> PeriodontalStone
        {
            get
            {
                if (_periodontalStone == null)
                {
                    _periodontalStone = new ObservableCollection<ClinicalResult>();
                }
                return _periodontalStone;
            }
            set { _periodontalStone = value; }
        }

        #endregion

        #region 牙龈增生

        private ObservableCollection<ClinicalResult> _gingivalHyperplasia;

        /// <summary>
        /// 牙龈增生
        /// </summary>
        public ObservableCollection<ClinicalResult> GingivalHyperplasia
        {
            get
            {
                if (_gingivalHyperplasia == null)
                {
                    _gingivalHyperplasia = new ObservableCollection<ClinicalResult>();
                }
                return _gingivalHyperplasia;
            }
            // Only the reference is stored, so assigning the same collection to two properties
            // makes both share entries.
            set { _gingivalHyperplasia = value; }
        }

        #endregion

        #region 牙龈退缩

        private ObservableCollection<ClinicalResult> _gingivalRecession;

        /// <summary>
        /// 牙龈退缩
        /// </summary>
        public ObservableCollection<ClinicalResult> GingivalRecession
        {
            get
            {
                if (_gingivalRecession == null)
                {
                    _gingivalRecession = new ObservableCollection<ClinicalResult>();
                }
                return _gingivalRecession;
            }
            set { _gingivalRecession = value; }
        }

        #endregion

        #region 张口度 mm

        /// <summary>
        /// This class has no numeric field for the opening width; it stores only ClinicalResult
        /// entries under this property.
        /// </summary>
        private ObservableCollection<ClinicalResult> _mouseOpeningDegree;

        /// <summary>
        /// 张口度 mm
        /// </summary>
        public ObservableCollection<ClinicalResult> MouseOpeningDegree
        {
            get
            {
                if (_mouseOpeningDegree == null)
                {
                    _mouseOpeningDegree = new ObservableCollection<ClinicalResult>();
                }
                return _mouseOpeningDegree;
            }
            set { _mouseOpeningDegree = value; }
        }

        #endregion


        #region 张口型

        /// <summary>
        /// Separate from MouseOpeningDegree; the two opening findings are filled independently.
        /// </summary>
        private ObservableCollection<ClinicalResult> _mouseOpeningType;

        /// <summary>
        /// 张口型
        /// </summary>
        public ObservableCollection<ClinicalResult> MouseOpeningType
        {
            get
            {
                if (_mouseOpeningType == null)
                {
                    _mouseOpeningType = new ObservableCollection<ClinicalResult>();
                }
                return _mouseOpeningType;
            }
            set { _mouseOpeningType = value; }
        }

        #endregion

        #region 关节运动

        /// <summary>
        /// Joint movement, noise and pain are three independent lists, and none is derived from
        /// another.
        /// </summary>
        private ObservableCollection<ClinicalResult> _jointActivity;

        /// <summary>
        /// 关节运动
        /// </summary>
        public ObservableCollection<ClinicalResult> JointActivity
        {
            get
            {
                if (_jointActivity == null)
                {
                    _jointActivity = new ObservableCollection<ClinicalResult>();
                }
                return _jointActivity;
            }
            set { _jointActivity = value; }
        }

        #endregion

        #region 关节杂音

        private ObservableCollection<ClinicalResult> _jointMurmur;

        /// <summary>
        /// 关节杂音
        /// </summary>
        public ObservableCollection<ClinicalResult> JointMurmur
        {
            get
            {
                if (_jointMurmur == null)
                {
                    _jointMurmur = new ObservableCollection<ClinicalResult>();
                }
                return _jointMurmur;
            }
            set { _jointMurmur = value; }
        }

        #endregion

        #region 关节区疼痛

        /// <summary>
        /// Backs Joint_Pain, whose underscore name differs from the other properties; code that
        /// refers to it by name must use Joint_Pain as written.
        /// </summary>
        private ObservableCollection<ClinicalResult> _jointPain;

        /// <summary>
        /// 关节区疼痛
        /// </summary>
        public ObservableCollection<ClinicalResult> Joint_Pain
        {
            get
            {
                if (_jointPain == null)
                {
                    _jointPain = new ObservableCollection<ClinicalResult>();
                }
                return _jointPain;
            }
            // Stores the given reference directly, so callers holding the old collection keep it.
            set { _jointPain = value; }
        }

        #endregion
    }
}
