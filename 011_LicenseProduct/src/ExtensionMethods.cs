using System;
using System.Windows;
using System.Windows.Threading;

namespace LicenseProduct
{
	public static class ExtensionMethods
	{
		private static readonly Action EmptyDelegate = delegate { };

		/// <summary>
		/// Lets the dispatcher render what is pending, so a change shows before the UI thread
		/// blocks.
		/// </summary>
		public static void Refresh(this UIElement uiElement)
		{
			uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
		}
	}
}
