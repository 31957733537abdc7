/*
 * Holds the pack URI of the message-box logo image.
 */
namespace cyleLio.Common
{
    /// <summary>
    /// 图标路径
    /// </summary>
    public static class EnumLogoPath
    {
        public const string ENUM_MessageBox = "/cyleLio;component/Images/Logo.png";
    }
}
