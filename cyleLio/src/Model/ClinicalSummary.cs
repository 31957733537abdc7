
/*
 * Groups a clinical examination into four parts (facial, oral, other findings and tooth analysis),
 * each held as one object. Every getter builds an empty part on first read when its field is null,
 * so callers can reach into, say, FacialCheckDatas.Photos without null checks. Setters store
 * whatever is given, null included.
 */
namespace cyleLio.Model
{
    /// <summary>
    /// 临床检查
    /// </summary>
    public class ClinicalSummary
    {
        #region 面部检查

        private FacialCheck _facialCheckDatas;

        /// <summary>
        /// 面部检查
        /// </summary>
        public FacialCheck FacialCheckDatas
        {
            get
            {
                // The null check runs on every read, so a null assigned through the setter is
                // undone by the next get, which returns a fresh, empty FacialCheck.
                if (_facialCheckDatas == null)
                {
                    _facialCheckDatas = new FacialCheck();
                }
                return _facialCheckDatas;
            }
            set { _facialCheckDatas = value; }
        }

        #endregion

        #region 口腔检查

        private MouthCheck _mouthCheckDatas;

        /// <summary>
        /// 口腔检查
        /// </summary>
        public MouthCheck MouthCheckDatas
        {
            get
            {
                if (_mouthCheckDatas == null)
                {
                    _mouthCheckDatas = new MouthCheck();
                }
                return _mouthCheckDatas;
            }
            set { _mouthCheckDatas = value; }
        }

        #endregion

        #region 其他检查

        private OtherCheck _otherCheckDatas;

        /// <summary>
        /// 其它检查
        /// </summary>
        public OtherCheck OtherCheckDatas
        {
            get
            {
                if (_otherCheckDatas == null)
                {
                    _otherCheckDatas = new OtherCheck();
                }
                return _otherCheckDatas;
            }
            set { _otherCheckDatas = value; }
        }

        #endregion

        #region 牙齿分析

        private ClinicalBolton _clinicalBoltonDatas;

        /// <summary>
        /// 牙齿分析
        /// </summary>
        public ClinicalBolton ClinicalBoltonDatas
        {
            get
            {
                if (_clinicalBoltonDatas == null)
                {
                    _clinicalBoltonDatas = new ClinicalBolton();
                }
                return _clinicalBoltonDatas;
            }
            set { _clinicalBoltonDatas = value; }
        }

        #endregion

        /// <summary>
        /// The constructor does nothing; all four parts are built lazily by their getters.
        /// </summary>
        public ClinicalSummary()
        {
        }
    }
}
