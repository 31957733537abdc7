/*
 * A ListBox whose items are the localized description strings of an enum type: setting EnumType
 * fills ItemsSource, and a culture change rebuilds the strings while keeping the selected
 * position.
 */
using cymeTo.Resources;
using cymeTo.ClinicalDiagnosis.Commons;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace cymeTo.ClinicalDiagnosis
{
	public class ListBoxEx:ListBox
	{
		public static readonly DependencyProperty EnumTypeProperty =
			DependencyProperty.Register("EnumType",
			typeof(Type), typeof(ListBoxEx),
			new PropertyMetadata(new PropertyChangedCallback(OnEnumTypeChanged)));

		public Type EnumType
		{
			get { return (Type)GetValue(EnumTypeProperty); }
			set { SetValue(EnumTypeProperty, value); }
		}
		
		static void OnEnumTypeChanged(DependencyObject obj,
		DependencyPropertyChangedEventArgs args)
		{
			ListBoxEx lbx = obj as ListBoxEx;
			
			// A null EnumType leaves the current items in place.
			if (args.NewValue != null)
			{
				Type type = (Type)args.NewValue;

				lbx.ItemsSource = lbx.GetLocalizableStringFromEnum(type);
			}
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// The static event only keeps list boxes that are in the visual tree reachable.
			LocalizableResourceCulture.FollowWhileLoaded(this, LocalizableResourceCulture_CultureChanged);
		}

		private void LocalizableResourceCulture_CultureChanged(object sender, EventArgs e)
		{
			// Selection is restored by index, which stays valid because the rebuilt list has the
			// same fields in the same order.
			var selectedIndex = this.SelectedIndex;
			this.ItemsSource = GetLocalizableStringFromEnum(this.EnumType);
			this.SelectedIndex = selectedIndex;
		}

		private List<string> GetLocalizableStringFromEnum(Type enumType)
		{
			if (enumType == null)
			{
				return null;
			}

			List<string> list = new List<string>();
			// For an enum, GetFields also returns the instance value field, which carries no
			// description and is skipped; only fields with a non-empty
			// LocalizableDescriptionAttribute appear, so index i is the i-th described field, not
			// the enum value.
			FieldInfo[] fields = enumType.GetFields();
			FieldInfo field = fields[0];
			for (int i = 0; i < fields.Length; i++)
			{
				foreach (var attr in fields[i].GetCustomAttributes(false))
				{
					if (attr is LocalizableDescriptionAttribute)
					{
						var dattr = attr as LocalizableDescriptionAttribute;
						if (!string.IsNullOrEmpty(dattr.Description))
						{
							list.Add(dattr.Description);
						}
					}
				}
			}

			return list;
		}
	}
}
