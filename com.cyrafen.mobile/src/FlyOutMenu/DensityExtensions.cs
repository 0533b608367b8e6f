/*
 * Converts density-independent units to pixels, reading the default display's density into one
 * shared DisplayMetrics on every call.
 */
using Android.Util;
using Android.Views;
using Android.Content;
using Android.Runtime;

namespace FlyOutMenu
{
	internal static class DensityExtensions
	{
		static readonly DisplayMetrics displayMetrics = new DisplayMetrics();

		public static int ToPixels (this Context ctx, int dp)
		{	
			IWindowManager windowManager = ctx.GetSystemService (Context.WindowService).JavaCast<IWindowManager> ();
			windowManager.DefaultDisplay.GetMetrics (displayMetrics);
			float density = displayMetrics.Density;
			// Adding 0.5 before the cast rounds to nearest: 3 dp at density 1.5 gives 4.5 + 0.5 =
			// 5.
			return (int)(dp * density + 0.5f);
		}
	}
}
