/*
 * Holds a set of WPF routed commands for tooth editing toggles, display toggles and camera views.
 * Each command is created on the first read of its static property and reused after that. Every
 * public property passes its own backing field by reference, together with a name from
 * __Strings.Get, to one shared factory. The factory creates a command under a lock only while that
 * field is still null. Because the field is filled in place, every later read returns the same
 * instance, so command bindings and comparisons see one object per property.
 */
using System.Windows.Input;

namespace cyleLio.Windows.Input
{
	/// <summary>
	/// Commands for view and tooth
	/// </summary>
	public static class ToothViewCommands
	{

		/// <summary>
		/// Guards every lazy creation in the factory, so two threads reading the same property at
		/// once cannot each build a command. One object covers all the fields, so creations for
		/// different properties also wait on each other.
		/// </summary>
		private readonly static object LockObject = new object();

		/// <summary>
		/// If the tooth is rotating
		/// </summary>
		private static RoutedCommand toggleRotate;

		/// <summary>
		/// Is translating tooth
		/// </summary>
		private static RoutedCommand toggleTranslate;

		/// <summary>
		/// Is attatching to adjacent tooth
		/// </summary>
		private static RoutedCommand toggleAttach;

		/// <summary>
		/// If tooth numbers are shown
		/// </summary>
		private static RoutedCommand toggleNumber;

		/// <summary>
		/// IPR Value
		/// </summary>
		private static RoutedCommand toggleIPR;

		/// <summary>
		/// 是否显示实际场景
		/// </summary>
		private static RoutedCommand toggleOver;

		/// <summary>
		/// This field and each one below back one public property, like the fields above. Each
		/// stays null until the factory fills it on the first read of that property.
		/// </summary>
		private static RoutedCommand togglePontic;

		private static RoutedCommand toggleVacuoles;

		private static RoutedCommand toggleTeen;

		private static RoutedCommand toggleArchWidth;

		private static RoutedCommand toggleOverjetAndOverbite;

		private static RoutedCommand toggleOcclusalContacts;

		private static RoutedCommand resolveHeavyOcclusalContacts;

		private static RoutedCommand toggleGrid;

		private static RoutedCommand toggleSuper;

		private static RoutedCommand viewSingle;

		private static RoutedCommand viewOcclusal;

		private static RoutedCommand viewDual;

		private static RoutedCommand viewComposite;

		private static RoutedCommand viewUpper;

		private static RoutedCommand viewLower;

		private static RoutedCommand viewMaxil;

		private static RoutedCommand viewRight;

		private static RoutedCommand viewAnter;

		private static RoutedCommand viewLeft;

		private static RoutedCommand viewMand;

		private static RoutedCommand secondaryViewRightBuccalOverjet;

		private static RoutedCommand secondaryViewAnteriorOverjet;

		private static RoutedCommand secondaryViewLeftBuccalOverjet;

		private static RoutedCommand secondaryViewRightLingual;

		private static RoutedCommand secondaryViewRightDistalMolar;

		private static RoutedCommand secondaryViewLingualIncisor;

		private static RoutedCommand secondaryViewLeftDistalMolar;

		private static RoutedCommand secondaryViewLeftLingual;

		private static RoutedCommand secondaryViewPosterior;

		/// <summary>
		/// Backing field for ToggleBoltonIndex, filled on first read in the same way as the rest.
		/// </summary>
		private static RoutedCommand toggleBoltonIndex;

		/// <summary>
		/// Returns the command stored in the field the caller passes, creating it with the given
		/// name if the field is empty. The ref parameter lets this one method fill whichever static
		/// field it is handed. The name arrives as object and is cast to string, so a value of
		/// another type would throw InvalidCastException when the command is created.
		/// </summary>
		private static RoutedCommand createRotate(ref RoutedCommand command, object name)
		{
			// The null check and the assignment both run inside the lock. The first caller creates
			// the command, and any caller that was waiting then finds the field set and skips
			// creation.
			lock (ToothViewCommands.LockObject)
			{
				if ((command == null))
				{
					// The owner type ties the command to this class. The name is whatever the
					// caller looked up on the read that first created the command, and it stays
					// fixed after that.
					command = new RoutedCommand((string)name, typeof(ToothViewCommands));
				}

			}

			// The factory never sets the field back to null, so after the first call this returns
			// the same instance for that field every time.
			return command;
		}

		/// <summary>
		/// 是否允许点击转动牙齿
		/// </summary>
		public static RoutedCommand ToggleRotate
		{
			get
			{
				// The key is looked up on every read, even once the command exists, because the
				// argument is evaluated before the factory checks the field; the result is simply
				// not used after creation.
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleRotate, __Strings.Get("10392"));
			}
		}

		/// <summary>
		/// 是否允许点击移动牙齿
		/// </summary>
		public static RoutedCommand ToggleTranslate
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleTranslate, __Strings.Get("10420"));
			}
		}

		/// <summary>
		/// 是否允许点击与相邻牙齿粘连
		/// </summary>
		public static RoutedCommand ToggleAttach
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleAttach, __Strings.Get("10454"));
			}
		}

		/// <summary>
		/// 是否在窗口中显示牙齿编号
		/// </summary>
		public static RoutedCommand ToggleNumber
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleNumber, __Strings.Get("10482"));
			}
		}

		/// <summary>
		/// 是否显示实际IPR值
		/// </summary>
		public static RoutedCommand ToggleIPR
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleIPR, __Strings.Get("10510"));
			}
		}

		/// <summary>
		/// 是否显示实际场景
		/// </summary>
		public static RoutedCommand ToggleOver
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleOver, __Strings.Get("10532"));
			}
		}

		/// <summary>
		/// The properties from here on have no summary but follow the same rule: the first read
		/// creates the command and later reads return the stored one.
		/// </summary>
		public static RoutedCommand TogglePontic
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.togglePontic, __Strings.Get("10556"));
			}
		}

		public static RoutedCommand ToggleVacuoles
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleVacuoles, __Strings.Get("10584"));
			}
		}

		public static RoutedCommand ToggleTeen
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleTeen, __Strings.Get("10616"));
			}
		}

		public static RoutedCommand ToggleArchWidth
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleArchWidth, __Strings.Get("10640"));
			}
		}

		public static RoutedCommand ToggleOverjetAndOverbite
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleOverjetAndOverbite, __Strings.Get("10674"));
			}
		}

		public static RoutedCommand ToggleOcclusalContacts
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleOcclusalContacts, __Strings.Get("10726"));
			}
		}

		/// <summary>
		/// This command is created the same way as the toggles, though it is not named as one. A
		/// RoutedCommand carries no action of its own; what happens on execution depends on the
		/// handlers bound to it.
		/// </summary>
		public static RoutedCommand ResolveHeavyOcclusalContacts
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.resolveHeavyOcclusalContacts, __Strings.Get("10774"));
			}
		}

		public static RoutedCommand ToggleGrid
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleGrid, __Strings.Get("10834"));
			}
		}

		public static RoutedCommand ToggleSuper
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleSuper, __Strings.Get("10858"));
			}
		}

		/// <summary>
		/// The view commands use the same factory. Each one passes its own field, so no two
		/// properties share a command instance.
		/// </summary>
		public static RoutedCommand ViewSingle
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewSingle, __Strings.Get("10884"));
			}
		}

		public static RoutedCommand ViewOcclusal
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewOcclusal, __Strings.Get("10908"));
			}
		}

		public static RoutedCommand ViewDual
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewDual, __Strings.Get("10936"));
			}
		}

		public static RoutedCommand ViewComposite
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewComposite, __Strings.Get("10956"));
			}
		}

		public static RoutedCommand ViewUpper
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewUpper, __Strings.Get("10986"));
			}
		}

		public static RoutedCommand ViewLower
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewLower, __Strings.Get("11008"));
			}
		}

		public static RoutedCommand ViewMaxil
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewMaxil, __Strings.Get("11030"));
			}
		}

		public static RoutedCommand ViewRight
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewRight, __Strings.Get("11052"));
			}
		}

		public static RoutedCommand ViewAnter
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewAnter, __Strings.Get("11074"));
			}
		}

		public static RoutedCommand ViewLeft
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewLeft, __Strings.Get("11096"));
			}
		}

		public static RoutedCommand ViewMand
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.viewMand, __Strings.Get("11116"));
			}
		}

		/// <summary>
		/// The secondary view commands are built the same way. Their keys only set each command's
		/// name, which is read from __Strings at first access.
		/// </summary>
		public static RoutedCommand SecondaryViewRightBuccalOverjet
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.secondaryViewRightBuccalOverjet, __Strings.Get("11136"));
			}
		}

		public static RoutedCommand SecondaryViewAnteriorOverjet
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.secondaryViewAnteriorOverjet, __Strings.Get("11202"));
			}
		}

		public static RoutedCommand SecondaryViewLeftBuccalOverjet
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.secondaryViewLeftBuccalOverjet, __Strings.Get("11262"));
			}
		}

		public static RoutedCommand SecondaryViewRightLingual
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.secondaryViewRightLingual, __Strings.Get("11326"));
			}
		}

		public static RoutedCommand SecondaryViewRightDistalMolar
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.secondaryViewRightDistalMolar, __Strings.Get("11380"));
			}
		}

		public static RoutedCommand SecondaryViewLingualIncisor
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.secondaryViewLingualIncisor, __Strings.Get("11442"));
			}
		}

		public static RoutedCommand SecondaryViewLeftDistalMolar
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.secondaryViewLeftDistalMolar, __Strings.Get("11500"));
			}
		}

		public static RoutedCommand SecondaryViewLeftLingual
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.secondaryViewLeftLingual, __Strings.Get("11560"));
			}
		}

		public static RoutedCommand SecondaryViewPosterior
		{
			get
			{
				return ToothViewCommands.createRotate(ref ToothViewCommands.secondaryViewPosterior, __Strings.Get("11612"));
			}
		}

		/// <summary>
		/// Bolton 指数
		/// </summary>
		public static RoutedCommand ToggleBoltonIndex
		{
			get
			{
				// This is the last lazily created command. Like the others, it returns the
				// instance kept in its own field once that field has been filled.
				return ToothViewCommands.createRotate(ref ToothViewCommands.toggleBoltonIndex, __Strings.Get("11660"));
			}
		}
	}
}
