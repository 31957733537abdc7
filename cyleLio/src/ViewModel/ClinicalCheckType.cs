namespace cyleLio.ViewModel
{
    /// <summary>
    /// 需要计算的临床检查项
    /// </summary>
    public enum ClinicalCheckType
    {
        
        //临床检查计算
        /// <summary>
        /// 颜貌类型、颜貌对称、颜貌颏中线、颜貌唇闭合、颜貌下1/3、颜貌唇弧线、颜貌颌型、颜貌侧貌类型
        /// </summary>
        ClinicalFaceTypes,
        /// <summary>
        /// 颜貌类型、颜貌对称、颜貌颏中线、颜貌唇闭合、颜貌下1/3、颜貌唇弧线、颜貌颌型、颜貌侧貌类型
        /// </summary>
        ClinicalFacialSymmetry,
        /// <summary>
        /// 颜貌类型、颜貌对称、颜貌颏中线、颜貌唇闭合、颜貌下1/3、颜貌唇弧线、颜貌颌型、颜貌侧貌类型
        /// </summary>
        ClinicalChinCenterLine,
        /// <summary>
        /// 颜貌类型、颜貌对称、颜貌颏中线、颜貌唇闭合、颜貌下1/3、颜貌唇弧线、颜貌颌型、颜貌侧貌类型
        /// </summary>
        ClinicalLipsClosed,
        /// <summary>
        /// 颜貌类型、颜貌对称、颜貌颏中线、颜貌唇闭合、颜貌下1/3、颜貌唇弧线、颜貌颌型、颜貌侧貌类型
        /// </summary>
        ClinicalOneThirdUnderSurface,
        /// <summary>
        /// 颜貌类型、颜貌对称、颜貌颏中线、颜貌唇闭合、颜貌下1/3、颜貌唇弧线、颜貌颌型、颜貌侧貌类型
        /// </summary>
        ClinicalLipContour,
        /// <summary>
        /// 颜貌类型、颜貌对称、颜貌颏中线、颜貌唇闭合、颜貌下1/3、颜貌唇弧线、颜貌颌型、颜貌侧貌类型
        /// </summary>
        ClinicalJawType,
        /// <summary>
        /// 颜貌类型、颜貌对称、颜貌颏中线、颜貌唇闭合、颜貌下1/3、颜貌唇弧线、颜貌颌型、颜貌侧貌类型
        /// </summary>
        ClinicalSideFaceType,

        //口腔检查
        /// <summary>
        /// 咀嚼功能 、是否有前牙反颌，(是否有前牙反颌)是否有开颌（有无开颌）
        /// 颌面结构  是否有前牙反颌， (是否有前牙反颌)是否有开颌（有无开颌），(是否有前牙反颌)是否有开颌（有无开颌）,是否有牙齿磨耗,是否义齿不良，是否有腭盖变异，
        /// </summary>
        IntraoralDentitionTypes,
        /// <summary>
        /// 咀嚼功能 、是否有前牙反颌，(是否有前牙反颌)是否有开颌（有无开颌）
        /// 颌面结构  是否有前牙反颌， (是否有前牙反颌)是否有开颌（有无开颌），是否有中线和颈中线。
        /// </summary>
        IntraoralMolarRelationShips,
        /// <summary>
        /// 咀嚼功能 、是否有前牙反颌，(是否有前牙反颌)是否有开颌（有无开颌）
        /// 颌面结构  是否有前牙反颌， (是否有前牙反颌)是否有开颌（有无开颌），分步骤左侧，右侧
        /// </summary>
        IntraoralIncisorCenterLineTypes,
        /// <summary>
        /// 咀嚼功能 、 深覆合
        /// 颌面结构   覆合异常
        /// </summary>
        IntraoralIncisorOverbiteTypes,
        /// <summary>
        /// 咀嚼功能 、无 
        /// 颌面结构  
        /// </summary>
        IntraoralIncisorCoverTypes,

        //牙周检查
        /// <summary>
        /// 牙周健康、口腔卫生标志物为是
        /// 牙周状态、是否口腔卫生差
        /// </summary>
        OralHygiene,
        /// <summary>
        /// 牙周健康、是否有牙结石
        /// </summary>
        PeriodontalStone,
        /// <summary>
        /// 牙周健康、是否有牙龈增生
        /// </summary>
        GingivalHyperplasia,
        /// <summary>
        /// 牙周健康、是否有牙龈退缩
        /// 牙周状态、是否牙龈退缩
        /// </summary>
        GingivalRecession,

        //口腔颌面检查
        /// <summary>
        /// 开口度  
        /// </summary>
        MouthOpeningDegree,
        /// <summary>
        /// 开口型  
        /// </summary>
        MouthOpeningType,
        /// <summary>
        /// 关节酸痛  
        /// </summary>
        JointActivity,
        /// <summary>
        /// 关节弹响  
        /// </summary>
        JointMurmur,
        /// <summary>
        /// 肌肉酸痛  
        /// </summary>
        Pain,
    }
}
