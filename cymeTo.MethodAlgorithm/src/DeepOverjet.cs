using System.ComponentModel;


namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// T2：深覆盖
    /// 分类方法：
    /// None(-2)=两侧或一侧上前牙（两个）缺失，不能分类
    /// Error(-1)=错误
    ///Normal(0) =正常
    ///LevelOneOverjet(1) =Ⅰ度深覆盖
    ///LevelTwoOverjet(2) =Ⅱ度深覆盖
    /// LevelThreeOverjet(3)=Ⅲ度深覆盖
    /// Crossbite(4) =反合
    ///Reference 牙齿矫正-正畸临床中的常见问题解答与住院医师规范化培训教程 465页
    /// </summary>

    public enum DeepOverjet
    {
        /// <summary>
        /// Negative values are not grades: None when front teeth are missing, Error on failure.
        /// </summary>
        [Description("-2")]
        None = -2,
        [Description("-1")]
        Error = -1,
        [Description("0")]
        Normal = 0,
        [Description("1")]
        LevelOneOverjet = 1,
        [Description("2")]
        LevelTwoOverjet = 2,
        [Description("3")]
        LevelThreeOverjet = 3,
        /// <summary>
        /// Crossbite takes value 4, above the overjet grades, so a larger value does not mean a
        /// deeper overjet.
        /// </summary>
        [Description("4")]
        Crossbite = 4,
    }
}
