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
            return (string)GetResourceString(ResourceManager, GetResourceKey(34410), resourceCulture);
        }

        internal static string ResourceString34496() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34496), resourceCulture);
        }

        internal static string ResourceString34606() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34606), resourceCulture);
        }

        internal static string ResourceString34722() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34722), resourceCulture);
        }

        internal static string ResourceString34834() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34834), resourceCulture);
        }

        internal static string ResourceString34944() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(34944), resourceCulture);
        }

        internal static string ResourceString35058() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35058), resourceCulture);
        }

        internal static string ResourceString35124() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35124), resourceCulture);
        }

        internal static string ResourceString35182() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35182), resourceCulture);
        }

        internal static string ResourceString35252() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35252), resourceCulture);
        }

        internal static string ResourceString35342() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35342), resourceCulture);
        }

        internal static string ResourceString35420() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35420), resourceCulture);
        }

        internal static string ResourceString35494() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35494), resourceCulture);
        }

        internal static string ResourceString35556() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35556), resourceCulture);
        }

        internal static string ResourceString35616() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35616), resourceCulture);
        }

        internal static string ResourceString35676() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35676), resourceCulture);
        }

        internal static string ResourceString35738() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35738), resourceCulture);
        }

        internal static string ResourceString35790() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35790), resourceCulture);
        }

        internal static string ResourceString35872() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35872), resourceCulture);
        }

        internal static string ResourceString35920() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35920), resourceCulture);
        }

        internal static string ResourceString35984() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(35984), resourceCulture);
        }

        internal static string ResourceString36062() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36062), resourceCulture);
        }

        internal static string ResourceString36124() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36124), resourceCulture);
        }

        internal static string ResourceString36200() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36200), resourceCulture);
        }

        internal static string ResourceString36268() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36268), resourceCulture);
        }

        internal static string ResourceString36350() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36350), resourceCulture);
        }

        internal static string ResourceString36424() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36424), resourceCulture);
        }

        internal static string ResourceString36508() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36508), resourceCulture);
        }

        internal static string ResourceString36598() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36598), resourceCulture);
        }

        internal static string ResourceString36684() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36684), resourceCulture);
        }

        internal static string ResourceString36764() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36764), resourceCulture);
        }

        internal static string ResourceString36864() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36864), resourceCulture);
        }

        internal static string ResourceString36964() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(36964), resourceCulture);
        }

        internal static string ResourceString37030() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37030), resourceCulture);
        }

        internal static string ResourceString37114() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37114), resourceCulture);
        }

        internal static string ResourceString37194() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37194), resourceCulture);
        }

        internal static string ResourceString37238() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37238), resourceCulture);
        }

        internal static string ResourceString37304() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37304), resourceCulture);
        }

        internal static string ResourceString37380() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37380), resourceCulture);
        }

        internal static string ResourceString37458() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37458), resourceCulture);
        }

        internal static string ResourceString37540() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37540), resourceCulture);
        }

        internal static string ResourceString37622() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37622), resourceCulture);
        }

        internal static string ResourceString37690() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37690), resourceCulture);
        }

        internal static string ResourceString37768() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37768), resourceCulture);
        }

        internal static string ResourceString37860() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37860), resourceCulture);
        }

        internal static string StepInfo_ExpireDate {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(37904), resourceCulture);
            }
        }
        
        internal static string StepInfo_Title {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(37946), resourceCulture);
            }
        }

        internal static string ResourceString37978() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(37978), resourceCulture);
        }

        internal static string ResourceString38034() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(38034), resourceCulture);
        }

        internal static string String_Approve_Btn_RejectLastStep {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38088), resourceCulture);
            }
        }

        internal static string String_Approve_Btn_RejectOcclus {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38158), resourceCulture);
            }
        }

        internal static string String_Approve_Btn_RejectPlan {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38224), resourceCulture);
            }
        }

        internal static string String_Approve_DoctorComment {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38286), resourceCulture);
            }
        }

        internal static string String_Approve_LastStep_Approve {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38346), resourceCulture);
            }
        }

        internal static string String_Approve_LastStep_Reject {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38412), resourceCulture);
            }
        }

        internal static string String_Approve_LastStep_Title {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38476), resourceCulture);
            }
        }

        internal static string String_Approve_Occlus_Approve {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38538), resourceCulture);
            }
        }

        internal static string String_Approve_Occlus_Reject {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38600), resourceCulture);
            }
        }

        internal static string String_Approve_Occlus_Title {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38660), resourceCulture);
            }
        }

        internal static string String_Approve_Plan_Approve {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38718), resourceCulture);
            }
        }

        internal static string String_Approve_Plan_Reject {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38776), resourceCulture);
            }
        }

        internal static string String_Approve_Plan_Title {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38832), resourceCulture);
            }
        }

        internal static string String_Attachment_HemiEllipsoidal {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38886), resourceCulture);
            }
        }

        internal static string String_Attachment_Optimized {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(38956), resourceCulture);
            }
        }

        internal static string String_Attachment_Other {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39014), resourceCulture);
            }
        }

        internal static string String_Attachment_Rectangular {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39064), resourceCulture);
            }
        }

        internal static string ResourceString39126() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39126), resourceCulture);
        }

        internal static string ResourceString39198() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39198), resourceCulture);
        }

        internal static string ResourceString39250() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39250), resourceCulture);
        }

        internal static string ResourceString39304() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39304), resourceCulture);
        }

        internal static string ResourceString39354() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39354), resourceCulture);
        }

        internal static string ResourceString39408() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39408), resourceCulture);
        }

        internal static string ResourceString39464() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39464), resourceCulture);
        }

        internal static string ResourceString39506() {
            return (string)GetResourceString(ResourceManager, GetResourceKey(39506), resourceCulture);
        }

        internal static string String_Cutting_Button {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39566), resourceCulture);
            }
        }

        internal static string String_Cutting_Normal {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39612), resourceCulture);
            }
        }

        internal static string String_Cutting_Other {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39658), resourceCulture);
            }
        }

        internal static string String_Definition_Comments {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39702), resourceCulture);
            }
        }

        internal static string String_Definition_CompanyComments {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39758), resourceCulture);
            }
        }

        internal static string String_Definition_Doctor {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39828), resourceCulture);
            }
        }

        internal static string String_Definition_DoctorComments {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39880), resourceCulture);
            }
        }

        internal static string String_Definition_Patient {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(39948), resourceCulture);
            }
        }

        internal static string String_Definition_Stage {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(40002), resourceCulture);
            }
        }

        internal static string String_Definition_StageSummary {
            get {
                return (string)GetResourceString(ResourceManager, GetResourceKey(40052), resourceCulture);
            }
        }
    }
}
