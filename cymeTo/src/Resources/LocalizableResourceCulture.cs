using System;
using System.Globalization;
using System.Windows;

namespace cymeTo.Resources
{
	/// <summary>
	/// Implements a singleton for ResourceCulture propagation by using
	/// Bindings.
	/// </summary>	
	public static class LocalizableResourceCulture
	{
		/// <summary>
		/// The single copy of the current culture in the application.
		/// </summary>
		private static CultureInfo resourceCulture;

		/// <summary>
		/// We want all controls to bind to this and update their
		/// ResourceCulture for language switching.
		/// </summary>
		public static CultureInfo Culture
		{
			get
			{
				// This is null until a value is assigned, so binding consumers see no culture at
				// startup.
				return resourceCulture;
			}

			set
			{
				// The comparison is by reference, so assigning a new but equal CultureInfo still
				// raises CultureChanged. Assigning the same instance does not.
				if (object.ReferenceEquals(resourceCulture, value) != true)
				{
					resourceCulture = value;

					// Handlers are copied to no local variable, so removing the last handler on
					// another thread between the check and the call can throw.
					if (CultureChanged != null)
					{
						// The sender is the Type object, because a static class has no instance to
						// pass.
						CultureChanged(typeof(LocalizableResourceCulture), EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Raised when the culture changes.
		/// </summary>
		public static event EventHandler CultureChanged;

		/// <summary>
		/// Calls handler on CultureChanged while element is loaded, so the static event keeps no
		/// unloaded element reachable; a change made while it was unloaded is caught up on the next
		/// load.
		/// </summary>
		public static void FollowWhileLoaded(FrameworkElement element, EventHandler handler)
		{
			CultureChanged += handler;
			bool unloaded = false;
			CultureInfo unloadedCulture = null;
			element.Loaded += (s, e) =>
			{
				CultureChanged -= handler;
				CultureChanged += handler;
				if (unloaded && !ReferenceEquals(unloadedCulture, Culture))
					handler(element, EventArgs.Empty);
				unloaded = false;
			};
			element.Unloaded += (s, e) =>
			{
				CultureChanged -= handler;
				unloaded = true;
				unloadedCulture = Culture;
			};
		}
	}
}
