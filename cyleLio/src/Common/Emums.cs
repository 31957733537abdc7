/*
 * Shared enums for curves, tooth manipulation, colors, attachments, dialogs, font size, movie
 * export, navigation, rotation and configuration keys. Members marked with EnumLocalization carry
 * a string key for their display text. Unless a value is assigned, members number from 0 in
 * declaration order.
 */
using cyleLio.Core.Attributes;

namespace cyleLio.Common
{
	public enum CurveTypes
	{
		SpeeCurve,
		CompensationCurve,
		WilsonCurveUpper,
		WilsonCurveLower,
		OriginalArchCurveUpper,
		OriginalArchCurveLower,
		RealTimeArchCurveUpper,
		RealTimeArchCurveLower,
		DentalVerticalCenterAxis,
		DentalHorizontalCenterAxis
	}

	/// <summary>
	/// None is 0, so an unset manipulator field reads as no manipulation.
	/// </summary>
	public enum ToothManipulatorType
	{
		None,
		TranslationExtruOrIntru,
		TranslationBuccalOrLingual,
		TranslationMesialOrDistal,
		RotationTransverse,
		RotationCrownAngulation,
		RotationRootTorque,
		RotationCrownTip
	}

	public enum ColorSchema
	{
		None,
		Normal,
		Natural,
		Vivid
	}

	public enum AttachmentTypeFormat
	{
		FormatA,
		FormatB
	}

	public enum AttachmentType
	{
		StandardBulge,
		OptimizationBulge,
		LinearCutout
	}

	public enum OcclusionColorMode
	{
		[EnumLocalization("Enum_OcclusionColorMode_Default")]
		Default,
		[EnumLocalization("Enum_OcclusionColorMode_Alternative")]
		Alternative
	}

	public enum IPRMode
	{
		[EnumLocalization("Enum_IPRMode_AutoAdjust")]
		AutoAdjust,
		[EnumLocalization("Enum_IPRMode_KeepCurrent")]
		KeepCurrent,
		[EnumLocalization("Enum_IPRMode_NoIPR")]
		NoIPR
	}

	/// <summary>
	/// Default is 0, so an unset result reads as Default rather than Cancel.
	/// </summary>
	public enum DialogBoxResult
	{
		Default,
		Cancel,
		No,
		Yes
	}

	/// <summary>
	/// These are the project's own types; despite the shared names, they are distinct from the WPF
	/// and Windows Forms MessageBoxButton and MessageBoxImage, and the values do not convert
	/// between them.
	/// </summary>
	public enum MessageBoxButton
	{
		Default,
		OK,
		OKCancel,
		YesNo
	}

	public enum MessageBoxImage
	{
		Default,
		Error,
		Information,
		Success
	}

	/// <summary>
	/// Medium is 0, so an unset FontSizeMode reads as Medium even though Small is listed first;
	/// Small is 1 and Large is 2.
	/// </summary>
	public enum FontSizeMode
	{
		[EnumLocalization("Enum_FontSizeMode_Small")]
		Small = 1,
		[EnumLocalization("Enum_FontSizeMode_Medium")]
		Medium = 0,
		[EnumLocalization("Enum_FontSizeMode_Large")]
		Large = 2
	}

	/// <summary>
	/// The leading underscores are needed because C# identifiers cannot begin with a digit; the
	/// values are 0, 1 and 2.
	/// </summary>
	public enum MovieQuality
	{
		[EnumLocalization("Enum_MovieQuality_480P")]
		_480P,
		[EnumLocalization("Enum_MovieQuality_720P")]
		_720P,
		[EnumLocalization("Enum_MovieQuality_1080P")]
		_1080P
	}

	public enum MovieSpeed
	{
		[EnumLocalization("Enum_MovieSpeed_Slow")]
		Slow,
		[EnumLocalization("Enum_MovieSpeed_Normal")]
		Normal,
		[EnumLocalization("Enum_MovieSpeed_Fast")]
		Fast
	}

	public enum GalleryViewMode
	{
		Single,
		Occlusal,
		Dual,
		Composite
	}

	/// <summary>
	/// Current is 0, and Mode0 through Mode5 follow as 1 to 6, so a mode's number is one more than
	/// its suffix.
	/// </summary>
	public enum MovieViewMode
	{
		[EnumLocalization("Enum_MovieViewMode_Current")]
		Current,
		[EnumLocalization("Enum_MovieViewMode_Mode0")]
		Mode0,
		[EnumLocalization("Enum_MovieViewMode_Mode1")]
		Mode1,
		[EnumLocalization("Enum_MovieViewMode_Mode2")]
		Mode2,
		[EnumLocalization("Enum_MovieViewMode_Mode3")]
		Mode3,
		[EnumLocalization("Enum_MovieViewMode_Mode4")]
		Mode4,
		[EnumLocalization("Enum_MovieViewMode_Mode5")]
		Mode5
	}

	public enum NavigationMode
	{
		[EnumLocalization("Enum_NavigationMode_None")]
		None,
		[EnumLocalization("Enum_NavigationMode_Zoom")]
		Zoom,
		[EnumLocalization("Enum_NavigationMode_Pan")]
		Pan,
		[EnumLocalization("Enum_NavigationMode_Rotate")]
		Rotate
	}

	public enum RotationMode
	{
		[EnumLocalization("Enum_RotationMode_FreeForm")]
		FreeForm,
		[EnumLocalization("Enum_RotationMode_Simple")]
		Simple,
		[EnumLocalization("Enum_RotationMode_Precise")]
		Precise
	}

	public enum ConfigNode
	{
		Language,
		UserName,
		Password,
		Remember,
		LastLoginTime,
		PatientFolder,
		Licensed,
		Themes,
		ShowError
	}
}
