/*
 * Defines the fixed sets of findings used by the clinical examination screens, plus ClinicalTypes,
 * which names each examination step, and ClinicalItems, which groups them. Every enum that carries
 * LocalizableDescription attributes starts with None at 0, tagged with the shared
 * ClinicalItem_None key, and numbers its members by position. That order matters:
 * SelectedIndexToClinicalEnumConverter turns a value into a list index by subtracting one and
 * adding one back, SelectTagToEnumsConverter reads ClinicalTypes from integers, and ArrayListUtil
 * lists members in value order. Inserting or reordering members changes what every bound number
 * and Tag integer means.
 */
namespace cymeTo.ClinicalDiagnosis
{
    using Commons;

    /// <summary>
    /// Values run by position from 0 (None) to 17 (TemporalJointExamination). A list item's Tag
    /// must hold one of these numbers for SelectTagToEnumsConverter.
    /// ClinicalTypeToViewportLayoutVisibleConverter returns Visible only for Intraoral_Wrong
    /// through Intraoral_ToothSpace, BoltonIndex and TemporalJointExamination.
    /// </summary>
    public enum ClinicalTypes
    {
        None,
        Face_AnterView,
        Face_SideView,
        Intraoral_Dentition,
        Intraoral_Wrong,
        Intraoral_MolarRelationShip,
        Intraoral_IncisorCenterLine,
        Intraoral_IncisorOverbite,
        Intraoral_IncisorCover,
        Intraoral_ArchSymmetry,
        Intraoral_ArchProtusion,
        Intraoral_ArchWidth,
        Intraoral_ArchForm,
        Intraoral_ToothSpace,
        BoltonIndex,
        PeriodontalCondition,
        FunctionCheck,
        TemporalJointExamination
    }

    /// <summary>
    /// This holds the dentition finding, while ClinicalTypes.Intraoral_Dentition names the step.
    /// Selector indexes 0, 1 and 2 map to PermanentDentition, MixedDentition and
    /// DeciduousDentition.
    /// </summary>
    public enum IntraoralDentitionTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_Dentition_Permanent")] PermanentDentition,
        [LocalizableDescription("Intraoral_Dentition_Mixed")] MixedDentition,
        [LocalizableDescription("Intraoral_Dentition_Deciduous")] DeciduousDentition
    }

    /// <summary>
    /// Has no None member and no attributes, so FaceCheck is 0.
    /// SelectedIndexToClinicalEnumConverter has no case for this type and leaves it unchanged.
    /// </summary>
    public enum ClinicalItems
    {
        FaceCheck,
        MouthInsideCheck,
        OthersCheck
    }

    /// <summary>
    /// Resource keys follow the pattern type prefix plus member. Average is 1, Longer 2 and Shorter
    /// 3, which are selector indexes 0 to 2.
    /// </summary>
    public enum ClinicalFaceTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("ClinicalFaceTypes_Average")] Average,
        [LocalizableDescription("ClinicalFaceTypes_Longer")] Longer,
        [LocalizableDescription("ClinicalFaceTypes_Shorter")] Shorter
    }

    /// <summary>
    /// After None come Normal, then the Mild, Moderate and Severe grades in that order. Selector
    /// index 3 is therefore SevereOpenLipsExposedTeeth.
    /// </summary>
    public enum ClinicalLipsClosed
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("ClinicalLipsClosed_OpenLipsExposedTeeth_Normal")] Normal,
        [LocalizableDescription("ClinicalLipsClosed_OpenLipsExposedTeeth_Mild")] MildOpenLipsExposedTeeth,
        [LocalizableDescription("ClinicalLipsClosed_OpenLipsExposedTeeth_Moderate")] ModerateOpenLipsExposedTeeth,
        [LocalizableDescription("ClinicalLipsClosed_OpenLipsExposedTeeth_Severe")] SevereOpenLipsExposedTeeth
    }

    /// <summary>
    /// Uses the same Average, Longer, Shorter layout as ClinicalFaceTypes, so equal indexes pick
    /// equally named members in both enums.
    /// </summary>
    public enum ClinicalOneThirdUnderSurface
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("ClinicalOneThridUnderSurface_Average")] Average,
        [LocalizableDescription("ClinicalOneThridUnderSurface_Longer")] Longer,
        [LocalizableDescription("ClinicalOneThridUnderSurface_Shorter")] Shorter
    }

    /// <summary>
    /// Five findings follow None, giving selector indexes 0 (Normal) to 4 (Thick).
    /// </summary>
    public enum ClinicalLipContour
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("ClinicalLipContour_Normal")] Normal,
        [LocalizableDescription("ClinicalLipContour_Shortening")] Shortening,
        [LocalizableDescription("ClinicalLipContour_Scroll")] Scroll,
        [LocalizableDescription("ClinicalLipContour_Thin")] Thin,
        [LocalizableDescription("ClinicalLipContour_Thick")] Thick
    }

    /// <summary>
    /// Symmetry, LeftPlump and RightPlump are 1 to 3. The trailing comma after the last member has
    /// no effect in C#.
    /// </summary>
    public enum ClinicalFacialSymmetry
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("ClinicalFacialSymmetry_Symmetry")] Symmetry,
        [LocalizableDescription("ClinicalFacialSymmetry_LeftPlump")] LeftPlump,
        [LocalizableDescription("ClinicalFacialSymmetry_RightPlump")] RightPlump,
    }

    /// <summary>
    /// Center is 1, TrendLeft 2 and TrendRight 3, so selector index 1 gives TrendLeft.
    /// </summary>
    public enum ClinicalChinCenterLine
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("ClinicalChinCenterLine_Center")] Center,
        [LocalizableDescription("ClinicalChinCenterLine_Left")] TrendLeft,
        [LocalizableDescription("ClinicalChinCenterLine_Right")] TrendRight,
    }

    /// <summary>
    /// Normal, Protrusion and Shrinkage are 1 to 3, or selector indexes 0 to 2.
    /// </summary>
    public enum ClinicalJawType
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("ClinicalJawType_Normal")] Normal,
        [LocalizableDescription("ClinicalJawType_Protusion")] Protrusion,
        [LocalizableDescription("ClinicalJawType_Shrinkage")] Shrinkage,
    }

    /// <summary>
    /// StraightType is 1, ConvexType 2 and ConcaveType 3.
    /// </summary>
    public enum ClinicalSideFaceType
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("ClinicalSideFaceType_StraightType")] StraightType,
        [LocalizableDescription("ClinicalSideFaceType_ConvexType")] ConvexType,
        [LocalizableDescription("ClinicalSideFaceType_ConcaveType")] ConcaveType,
    }
    //牙列
    public enum IntraoralWrongTypes
    {
        /// <summary>
        /// Four findings follow None, so SelectedIndexToClinicalEnumConverter maps index 3 to
        /// Caries.
        /// </summary>
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_Wrong_Lip")] Lip,
        [LocalizableDescription("Intraoral_Wrong_Tongue")] Tongue,
        [LocalizableDescription("Intraoral_Wrong_Twist")] Twist,
        [LocalizableDescription("Intraoral_Wrong_Caries")] Caries
    }

    /// <summary>
    /// Neutral, Distal and Mesial are 1, 2 and 3.
    /// </summary>
    public enum IntraoralMolarRelationShips
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_MalorRelationShip_Neutral")] Neutral,
        [LocalizableDescription("Intraoral_MalorRelationShip_Distal")] Distal,
        [LocalizableDescription("Intraoral_MalorRelationShip_Mesial")] Mesial,
    }

    /// <summary>
    /// Consistent is 1, and the two Trend members are 2 and 3.
    /// </summary>
    public enum IntraoralIncisorCenterLineTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_IncisorCenterLine_Consistent")] Consistent,
        [LocalizableDescription("Intraoral_IncisorCenterLine_TrendLeft")] TrendLeft,
        [LocalizableDescription("Intraoral_IncisorCenterLine_TrendRight")] TrendRight,
    }

    /// <summary>
    /// Each numeric value equals the ordinal in its name: First is 1 and Third is 3.
    /// </summary>
    public enum IntraoralIncisorOverbiteTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_IncisorOverbite_First")] First,
        [LocalizableDescription("Intraoral_IncisorOverbite_Second")] Second,
        [LocalizableDescription("Intraoral_IncisorOverbite_Third")] Third,
    }

    /// <summary>
    /// Same First, Second, Third numbering as IntraoralIncisorOverbiteTypes.
    /// </summary>
    public enum IntraoralIncisorCoverTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_IncisorConver_First")] First,
        [LocalizableDescription("Intraoral_IncisorConver_Second")] Second,
        [LocalizableDescription("Intraoral_IncisorConver_Third")] Third,
    }

    /// <summary>
    /// Only two findings besides None: Symmtry is 1 and Asymmetry is 2, so selector index 1 means
    /// Asymmetry.
    /// </summary>
    public enum IntraoralArchSemmetryTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_ArchSymmetry_YES")] Symmtry,
        [LocalizableDescription("Intraoral_ArchSymmetry_NO")] Asymmetry,
    }

    /// <summary>
    /// Normal, Protusion and Shrink are 1 to 3.
    /// </summary>
    public enum IntraoralArchProtusionTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_ArchProtusion_Normal")] Normal,
        [LocalizableDescription("Intraoral_ArchProtusion_Protusion")] Protusion,
        [LocalizableDescription("Intraoral_ArchProtusion_Shrink")] Shrink,
    }

    /// <summary>
    /// Coorination, Narrow and TooWide are 1 to 3.
    /// </summary>
    public enum IntraoralArchWidthTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_ArchWidth_Coordination")] Coorination,
        [LocalizableDescription("Intraoral_ArchWidth_Narrow")] Narrow,
        [LocalizableDescription("Intraoral_ArchWidth_TooWidth")] TooWide,
    }

    /// <summary>
    /// Four arch forms follow None, at selector indexes 0 (Tip) to 3 (Narrow).
    /// </summary>
    public enum IntraoralArchFormTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_ArchForm_Tip")] Tip,
        [LocalizableDescription("Intraoral_ArchForm_Round")] Round,
        [LocalizableDescription("Intraoral_ArchForm_Radius")] Radius,
        [LocalizableDescription("Intraoral_ArchForm_Narrow")] Narrow,
    }

    /// <summary>
    /// Crowded is 1 and Space is 2.
    /// </summary>
    public enum IntraoralToothSpaceTypes
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Intraoral_ToothSpace_Crowded")] Crowded,
        [LocalizableDescription("Intraoral_ToothSpace_Space")] Space,
    }

    /// <summary>
    /// Normal (1) carries the resource key ending in _None, while the member named None (0) uses
    /// ClinicalItem_None. They are two separate values.
    /// </summary>
    public enum GingivalHyperplasia
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Periodontal_GingivalHyperplasia_None")] Normal,
        [LocalizableDescription("Periodontal_GingivalHyperplasia_AnteriorTeeth")] AnteriorTeeth,
        [LocalizableDescription("Periodontal_GingivalHyperplasia_PosteriorTeethOne")] PosteriorTeethOne,
        [LocalizableDescription("Periodontal_GingivalHyperplasia_PosteriorTwo")] PosteriorTeethTwo,
        [LocalizableDescription("Periodontal_GingivalHyperplasia_PosteriorThree")] PosteriorTeethThree
    }

    /// <summary>
    /// Same layout as GingivalHyperplasia: Normal is 1 and PosteriorTeethThree is 5.
    /// </summary>
    public enum GingivalRecession
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("Periodontal_GingivalRecession_None")] Normal,
        [LocalizableDescription("Periodontal_GingivalRecession_AnteriorTeeth")] AnteriorTeeth,
        [LocalizableDescription("Periodontal_GingivalRecession_PosteriorTeethOne")] PosteriorTeethOne,
        [LocalizableDescription("Periodontal_GingivalRecession_PosteriorTwo")] PosteriorTeethTwo,
        [LocalizableDescription("Periodontal_GingivalRecession_PosteriorThree")] PosteriorTeethThree
    }

    /// <summary>
    /// SymmetricalOnBoth is 1, and the left and right cases are 2 and 3.
    /// </summary>
    public enum JointActivity
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("TemporalJoint_JointActivity_SymmetricalOnBoth")] SymmetricalOnBoth,
        [LocalizableDescription("TemporalJoint_JointActivity_MoreActiveOnLeft")] MoreActiveOnLeft,
        [LocalizableDescription("TemporalJoint_JointActivity_MoreActiveOnRight")] MoreActiveOnRight,
    }

    /// <summary>
    /// Normal, Crisp and Friction are 1 to 3.
    /// </summary>
    public enum JointMurmur
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("TemporalJoint_JointMurmur_Normal")] Normal,
        [LocalizableDescription("TemporalJoint_JointMurmur_Crisp")] Crisp,
        [LocalizableDescription("TemporalJoint_JointMurmur_Friction")] Friction,
    }

    /// <summary>
    /// Normal, TooSmall and TooBig are 1 to 3.
    /// </summary>
    public enum MouthOpeningDegree
    {
        [LocalizableDescription("ClinicalItem_None")] None,
        [LocalizableDescription("FunctionCheck_MouseOpeningDegree_Normal")] Normal,
        [LocalizableDescription("FunctionCheck_MouseOpeningDegree_TooSmall")] TooSmall,
        [LocalizableDescription("FunctionCheck_MouseOpeningDegree_TooBig")] TooBig,
    }
}
