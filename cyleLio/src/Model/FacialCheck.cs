/*
 * Holds the facial part of a clinical examination: a list of photos plus one ClinicalResult list
 * per facial finding, such as profile, symmetry, midline, lips, jaws and side face type. Every
 * list is created empty on first read, so a FacialCheck never hands out null and callers can Add
 * straight away. The lists are ObservableCollection, so bound views see items added or removed. A
 * whole list swapped in through a setter raises no notice from this class, which has no
 * property-change event.
 */
using System.Collections.ObjectModel;

namespace cyleLio.Model
{
    /// <summary>
    /// 面部检查
    /// </summary>
    public class FacialCheck
    {
        #region 面部照片

        /// <summary>
        /// The backing field stays null until Photos is first read or explicitly assigned.
        /// </summary>
        private ObservableCollection<ClinicalPhoto> _photos;

        /// <summary>
        /// 面部照片（照2-3张）
        /// </summary>
        public ObservableCollection<ClinicalPhoto> Photos
        {
            get
            {
                // The first read allocates the collection, and later reads return that same
                // instance. A FacialCheck whose properties are never read keeps all its fields
                // null.
                if (_photos == null)
                {
                    _photos = new ObservableCollection<ClinicalPhoto>();
                }
                return _photos;
            }
            // Stores the given collection as is. Anything still holding the previous collection,
            // such as a binding or a CollectionChanged handler, keeps watching that old instance.
            set { _photos = value; }
        }
        #endregion

        #region 侧貌类型

        /// <summary>
        /// Like every ClinicalResult list here, it can hold any number of entries, from none
        /// upward; nothing in this class limits it to one result.
        /// </summary>
        private ObservableCollection<ClinicalResult> _faceTypes;

        /// <summary>
        /// 侧貌类型
        /// </summary>
        public ObservableCollection<ClinicalResult> FaceTypes
        {
            get
            {
                if (_faceTypes == null)
                {
                    _faceTypes = new ObservableCollection<ClinicalResult>();
                }
                return _faceTypes;
            }
            set { _faceTypes = value; }
        }
        #endregion

        #region 面部对称性

        private ObservableCollection<ClinicalResult> _facialSymmetry;

        /// <summary>
        /// 面部对称性
        /// </summary>
        public ObservableCollection<ClinicalResult> FacialSymmetry
        {
            get
            {
                if (_facialSymmetry == null)
                {
                    _facialSymmetry = new ObservableCollection<ClinicalResult>();
                }
                return _facialSymmetry;
            }
            // Assigning null is allowed, but the next get turns it back into a new empty
            // collection, so readers never see null.
            set { _facialSymmetry = value; }
        }
        #endregion

        #region 面部中线

        private ObservableCollection<ClinicalResult> _chinCenterLine;

        /// <summary>
        /// 面部中线
        /// </summary>
        public ObservableCollection<ClinicalResult> ChinCenterLine
        {
            get
            {
                if (_chinCenterLine == null)
                {
                    _chinCenterLine = new ObservableCollection<ClinicalResult>();
                }
                return _chinCenterLine;
            }
            set { _chinCenterLine = value; }
        }
        #endregion

        #region 上唇唇闭合

        private ObservableCollection<ClinicalResult> _lipClosed;

        /// <summary>
        /// 上唇唇闭合
        /// </summary>
        public ObservableCollection<ClinicalResult> LipClosed
        {
            get
            {
                if (_lipClosed == null)
                {
                    _lipClosed = new ObservableCollection<ClinicalResult>();
                }
                return _lipClosed;
            }
            set { _lipClosed = value; }
        }
        #endregion

        #region 下唇线的位置

        private ObservableCollection<ClinicalResult> _underSurface;

        /// <summary>
        /// 下唇线的位置
        /// </summary>
        public ObservableCollection<ClinicalResult> UnderSurface
        {
            get
            {
                if (_underSurface == null)
                {
                    _underSurface = new ObservableCollection<ClinicalResult>();
                }
                return _underSurface;
            }
            set { _underSurface = value; }
        }
        #endregion

        #region 唇部轮廓

        private ObservableCollection<ClinicalResult> _lipContour;

        /// <summary>
        /// 唇部轮廓
        /// </summary>
        public ObservableCollection<ClinicalResult> LipContour
        {
            get
            {
                if (_lipContour == null)
                {
                    _lipContour = new ObservableCollection<ClinicalResult>();
                }
                return _lipContour;
            }
            set { _lipContour = value; }
        }
        #endregion

        #region 上颌骨

        /// <summary>
        /// Upper and lower jaw findings sit in two independent lists, JawMaxillary and
        /// JawMandibulary, and nothing here links their entries.
        /// </summary>
        private ObservableCollection<ClinicalResult> _jawMaxillary;

        /// <summary>
        /// 上颌骨
        /// </summary>
        public ObservableCollection<ClinicalResult> JawMaxillary
        {
            get
            {
                if (_jawMaxillary == null)
                {
                    _jawMaxillary = new ObservableCollection<ClinicalResult>();
                }
                return _jawMaxillary;
            }
            set { _jawMaxillary = value; }
        }
        #endregion

        #region 下颌骨

        private ObservableCollection<ClinicalResult> _jawMandibulary;

        /// <summary>
        /// 下颌骨
        /// </summary>
        public ObservableCollection<ClinicalResult> JawMandibulary
        {
            get
            {
                if (_jawMandibulary == null)
                {
                    _jawMandibulary = new ObservableCollection<ClinicalResult>();
                }
                return _jawMandibulary;
            }
            set { _jawMandibulary = value; }
        }
        #endregion

        #region 侧面面型

        /// <summary>
        /// Kept separate from FaceTypes; the two lists are filled and read independently, and
        /// nothing here keeps one in step with the other.
        /// </summary>
        private ObservableCollection<ClinicalResult> _sideFaceTypes;

        /// <summary>
        /// 侧面面型
        /// </summary>
        public ObservableCollection<ClinicalResult> SideFaceTypes
        {
            get
            {
                if (_sideFaceTypes == null)
                {
                    _sideFaceTypes = new ObservableCollection<ClinicalResult>();
                }
                return _sideFaceTypes;
            }
            set { _sideFaceTypes = value; }
        }
        #endregion
    }
}
