/*
 * Holds one clinical record as a flat set of public auto-properties with no logic or validation.
 * The name prefixes group the fields into front and side face views, mouth checks, periodontal
 * state, function checks, jaw-joint checks and Bolton measurements, tied together by patient_id,
 * programs_num and step_num.
 */
namespace cyleLio.Common
{
    public class InsertClinical
    {
        /// <summary>
        /// These three identifiers are plain ints with no uniqueness or range check here, and an
        /// unset one reads 0.
        /// </summary>
        public int patient_id { get; set; }

        public int programs_num { get; set; }

        public int step_num { get; set; }

        public int face_view_front_face_type { get; set; }

        public int face_view_front_face_symmetry { get; set; }

        public int face_view_front_chin_midline { get; set; }

        public int face_view_front_lip_close { get; set; }

        public int face_view_front_face_height { get; set; }

        public int face_view_front_lip_outline { get; set; }

        public int face_view_side_jaw_up { get; set; }

        public int face_view_side_jaw_down { get; set; }

        public int face_view_side_face_shape { get; set; }

        public int mouth_check_tooth_row { get; set; }

        /// <summary>
        /// Unlike the int codes around them, the five mouth_check_tooth_false_* fields are strings,
        /// so they stay null, not 0, when never assigned.
        /// </summary>
        public string mouth_check_tooth_false_lip { get; set; }

        public string mouth_check_tooth_false_tongue { get; set; }

        public string mouth_check_tooth_false_reverse { get; set; }

        public string mouth_check_tooth_false_missing { get; set; }

        public string mouth_check_tooth_false_bad { get; set; }

        public int mouth_check_tooth_rub_left { get; set; }

        public int mouth_check_tooth_rub_right { get; set; }

        public int mouth_check_tooth_middle_up { get; set; }

        public int mouth_check_tooth_middle_down { get; set; }

        public int mouth_check_tooth_jaw_cover { get; set; }

        public int mouth_check_tooth_cover { get; set; }

        /// <summary>
        /// Gap values are doubles, so fractions are kept, but an unassigned gap reads 0.0, the same
        /// as a measured zero.
        /// </summary>
        public double mouth_check_tooth_gap_up_value { get; set; }

        public double mouth_check_tooth_gap_down_value { get; set; }

        public int periodontal_situation_oral_health { get; set; }

        public int periodontal_situation_periodontal_stone { get; set; }

        public int periodontal_situation_gum_hyperplasia { get; set; }

        public int periodontal_situation_gum_shrinking { get; set; }

        public int function_check_open_mouth_degree { get; set; }

        public int function_check_open_mouth_type { get; set; }

        public int temporal_jaw_check_activity_degree { get; set; }

        public int temporal_jaw_check_joint_noise { get; set; }

        public int temporal_jaw_check_pain { get; set; }

        public double mouth_check_bolton_index_front { get; set; }

        public double mouth_check_bolton_index_all { get; set; }

        /// <summary>
        /// Upper and lower teeth widths are single strings, not numeric lists, and this class does
        /// no parsing of them.
        /// </summary>
        public string mouth_check_bolton_teeth_width_up { get; set; }

        public string mouth_check_bolton_teeth_width_down { get; set; }
    }
}
