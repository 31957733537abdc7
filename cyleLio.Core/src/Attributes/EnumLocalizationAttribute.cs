using System;

namespace cyleLio.Core.Attributes
{
    /// <summary>
    /// 用于为枚举类型指定语言本地化资源的关联信息的自定义特性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class EnumLocalizationAttribute : Attribute
    {
        /// <summary>
        /// 表示语言本地化时使用的描述性文字或者资源键名。
        /// </summary>
        private string _description;

        /// <summary>
        /// 表示语言本地化时使用的描述性文字或者资源键名是否需要简短化处理。
        /// </summary>
        private bool _isShortForm;

        /// <summary>
        /// 构造函数，创建自定义特性类的实例，通过语言本地化的描述性文字或者资源键名，不进行简短化处理。
        /// </summary>
        /// <param name="description">
        /// 语言本地化时使用的描述性文字或者资源键名。
        /// </param>
        public EnumLocalizationAttribute(string description) :
            this(description, false)
        {
        }

        /// <summary>
        /// 构造函数，创建自定义特性类的实例，通过语言本地化的描述性文字或者资源键名，并指定是否进行简短化处理。
        /// </summary>
        /// <param name="description">
        /// 语言本地化时使用的描述性文字或者资源键名。
        /// </param>
        /// <param name="isShortForm">
        /// 实例化的语言本地化时使用的描述性文字或者资源键名是否需要简短化处理。
        /// </param>
        public EnumLocalizationAttribute(string description, bool isShortForm)
        {
            // The text is stored as passed, unchecked, so a null or empty string reaches
            // Description unchanged and readers must handle it.
            this._description = description;
            this._isShortForm = isShortForm;
        }

        /// <summary>
        /// 表示语言本地化时使用的描述性文字或者资源键名。
        /// </summary>
        public string Description
        {
            // With no setters, both values are fixed at construction; because AllowMultiple is
            // true, one member may carry several instances with different values.
            get
            {
                return _description;
            }
        }

        /// <summary>
        /// 表示语言本地化时使用的描述性文字或者资源键名是否需要简短化处理。
        /// </summary>
        public bool IsShortForm
        {
            get
            {
                // False unless the two-argument constructor received true.
                return _isShortForm;
            }
        }
    }
}
