/*
 * Holds one tooth's movement-difficulty record, made of its tooth, position, hidden flag, kind,
 * rank and display text. Each property is a plain get/set over its private field with no checks,
 * so nulls and any values pass through unchanged. ToString builds its text by passing a format
 * string from LookupString, the platform newline, Name and Detail to string.Format.
 */
namespace cyleLio.Helpers
{
    using cyleLio.Core.Model;
    using devDept.Geometry;

    /// <summary>
    /// 牙齿移动难易度信息
    /// </summary>
    public partial class ToothMovementDifficultyInfo
    {
        /// <summary>
        /// 牙齿
        /// </summary>
        private ToothBase tooth;
        /// <summary>
        /// Setting Tooth does not update Position, Kind or Rank, so callers must keep these values
        /// consistent themselves.
        /// </summary>
        public ToothBase Tooth
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return tooth;
            }
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                tooth = value;
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        private Point3D position;
        /// <summary>
        /// The setter stores the given Point3D with no validation.
        /// </summary>
        public Point3D Position
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return position;
            }
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                position = value;
            }
        }

        /// <summary>
        /// 被遮挡
        /// </summary>
        private bool isHidden;
        /// <summary>
        /// IsHidden is only a stored flag, and nothing here recomputes it from Position or Tooth.
        /// </summary>
        public bool IsHidden
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return isHidden;
            }
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                isHidden = value;
            }
        }

        /// <summary>
        /// 移动难易度类型
        /// </summary>
        private ToothMovementDifficultyKind kind;
        /// <summary>
        /// Kind and Rank are set independently, and no code here derives one from the other or
        /// checks that they agree.
        /// </summary>
        public ToothMovementDifficultyKind Kind
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return kind;
            }
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                kind = value;
            }
        }

        /// <summary>
        /// 移动难易度等级
        /// </summary>
        private ToothMovementDifficultyRank rank;
        public ToothMovementDifficultyRank Rank
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return rank;
            }
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                rank = value;
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        private string name;
        /// <summary>
        /// Name fills placeholder {1} in ToString, and string.Format writes a null Name as no text.
        /// </summary>
        public string Name
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return name;
            }
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// 详细
        /// </summary>
        private string detail;
        /// <summary>
        /// Detail fills placeholder {2} in ToString and, like Name, adds no text when null.
        /// </summary>
        public string Detail
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return detail;
            }
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                detail = value;
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString() {
            // GetNewLine supplies {0}, Name {1} and Detail {2}, so the placeholders in the string
            // from LookupString(49468) decide the layout. An index above 2 in that string makes
            // string.Format throw FormatException.
            return ((string)(FormatText(LookupString(49468), GetNewLine(), Name, Detail)));
        }
        
        /// <summary>
        /// A new instance starts with every field at its default: null references, false for
        /// IsHidden and the zero value of each enum.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ToothMovementDifficultyInfo() {
            InitializeRuntime();
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupString(int id) {
            // Passes the id to b9YHCTK85IKoJpLjyj.X81rrb8acXynQBcdwt.MLtfBL1f6D and returns its
            // result as object. FormatText then casts that result to string.
            return b9YHCTK85IKoJpLjyj.X81rrb8acXynQBcdwt.MLtfBL1f6D(id);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNewLine() {
            // Environment.NewLine is the platform line break, so ToString output differs between
            // Windows and other systems.
            return global::System.Environment.NewLine;
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FormatText(object format, object arg0, object arg1, object arg2) {
            // A null format makes string.Format throw ArgumentNullException, and a format object
            // that is not a string makes the cast throw InvalidCastException.
            return string.Format(((string)(format)), arg0, arg1, arg2);
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime() {
            // The BoltonAnalyzer and DentalCalculationManger constructors make this same call.
            v5UvE2TJBmGOOJd4gD.wLtxAhqBtl7LS8aeSP.ujLpXPMzq94Mx();
        }
    }
}
