namespace cyleLio.Properties {
    internal partial class Resources {
    
        internal static string String_Denture_IPR_Add {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(40116), resourceCulture)));
            }
        }
        
        internal static string String_Denture_IPR_Remove {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(40164), resourceCulture)));
            }
        }
        
        internal static string String_Denture_Spacing_Add {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(40218), resourceCulture)));
            }
        }
        
        internal static string String_Denture_Spacing_Remove {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(40274), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40336 {
            get {
            	return ((string)(GetResourceString(ResourceManager, GetResourceKey(40336), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40394 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(40394), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40462 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(40462), resourceCulture)));
            }
        }
        
        internal static string String_Insert_ClinicalSumary_Item_Title {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(40512), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40594 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(40594), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40656 {
            get {
            	return ((string)(GetResourceString(ResourceManager, GetResourceKey(40656), resourceCulture)));
            }
        }
        
        internal static string String_MultiAttachment {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(40720), resourceCulture)));
            }
        }
        
        internal static string String_Notification_ToothMovementResult {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(6512), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_1 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(12668), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_10 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(13118), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_2 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(12718), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_3 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(12768), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_4 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(12818), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_5 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(12868), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_6 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(12918), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_7 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(12968), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_8 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(13018), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_9 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(13068), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_doctor_11 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(13170), resourceCulture)));
            }
        }
        
        internal static string String_Patient_Status_patient_11 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(13236), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40768 {
            get {
            	return ((string)(GetResourceString(ResourceManager, GetResourceKey(40768), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40814 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(40814), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40852 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(40852), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40926 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(40926), resourceCulture)));
            }
        }
        
        internal static string String_Resource_40992 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(40992), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41068 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41068), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41124 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41124), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41190 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41190), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41254 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41254), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41306 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41306), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41362 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41362), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41426 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41426), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41482 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41482), resourceCulture)));
            }
        }
        
        internal static string String_Play_AddDoctorPlan {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(5884), resourceCulture)));
            }
        }
        
        internal static string String_Play_DeleteDoctorPlan {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(5824), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41538 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41538), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41586 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41586), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41634 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41634), resourceCulture)));
            }
        }
        
        internal static string String_Play_InsertName {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(41686), resourceCulture)));
            }
        }
        
        internal static string String_Play_NewStage {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(41734), resourceCulture)));
            }
        }
        
        internal static string String_Play_StageName {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(41778), resourceCulture)));
            }
        }
        
        internal static string String_Product_Name {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(6594), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41824 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41824), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41868 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(41868), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41918 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41918), resourceCulture)));
            }
        }
        
        internal static string String_Resource_41960 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(41960), resourceCulture)));
            }
        }
        
        internal static string String_Resource_42024 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(42024), resourceCulture)));
            }
        }
        
        internal static string String_Resource_42080 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(42080), resourceCulture)));
            }
        }
        
        internal static string String_Resource_42130 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(42130), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_AngulationMesialDistal_Distal {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(42178), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_AngulationMesialDistal_Mesial {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(42286), resourceCulture)));
            }
        }
        
        internal static string String_Resource_42394 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(42394), resourceCulture)));
            }
        }
        
        internal static string String_Resource_42464 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(42464), resourceCulture)));
            }
        }
        
        internal static string String_Resource_42576 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(42576), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_IntrusionExtrusion_Extrusion {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(42690), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_IntrusionExtrusion_Intrusion {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(42796), resourceCulture)));
            }
        }
        
        internal static string String_Resource_42902 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(42902), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_RotationMesialDistal_Distal {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(42972), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_RotationMesialDistal_Mesial {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(43076), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_TranslationBuccalLingual_Buccal {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(43180), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_TranslationBuccalLingual_Lingual {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(43292), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_TranslationMesialDistal_Distal {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(43406), resourceCulture)));
            }
        }
        
        internal static string String_StatusBar_Tooth_TranslationMesialDistal_Mesial {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(43516), resourceCulture)));
            }
        }
        
        internal static string String_Resource_43626 {
            get {
            	return ((string)(GetResourceString(ResourceManager, GetResourceKey(43626), resourceCulture)));
            }
        }
        
        internal static string String_Resource_43712 {
            get {
            	return ((string)(GetResourceString(ResourceManager, GetResourceKey(43712), resourceCulture)));
            }
        }
        
        internal static string String_Resource_43796 {
            get {
            	return ((string)(GetResourceString(ResourceManager, GetResourceKey(43796), resourceCulture)));
            }
        }
        
        internal static string String_Resource_43886 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(43886), resourceCulture)));
            }
        }
        
        internal static string String_Resource_43976 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(43976), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44054 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(44054), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44124 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(44124), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44200 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(44200), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44290 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(44290), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44368 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(44368), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44452 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(44452), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44518 {
            get {
              return ((string)(GetResourceString(ResourceManager, GetResourceKey(44518), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44608 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(44608), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44680 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(44680), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44752 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(44752), resourceCulture)));
            }
        }
        
        internal static string String_Resource_44810 {
            get {
                return ((string)(GetResourceString(ResourceManager, GetResourceKey(44810), resourceCulture)));
            }
        }
    }
}
