namespace cyleLio.Properties {
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    internal partial class Resources {

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string zTkyL8WVNf() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(22888), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string gMHyA4XDcH() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(22948), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string TWE8ouuJAG() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23010), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string KYB8alcWtm() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23042), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string pMU83lwAt9() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23104), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string A7b8vij8DC() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23134), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string Urg8Xs486L() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23184), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string hns8rLHNgG() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23224), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string leU8yKYFjh() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23272), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string PXd8Kr5ZO5() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23316), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string tcC8JFpvGr() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23376), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string i6e8bSLdti() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23446), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string Jsv8QgsS7u() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23514), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string jvt8BtpfP1() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23584), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string cXf8T4WcxI() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23652), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string GGZ8GQSB5E() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23722), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string RDD8MJFmr8() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23792), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string HpE8jC9af3() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23862), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string YJZ8lLUaIw() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(23932), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string anF817wZcm() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24002), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string lMX8EDnshl() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24072), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string GPh8UqReSu() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24146), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string A6689IlVK9() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24216), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string W838iG3Blo() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24294), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string YZd8hDYcvP() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24374), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string NQ384jsvdU() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24404), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string mec8ZKVFCo() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24432), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string koG8wiTmjW() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24460), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string lHT8RJgEsI() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24486), resourceCulture)));
        }
        
        internal static string Comments_CompanyOpinion {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24512), resourceCulture)));
            }
        }
        
        internal static string Comments_CompanyPlan {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24562), resourceCulture)));
            }
        }
        
        internal static string Comments_MyOpinion {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24606), resourceCulture)));
            }
        }
        
        internal static string Confirm_Plan {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24646), resourceCulture)));
            }
        }
    
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string L4Y8LjDJDo() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24674), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string Vil8AT0PuR() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24720), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string ej2KoYPrNb() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24772), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string MjLKa4TvD7() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24816), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string efSK3Ky653() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24860), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string djXKvmS3c8() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24902), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string dTJKXJKS7g() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24944), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string X0VKrBy0N2() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(24980), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string jvpKy8Fhft() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25022), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string CqbKKQh0UD() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25072), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string Ee1KJ8uCfr() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25116), resourceCulture)));
        }
        
        internal static string Dialog_Title_SaveImage {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(7092), resourceCulture)));
            }
        }
        
        internal static string Dialog_Title_SaveMovie {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(6662), resourceCulture)));
            }
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string l9nKQH0F4q() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25162), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string KmAKBR1D1p() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25216), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string PD7KTypp3O() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25262), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string nF7KG9MZiG() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25326), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string dM1KMdV2Q7() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25390), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string xJfKjyyZav() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25464), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string qGCKlmCNNU() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25530), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string J9fK10wCEG() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25586), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string J5GKEUkTrQ() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25640), resourceCulture)));
        }
        
        internal static string ExitDialog_Title {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(7220), resourceCulture)));
            }
        }
        
        internal static string FileType_FaceCheck {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(8838), resourceCulture)));
            }
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string ReoK9gcfrn() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25692), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string FijKieNtdy() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25742), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string sq7KhOJcfs() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25798), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string oaUK42DI2i() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25852), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string YlFKZAMFeQ() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25904), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string StBKwXa5aP() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25948), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string jrHKR5Ltyy() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(25994), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string h9oKY0ZxRk() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26060), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string xxIKg7DedQ() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26108), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string dFNKLfhYAi() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26136), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string HaYKAaFCLv() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26174), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string aN9uo57h0R() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26208), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string v0JuaYJhL2() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26248), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string bUyu3vjvSc() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26294), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string l8Suv0sRFx() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26318), resourceCulture)));
        }
        
        internal static string List_License_Bind {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(4624), resourceCulture)));
            }
        }
        
        internal static string List_License_Tooltip {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(3956), resourceCulture)));
            }
        }
        
        internal static string List_License_Tooltip_Hour {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(3902), resourceCulture)));
            }
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string KDWuIJxT6y() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26364), resourceCulture)));
        }
        
        internal static string List_NoData {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(4684), resourceCulture)));
            }
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string KDjuKibFMy() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26386), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string D0puJyPnv1() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26406), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string NNqubCYBkt() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26478), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string PP2uQRl18x() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26562), resourceCulture)));
        }
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
        internal static string qjvuBOUuX5() {
            return ((string)(GetResourceString(global::cyleLio.Properties.Resources.ResourceManager, GetResourceKey(26640), resourceCulture)));
        }
    }
}
