namespace cyleLio.ViewModel
{
    /// <summary>
    /// 编辑视图模型各部分读取、却没有声明的字段
    /// </summary>
    public partial class DentureEditorViewModel
    {
        /// <summary>
        /// 牙块引用所在的 Layer：载入时牙块引用不指定 Layer 加入视口（DentureViewerViewModel.BackgroundLoading），即视口的默认 Layer
        /// </summary>
        private static readonly string toothLayerName = "Default";

        /// <summary>
        /// 附件拖放时数据所用的格式：拖出的一方（DentureEditBar.DragDropHandle）把附件名按文本格式放入
        /// </summary>
        public static readonly string attachmentFormat = System.Windows.DataFormats.Text;

        /// <summary>
        /// 拖放预览随数据一起携带时所用的格式名
        /// </summary>
        public static readonly string entityCommandFormat = "EntityCommand";

        /// <summary>
        /// 以此开头的附件名按切割槽（线性附件）放置
        /// </summary>
        public readonly string cutoutName = AttachmentNames.Cutout;
    }
}
