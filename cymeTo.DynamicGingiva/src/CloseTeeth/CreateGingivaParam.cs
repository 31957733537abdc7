/*
 * Holds the tunable values for gingiva generation as plain field-backed properties. The
 * parameterless constructor sets the defaults, and the second constructor copies another instance
 * field by field. Only GingiveLineNeighborNum checks its input, clamping it against the current
 * UpGingivaPtCol, so the column count should be set before the neighbour count. The three flags
 * the parameterless constructor leaves out start false through C# field defaults.
 */
namespace cymeTo.DynamicGingiva.CloseTeeth
{
    /// <summary>
    /// 牙龈生成算法的参数值
    /// </summary>
    public class CreateGingivaParam
    {
        #region 获取和设置牙龈生成参数值
        //牙龈生成算法的是内牙龈沿Z方向收缩的距离值（正常为3）
        private double gingivaDepth;
        /// <summary>
        /// Apart from GingiveLineNeighborNum, no setter checks range, so values such as a negative
        /// depth are stored as given.
        /// </summary>
        public double GingivaDepth
        {
            get { return gingivaDepth; }
            set { gingivaDepth = value; }
        }
        private double incisorDis;
        public double IncisorDis
        {
            get { return incisorDis; }
            set { incisorDis = value; }
        }
        private double odontoprisisDis;
        public double OdontoprisisDis
        {
            get { return odontoprisisDis; }
            set { odontoprisisDis = value; }
        }
        // 牙龈生成算法的内牙龈外推距离权重值，0~1之间的值
        private double upGingivaFrontAndBackPtProjWeight;
        /// <summary>
        /// The 0 to 1 range in the note above is not enforced; any double is stored.
        /// </summary>
        public double UpGingivaFrontAndBackPtProjWeight
        {
            get { return upGingivaFrontAndBackPtProjWeight; }
            set { upGingivaFrontAndBackPtProjWeight = value; }
        }
        // 牙龈生成算法的内牙龈外推距离值
        private double upGingivaFrontAndBackPtExtendDis;
        public double UpGingivaFrontAndBackPtExtendDis
        {
            get { return upGingivaFrontAndBackPtExtendDis; }
            set { upGingivaFrontAndBackPtExtendDis = value; }
        }
        // 牙龈生成算法的内牙龈左右两侧外推距离值
        private double upGingivaLeftAndRightPtExtendDis;
        public double UpGingivaLeftAndRightPtExtendDis
        {
            get { return upGingivaLeftAndRightPtExtendDis; }
            set { upGingivaLeftAndRightPtExtendDis = value; }
        }
        // 牙龈生成算法的内牙龈中点外推距离值
        private double upGingivaMidPtExtendDis;
        public double UpGingivaMidPtExtendDis
        {
            get { return upGingivaMidPtExtendDis; }
            set { upGingivaMidPtExtendDis = value; }
        }
        //牙齿生成算法的随着牙齿两侧内牙龈的外推距离权重值
        private double extendWeight;
        public double ExtendWeight
        {
            get { return extendWeight; }
            set { extendWeight = value; }
        }
        // 牙龈生成算法的内牙龈中点外推距离权重值，不建议修改，在Frame3D视图下，上牙弓中线向左向右偏离0.2mm左右
        private double upGingivaMidPtExendWeight;
        public double UpGingivaMidPtExendWeight
        {
            get { return upGingivaMidPtExendWeight; }
            set { upGingivaMidPtExendWeight = value; }
        }
        // 牙龈生成算法的牙齿内牙龈的顶点数（横跨列数）
        private int upGingivaPtCol;
        /// <summary>
        /// This is also the upper-limit source for GingiveLineNeighborNum. Changing it later does
        /// not re-clamp a neighbour count already stored.
        /// </summary>
        public int UpGingivaPtCol
        {
            get { return upGingivaPtCol; }
            set { upGingivaPtCol = value; }
        }
        // 牙龈生成算法的平缓处添加点的增量值
        private double midGingivaAddPtStep;
        public double MidGingivaAddPtStep
        {
            get { return midGingivaAddPtStep; }
            set { midGingivaAddPtStep = value; }
        }
        // 牙龈生成算法平滑时的平滑迭代次数
        private int smoothTime;
        public int SmoothTime
        {
            get { return smoothTime; }
            set { smoothTime = value; }
        }
        // 牙龈生成算法平滑时环平滑迭代次数
        private int smoothCircleNum;
        public int SmoothCircleNum
        {
            get { return smoothCircleNum; }
            set { smoothCircleNum = value; }
        }
        // 牙龈生成算法平滑时的Lapacian平滑系数
        private double smoothWeight;
        public double SmoothWeight
        {
            get { return smoothWeight; }
            set { smoothWeight = value; }
        }
        // 牙龈生成算法穿孔时的视角方向厚度值
        private double punchThickness;
        public double PunchThickness
        {
            get { return punchThickness; }
            set { punchThickness = value; }
        }
        // 牙龈线生成算法牙龈线厚度值
        private double gingivaLineMeshThickness;
        public double GingivaLineMeshThickness
        {
            get { return gingivaLineMeshThickness; }
            set { gingivaLineMeshThickness = value; }
        }
        // 筛选边界点——筛选范围
        private double heightRatio;
        public double HeightRatio
        {
            get { return heightRatio; }
            set { heightRatio = value; }
        }
        // 牙龈线生成算法提取牙齿边界线时邻域的半径
        private int gingiveLineNeighborNum;
        public int GingiveLineNeighborNum
        {
            get { return gingiveLineNeighborNum; }
            set
            {
                gingiveLineNeighborNum = value;
                // The value is clamped to [0, upGingivaPtCol - 2] using the column count at the
                // moment of assignment. With UpGingivaPtCol 20, 25 becomes 18 and -3 becomes 0.
                // With UpGingivaPtCol 1 the upper limit is -1, so any value ends as 0 because the
                // lower check runs second.
                if (this.gingiveLineNeighborNum >= this.upGingivaPtCol - 2)
                {
                    this.gingiveLineNeighborNum = this.upGingivaPtCol - 2;
                }
                if (this.gingiveLineNeighborNum < 0)
                {
                    this.gingiveLineNeighborNum = 0;
                }
            }
        }
        // 是否融合牙齿——牙龈步骤
        private bool isMergerTeeth;
        public bool IsMergerTeeth
        {
            get { return isMergerTeeth; }
            set { isMergerTeeth = value; }
        }
        // 是否封牙冠腔——牙龈步骤
        private bool isCloseCap;
        public bool IsCloseCap
        {
            get { return isCloseCap; }
            set { isCloseCap = value; }
        }
        // 是否封牙齿腔——牙龈步骤
        private bool isCloseTooth;
        public bool IsCloseTooth
        {
            get { return isCloseTooth; }
            set { isCloseTooth = value; }
        }
        // 是否融合牙龈和牙龈线
        private bool isMergerLine;
        public bool IsMergerLine
        {
            get { return isMergerLine; }
            set { isMergerLine = value; }
        }
        // 是否穿孔
        private bool isPunch;
        public bool IsPunch
        {
            get { return isPunch; }
            set { isPunch = value; }
        }
        // 2016-12-28号添加的选项：是否对牙齿边界点进行二次筛选
        private bool isUpdataB;
        public bool IsUpdataB
        {
            get { return isUpdataB; }
            set { isUpdataB = value; }
        }
        //是否凹腔处理（针对虚拟牙）2017-5-11添加
        private bool falseToothCavity;
        /// <summary>
        /// The parameterless constructor does not set this, so it starts false; the copy
        /// constructor carries it over.
        /// </summary>
        public bool FalseToothCavity
        {
            get { return falseToothCavity; }
            set { falseToothCavity = value; }
        }
        //是否开启新的算法来构建牙龈2017-11-6添加
        private bool isEnableNewGingiva;
        /// <summary>
        /// Starts false unless set or copied, like FalseToothCavity.
        /// </summary>
        public bool IsEnableNewGingiva
        {
            get { return isEnableNewGingiva; }
            set { isEnableNewGingiva = value; }
        }
        //是否进行自适应
        private bool isAutoAjust;
        /// <summary>
        /// Starts false unless set or copied, like FalseToothCavity.
        /// </summary>
        public bool IsAutoAjust
        {
            get { return isAutoAjust; }
            set { isAutoAjust = value; }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public CreateGingivaParam()
        {
            // Defaults are written to the fields directly, so the GingiveLineNeighborNum clamp
            // never runs here. The chosen 1 already lies within [0, 18] for 20 columns.
            this.gingivaDepth = 3.0;
            this.incisorDis = 3.0;
            this.odontoprisisDis = 3.0;
            this.upGingivaFrontAndBackPtProjWeight = 0.8;
            this.upGingivaFrontAndBackPtExtendDis = 1.5;
            this.upGingivaLeftAndRightPtExtendDis = 10.0;
            this.upGingivaMidPtExtendDis = 1.0;
            this.upGingivaMidPtExendWeight = 0.0;
            this.extendWeight = 0.0;
            this.upGingivaPtCol = 20;
            this.midGingivaAddPtStep = 0.4;
            this.smoothTime = 20;
            this.smoothCircleNum = 1;
            this.smoothWeight = 0.8;
            this.punchThickness = 3.0;
            this.gingivaLineMeshThickness = 0.4;
            this.heightRatio = 0.7;
            this.gingiveLineNeighborNum = 1;
            this.isMergerTeeth = false;
            this.isCloseCap = true;
            this.isCloseTooth = false;
            this.isMergerLine = false;
            this.isPunch = false;
            this.isUpdataB = false;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="value"></param>
        public CreateGingivaParam(CreateGingivaParam value)
        {
            // Every field of value is read one by one. All are doubles, ints or bools, so the new
            // instance shares no mutable state with value. A null value throws
            // NullReferenceException on the first read.
            this.gingivaDepth = value.GingivaDepth;
            this.incisorDis = value.IncisorDis;
            this.odontoprisisDis = value.OdontoprisisDis;
            this.upGingivaFrontAndBackPtProjWeight = value.UpGingivaFrontAndBackPtProjWeight;
            this.upGingivaFrontAndBackPtExtendDis = value.UpGingivaFrontAndBackPtExtendDis;
            this.upGingivaLeftAndRightPtExtendDis = value.UpGingivaLeftAndRightPtExtendDis;
            this.upGingivaMidPtExtendDis = value.UpGingivaMidPtExtendDis;
            this.upGingivaMidPtExendWeight = value.UpGingivaMidPtExendWeight;
            this.extendWeight = value.ExtendWeight;
            this.upGingivaPtCol = value.UpGingivaPtCol;
            this.midGingivaAddPtStep = value.MidGingivaAddPtStep;
            this.smoothTime = value.SmoothTime;
            this.smoothCircleNum = value.SmoothCircleNum;
            this.smoothWeight = value.SmoothWeight;
            this.punchThickness = value.PunchThickness;
            this.gingivaLineMeshThickness = value.GingivaLineMeshThickness;
            // The private field is read directly, which is allowed because value is the same
            // class; it holds what HeightRatio returns.
            this.heightRatio = value.heightRatio;
            // The stored count is copied without re-running the clamp. It was clamped against
            // value's own column count, which is copied just above.
            this.gingiveLineNeighborNum = value.GingiveLineNeighborNum;
            this.isMergerTeeth = value.IsMergerTeeth;
            this.isCloseCap = value.IsCloseCap;
            this.isCloseTooth = value.IsCloseTooth;
            this.isMergerLine = value.IsMergerLine;
            this.isPunch = value.IsPunch;
            this.isUpdataB = value.IsUpdataB;
            this.falseToothCavity = value.FalseToothCavity;
            this.isEnableNewGingiva = value.IsEnableNewGingiva;
            this.isAutoAjust = value.IsAutoAjust;
        }
    }
}
