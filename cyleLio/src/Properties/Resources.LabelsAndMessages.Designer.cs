namespace cyleLio.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {

        internal static string Label_01 {
            get {
                return ResourceManager.GetString("Label_01", resourceCulture);
            }
        }

        internal static string Label_02 {
            get {
                return ResourceManager.GetString("Label_02", resourceCulture);
            }
        }

        internal static string Label_03 {
            get {
                return ResourceManager.GetString("Label_03", resourceCulture);
            }
        }

        internal static string Label_04 {
            get {
                return ResourceManager.GetString("Label_04", resourceCulture);
            }
        }

        internal static string Label_05 {
            get {
                return ResourceManager.GetString("Label_05", resourceCulture);
            }
        }

        internal static string Label_06 {
            get {
                return ResourceManager.GetString("Label_06", resourceCulture);
            }
        }

        internal static string Label_07 {
            get {
                return ResourceManager.GetString("Label_07", resourceCulture);
            }
        }

        internal static string Label_08 {
            get {
                return ResourceManager.GetString("Label_08", resourceCulture);
            }
        }

        internal static string Label_09 {
            get {
                return ResourceManager.GetString("Label_09", resourceCulture);
            }
        }

        internal static string Label_10 {
            get {
                return ResourceManager.GetString("Label_10", resourceCulture);
            }
        }

        internal static string Label_11 {
            get {
                return ResourceManager.GetString("Label_11", resourceCulture);
            }
        }

        internal static string Msg_Attachment_Add_Error {
            get {
                return ResourceManager.GetString("Msg_Attachment_Add_Error", resourceCulture);
            }
        }

        internal static string Msg_Text01 {
            get {
                return ResourceManager.GetString("Msg_Text01", resourceCulture);
            }
        }

        internal static string Msg_DataReturn_Error {
            get {
                return ResourceManager.GetString("Msg_DataReturn_Error", resourceCulture);
            }
        }

        internal static string Msg_DirectoryNotFound {
            get {
                return ResourceManager.GetString("Msg_DirectoryNotFound", resourceCulture);
            }
        }

        internal static string Msg_DriveNotFound {
            get {
                return ResourceManager.GetString("Msg_DriveNotFound", resourceCulture);
            }
        }

        internal static string Msg_FileNotFound {
            get {
                return ResourceManager.GetString("Msg_FileNotFound", resourceCulture);
            }
        }

        internal static string Msg_Text02 {
            get {
                return ResourceManager.GetString("Msg_Text02", resourceCulture);
            }
        }

        internal static string Msg_InputOrModify {
            get {
                return ResourceManager.GetString("Msg_InputOrModify", resourceCulture);
            }
        }

        internal static string MessageBoxButton_Cancel {
            get {
                return ResourceManager.GetString("MessageBoxButton_Cancel", resourceCulture);
            }
        }

        internal static string MessageBoxButton_No {
            get {
                return ResourceManager.GetString("MessageBoxButton_No", resourceCulture);
            }
        }

        internal static string MessageBoxButton_OK {
            get {
                return ResourceManager.GetString("MessageBoxButton_OK", resourceCulture);
            }
        }

        internal static string MessageBoxButton_Yes {
            get {
                return ResourceManager.GetString("MessageBoxButton_Yes", resourceCulture);
            }
        }

        internal static string MessageBox_Text01 {
            get {
                return ResourceManager.GetString("MessageBox_Text01", resourceCulture);
            }
        }

        internal static string MessageBox_Text02 {
            get {
                return ResourceManager.GetString("MessageBox_Text02", resourceCulture);
            }
        }

        internal static string MessageBox_Text03 {
            get {
                return ResourceManager.GetString("MessageBox_Text03", resourceCulture);
            }
        }

        internal static string MessageBox_Text04 {
            get {
                return ResourceManager.GetString("MessageBox_Text04", resourceCulture);
            }
        }

        internal static string MessageBox_Text05 {
            get {
                return ResourceManager.GetString("MessageBox_Text05", resourceCulture);
            }
        }

        internal static string MessageBox_Text06 {
            get {
                return ResourceManager.GetString("MessageBox_Text06", resourceCulture);
            }
        }

        internal static string MessageBox_Text07 {
            get {
                return ResourceManager.GetString("MessageBox_Text07", resourceCulture);
            }
        }

        internal static string MessageBox_Text08 {
            get {
                return ResourceManager.GetString("MessageBox_Text08", resourceCulture);
            }
        }

        internal static string MessageBox_Text09 {
            get {
                return ResourceManager.GetString("MessageBox_Text09", resourceCulture);
            }
        }

        internal static string MessageBox_Text10 {
            get {
                return ResourceManager.GetString("MessageBox_Text10", resourceCulture);
            }
        }

        internal static string MessageBox_Text11 {
            get {
                return ResourceManager.GetString("MessageBox_Text11", resourceCulture);
            }
        }

        internal static string MessageBox_Text12 {
            get {
                return ResourceManager.GetString("MessageBox_Text12", resourceCulture);
            }
        }

        internal static string MessageBox_Text13 {
            get {
                return ResourceManager.GetString("MessageBox_Text13", resourceCulture);
            }
        }

        internal static string MessageBox_Text14 {
            get {
                return ResourceManager.GetString("MessageBox_Text14", resourceCulture);
            }
        }

        internal static string MessageBox_Text15 {
            get {
                return ResourceManager.GetString("MessageBox_Text15", resourceCulture);
            }
        }

        internal static string MessageBox_Text16 {
            get {
                return ResourceManager.GetString("MessageBox_Text16", resourceCulture);
            }
        }

        internal static string MessageBox_Text17 {
            get {
                return ResourceManager.GetString("MessageBox_Text17", resourceCulture);
            }
        }

        internal static string MessageBox_Text18 {
            get {
                return ResourceManager.GetString("MessageBox_Text18", resourceCulture);
            }
        }

        internal static string Msg_LicenseIsTimeOver {
            get {
                return ResourceManager.GetString("Msg_LicenseIsTimeOver", resourceCulture);
            }
        }

        internal static string Msg_Login_PwdIsError {
            get {
                return ResourceManager.GetString("Msg_Login_PwdIsError", resourceCulture);
            }
        }

        internal static string Msg_Login_PwdStrError {
            get {
                return ResourceManager.GetString("Msg_Login_PwdStrError", resourceCulture);
            }
        }

        internal static string Msg_Text03 {
            get {
                return ResourceManager.GetString("Msg_Text03", resourceCulture);
            }
        }

        internal static string Msg_Text04 {
            get {
                return ResourceManager.GetString("Msg_Text04", resourceCulture);
            }
        }

        internal static string Msg_Network_Exception {
            get {
                return ResourceManager.GetString("Msg_Network_Exception", resourceCulture);
            }
        }

        internal static string Msg_Text05 {
            get {
                return ResourceManager.GetString("Msg_Text05", resourceCulture);
            }
        }

        internal static string Msg_Network_Timeout {
            get {
                return ResourceManager.GetString("Msg_Network_Timeout", resourceCulture);
            }
        }

        internal static string Msg_NetworkIsError {
            get {
                return ResourceManager.GetString("Msg_NetworkIsError", resourceCulture);
            }
        }

        internal static string Msg_PwdIsNull {
            get {
                return ResourceManager.GetString("Msg_PwdIsNull", resourceCulture);
            }
        }

        internal static string Msg_StepFileIsNull {
            get {
                return ResourceManager.GetString("Msg_StepFileIsNull", resourceCulture);
            }
        }

        internal static string Msg_System_Error {
            get {
                return ResourceManager.GetString("Msg_System_Error", resourceCulture);
            }
        }

        internal static string Msg_UnconnectServer {
            get {
                return ResourceManager.GetString("Msg_UnconnectServer", resourceCulture);
            }
        }

        internal static string Msg_UserNameIsNull {
            get {
                return ResourceManager.GetString("Msg_UserNameIsNull", resourceCulture);
            }
        }

        internal static string Msg_UserNameOrPwd_Error {
            get {
                return ResourceManager.GetString("Msg_UserNameOrPwd_Error", resourceCulture);
            }
        }

        internal static string Msg_Text06 {
            get {
                return ResourceManager.GetString("Msg_Text06", resourceCulture);
            }
        }

        internal static string Msg_Text07 {
            get {
                return ResourceManager.GetString("Msg_Text07", resourceCulture);
            }
        }

        internal static string Msg_Text08 {
            get {
                return ResourceManager.GetString("Msg_Text08", resourceCulture);
            }
        }

        internal static string Msg_Text09 {
            get {
                return ResourceManager.GetString("Msg_Text09", resourceCulture);
            }
        }

        internal static string Msg_Text10 {
            get {
                return ResourceManager.GetString("Msg_Text10", resourceCulture);
            }
        }

        internal static string Msg_Text11 {
            get {
                return ResourceManager.GetString("Msg_Text11", resourceCulture);
            }
        }

        internal static string Msg_Text12 {
            get {
                return ResourceManager.GetString("Msg_Text12", resourceCulture);
            }
        }

        internal static string Msg_Text13 {
            get {
                return ResourceManager.GetString("Msg_Text13", resourceCulture);
            }
        }

        internal static string OpenFile_Download {
            get {
                return ResourceManager.GetString("OpenFile_Download", resourceCulture);
            }
        }

        internal static string OpenFile_Text {
            get {
                return ResourceManager.GetString("OpenFile_Text", resourceCulture);
            }
        }

        internal static string OpenFile_GenerateGingival {
            get {
                return ResourceManager.GetString("OpenFile_GenerateGingival", resourceCulture);
            }
        }

        internal static string OpenFile_GenerateIPR {
            get {
                return ResourceManager.GetString("OpenFile_GenerateIPR", resourceCulture);
            }
        }

        internal static string OpenFile_GenerateToothNum {
            get {
                return ResourceManager.GetString("OpenFile_GenerateToothNum", resourceCulture);
            }
        }

        internal static string OpenFile_LoadAttachment {
            get {
                return ResourceManager.GetString("OpenFile_LoadAttachment", resourceCulture);
            }
        }

        internal static string OpenFile_LoadTeeth {
            get {
                return ResourceManager.GetString("OpenFile_LoadTeeth", resourceCulture);
            }
        }

        internal static string OpenFile_Parsing {
            get {
                return ResourceManager.GetString("OpenFile_Parsing", resourceCulture);
            }
        }

        internal static string OpenFile_UpdateTooth {
            get {
                return ResourceManager.GetString("OpenFile_UpdateTooth", resourceCulture);
            }
        }

        internal static string PlayBar_Dialog_Content {
            get {
                return ResourceManager.GetString("PlayBar_Dialog_Content", resourceCulture);
            }
        }

        internal static string Text_01 {
            get {
                return ResourceManager.GetString("Text_01", resourceCulture);
            }
        }

        internal static string Text_02 {
            get {
                return ResourceManager.GetString("Text_02", resourceCulture);
            }
        }

        internal static string Text_03 {
            get {
                return ResourceManager.GetString("Text_03", resourceCulture);
            }
        }

        internal static string Text_04 {
            get {
                return ResourceManager.GetString("Text_04", resourceCulture);
            }
        }

        internal static string Text_05 {
            get {
                return ResourceManager.GetString("Text_05", resourceCulture);
            }
        }

        internal static string Text_06 {
            get {
                return ResourceManager.GetString("Text_06", resourceCulture);
            }
        }

        internal static string Text_07 {
            get {
                return ResourceManager.GetString("Text_07", resourceCulture);
            }
        }

        internal static string Text_08 {
            get {
                return ResourceManager.GetString("Text_08", resourceCulture);
            }
        }

        internal static string Text_09 {
            get {
                return ResourceManager.GetString("Text_09", resourceCulture);
            }
        }

        internal static string Text_10 {
            get {
                return ResourceManager.GetString("Text_10", resourceCulture);
            }
        }
    }
}
