/*
 * Holds System.Type objects for the clinical enum types from cymeTo.Resources, one property per
 * enum, so a binding can hand a Type to a consumer such as ListBoxEx.EnumType, which builds its
 * item list from that type. The constructor fills every property once, and the class itself never
 * changes them afterwards.
 */
using cymeTo.Resources;
using System;

namespace cymeTo.ClinicalDiagnosis
{
	public class ClinicalEnums
	{
		/// <summary>
		/// Setters are public, so a caller can put another Type here; a ListBoxEx bound to it then
		/// lists the descriptions of that type's fields instead.
		/// </summary>
		public Type ClinicalFaceTypeEnumType { get; set; }
		public Type ClinicalFacialSymmetryEnumType { get; set; }
		public Type ClinicalChinCenterLineEnumType { get; set; }
		public Type ClinicalLipsClosedEnumType { get; set; }
		public Type ClinicalOneThirdUnderSurfaceEnumType { get; set; }
		public Type ClinicalLipContourEnumType { get; set; }
		public Type ClinicalSideFaceTypeEnumType { get; set; }
		public Type ClinicalJawTypeEnumType { get; set; }
		public Type IntraoralDentitionTypes { get; set; }
		public Type IntraoralWrongTypes { get; set; }
		public Type IntraoralMolarRelationShips { get; set; }
		public Type IntraoralIncisorCenterLineTypes { get; set; }
		public Type IntraoralIncisorOverbiteTypes { get; set; }
		public Type IntraoralIncisorCoverTypes { get; set; }
		public Type IntraoralArchSemmetryTypes { get; set; }
		public Type IntraoralArchProtusionTypes { get; set; }
		public Type IntraoralArchWidthTypes { get; set; }
		public Type IntraoralArchFormTypes { get; set; }
		public Type IntraoralToothSpaceTypes { get; set; }
		public Type OralHygiene { get; set; }
		public Type PeriodontalStone { get; set; }
		public Type GingivalHyperplasia { get; set; }
		public Type GingivalRecession { get; set; }
		public Type MouthOpeningDegree { get; set; }
		public Type MouthOpeningType { get; set; }
		public Type JointActivity { get; set; }
		public Type JointMurmur { get; set; }
		public Type Pain { get; set; }

		/// <summary>
		/// Every property is assigned here, so a new instance starts with all of them non-null.
		/// </summary>
		public ClinicalEnums()
		{
			ClinicalFaceTypeEnumType = typeof(ClinicalFaceTypes);
			ClinicalFacialSymmetryEnumType = typeof(ClinicalFacialSymmetry);
			ClinicalChinCenterLineEnumType = typeof(ClinicalChinCenterLine);
			ClinicalLipsClosedEnumType = typeof(ClinicalLipsClosed);
			ClinicalOneThirdUnderSurfaceEnumType = typeof(ClinicalOneThirdUnderSurface);
			ClinicalLipContourEnumType = typeof(ClinicalLipContour);
            ClinicalSideFaceTypeEnumType = typeof(ClinicalSideFaceType);
			ClinicalJawTypeEnumType = typeof(ClinicalJawType);

			// typeof accepts only a type name, so IntraoralDentitionTypes here resolves to the
			// enum from cymeTo.Resources, not to the property of the same name; the same holds for
			// every same-named pair below.
			IntraoralDentitionTypes = typeof(IntraoralDentitionTypes);
			IntraoralWrongTypes = typeof(IntraoralWrongTypes);
			IntraoralMolarRelationShips = typeof(IntraoralMolarRelationShips);
			IntraoralIncisorCenterLineTypes = typeof(IntraoralIncisorCenterLineTypes);
			IntraoralIncisorOverbiteTypes = typeof(IntraoralIncisorOverbiteTypes);
			IntraoralIncisorCoverTypes = typeof(IntraoralIncisorCoverTypes);
			IntraoralArchSemmetryTypes = typeof(IntraoralArchSemmetryTypes);
			IntraoralArchProtusionTypes = typeof(IntraoralArchProtusionTypes);
			IntraoralArchWidthTypes = typeof(IntraoralArchWidthTypes);
			IntraoralArchFormTypes = typeof(IntraoralArchFormTypes);
			IntraoralToothSpaceTypes = typeof(IntraoralToothSpaceTypes);

			OralHygiene = typeof(OralHygiene);
			PeriodontalStone = typeof(PeriodontalStone);
			GingivalHyperplasia = typeof(GingivalHyperplasia);
			GingivalRecession = typeof(GingivalRecession);

			MouthOpeningDegree = typeof(MouthOpeningDegree);
			MouthOpeningType = typeof(MouthOpeningType);
			JointActivity = typeof(JointActivity);
			JointMurmur = typeof(JointMurmur);
			Pain = typeof(Pain);
		}
	}
}
