/*
 * Holds the oral part of a clinical examination: mouth photos, one ClinicalWrong list, and
 * ClinicalResult lists for dentition shape, molar relationship, midlines, overbite, overjet and
 * tooth spacing. Paired findings are stored in separate lists: left and right molar relationship,
 * and upper and lower midline and spacing. Each getter creates its list empty when the field is
 * null. As a result, reading a MouthCheck never yields a null list, even after null was assigned.
 */
using System.Collections.ObjectModel;

namespace cyleLio.Model
{
    /// <summary>
    /// 口腔检查
    /// </summary>
    public class MouthCheck
    {
        #region 口腔照片

        /// <summary>
        /// Stays null until Photos is first read or set.
        /// </summary>
        private ObservableCollection<ClinicalPhoto> _photos;

        /// <summary>
        /// 口腔照片
        /// </summary>
        public ObservableCollection<ClinicalPhoto> Photos
        {
            get
            {
                // The first read allocates an empty collection, and later reads return that same
                // instance, so items added through one reference are seen through all.
                if (_photos == null)
                {
                    _photos = new ObservableCollection<ClinicalPhoto>();
                }
                return _photos;
            }
            set { _photos = value; }
        }

        #endregion

        #region 牙列形状

        private ObservableCollection<ClinicalResult> _dentition;

        /// <summary>
        /// 牙列形状
        /// </summary>
        public ObservableCollection<ClinicalResult> Dentition
        {
            get
            {
                if (_dentition == null)
                {
                    _dentition = new ObservableCollection<ClinicalResult>();
                }
                return _dentition;
            }
            set { _dentition = value; }
        }

        #endregion

        #region 错颌、深覆合、深覆盖、深覆船   Start

        /// <summary>
        /// This is the only list here whose element type is ClinicalWrong rather than
        /// ClinicalResult. Because collection types are invariant, it cannot stand in for the other
        /// ObservableCollection&lt;ClinicalResult&gt; properties.
        /// </summary>
        private ObservableCollection<ClinicalWrong> _wrong;

        /// <summary>
        /// 错颌、深覆合、深覆盖、深覆船
        /// </summary>
        public ObservableCollection<ClinicalWrong> Wrong
        {
            get
            {
                if (_wrong == null)
                {
                    _wrong = new ObservableCollection<ClinicalWrong>();
                }
                return _wrong;
            }
            // A replacement list set here takes effect at once; a null is swapped for a new empty
            // collection on the next read.
            set { _wrong = value; }
        }

        #endregion End

        #region 磨牙关系

        /// <summary>
        /// Left and right molar relationship are separate lists; nothing here pairs their entries
        /// or requires both to be filled.
        /// </summary>
        private ObservableCollection<ClinicalResult> _malorRelationShipLeftSide;

        /// <summary>
        /// 左侧
        /// </summary>
        public ObservableCollection<ClinicalResult> MalorRelationShipLeftSide
        {
            get
            {
                if (_malorRelationShipLeftSide == null)
                {
                    _malorRelationShipLeftSide = new ObservableCollection<ClinicalResult>();
                }
                return _malorRelationShipLeftSide;
            }
            set { _malorRelationShipLeftSide = value; }
        }

        private ObservableCollection<ClinicalResult> _malorRelationShipRightSide;

        /// <summary>
        /// 右侧
        /// </summary>
        public ObservableCollection<ClinicalResult> MalorRelationShipRightSide
        {
            get
            {
                if (_malorRelationShipRightSide == null)
                {
                    _malorRelationShipRightSide = new ObservableCollection<ClinicalResult>();
                }
                return _malorRelationShipRightSide;
            }
            set { _malorRelationShipRightSide = value; }
        }
        #endregion

        #region 上颌中线

        private ObservableCollection<ClinicalResult> _incisorCenterLineUpper;

        /// <summary>
        /// 上颌中线
        /// </summary>
        public ObservableCollection<ClinicalResult> IncisorCenterLineUpper
        {
            get
            {
                if (_incisorCenterLineUpper == null)
                {
                    _incisorCenterLineUpper = new ObservableCollection<ClinicalResult>();
                }
                return _incisorCenterLineUpper;
            }
            set { _incisorCenterLineUpper = value; }
        }

        #endregion

        #region 下颌中线

        /// <summary>
        /// Upper and lower midline findings are independent lists, and nothing in this class
        /// compares or links them.
        /// </summary>
        private ObservableCollection<ClinicalResult> _incisorCenterLineLower;

        /// <summary>
        /// 下颌中线
        /// </summary>
        public ObservableCollection<ClinicalResult> IncisorCenterLineLower
        {
            get
            {
                if (_incisorCenterLineLower == null)
                {
                    _incisorCenterLineLower = new ObservableCollection<ClinicalResult>();
                }
                return _incisorCenterLineLower;
            }
            set { _incisorCenterLineLower = value; }
        }

        #endregion

        #region 覆殆

        /// <summary>
        /// Holds zero or more ClinicalResult entries; this class places no limit on how many.
        /// </summary>
        private ObservableCollection<ClinicalResult> _incisorOverbite;

        /// <summary>
        /// 覆殆
        /// </summary>
        public ObservableCollection<ClinicalResult> IncisorOverbite
        {
            get
            {
                if (_incisorOverbite == null)
                {
                    _incisorOverbite = new ObservableCollection<ClinicalResult>();
                }
                return _incisorOverbite;
            }
            set { _incisorOverbite = value; }
        }

        #endregion

        #region 覆盖

        /// <summary>
        /// Kept apart from IncisorOverbite, and the two lists can differ in length.
        /// </summary>
        private ObservableCollection<ClinicalResult> _insicorConver;

        /// <summary>
        /// 覆盖
        /// </summary>
        public ObservableCollection<ClinicalResult> InsicorConver
        {
            get
            {
                if (_insicorConver == null)
                {
                    _insicorConver = new ObservableCollection<ClinicalResult>();
                }
                return _insicorConver;
            }
            set { _insicorConver = value; }
        }

        #endregion
        #region 上颌牙间距

        /// <summary>
        /// Upper and lower tooth spacing are independent lists; either may be empty while the other
        /// has entries.
        /// </summary>
        private ObservableCollection<ClinicalResult> _toothSpaceUpper;

        /// <summary>
        /// 上颌牙间距
        /// </summary>
        public ObservableCollection<ClinicalResult> ToothSpaceUpper
        {
            get
            {
                if (_toothSpaceUpper == null)
                {
                    _toothSpaceUpper = new ObservableCollection<ClinicalResult>();
                }
                return _toothSpaceUpper;
            }
            set { _toothSpaceUpper = value; }
        }

        #endregion

        #region 下颌牙间距

        private ObservableCollection<ClinicalResult> _toothSpaceLower;

        /// <summary>
        /// 下颌牙间距
        /// </summary>
        public ObservableCollection<ClinicalResult> ToothSpaceLower
        {
            get
            {
                if (_toothSpaceLower == null)
                {
                    _toothSpaceLower = new ObservableCollection<ClinicalResult>();
                }
                return _toothSpaceLower;
            }
            // Like every setter here, this stores the reference given, with no check and no
            // notification.
            set { _toothSpaceLower = value; }
        }

        #endregion
    }
}
