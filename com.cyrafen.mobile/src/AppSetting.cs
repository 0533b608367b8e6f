/*
 * Lets the user pick a search radius of 1, 2 or 5 miles from a full-screen popup opened by the
 * main screen's location row. The constructor finds the views in MainActivity and wires the row's
 * click. Each click inflates a new popup, and picking a value stores it through Settings, updates
 * the radius label and dismisses the popup.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace com.cyrafen.mobile
{
	public class AppSetting
	{
		MainActivity _mainview;
		LinearLayout _appsettingview;
		LinearLayout _radiusbutton;
		/// <summary>
		/// Holds the most recently opened popup; each click on the radius row replaces it, so the
		/// close handlers dismiss only the latest one.
		/// </summary>
		PopupWindow pw;

		public AppSetting (MainActivity view)
		{
			_mainview = view;
			_appsettingview = view.FindViewById<LinearLayout> (Resource.Id.slidingSearchView12);
			_radiusbutton = view.FindViewById<LinearLayout> (Resource.Id.linear_location);
			createAppsetting ();
		}

		void createAppsetting ()
		{
			// Constants.RADIUS reads the stored radius and falls back to 2 when the stored value
			// is 0.
			_mainview.FindViewById<TextView> (Resource.Id.txtRadius).Text = Constants.RADIUS + " Miles";

			_radiusbutton.Click += (object sender, EventArgs e) => {

				int width = _mainview.WindowManager.DefaultDisplay.Width;
				int height = _mainview.WindowManager.DefaultDisplay.Height;
				View popupView = _mainview.LayoutInflater.Inflate (Resource.Layout.drug_labs_area_view, null);
				pw = new PopupWindow (popupView, width, height, true);
				pw.ShowAtLocation (_appsettingview, GravityFlags.Center, 0, 0);

				popupView.FindViewById<LinearLayout> (Resource.Id.linearradius).Click += OnClosePopup;
				popupView.FindViewById<TextView> (Resource.Id.Done).Click += OnClosePopup;

				popupView.FindViewById<TextView> (Resource.Id.txtradius1).Click += (object sender1, EventArgs e1) => {
					saveradius (1);
				};
				popupView.FindViewById<TextView> (Resource.Id.txtradius2).Click += (object sender1, EventArgs e1) => {
					saveradius (2);
				};
				popupView.FindViewById<TextView> (Resource.Id.txtradius5).Click += (object sender1, EventArgs e1) => {
					saveradius (5);
				};
			};
		}

		void OnClosePopup (object sender, EventArgs e)
		{
			if (pw  != null) {
				pw.Dismiss ();
			}
		}


		/// <summary>
		/// Returns false if storing, relabelling or dismissing throws, and the steps after the
		/// failing one are skipped; the click handlers ignore the return value.
		/// </summary>
		private bool saveradius (int radius)
		{
			try {
				Settings.SetSearchRadius (radius);
				_mainview.FindViewById<TextView> (Resource.Id.txtRadius).Text = radius + " Miles";
				if (pw  != null) {
					pw.Dismiss ();
				}
			} catch (Exception ex) {
				return false;
			}
			return true;
		}
	}
}
