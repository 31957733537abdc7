using System.ComponentModel;


namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// T4:深覆合
    ///分类方法：
    ///None(-2)=两侧或一侧上前牙（两个）缺失，不能分类
    ///Error(-1) =错误
    ///Normal(0) =正常
    /// LevelOneOverbite(1)=Ⅰ度深覆合
    /// LevelTwoOverbite(2)=Ⅱ度深覆合
    /// LevelThreeOverbite(3)=Ⅲ度深覆合
    /// LevelOneOpenbite(4) =Ⅰ度开牙合
    /// LevelTwoOpenbite(5)=Ⅱ度开牙合
    /// LevelThreeOpenbite(6)=Ⅲ度开牙合
    /// Reference 牙齿矫正-正畸临床中的常见问题解答与住院医师规范化培训教程 560页
    /// </summary>

    public enum DeepOverbite
    {
        /// <summary>
        /// Negative values mark results that are not grades: None when front teeth are missing,
        /// Error on failure.
        /// </summary>
        [Description("-2")]
        None = -2,
        [Description("-1")]
        Error = -1,
        [Description("0")]
        Normal = 0,
        [Description("1")]
        LevelOneOverbite = 1,
        [Description("2")]
        LevelTwoOverbite = 2,
        [Description("3")]
        LevelThreeOverbite = 3,
        /// <summary>
        /// Open bite grades continue at 4 to 6 in the same enum, so ordering comparisons mix
        /// overbite and open bite.
        /// </summary>
        [Description("4")]
        LevelOneOpenbite = 4,
        [Description("5")]
        LevelTwoOpenbite = 5,
        [Description("6")]
        LevelThreeOpenbite = 6,
    }
}
