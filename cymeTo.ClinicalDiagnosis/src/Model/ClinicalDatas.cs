/*
 * Holds one clinical examination record: facial views, intraoral dentition and occlusion,
 * periodontal state, mouth opening and jaw joint findings. Most of these are enum values whose
 * reset value is None, plus some strings and doubles. Each examination setter stores a new value
 * and calls OnPropertyChanged with the property name only when the value differs from the stored
 * one. Clear drives every property except step_id and step_num back to None, empty or zero through
 * those setters, and HasNullData checks whether the record is still in that reset state. The two
 * tooth width dictionaries are kept out of JSON and reach GenerateJsonData only through the two
 * Bolton width strings, which serialize a dictionary on each read and rebuild it on each write.
 */
using System.Collections.Generic;
using System.Reflection;
using cyleLio.Core.Model;
using Newtonsoft.Json;

namespace cymeTo.ClinicalDiagnosis.Model
{
    /// <summary>
    /// Every examination property below follows one pattern: a private backing field, a getter that
    /// returns it, and a setter that compares with != and only on a difference stores the value and
    /// calls OnPropertyChanged. The property name is passed as a string literal, so renaming a
    /// property means updating that literal too. Assigning the value already held causes no call at
    /// all.
    /// </summary>
    public class ClinicalDatas : ModelBase
    {
        /// <summary>
        /// step_id and step_num are plain stored values: their setters never call
        /// OnPropertyChanged, Clear leaves them untouched and HasNullData ignores them, yet
        /// GenerateJsonData still writes them out because they are public and not marked
        /// JsonIgnore.
        /// </summary>
        private string _step_id;
        public string step_id
        {
            get { return _step_id; }
            set { _step_id = value; }
        }
        private int _step_num;
        public int step_num
        {
            get { return _step_num; }
            set { _step_num = value; }
        }

        /// <summary>
        /// Clear assigns ClinicalFaceTypes.None here and HasNullData tests for it; a property added
        /// in this style is only reset and checked for emptiness if it is also listed in both of
        /// those methods.
        /// </summary>
        private ClinicalFaceTypes _face_view_front_face_type;
        public ClinicalFaceTypes face_view_front_face_type
        {
            get { return _face_view_front_face_type; }
            set
            {
                if (_face_view_front_face_type != value)
                {
                    _face_view_front_face_type = value;
                    this.OnPropertyChanged("face_view_front_face_type");
                }
            }
        }

        private ClinicalFacialSymmetry _face_view_front_face_symmetry;
        public ClinicalFacialSymmetry face_view_front_face_symmetry
        {
            get { return _face_view_front_face_symmetry; }
            set
            {
                if (_face_view_front_face_symmetry != value)
                {
                    _face_view_front_face_symmetry = value;
                    this.OnPropertyChanged("face_view_front_face_symmetry");
                }
            }
        }

        private ClinicalChinCenterLine _face_view_front_chin_midline;
        public ClinicalChinCenterLine face_view_front_chin_midline
        {
            get { return _face_view_front_chin_midline; }
            set
            {
                if (_face_view_front_chin_midline != value)
                {
                    _face_view_front_chin_midline = value;
                    this.OnPropertyChanged("face_view_front_chin_midline");
                }
            }
        }

        private ClinicalLipsClosed _face_view_front_lip_close;
        public ClinicalLipsClosed face_view_front_lip_close
        {
            get { return _face_view_front_lip_close; }
            set
            {
                if (_face_view_front_lip_close != value)
                {
                    _face_view_front_lip_close = value;
                    this.OnPropertyChanged("face_view_front_lip_close");
                }
            }
        }

        private ClinicalOneThirdUnderSurface _face_view_front_face_height;
        public ClinicalOneThirdUnderSurface face_view_front_face_height
        {
            get { return _face_view_front_face_height; }
            set
            {
                if (_face_view_front_face_height != value)
                {
                    _face_view_front_face_height = value;
                    this.OnPropertyChanged("face_view_front_face_height");
                }
            }
        }
       
        private ClinicalLipContour _face_view_front_lip_outline;
        public ClinicalLipContour face_view_front_lip_outline
        {
            get { return _face_view_front_lip_outline; }
            set
            {
                if (_face_view_front_lip_outline != value)
                {
                    _face_view_front_lip_outline = value;
                    this.OnPropertyChanged("face_view_front_lip_outline");
                }
            }
        }

        /// <summary>
        /// The upper and lower jaw properties share ClinicalJawType, so they take the same set of
        /// values, are set and notified independently, and are both reset to the same None member.
        /// </summary>
        private ClinicalJawType _face_view_side_jaw_up;
        public ClinicalJawType face_view_side_jaw_up
        {
            get { return _face_view_side_jaw_up; }
            set
            {
                if (_face_view_side_jaw_up != value)
                {
                    _face_view_side_jaw_up = value;
                    this.OnPropertyChanged("face_view_side_jaw_up");
                }
            }
        }

        private ClinicalJawType _face_view_side_jaw_down;
        public ClinicalJawType face_view_side_jaw_down
        {
            get { return _face_view_side_jaw_down; }
            set
            {
                if (_face_view_side_jaw_down != value)
                {
                    _face_view_side_jaw_down = value;
                    this.OnPropertyChanged("face_view_side_jaw_down");
                }
            }
        }

        private ClinicalSideFaceType _face_view_side_face_shape;
        public ClinicalSideFaceType face_view_side_face_shape
        {
            get { return _face_view_side_face_shape; }
            set
            {
                if (_face_view_side_face_shape != value)
                {
                    _face_view_side_face_shape = value;
                    this.OnPropertyChanged("face_view_side_face_shape");
                }
            }
        }

        /**CLINICALTYPE 口内観察
     */

/// <summary>
/// 口内観察 牙列类型
/// </summary>
private IntraoralDentitionTypes _mouth_check_tooth_row;
        /// <summary>
        /// Like the facial properties, this one counts as unfilled in HasNullData only while it
        /// equals IntraoralDentitionTypes.None.
        /// </summary>
        public IntraoralDentitionTypes mouth_check_tooth_row
        {
            get { return _mouth_check_tooth_row; }
            set
            {
                if (_mouth_check_tooth_row != value)
                {
                    _mouth_check_tooth_row = value;
                    this.OnPropertyChanged("mouth_check_tooth_row");
                }
            }
        }

        /**CLINICALTYPE 歯列咬合
     */

/// <summary>
/// 前齿区
/// </summary>
private string _mouth_check_tooth_false_lip = string.Empty;
/// <summary>
/// These five string fields start as string.Empty, which is also what Clear writes and what
/// HasNullData treats as unfilled; this class stores the text as given and never parses it.
/// </summary>
private string _mouth_check_tooth_false_tongue = string.Empty;
private string _mouth_check_tooth_false_reverse = string.Empty;
private string _mouth_check_tooth_false_missing = string.Empty;
private string _mouth_check_tooth_false_bad = string.Empty;
public string mouth_check_tooth_false_lip
{
    get { return _mouth_check_tooth_false_lip; }
    set
    {
        // String != compares contents, not references, so assigning an equal string built
        // elsewhere calls nothing; assigning null differs from string.Empty, is stored, and then
        // makes HasNullData treat this entry as filled.
        if (_mouth_check_tooth_false_lip != value)
        {
            _mouth_check_tooth_false_lip = value;
            this.OnPropertyChanged("mouth_check_tooth_false_lip");
        }
    }
}

public string mouth_check_tooth_false_tongue
{
    get { return _mouth_check_tooth_false_tongue; }
    set
    {
        if (_mouth_check_tooth_false_tongue != value)
        {
            _mouth_check_tooth_false_tongue = value;
            this.OnPropertyChanged("mouth_check_tooth_false_tongue");
        }
    }
}

public string mouth_check_tooth_false_reverse
{
    get { return _mouth_check_tooth_false_reverse; }
    set
    {
        if (_mouth_check_tooth_false_reverse != value)
        {
            _mouth_check_tooth_false_reverse = value;
            this.OnPropertyChanged("mouth_check_tooth_false_reverse");
        }
    }
}

public string mouth_check_tooth_false_missing
{
    get { return _mouth_check_tooth_false_missing; }
    set
    {
        if (_mouth_check_tooth_false_missing != value)
        {
            _mouth_check_tooth_false_missing = value;
            this.OnPropertyChanged("mouth_check_tooth_false_missing");
        }
    }
}

public string mouth_check_tooth_false_bad
{
    get { return _mouth_check_tooth_false_bad; }
    set
    {
        if (_mouth_check_tooth_false_bad != value)
        {
            _mouth_check_tooth_false_bad = value;
            this.OnPropertyChanged("mouth_check_tooth_false_bad");
        }
    }
}


/// <summary>
        /// 后齿区
        /// </summary>
        private IntraoralMolarRelationShips _mouth_check_tooth_rub_left;
        /// <summary>
        /// Left and right share IntraoralMolarRelationShips and are stored and notified separately;
        /// HasNullData needs both at None for the record to count as empty.
        /// </summary>
        public IntraoralMolarRelationShips mouth_check_tooth_rub_left
        {
            get { return _mouth_check_tooth_rub_left; }
            set
            {
                if (_mouth_check_tooth_rub_left != value)
                {
                    _mouth_check_tooth_rub_left = value;
                    this.OnPropertyChanged("mouth_check_tooth_rub_left");
                }
            }
        }

        private IntraoralMolarRelationShips _mouth_check_tooth_rub_right;
        public IntraoralMolarRelationShips mouth_check_tooth_rub_right
        {
            get { return _mouth_check_tooth_rub_right; }
            set
            {
                if (_mouth_check_tooth_rub_right != value)
                {
                    _mouth_check_tooth_rub_right = value;
                    this.OnPropertyChanged("mouth_check_tooth_rub_right");
                }
            }
        }

        /// <summary>
        /// 牙齿中线
        /// </summary>
        private IntraoralIncisorCenterLineTypes _mouth_check_tooth_middle_up;
        public IntraoralIncisorCenterLineTypes mouth_check_tooth_middle_up
        {
            get { return _mouth_check_tooth_middle_up; }
            set
            {
                if (_mouth_check_tooth_middle_up != value)
                {
                    _mouth_check_tooth_middle_up = value;
                    this.OnPropertyChanged("mouth_check_tooth_middle_up");
                }
            }
        }

        private IntraoralIncisorCenterLineTypes _mouth_check_tooth_middle_down;
        public IntraoralIncisorCenterLineTypes mouth_check_tooth_middle_down
        {
            get { return _mouth_check_tooth_middle_down; }
            set
            {
                if (_mouth_check_tooth_middle_down != value)
                {
                    _mouth_check_tooth_middle_down = value;
                    this.OnPropertyChanged("mouth_check_tooth_middle_down");
                }
            }
        }

        /// <summary>
        /// 覆殆
        /// </summary>
        private IntraoralIncisorOverbiteTypes _mouth_check_tooth_jaw_cover;
        public IntraoralIncisorOverbiteTypes mouth_check_tooth_jaw_cover
        {
            get { return _mouth_check_tooth_jaw_cover; }
            set
            {
                if (_mouth_check_tooth_jaw_cover != value)
                {
                    _mouth_check_tooth_jaw_cover = value;
                    this.OnPropertyChanged("mouth_check_tooth_jaw_cover");
                }
            }
        }

        /// <summary>
        /// 覆盖
        /// </summary>
        private IntraoralIncisorCoverTypes _mouth_check_tooth_cover;
        public IntraoralIncisorCoverTypes mouth_check_tooth_cover
        {
            get { return _mouth_check_tooth_cover; }
            set
            {
                if (_mouth_check_tooth_cover != value)
                {
                    _mouth_check_tooth_cover = value;
                    this.OnPropertyChanged("mouth_check_tooth_cover");
                }
            }
        }

        /// <summary>
        /// 牙列对称
        /// </summary>
        private IntraoralArchSemmetryTypes _mouth_check_tooth_symmetry_up;
        public IntraoralArchSemmetryTypes mouth_check_tooth_symmetry_up
        {
            get { return _mouth_check_tooth_symmetry_up; }
            set
            {
                if (_mouth_check_tooth_symmetry_up != value)
                {
                    _mouth_check_tooth_symmetry_up = value;
                    this.OnPropertyChanged("mouth_check_tooth_symmetry_up");
                }
            }
        }

        private IntraoralArchSemmetryTypes _mouth_check_tooth_symmetry_down;
        public IntraoralArchSemmetryTypes mouth_check_tooth_symmetry_down
        {
            get { return _mouth_check_tooth_symmetry_down; }
            set
            {
                if (_mouth_check_tooth_symmetry_down != value)
                {
                    _mouth_check_tooth_symmetry_down = value;
                    this.OnPropertyChanged("mouth_check_tooth_symmetry_down");
                }
            }
        }

        /// <summary>
        /// 牙列突度
        /// </summary>
        private IntraoralArchProtusionTypes _mouth_check_tooth_bulge_up;
        public IntraoralArchProtusionTypes mouth_check_tooth_bulge_up
        {
            get { return _mouth_check_tooth_bulge_up; }
            set
            {
                if (_mouth_check_tooth_bulge_up != value)
                {
                    _mouth_check_tooth_bulge_up = value;
                    this.OnPropertyChanged("mouth_check_tooth_bulge_up");
                }
            }
        }

        private IntraoralArchProtusionTypes _mouth_check_tooth_bulge_down;
        public IntraoralArchProtusionTypes mouth_check_tooth_bulge_down
        {
            get { return _mouth_check_tooth_bulge_down; }
            set
            {
                if (_mouth_check_tooth_bulge_down != value)
                {
                    _mouth_check_tooth_bulge_down = value;
                    this.OnPropertyChanged("mouth_check_tooth_bulge_down");
                }
            }
        }

        /// <summary>
        /// 牙列宽度
        /// </summary>
        private IntraoralArchWidthTypes _mouth_check_tooth_width_up;
        public IntraoralArchWidthTypes mouth_check_tooth_width_up
        {
            get { return _mouth_check_tooth_width_up; }
            set
            {
                if (_mouth_check_tooth_width_up != value)
                {
                    _mouth_check_tooth_width_up = value;
                    this.OnPropertyChanged("mouth_check_tooth_width_up");
                }
            }
        }

        private IntraoralArchWidthTypes _mouth_check_tooth_width_down;
        public IntraoralArchWidthTypes mouth_check_tooth_width_down
        {
            get { return _mouth_check_tooth_width_down; }
            set
            {
                if (_mouth_check_tooth_width_down != value)
                {
                    _mouth_check_tooth_width_down = value;
                    this.OnPropertyChanged("mouth_check_tooth_width_down");
                }
            }
        }

        /// <summary>
        /// 牙列形态
        /// </summary>
        private IntraoralArchFormTypes _mouth_check_tooth_form;
        public IntraoralArchFormTypes mouth_check_tooth_form
        {
            get { return _mouth_check_tooth_form; }
            set
            {
                if (_mouth_check_tooth_form != value)
                {
                    _mouth_check_tooth_form = value;
                    this.OnPropertyChanged("mouth_check_tooth_form");
                }
            }
        }

        /// <summary>
        /// 间隙
        /// </summary>
        private double _mouth_check_tooth_gap_up_value;
        /// <summary>
        /// The gap values are doubles compared exactly with !=; 0 is both the starting value and
        /// what Clear writes, so HasNullData cannot tell a recorded gap of 0 from one never
        /// entered.
        /// </summary>
        public double mouth_check_tooth_gap_up_value
        {
            get { return _mouth_check_tooth_gap_up_value; }
            set
            {
                if (_mouth_check_tooth_gap_up_value != value)
                {
                    _mouth_check_tooth_gap_up_value = value;
                    this.OnPropertyChanged("mouth_check_tooth_gap_up_value");
                }
            }
        }

        private double _mouth_check_tooth_gap_down_value;
        public double mouth_check_tooth_gap_down_value
        {
            get { return _mouth_check_tooth_gap_down_value; }
            set
            {
                if (_mouth_check_tooth_gap_down_value != value)
                {
                    _mouth_check_tooth_gap_down_value = value;
                    this.OnPropertyChanged("mouth_check_tooth_gap_down_value");
                }
            }
        }

        /// <summary>
        /// Left null until first read; the public getter fills it, so callers of ToothWidthUpperDic
        /// never receive null.
        /// </summary>
        private Dictionary<string, string> toothWidthUpperDic;
        /// <summary>
        /// 上颌牙齿大小
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> ToothWidthUpperDic
        {
            // The first read, including the ones made by the Bolton width getter and HasNullData,
            // allocates an empty dictionary and keeps it, so later reads return the same instance
            // and entries added through it stay in this record.
            get
            {
                if (toothWidthUpperDic == null)
                {
                    toothWidthUpperDic = new Dictionary<string, string>();
                }
                return toothWidthUpperDic;
            }
            set
            {
                // Dictionary != is a reference comparison: assigning a different instance with
                // identical entries still replaces the field and notifies, while adding entries to
                // the current instance calls nothing. Assigning null stores null, and the next
                // read replaces it with a new empty dictionary.
                if (toothWidthUpperDic != value)
                {
                    toothWidthUpperDic = value;
                    this.OnPropertyChanged("ToothWidthUpperDic");
                }
            }
        }

        /// <summary>
        /// Mirror of the upper dictionary for the lower jaw, with the same lazy creation, reference
        /// comparison and JsonIgnore; its contents reach JSON only through
        /// mouth_check_bolton_teeth_width_down.
        /// </summary>
        private Dictionary<string, string> toothWidthLowerDic;
        /// <summary>
        /// 下颌牙齿大小
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> ToothWidthLowerDic
        {
            get
            {
                if (toothWidthLowerDic == null)
                {
                    toothWidthLowerDic = new Dictionary<string, string>();
                }
                return toothWidthLowerDic;
            }
            set
            {
                if (toothWidthLowerDic != value)
                {
                    toothWidthLowerDic = value;
                    this.OnPropertyChanged("ToothWidthLowerDic");
                }
            }
        }

        /// <summary>
        /// ToothWrongType is reset by Clear but left out of JSON by JsonIgnore and left out of the
        /// HasNullData checks, so a record with only this value set still counts as empty.
        /// </summary>
        private IntraoralWrongTypes toothWrongTypes;
        /// <summary>
        /// 错位程度
        /// </summary>
        [JsonIgnore]
        public IntraoralWrongTypes ToothWrongType
        {
            get { return toothWrongTypes; }
            set
            {
                if (toothWrongTypes != value)
                {
                    toothWrongTypes = value;
                    this.OnPropertyChanged("ToothWrongType");
                }
            }
        }

        /// <summary>
        /// Compared exactly and reset to 0 like the gap values; a 0 here counts as unfilled in
        /// HasNullData.
        /// </summary>
        private double _mouth_check_tooth_conver_value;
        public double mouth_check_tooth_conver_value
        {
            get { return _mouth_check_tooth_conver_value; }
            set
            {
                if (_mouth_check_tooth_conver_value != value)
                {
                    _mouth_check_tooth_conver_value = value;
                    this.OnPropertyChanged("mouth_check_tooth_conver_value");
                }
            }
        }

        /// <summary>
        /// The two Bolton index values are only stored here; nothing in this class computes them
        /// from the tooth width dictionaries, so they change only when a caller assigns them.
        /// </summary>
        private double _mouth_check_bolton_index_front;
        public double mouth_check_bolton_index_front
        {
            get { return _mouth_check_bolton_index_front; }
            set
            {
                if (_mouth_check_bolton_index_front != value)
                {
                    _mouth_check_bolton_index_front = value;
                    this.OnPropertyChanged("mouth_check_bolton_index_front");
                }
            }
        }

        private double _mouth_check_bolton_index_all;
        public double mouth_check_bolton_index_all
        {
            get { return _mouth_check_bolton_index_all; }
            set
            {
                if (_mouth_check_bolton_index_all != value)
                {
                    _mouth_check_bolton_index_all = value;
                    this.OnPropertyChanged("mouth_check_bolton_index_all");
                }
            }
        }

        /// <summary>
        /// Cached JSON text of ToothWidthUpperDic; it starts as string.Empty but becomes the
        /// serialized dictionary the first time the getter runs, so it is a snapshot of the
        /// dictionary rather than an independent value.
        /// </summary>
        private string _mouth_check_bolton_teeth_width_up = string.Empty;
        public string mouth_check_bolton_teeth_width_up
        {
            get
            {
                // Each read re-serializes the dictionary and overwrites the cache, so the returned
                // text always reflects the current entries. For example, a dictionary holding key
                // "11" with value "8.5" reads back as {"11":"8.5"}, and an empty dictionary reads
                // back as {} rather than string.Empty.
                _mouth_check_bolton_teeth_width_up = ConvertDictionaryToString(this.ToothWidthUpperDic);
                return _mouth_check_bolton_teeth_width_up;
            }
            set
            {
                // The comparison is against the cache from the last read or write, not the live
                // dictionary, so if entries changed since the getter last ran, assigning text
                // equal to the stale cache is ignored.
                if (_mouth_check_bolton_teeth_width_up != value)
                {
                    // The text is stored before parsing, so if ConvertStringToDictionary throws,
                    // the cache already holds the new text while ToothWidthUpperDic keeps its old
                    // entries and no notification for this property is sent.
                    _mouth_check_bolton_teeth_width_up = value;
                    // Parsing yields a new dictionary instance, which replaces ToothWidthUpperDic
                    // and triggers its ToothWidthUpperDic notification before this property's own,
                    // so assigning JSON text here restores the dictionary entries.
                    this.ToothWidthUpperDic = ConvertStringToDictionary(value);
                    this.OnPropertyChanged("mouth_check_bolton_teeth_width_up");
                }
            }
        }

        /// <summary>
        /// Same cache, re-serialize-on-read and parse-on-write scheme as the upper width string,
        /// bound to ToothWidthLowerDic.
        /// </summary>
        private string _mouth_check_bolton_teeth_width_down = string.Empty;
        public string mouth_check_bolton_teeth_width_down
        {
            get
            {
                _mouth_check_bolton_teeth_width_down = ConvertDictionaryToString(this.ToothWidthLowerDic);
                return _mouth_check_bolton_teeth_width_down;
            }
            set
            {
                if (_mouth_check_bolton_teeth_width_down != value)
                {
                    _mouth_check_bolton_teeth_width_down = value;
                    this.ToothWidthLowerDic = ConvertStringToDictionary(value);
                    this.OnPropertyChanged("mouth_check_bolton_teeth_width_down");
                }
            }
        }

        /// <summary>
        /// The periodontal, mouth opening and jaw joint properties follow the same enum pattern;
        /// HasNullData groups all nine of them into its third check.
        /// </summary>
        private OralHygiene _periodontal_situation_oral_health;
        public OralHygiene periodontal_situation_oral_health
        {
            get { return _periodontal_situation_oral_health; }
            set
            {
                if (_periodontal_situation_oral_health != value)
                {
                    _periodontal_situation_oral_health = value;
                    this.OnPropertyChanged("periodontal_situation_oral_health");
                }
            }
        }

        private PeriodontalStone _periodontal_situation_periodontal_stone;
        public PeriodontalStone periodontal_situation_periodontal_stone
        {
            get { return _periodontal_situation_periodontal_stone; }
            set
            {
                if (_periodontal_situation_periodontal_stone != value)
                {
                    _periodontal_situation_periodontal_stone = value;
                    this.OnPropertyChanged("periodontal_situation_periodontal_stone");
                }
            }
        }

        private GingivalHyperplasia _periodontal_situation_gum_hyperplasia;
        public GingivalHyperplasia periodontal_situation_gum_hyperplasia
        {
            get { return _periodontal_situation_gum_hyperplasia; }
            set
            {
                if (_periodontal_situation_gum_hyperplasia != value)
                {
                    _periodontal_situation_gum_hyperplasia = value;
                    this.OnPropertyChanged("periodontal_situation_gum_hyperplasia");
                }
            }
        }

        private GingivalRecession _periodontal_situation_gum_shrinking;
        public GingivalRecession periodontal_situation_gum_shrinking
        {
            get { return _periodontal_situation_gum_shrinking; }
            set
            {
                if (_periodontal_situation_gum_shrinking != value)
                {
                    _periodontal_situation_gum_shrinking = value;
                    this.OnPropertyChanged("periodontal_situation_gum_shrinking");
                }
            }
        }

        private MouthOpeningDegree _function_check_open_mouth_degree;
        public MouthOpeningDegree function_check_open_mouth_degree
        {
            get { return _function_check_open_mouth_degree; }
            set
            {
                if (_function_check_open_mouth_degree != value)
                {
                    _function_check_open_mouth_degree = value;
                    this.OnPropertyChanged("function_check_open_mouth_degree");
                }
            }
        }

        private MouthOpeningType _function_check_open_mouth_type;
        public MouthOpeningType function_check_open_mouth_type
        {
            get { return _function_check_open_mouth_type; }
            set
            {
                if (_function_check_open_mouth_type != value)
                {
                    _function_check_open_mouth_type = value;
                    this.OnPropertyChanged("function_check_open_mouth_type");
                }
            }
        }

        private JointActivity _temporal_jaw_check_activity_degree;
        public JointActivity temporal_jaw_check_activity_degree
        {
            get { return _temporal_jaw_check_activity_degree; }
            set
            {
                if (_temporal_jaw_check_activity_degree != value)
                {
                    _temporal_jaw_check_activity_degree = value;
                    this.OnPropertyChanged("temporal_jaw_check_activity_degree");
                }
            }
        }

        private JointMurmur _temporal_jaw_check_joint_noise;
        public JointMurmur temporal_jaw_check_joint_noise
        {
            get { return _temporal_jaw_check_joint_noise; }
            set
            {
                if (_temporal_jaw_check_joint_noise != value)
                {
                    _temporal_jaw_check_joint_noise = value;
                    this.OnPropertyChanged("temporal_jaw_check_joint_noise");
                }
            }
        }

        private Pain _temporal_jaw_check_pain;
        public Pain temporal_jaw_check_pain
        {
            get { return _temporal_jaw_check_pain; }
            set
            {
                if (_temporal_jaw_check_pain != value)
                {
                    _temporal_jaw_check_pain = value;
                    this.OnPropertyChanged("temporal_jaw_check_pain");
                }
            }
        }

        /// <summary>
        /// Adds no setup of its own: enums start at their default value, the initialized strings at
        /// string.Empty, doubles at 0, step_id at null and the dictionaries as null until first
        /// read.
        /// </summary>
        public ClinicalDatas() : base(){}

        /// <summary>
        /// Resets every property except step_id and step_num through its public setter, so
        /// OnPropertyChanged is called only for the properties whose value actually changes.
        /// </summary>
        public void Clear()
        {
            this.face_view_front_face_type = ClinicalFaceTypes.None;
            this.face_view_front_face_symmetry = ClinicalFacialSymmetry.None;
            this.face_view_front_chin_midline = ClinicalChinCenterLine.None;
            this.face_view_front_lip_close = ClinicalLipsClosed.None;
            this.face_view_front_face_height = ClinicalOneThirdUnderSurface.None;
            this.face_view_front_lip_outline = ClinicalLipContour.None;
            this.face_view_side_jaw_up = ClinicalJawType.None;
            this.face_view_side_jaw_down = ClinicalJawType.None;
            this.face_view_side_face_shape = ClinicalSideFaceType.None;
            this.mouth_check_tooth_row = IntraoralDentitionTypes.None;
            this.mouth_check_tooth_false_lip = string.Empty;
            this.mouth_check_tooth_false_tongue = string.Empty;
            this.mouth_check_tooth_false_reverse = string.Empty;
            this.mouth_check_tooth_false_missing = string.Empty;
            this.mouth_check_tooth_false_bad = string.Empty;
            this.mouth_check_tooth_rub_left = IntraoralMolarRelationShips.None;
            this.mouth_check_tooth_rub_right = IntraoralMolarRelationShips.None;
            this.mouth_check_tooth_middle_up = IntraoralIncisorCenterLineTypes.None;
            this.mouth_check_tooth_middle_down = IntraoralIncisorCenterLineTypes.None;
            this.mouth_check_tooth_jaw_cover = IntraoralIncisorOverbiteTypes.None;
            this.mouth_check_tooth_cover = IntraoralIncisorCoverTypes.None;
            this.mouth_check_tooth_symmetry_up = IntraoralArchSemmetryTypes.None;
            this.mouth_check_tooth_symmetry_down = IntraoralArchSemmetryTypes.None;
            this.mouth_check_tooth_bulge_up = IntraoralArchProtusionTypes.None;
            this.mouth_check_tooth_bulge_down = IntraoralArchProtusionTypes.None;
            this.mouth_check_tooth_width_up = IntraoralArchWidthTypes.None;
            this.mouth_check_tooth_width_down = IntraoralArchWidthTypes.None;
            this.mouth_check_tooth_form = IntraoralArchFormTypes.None;
            this.mouth_check_tooth_gap_up_value = 0;
            this.mouth_check_tooth_gap_down_value = 0;
            // Fresh dictionaries are assigned rather than the existing ones emptied, so any caller
            // still holding an old instance keeps its entries and no longer shares them with this
            // record.
            this.ToothWidthUpperDic = new Dictionary<string, string>();
            this.ToothWidthLowerDic = new Dictionary<string, string>();
            this.ToothWrongType = IntraoralWrongTypes.None;
            this.mouth_check_tooth_conver_value = 0;
            this.mouth_check_bolton_index_front = 0;
            this.mouth_check_bolton_index_all = 0;
            // These run after the dictionary reset. If the cached text is still string.Empty
            // because the getter never ran, nothing happens; otherwise the empty string is parsed
            // and its result replaces the dictionary assigned above, and a null result would be
            // replaced by a new empty dictionary on the next read.
            this.mouth_check_bolton_teeth_width_up = string.Empty;
            this.mouth_check_bolton_teeth_width_down = string.Empty;

            this.periodontal_situation_oral_health = OralHygiene.None;
            this.periodontal_situation_periodontal_stone = PeriodontalStone.None;
            this.periodontal_situation_gum_hyperplasia = GingivalHyperplasia.None;
            this.periodontal_situation_gum_shrinking = GingivalRecession.None;
            this.function_check_open_mouth_degree = MouthOpeningDegree.None;
            this.function_check_open_mouth_type = MouthOpeningType.None;
            this.temporal_jaw_check_activity_degree = JointActivity.None;
            this.temporal_jaw_check_joint_noise = JointMurmur.None;
            this.temporal_jaw_check_pain = Pain.None;
        }

        /// <summary>
        /// 通知UI所有属性(主要用于尚未填写的检查条目)
        /// </summary>
        public void NotifyPropertyDatas()
        {
            // GetProperties with no arguments returns every public instance and static property of
            // the runtime type, including public ones inherited from ModelBase or added by a
            // subclass, so this loop needs no update when a property is added.
            PropertyInfo[] properties = (this.GetType()).GetProperties();
            foreach (PropertyInfo info in properties)
            {
                string name = info.Name;
                // Every name is sent whether or not its value changed, which lets bound views
                // refresh entries that were never set; the getters are not called here, so the
                // Bolton width cache strings are not refreshed by this loop.
                this.OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// Returns true only when the whole record is in its reset state: every checked enum at
        /// None, every checked string equal to string.Empty, every checked double equal to 0 and
        /// both width dictionaries empty; one filled entry anywhere makes it false.
        /// </summary>
        public bool HasNullData()
        {
            bool faceViewEmpty = face_view_front_face_type == ClinicalFaceTypes.None
                && face_view_front_face_symmetry == ClinicalFacialSymmetry.None
                && face_view_front_chin_midline == ClinicalChinCenterLine.None
                && face_view_front_lip_close == ClinicalLipsClosed.None
                && face_view_front_face_height == ClinicalOneThirdUnderSurface.None
                && face_view_front_lip_outline == ClinicalLipContour.None
                && face_view_side_jaw_up == ClinicalJawType.None
                && face_view_side_jaw_down == ClinicalJawType.None
                && face_view_side_face_shape == ClinicalSideFaceType.None;

            // Reading ToothWidthUpperDic and ToothWidthLowerDic here goes through the lazy
            // getters, so Count is never taken on null; the Bolton width strings are not compared,
            // their content being covered by these two counts.
            bool mouthCheckEmpty = mouth_check_tooth_row == IntraoralDentitionTypes.None
                && mouth_check_tooth_false_lip == string.Empty
                && mouth_check_tooth_false_tongue == string.Empty
                && mouth_check_tooth_false_reverse == string.Empty
                && mouth_check_tooth_false_missing == string.Empty
                && mouth_check_tooth_false_bad == string.Empty
                && mouth_check_tooth_rub_left == IntraoralMolarRelationShips.None
                && mouth_check_tooth_rub_right == IntraoralMolarRelationShips.None
                && mouth_check_tooth_middle_up == IntraoralIncisorCenterLineTypes.None
                && mouth_check_tooth_middle_down == IntraoralIncisorCenterLineTypes.None
                && mouth_check_tooth_jaw_cover == IntraoralIncisorOverbiteTypes.None
                && mouth_check_tooth_cover == IntraoralIncisorCoverTypes.None
                && mouth_check_tooth_symmetry_up == IntraoralArchSemmetryTypes.None
                && mouth_check_tooth_symmetry_down == IntraoralArchSemmetryTypes.None
                && mouth_check_tooth_bulge_up == IntraoralArchProtusionTypes.None
                && mouth_check_tooth_bulge_down == IntraoralArchProtusionTypes.None
                && mouth_check_tooth_width_up == IntraoralArchWidthTypes.None
                && mouth_check_tooth_width_down == IntraoralArchWidthTypes.None
                && mouth_check_tooth_form == IntraoralArchFormTypes.None
                && mouth_check_tooth_gap_up_value == 0
                && mouth_check_tooth_gap_down_value == 0
                && mouth_check_tooth_conver_value == 0
                && mouth_check_bolton_index_front == 0
                && mouth_check_bolton_index_all == 0
                && ToothWidthUpperDic.Count == 0
                && ToothWidthLowerDic.Count == 0;
            bool periodontalFunctionJawEmpty = periodontal_situation_oral_health == OralHygiene.None
                         && periodontal_situation_periodontal_stone == PeriodontalStone.None
                         && periodontal_situation_gum_hyperplasia == GingivalHyperplasia.None
                         && periodontal_situation_gum_shrinking == GingivalRecession.None
                         && function_check_open_mouth_degree == MouthOpeningDegree.None
                         && function_check_open_mouth_type == MouthOpeningType.None
                         && temporal_jaw_check_activity_degree == JointActivity.None
                         && temporal_jaw_check_joint_noise == JointMurmur.None
                         && temporal_jaw_check_pain == Pain.None;

            // All three groups must be empty. For example, with only temporal_jaw_check_pain set
            // to something other than Pain.None, faceViewEmpty and mouthCheckEmpty are true but
            // periodontalFunctionJawEmpty is false, so the result is false.
            return faceViewEmpty && mouthCheckEmpty && periodontalFunctionJawEmpty;
        }

        /// <summary>
        /// 生成Json格式数据
        /// </summary>
        /// <returns></returns>
        public string GenerateJsonData()
        {
            // Newtonsoft writes the public properties without JsonIgnore, including step_id and
            // step_num; it reads the Bolton width strings, which refreshes their cache, so the
            // width dictionaries appear as nested JSON strings rather than objects, and
            // ToothWrongType is left out.
            return JsonConvert.SerializeObject(this);
        }

        private string ConvertDictionaryToString(Dictionary<string, string> dic)
        {
            // Called only from the Bolton width getters, which pass the lazily created dictionary,
            // so on that path the argument is never null.
            return JsonConvert.SerializeObject(dic);
        }

        private Dictionary<string, string> ConvertStringToDictionary(string str)
        {
            // Newtonsoft throws on malformed JSON; nothing here catches it, so the exception
            // leaves through the Bolton width setter that called this.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
        }
    }
}
