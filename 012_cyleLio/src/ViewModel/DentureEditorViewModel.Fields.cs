namespace cyleLio.ViewModel
{
    /// <summary>
    /// 编辑视图模型各部分读取、却没有声明的字段
    /// </summary>
    public partial class DentureEditorViewModel
    {
        /// <summary>
        /// 牙块引用所在的 Layer：载入时牙块引用不指定 Layer 加入视口（DentureViewerViewModel.16），即视口的默认 Layer
        /// </summary>
        private static readonly string toothLayerName = "Default";
    }
}
