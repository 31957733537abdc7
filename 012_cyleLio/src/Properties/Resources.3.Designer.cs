namespace cyleLio.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resources {

        internal static string Label_01 {
            get {
                return ResourceManager.GetString("Label_01", a54GYFsK1n);
            }
        }

        internal static string Label_02 {
            get {
                return ResourceManager.GetString("Label_02", a54GYFsK1n);
            }
        }

        internal static string Label_03 {
            get {
                return ResourceManager.GetString("Label_03", a54GYFsK1n);
            }
        }

        internal static string Label_04 {
            get {
                return ResourceManager.GetString("Label_04", a54GYFsK1n);
            }
        }

        internal static string Label_05 {
            get {
                return ResourceManager.GetString("Label_05", a54GYFsK1n);
            }
        }

        internal static string Label_06 {
            get {
                return ResourceManager.GetString("Label_06", a54GYFsK1n);
            }
        }

        internal static string Label_07 {
            get {
                return ResourceManager.GetString("Label_07", a54GYFsK1n);
            }
        }

        internal static string Label_08 {
            get {
                return ResourceManager.GetString("Label_08", a54GYFsK1n);
            }
        }

        internal static string Label_09 {
            get {
                return ResourceManager.GetString("Label_09", a54GYFsK1n);
            }
        }

        internal static string Label_10 {
            get {
                return ResourceManager.GetString("Label_10", a54GYFsK1n);
            }
        }

        internal static string Label_11 {
            get {
                return ResourceManager.GetString("Label_11", a54GYFsK1n);
            }
        }

        internal static string Msg_Attachment_Add_Error {
            get {
                return ResourceManager.GetString("Msg_Attachment_Add_Error", a54GYFsK1n);
            }
        }

        internal static string Msg_Text01 {
            get {
                return ResourceManager.GetString("Msg_Text01", a54GYFsK1n);
            }
        }

        internal static string Msg_DataReturn_Error {
            get {
                return ResourceManager.GetString("Msg_DataReturn_Error", a54GYFsK1n);
            }
        }

        internal static string Msg_DirectoryNotFound {
            get {
                return ResourceManager.GetString("Msg_DirectoryNotFound", a54GYFsK1n);
            }
        }

        internal static string Msg_DriveNotFound {
            get {
                return ResourceManager.GetString("Msg_DriveNotFound", a54GYFsK1n);
            }
        }

        internal static string Msg_FileNotFound {
            get {
                return ResourceManager.GetString("Msg_FileNotFound", a54GYFsK1n);
            }
        }

        internal static string Msg_Text02 {
            get {
                return ResourceManager.GetString("Msg_Text02", a54GYFsK1n);
            }
        }

        internal static string Msg_InputOrModify {
            get {
                return ResourceManager.GetString("Msg_InputOrModify", a54GYFsK1n);
            }
        }

        internal static string MessageBoxButton_Cancel {
            get {
                return ResourceManager.GetString("MessageBoxButton_Cancel", a54GYFsK1n);
            }
        }

        internal static string MessageBoxButton_No {
            get {
                return ResourceManager.GetString("MessageBoxButton_No", a54GYFsK1n);
            }
        }

        internal static string MessageBoxButton_OK {
            get {
                return ResourceManager.GetString("MessageBoxButton_OK", a54GYFsK1n);
            }
        }

        internal static string MessageBoxButton_Yes {
            get {
                return ResourceManager.GetString("MessageBoxButton_Yes", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text01 {
            get {
                return ResourceManager.GetString("MessageBox_Text01", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text02 {
            get {
                return ResourceManager.GetString("MessageBox_Text02", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text03 {
            get {
                return ResourceManager.GetString("MessageBox_Text03", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text04 {
            get {
                return ResourceManager.GetString("MessageBox_Text04", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text05 {
            get {
                return ResourceManager.GetString("MessageBox_Text05", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text06 {
            get {
                return ResourceManager.GetString("MessageBox_Text06", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text07 {
            get {
                return ResourceManager.GetString("MessageBox_Text07", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text08 {
            get {
                return ResourceManager.GetString("MessageBox_Text08", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text09 {
            get {
                return ResourceManager.GetString("MessageBox_Text09", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text10 {
            get {
                return ResourceManager.GetString("MessageBox_Text10", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text11 {
            get {
                return ResourceManager.GetString("MessageBox_Text11", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text12 {
            get {
                return ResourceManager.GetString("MessageBox_Text12", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text13 {
            get {
                return ResourceManager.GetString("MessageBox_Text13", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text14 {
            get {
                return ResourceManager.GetString("MessageBox_Text14", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text15 {
            get {
                return ResourceManager.GetString("MessageBox_Text15", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text16 {
            get {
                return ResourceManager.GetString("MessageBox_Text16", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text17 {
            get {
                return ResourceManager.GetString("MessageBox_Text17", a54GYFsK1n);
            }
        }

        internal static string MessageBox_Text18 {
            get {
                return ResourceManager.GetString("MessageBox_Text18", a54GYFsK1n);
            }
        }

        internal static string Msg_LicenseIsTimeOver {
            get {
                return ResourceManager.GetString("Msg_LicenseIsTimeOver", a54GYFsK1n);
            }
        }

        internal static string Msg_Login_PwdIsError {
            get {
                return ResourceManager.GetString("Msg_Login_PwdIsError", a54GYFsK1n);
            }
        }

        internal static string Msg_Login_PwdStrError {
            get {
                return ResourceManager.GetString("Msg_Login_PwdStrError", a54GYFsK1n);
            }
        }

        internal static string Msg_Text03 {
            get {
                return ResourceManager.GetString("Msg_Text03", a54GYFsK1n);
            }
        }

        internal static string Msg_Text04 {
            get {
                return ResourceManager.GetString("Msg_Text04", a54GYFsK1n);
            }
        }

        internal static string Msg_Network_Exception {
            get {
                return ResourceManager.GetString("Msg_Network_Exception", a54GYFsK1n);
            }
        }

        internal static string Msg_Text05 {
            get {
                return ResourceManager.GetString("Msg_Text05", a54GYFsK1n);
            }
        }

        internal static string Msg_Network_Timeout {
            get {
                return ResourceManager.GetString("Msg_Network_Timeout", a54GYFsK1n);
            }
        }

        internal static string Msg_NetworkIsError {
            get {
                return ResourceManager.GetString("Msg_NetworkIsError", a54GYFsK1n);
            }
        }

        internal static string Msg_PwdIsNull {
            get {
                return ResourceManager.GetString("Msg_PwdIsNull", a54GYFsK1n);
            }
        }

        internal static string Msg_StepFileIsNull {
            get {
                return ResourceManager.GetString("Msg_StepFileIsNull", a54GYFsK1n);
            }
        }

        internal static string Msg_System_Error {
            get {
                return ResourceManager.GetString("Msg_System_Error", a54GYFsK1n);
            }
        }

        internal static string Msg_UnconnectServer {
            get {
                return ResourceManager.GetString("Msg_UnconnectServer", a54GYFsK1n);
            }
        }

        internal static string Msg_UserNameIsNull {
            get {
                return ResourceManager.GetString("Msg_UserNameIsNull", a54GYFsK1n);
            }
        }

        internal static string Msg_UserNameOrPwd_Error {
            get {
                return ResourceManager.GetString("Msg_UserNameOrPwd_Error", a54GYFsK1n);
            }
        }

        internal static string Msg_Text06 {
            get {
                return ResourceManager.GetString("Msg_Text06", a54GYFsK1n);
            }
        }

        internal static string Msg_Text07 {
            get {
                return ResourceManager.GetString("Msg_Text07", a54GYFsK1n);
            }
        }

        internal static string Msg_Text08 {
            get {
                return ResourceManager.GetString("Msg_Text08", a54GYFsK1n);
            }
        }

        internal static string Msg_Text09 {
            get {
                return ResourceManager.GetString("Msg_Text09", a54GYFsK1n);
            }
        }

        internal static string Msg_Text10 {
            get {
                return ResourceManager.GetString("Msg_Text10", a54GYFsK1n);
            }
        }

        internal static string Msg_Text11 {
            get {
                return ResourceManager.GetString("Msg_Text11", a54GYFsK1n);
            }
        }

        internal static string Msg_Text12 {
            get {
                return ResourceManager.GetString("Msg_Text12", a54GYFsK1n);
            }
        }

        internal static string Msg_Text13 {
            get {
                return ResourceManager.GetString("Msg_Text13", a54GYFsK1n);
            }
        }

        internal static string OpenFile_Download {
            get {
                return ResourceManager.GetString("OpenFile_Download", a54GYFsK1n);
            }
        }

        internal static string OpenFile_Text {
            get {
                return ResourceManager.GetString("OpenFile_Text", a54GYFsK1n);
            }
        }

        internal static string OpenFile_GenerateGingival {
            get {
                return ResourceManager.GetString("OpenFile_GenerateGingival", a54GYFsK1n);
            }
        }

        internal static string OpenFile_GenerateIPR {
            get {
                return ResourceManager.GetString("OpenFile_GenerateIPR", a54GYFsK1n);
            }
        }

        internal static string OpenFile_GenerateToothNum {
            get {
                return ResourceManager.GetString("OpenFile_GenerateToothNum", a54GYFsK1n);
            }
        }

        internal static string OpenFile_LoadAttachment {
            get {
                return ResourceManager.GetString("OpenFile_LoadAttachment", a54GYFsK1n);
            }
        }

        internal static string OpenFile_LoadTeeth {
            get {
                return ResourceManager.GetString("OpenFile_LoadTeeth", a54GYFsK1n);
            }
        }

        internal static string OpenFile_Parsing {
            get {
                return ResourceManager.GetString("OpenFile_Parsing", a54GYFsK1n);
            }
        }

        internal static string OpenFile_UpdateTooth {
            get {
                return ResourceManager.GetString("OpenFile_UpdateTooth", a54GYFsK1n);
            }
        }

        internal static string PlayBar_Dialog_Content {
            get {
                return ResourceManager.GetString("PlayBar_Dialog_Content", a54GYFsK1n);
            }
        }

        internal static string Text_01 {
            get {
                return ResourceManager.GetString("Text_01", a54GYFsK1n);
            }
        }

        internal static string Text_02 {
            get {
                return ResourceManager.GetString("Text_02", a54GYFsK1n);
            }
        }

        internal static string Text_03 {
            get {
                return ResourceManager.GetString("Text_03", a54GYFsK1n);
            }
        }

        internal static string Text_04 {
            get {
                return ResourceManager.GetString("Text_04", a54GYFsK1n);
            }
        }

        internal static string Text_05 {
            get {
                return ResourceManager.GetString("Text_05", a54GYFsK1n);
            }
        }

        internal static string Text_06 {
            get {
                return ResourceManager.GetString("Text_06", a54GYFsK1n);
            }
        }

        internal static string Text_07 {
            get {
                return ResourceManager.GetString("Text_07", a54GYFsK1n);
            }
        }

        internal static string Text_08 {
            get {
                return ResourceManager.GetString("Text_08", a54GYFsK1n);
            }
        }

        internal static string Text_09 {
            get {
                return ResourceManager.GetString("Text_09", a54GYFsK1n);
            }
        }

        internal static string Text_10 {
            get {
                return ResourceManager.GetString("Text_10", a54GYFsK1n);
            }
        }
    }
}
