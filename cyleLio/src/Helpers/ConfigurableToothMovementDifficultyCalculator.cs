/*
 * Rates how hard each tooth is to move by matching tooth values against ranges in an XML file
 * beside the executable. The constructor loads that file once. Calculate walks the tooth array and
 * hands each index to UnitCalculate. For every first-level category, UnitCalculate reads the tooth
 * value named by its attribute and yields one info for the first child category whose range holds
 * that value. All results are produced lazily, so nothing is computed until the caller enumerates
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using devDept.Eyeshot;
using devDept.Geometry;
using cyleLio.Core.Model;
using cymeTo.Algorithm3D;
using cymeTo.Core.Extensions;

namespace cyleLio.Helpers
{
	/// <summary>
	/// 可配置的牙齿移动难度计算器
	/// </summary>
	public class ConfigurableToothMovementDifficultyCalculator : IToothMovementDifficultyCalculator
	{
		/// <summary>
		/// 牙齿移动难度配置文件路径
		/// </summary>
		private readonly string _configureFilePath;
		/// <summary>
		/// 牙齿移动难度配置文档
		/// </summary>
		private XmlDocument _document;
		/// <summary>
		/// 获取视图布局委托
		/// </summary>
		private Func<ViewportLayout> _getViewportLayout;

		public ConfigurableToothMovementDifficultyCalculator(Func<ViewportLayout> getViewportLayout)
		{
			_configureFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ToothMovementDifficulty.xml");
			_getViewportLayout = getViewportLayout;
			_document = new XmlDocument();
			// Loading here means a missing or malformed file makes construction throw rather than
			// a later calculation.
			_document.Load(_configureFilePath);
		}

		/// <summary>
		/// 获取视图布局
		/// </summary>
		private ViewportLayout GetViewportLayout()
		{
			// Returns null when no delegate was supplied.
			return _getViewportLayout != null ? _getViewportLayout() : null;
		}

		/// <summary>
		/// 判断单颗牙齿移动难度
		/// </summary>
		/// <param name="teeth">牙齿序列</param>
		/// <param name="index">目标序号</param>
		/// <returns>牙齿移动难度信息</returns>
		private IEnumerable<ToothMovementDifficultyInfo> UnitCalculate(ToothBase[] teeth, int index)
		{
			// A null slot yields nothing for that index.
			if (teeth[index] == null)
			{
				yield break;
			}

			XmlNode primaryCategory = _document.DocumentElement;
			IEnumerator primaryIt = primaryCategory.SelectNodes("category").GetEnumerator();
			while (primaryIt.MoveNext())
			{
				XmlNode secondaryCategory = (XmlNode)primaryIt.Current;
				string secondaryAttribute = secondaryCategory.GetAttribute("attribute");
				// The same attribute is also parsed as a ToothMovementDifficultyKind below, so it
				// must name a member of that enum.
				double value = teeth[index].GetPropertyValue<double>(secondaryAttribute);
				IEnumerator secondaryIt = secondaryCategory.SelectNodes("category").GetEnumerator();
				while (secondaryIt.MoveNext())
				{
					XmlNode tertiaryCategory = (XmlNode)secondaryIt.Current;
					string[] local = tertiaryCategory.GetAttribute("range").SplitAndTrimEach(',');
					// An empty side counts as unbounded, and both ends are inclusive, so a value
					// of exactly 2 matches a range whose upper bound is 2.
					double lowerBound = local[0].IsNullOrEmpty() ? double.MinValue : double.Parse(local[0]);
					double upperBound = local[1].IsNullOrEmpty() ? double.MaxValue : double.Parse(local[1]);
					if (!(value >= lowerBound && value <= upperBound))
					{
						continue;
					}
					// The child's attribute must name a ToothMovementDifficultyRank member, and
					// its format string takes the value as {0}: "{0:F1}mm" with 1.24 gives
					// "1.2mm".
					ToothMovementDifficultyInfo info = new ToothMovementDifficultyInfo
					{
						Tooth = teeth[index],
						Name = tertiaryCategory.GetAttribute("classification"),
						Kind = (ToothMovementDifficultyKind)Enum.Parse(typeof(ToothMovementDifficultyKind), secondaryAttribute),
						Rank = (ToothMovementDifficultyRank)Enum.Parse(typeof(ToothMovementDifficultyRank), tertiaryCategory.GetAttribute("attribute")),
						Detail = string.Format(tertiaryCategory.GetAttribute("format"), value)
					};
					Point3D position = teeth.GetPosition(index);
					GetViewportLayout();
					info.Position = position;
					yield return info;
					// Only the first matching range counts, so overlapping ranges resolve in
					// document order.
					break;
				}
			}
		}

		/// <summary>
		/// 计算移动难度
		/// </summary>
		/// <param name="teeth">牙齿队列</param>
		/// <returns>牙齿难度信息</returns>
		public IEnumerable<ToothMovementDifficultyInfo> Calculate(ToothBase[] teeth)
		{
			// Results come grouped by tooth in array order, then by category order in the file.
			for (int i = 0; i < teeth.Length; ++i)
			{
				foreach (var info in UnitCalculate(teeth, i))
				{
					yield return info;
				}
			}
		}
	}
}
