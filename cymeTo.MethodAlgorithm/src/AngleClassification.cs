using System.ComponentModel;
namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    ///分类方法：
    ///Unknow(-2) = 尚未分类
    ///Error(-1) = 异常错误
    ///None(0) = 第一磨牙相关邻接关系，未做任何分类
    ///AngleI(1) = Ⅰ类
    ///AngleII(2) = Ⅱ类
    ///AngleIII(3) = Ⅲ类
    ///AngleII_1(4) = Ⅱ类1分类
    ///AngleII_2(5) = Ⅱ类2分类
    /// </summary>
    public enum AngleClassification
    {
        /// <summary>
        /// Each Description repeats the numeric value as text; keep both in step when renumbering.
        /// </summary>
        [Description("-2")]
        Unknow = -2,
        [Description("-1")]
        Error = -1,
        [Description("0")]
        None = 0,
        [Description("1")]
        AngleI = 1,
        [Description("2")]
        AngleII = 2,
        [Description("3")]
        AngleIII = 3,
        /// <summary>
        /// Class II subdivisions use values 4 and 5, so the numbers do not follow class order.
        /// </summary>
        [Description("4")]
        AngleII_1 = 4,
        [Description("5")]
        AngleII_2 = 5,
    }
}
