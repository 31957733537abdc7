namespace cyleLio.Properties {
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    internal partial class Resources {
        internal static string ResourceString34410() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34410), a54GYFsK1n);
        }

        internal static string ResourceString34496() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34496), a54GYFsK1n);
        }

        internal static string ResourceString34606() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34606), a54GYFsK1n);
        }

        internal static string ResourceString34722() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34722), a54GYFsK1n);
        }

        internal static string ResourceString34834() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34834), a54GYFsK1n);
        }

        internal static string ResourceString34944() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34944), a54GYFsK1n);
        }

        internal static string ResourceString35058() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35058), a54GYFsK1n);
        }

        internal static string ResourceString35124() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35124), a54GYFsK1n);
        }

        internal static string ResourceString35182() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35182), a54GYFsK1n);
        }

        internal static string ResourceString35252() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35252), a54GYFsK1n);
        }

        internal static string ResourceString35342() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35342), a54GYFsK1n);
        }

        internal static string ResourceString35420() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35420), a54GYFsK1n);
        }

        internal static string ResourceString35494() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35494), a54GYFsK1n);
        }

        internal static string ResourceString35556() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35556), a54GYFsK1n);
        }

        internal static string ResourceString35616() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35616), a54GYFsK1n);
        }

        internal static string ResourceString35676() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35676), a54GYFsK1n);
        }

        internal static string ResourceString35738() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35738), a54GYFsK1n);
        }

        internal static string ResourceString35790() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35790), a54GYFsK1n);
        }

        internal static string ResourceString35872() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35872), a54GYFsK1n);
        }

        internal static string ResourceString35920() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35920), a54GYFsK1n);
        }

        internal static string ResourceString35984() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35984), a54GYFsK1n);
        }

        internal static string ResourceString36062() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36062), a54GYFsK1n);
        }

        internal static string ResourceString36124() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36124), a54GYFsK1n);
        }

        internal static string ResourceString36200() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36200), a54GYFsK1n);
        }

        internal static string ResourceString36268() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36268), a54GYFsK1n);
        }

        internal static string ResourceString36350() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36350), a54GYFsK1n);
        }

        internal static string ResourceString36424() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36424), a54GYFsK1n);
        }

        internal static string ResourceString36508() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36508), a54GYFsK1n);
        }

        internal static string ResourceString36598() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36598), a54GYFsK1n);
        }

        internal static string ResourceString36684() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36684), a54GYFsK1n);
        }

        internal static string ResourceString36764() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36764), a54GYFsK1n);
        }

        internal static string ResourceString36864() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36864), a54GYFsK1n);
        }

        internal static string ResourceString36964() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36964), a54GYFsK1n);
        }

        internal static string ResourceString37030() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37030), a54GYFsK1n);
        }

        internal static string ResourceString37114() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37114), a54GYFsK1n);
        }

        internal static string ResourceString37194() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37194), a54GYFsK1n);
        }

        internal static string ResourceString37238() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37238), a54GYFsK1n);
        }

        internal static string ResourceString37304() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37304), a54GYFsK1n);
        }

        internal static string ResourceString37380() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37380), a54GYFsK1n);
        }

        internal static string ResourceString37458() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37458), a54GYFsK1n);
        }

        internal static string ResourceString37540() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37540), a54GYFsK1n);
        }

        internal static string ResourceString37622() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37622), a54GYFsK1n);
        }

        internal static string ResourceString37690() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37690), a54GYFsK1n);
        }

        internal static string ResourceString37768() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37768), a54GYFsK1n);
        }

        internal static string ResourceString37860() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37860), a54GYFsK1n);
        }

        internal static string StepInfo_ExpireDate {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(37904), a54GYFsK1n);
            }
        }
        
        internal static string StepInfo_Title {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(37946), a54GYFsK1n);
            }
        }

        internal static string ResourceString37978() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37978), a54GYFsK1n);
        }

        internal static string ResourceString38034() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(38034), a54GYFsK1n);
        }

        internal static string String_Approve_Btn_RejectLastStep {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38088), a54GYFsK1n);
            }
        }

        internal static string String_Approve_Btn_RejectOcclus {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38158), a54GYFsK1n);
            }
        }

        internal static string String_Approve_Btn_RejectPlan {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38224), a54GYFsK1n);
            }
        }

        internal static string String_Approve_DoctorComment {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38286), a54GYFsK1n);
            }
        }

        internal static string String_Approve_LastStep_Approve {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38346), a54GYFsK1n);
            }
        }

        internal static string String_Approve_LastStep_Reject {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38412), a54GYFsK1n);
            }
        }

        internal static string String_Approve_LastStep_Title {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38476), a54GYFsK1n);
            }
        }

        internal static string String_Approve_Occlus_Approve {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38538), a54GYFsK1n);
            }
        }

        internal static string String_Approve_Occlus_Reject {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38600), a54GYFsK1n);
            }
        }

        internal static string String_Approve_Occlus_Title {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38660), a54GYFsK1n);
            }
        }

        internal static string String_Approve_Plan_Approve {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38718), a54GYFsK1n);
            }
        }

        internal static string String_Approve_Plan_Reject {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38776), a54GYFsK1n);
            }
        }

        internal static string String_Approve_Plan_Title {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38832), a54GYFsK1n);
            }
        }

        internal static string String_Attachment_HemiEllipsoidal {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38886), a54GYFsK1n);
            }
        }

        internal static string String_Attachment_Optimized {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38956), a54GYFsK1n);
            }
        }

        internal static string String_Attachment_Other {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39014), a54GYFsK1n);
            }
        }

        internal static string String_Attachment_Rectangular {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39064), a54GYFsK1n);
            }
        }

        internal static string ResourceString39126() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39126), a54GYFsK1n);
        }

        internal static string ResourceString39198() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39198), a54GYFsK1n);
        }

        internal static string ResourceString39250() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39250), a54GYFsK1n);
        }

        internal static string ResourceString39304() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39304), a54GYFsK1n);
        }

        internal static string ResourceString39354() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39354), a54GYFsK1n);
        }

        internal static string ResourceString39408() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39408), a54GYFsK1n);
        }

        internal static string ResourceString39464() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39464), a54GYFsK1n);
        }

        internal static string ResourceString39506() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39506), a54GYFsK1n);
        }

        internal static string String_Cutting_Button {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39566), a54GYFsK1n);
            }
        }

        internal static string String_Cutting_Normal {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39612), a54GYFsK1n);
            }
        }

        internal static string String_Cutting_Other {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39658), a54GYFsK1n);
            }
        }

        internal static string String_Definition_Comments {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39702), a54GYFsK1n);
            }
        }

        internal static string String_Definition_CompanyComments {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39758), a54GYFsK1n);
            }
        }

        internal static string String_Definition_Doctor {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39828), a54GYFsK1n);
            }
        }

        internal static string String_Definition_DoctorComments {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39880), a54GYFsK1n);
            }
        }

        internal static string String_Definition_Patient {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39948), a54GYFsK1n);
            }
        }

        internal static string String_Definition_Stage {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(40002), a54GYFsK1n);
            }
        }

        internal static string String_Definition_StageSummary {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(40052), a54GYFsK1n);
            }
        }
    }
}
