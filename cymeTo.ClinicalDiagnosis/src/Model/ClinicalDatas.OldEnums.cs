// Another version of the finding enums (other members and order, EnumDescriptionAttribute).
// Out of the build: ClinicalDatas, the view model, the converters and cyleLio use the enums in
// cymeTo.ClinicalDiagnosis (Enums.cs and its sibling files).
namespace cymeTo.ClinicalDiagnosis.Model
{
    /// <summary>
    /// Members take the values 0 to 6 by position. Temporarily is the one member whose EnumValue,
    /// "Deciduous", differs from its name.
    /// </summary>
    public enum IntraoralDentitionTypes
    {
        /// <summary>
        /// Every enum here starts with a None member at 0 that has an empty EnumValue and the
        /// FriendlyName "None_", so EnumExtensions.IsEmpty is true for it.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_temporarily_", EnumValue = "Deciduous")]
        Temporarily,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_mixed_", EnumValue = "Mixed")]
        Mixed,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_permanent_", EnumValue = "Permanent")]
        Permanent,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_hypodontia", EnumValue = "Hypodontia")]
        Hypodontia,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_wisdom teeth_", EnumValue = "WisdomTeeth")]
        WisdomTeeth,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_False teeth_", EnumValue = "FalseTeeth")]
        FalseTeeth
    }

    /// <summary>
    /// Values run None 0, Basic 1, Moderate 2, Severe 3. None of the three graded members is stored
    /// under its own name: Basic is "Light", Moderate "Middle", Severe "Critical".
    /// </summary>
    public enum IntraoralWrongTypes
    {
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Light_", EnumValue = "Light")]
        Basic,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_In_", EnumValue = "Middle")]
        Moderate,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Severe_", EnumValue = "Critical")]
        Severe,
    }

    /// <summary>
    /// NearCenter (1) is stored as "Cusp_to_Cusp" and ExtremelyDistal (3) as "Extreme_Distal"; only
    /// Distal (2) keeps its name as EnumValue.
    /// </summary>
    public enum IntraoralMolarRelationShips
    {
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Middle marginal_", EnumValue = "Cusp_to_Cusp")]
        NearCenter,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_distal occlusion_", EnumValue = "Distal")]
        Distal,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_distal occlusion_", EnumValue = "Extreme_Distal")]
        ExtremelyDistal
    }

    /// <summary>
    /// 牙齿中线
    /// </summary>
    public enum IntraoralIncisorCenterLineTypes
    {
        /// <summary>
        /// Coincident is 1, Left 2 and Right 3. Left and Right are stored as "LeftTranslate" and
        /// "RightTranslate", so a side's EnumValue text is not its member name.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_coincidence_", EnumValue = "Coincident")]
        Coincident,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_left_", EnumValue = "LeftTranslate")]
        Left,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_right_", EnumValue = "RightTranslate")]
        Right
    }

    /// <summary>
    /// 覆殆
    /// </summary>
    public enum IntraoralIncisorOverbiteTypes
    {
        /// <summary>
        /// Matches IntraoralWrongTypes by number (Basic 1, Moderate 2, Severe 3) and, for Basic and
        /// Severe, by EnumValue. Moderate, however, is stored here as "Moderate", where
        /// IntraoralWrongTypes uses "Middle".
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Mild_", EnumValue = "Light")]
        Basic,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_constant_", EnumValue = "Moderate")]
        Moderate,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Severe_", EnumValue = "Critical")]
        Severe
    }

    /// <summary>
    /// 覆盖
    /// </summary>
    public enum IntraoralIncisorCoverTypes
    {
        /// <summary>
        /// Member for member this matches IntraoralIncisorOverbiteTypes: the same names, the same
        /// values 0 to 3, the same FriendlyName keys and the same EnumValue strings.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Mild_", EnumValue = "Light")]
        Basic,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_constant_", EnumValue = "Moderate")]
        Moderate,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Severe_", EnumValue = "Critical")]
        Severe
    }

    /// <summary>
    /// 牙列对称
    /// </summary>
    public enum IntraoralArchSemmetryTypes
    {
        /// <summary>
        /// Only two graded members, Symmetry 1 and Asymmetry 2, each stored under its own name.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Symmetry_", EnumValue = "Symmetry")]
        Symmetry,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_istortion_", EnumValue = "Asymmetry")]
        Asymmetry   
    }

    /// <summary>
    /// 牙列突度
    /// </summary>
    public enum IntraoralArchProtusionTypes
    {
        /// <summary>
        /// Basic is stored as "Mild" here, while the overbite, cover and wrong-type enums store
        /// their Basic as "Light". Moderate 2 and Severe 3 follow the usual pattern.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_adverbs_", EnumValue = "Mild")]
        Basic,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_medium_", EnumValue = "Moderate")]
        Moderate,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Severe_", EnumValue = "Critical")]
        Severe
    }

    /// <summary>
    /// 牙列宽度
    /// </summary>
    public enum IntraoralArchWidthTypes
    {
        /// <summary>
        /// The graded names do not follow the EnumValue text: Basic (1) is "Narrow", Moderate (2)
        /// "Moderate" and Severe (3) "Wide". The value therefore rises with the width named in
        /// EnumValue.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_narrow_", EnumValue = "Narrow")]
        Basic,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_medium_", EnumValue = "Moderate")]
        Moderate,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_wide_", EnumValue = "Wide")]
        Severe
    }

    /// <summary>
    /// 牙列形态
    /// </summary>
    public enum IntraoralArchFormTypes
    {
        /// <summary>
        /// Four shapes numbered 1 to 4 (Parabola, Hemispherical, Triangle, Square), each with an
        /// EnumValue equal to its member name.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_parabola_", EnumValue = "Parabola")]
        Parabola,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_narrow_", EnumValue = "Hemispherical")]
        Hemispherical,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_triangular_", EnumValue = "Triangle")]
        Triangle,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Square_", EnumValue = "Square")]
        Square
    }

    /**CLINICALTYPE 面像観察
     */

    /// <summary>
    /// 顔の正面図、側面図
    /// </summary>
    public enum ClinicalFaceTypes
    {
        /// <summary>
        /// Harmonious 1, Coincident 2, Inharmonious 3, each with an EnumValue equal to its member
        /// name.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_harmonious_", EnumValue = "Harmonious")]
        Harmonious,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_coincidence_", EnumValue = "Coincident")]
        Coincident,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_unbalanced_", EnumValue = "Inharmonious")]
        Inharmonious
    }

    /// <summary>
    /// Values run 0 to 4. Skewed_Face keeps its underscore in EnumValue too, so every EnumValue
    /// here equals its member name.
    /// </summary>
    public enum ClinicalSideFaceType
    {
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_harmonious_", EnumValue = "Harmonious")]
        Harmonious,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Skewed face_", EnumValue = "Skewed_Face")]
        Skewed_Face,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_protruding_", EnumValue = "Protruding")]
        Protruding,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_underdeveloped_", EnumValue = "Underdeveloped")]
        Underdeveloped
    }

    /// <summary>
    /// 面部对称度
    /// </summary>
    public enum ClinicalFacialSymmetry
    {
        /// <summary>
        /// Symmetry 1 and Asymmetry 2, with the same names, values and EnumValue strings as
        /// IntraoralArchSemmetryTypes.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Symmetry_", EnumValue = "Symmetry")]
        Symmetry,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Asymmetry_", EnumValue = "Asymmetry")]
        Asymmetry
    }

    /// <summary>
    /// 颏正中线，下齿中线，上齿中线与面部正中线的关系
    /// </summary>
    public enum ClinicalChinCenterLine
    {
        /// <summary>
        /// There is no member for a centred line: after None come only Left_bias 1 and Right_bias
        /// 2, each stored under its own name.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Left_", EnumValue = "Left_bias")]
        Left_bias,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Right_", EnumValue = "Right_bias")]
        Right_bias

    }

    /// <summary>
    /// 口唇闭合
    /// </summary>
    public enum ClinicalLipsClosed
    {
        /// <summary>
        /// Closed 1, Continuous 2, Straining 3, each stored under its own name.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Closed_", EnumValue = "Closed")]
        Closed,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Continuous_", EnumValue = "Continuous")]
        Continuous,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Straining_", EnumValue = "Straining")]
        Straining

    }

    /// <summary>
    /// 面部三等分上中部、下部
    /// </summary>
    public enum ClinicalOneThirdUnderSurface
    {
        /// <summary>
        /// ACB 1, ACA 2, A__B_C 3, Great_height_degree 4. The EnumValue strings repeat the member
        /// names exactly, double underscore included.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_Between _", EnumValue = "ACB")]
        ACB,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_linear_", EnumValue = "ACA")]
        ACA,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_less_", EnumValue = "A__B_C")]
        A__B_C,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_great_", EnumValue = "Great_height_degree")]
        Great_height_degree

    }

    /// <summary>
    /// 唇外形
    /// </summary>
    public enum ClinicalLipContour
    {
        /// <summary>
        /// Uniformity 1 and Unevenness 2, each stored under its own name.
        /// </summary>
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_coordinate_", EnumValue = "Uniformity")]
        Uniformity,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_unevenness_", EnumValue = "Unevenness")]
        Unevenness
    }

    /// <summary>
    /// Harmonious is 2 here, between Forward 1 and Behind 3, while ClinicalFaceTypes and
    /// ClinicalSideFaceType give Harmonious the value 1. The same word does not carry one number
    /// across these enums.
    /// </summary>
    public enum ClinicalJawType
    {
        [EnumDescriptionAttribute(FriendlyName = "None_", EnumValue = "")]
        None,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_before_", EnumValue = "Forward")]
        Forward,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_harmonious_", EnumValue = "Harmonious")]
        Harmonious,

        [EnumDescriptionAttribute(FriendlyName = "C_chinese_behind_", EnumValue = "Behind")]
        Behind
    }
}
