/*
 * Portrait main screen that holds a fly-out menu and several panels (search, app settings, about,
 * recent searches) in one layout, with one panel shown at a time. It listens for location updates
 * while resumed and keeps the latest fix in _currentLocation, which SearchActivity reads for
 * nearby searches. OnCreate checks connectivity, sets up the location manager, stores itself in
 * CyrafenView._MainActivity and builds the panel controllers. Panel changes all go through
 * setViewEnable, which remembers the visible panel in ViewEnable; menu taps also toggle the
 * fly-out, while CallSetEnableView switches panels without moving it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Content.Res;
using Android.Locations;
using Android.Net;
using Android.Util;
using System.Linq;
using Android.Views;
using FlyOutMenu;
using System.Collections.Generic;

namespace com.cyrafen.mobile
{
	[Activity(Label = "com.cyrafen.mobile", MainLauncher =false,Theme="@android:style/Theme.NoTitleBar", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : Activity, ILocationListener
	{
		private SearchActivity _mySearchView;
		private RecentSearch _recentSearchView;
		private AppSetting _appsetting;
		private About _about;

		private FlyOutContainer flyoutContainer;
		private LinearLayout Flyout_Container;

		/// <summary>
		/// The panel currently visible; setViewEnable hides it before showing the next one and then
		/// stores the new one here.
		/// </summary>
		LinearLayout ViewEnable;
		public bool IsFocussearchtext;
		private TextView _addressText;
		public Location _currentLocation;
		LocationManager _locationManager;
		/// <summary>
		/// GPS unless InitializeLocationManager finds an enabled fine-accuracy provider, in which
		/// case the first one found replaces it.
		/// </summary>
		string _locationProvider =LocationManager.GpsProvider;
		static readonly string LogTag = "GetLocation";

		EditText txtSearch;

		#region "Realtime Searching"

		public void OnLocationChanged(Location location)
		{
			// Each update replaces the stored fix; SearchActivity.searchLocation reads this field
			// when its button is tapped.
			_currentLocation = location;
		}

		public void OnProviderDisabled(string provider)
		{
		}

		public void OnProviderEnabled(string provider)
		{
		}

		public void OnStatusChanged(string provider, Availability status, Bundle extras)
		{
			Log.Debug(LogTag, String.Format("{0}, {1}", provider, status));
		}

		void InitializeLocationManager()
		{
			_locationManager = (LocationManager)GetSystemService(LocationService);
			Criteria criteriaForLocationService = new Criteria
			{
				Accuracy = Accuracy.Fine
			};
			IList<string> acceptableLocationProviders = _locationManager.GetProviders(criteriaForLocationService, true);

			// When no provider matches, the GPS default stays in use.
			if (acceptableLocationProviders.Any())
			{
				_locationProvider = acceptableLocationProviders.First();
			}

			// Gives a starting fix before any update arrives; it is null when the provider has
			// none, and searchLocation then shows its status alert.
			_currentLocation = _locationManager.GetLastKnownLocation(_locationProvider);
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Minimum time 0 and distance 0 ask for every update; _locationManager is set in
			// OnCreate, which runs before OnResume.
			_locationManager.RequestLocationUpdates(_locationProvider, 0, 0, this);
			Log.Debug(LogTag, "Listening for location updates using " + _locationProvider + ".");
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Paired with the request in OnResume, so updates only arrive while the activity is in
			// the foreground.
			_locationManager.RemoveUpdates(this);
			Log.Debug(LogTag, "No longer listening for location updates.");
		}

		#endregion

		#region "RealTime Searching"

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.Main);

			//
			//checking internet connection
			//
			Helper.checkingInternetConnection(this, "connectivity");

			// The check above passes the literal because this field, which later checks read, is
			// only assigned here.
			CyrafenView._ConnectivityService = Android.Content.Context.ConnectivityService;

			//
			//Realtime Searching
			//
			InitializeLocationManager();

			// Stored globally so code holding no reference to this activity, such as
			// onClickmenubutton, can reach it.
			CyrafenView._MainActivity = this;
			// The search panel is the one shown at start; setViewEnable hides whatever panel this
			// holds.
			ViewEnable = FindViewById<LinearLayout>(Resource.Id.bnt_linear_Search);
			flyoutContainer = this.FindViewById<FlyOutContainer>(Resource.Id.flyout);

			txtSearch = FindViewById<EditText>(Resource.Id.txtSearch);

			Flyout_Container = FindViewById<LinearLayout>(Resource.Id.Flyout_Container);
			// A tap on the container background closes the soft keyboard for the search box.
			Flyout_Container.Click += (object sender, EventArgs e) =>
			{
				CyrafenView.dismissKeyboard(this, txtSearch);

			};


			// SearchActivity's constructor looks up views, so it must be built after
			// SetContentView.
			_mySearchView = new SearchActivity(this);
			_recentSearchView = new RecentSearch(this);
			_appsetting = new AppSetting(this);
			_about = new About(this);
			SetEventFlyoutMenu();
		}

		/// <summary>
		/// Each menu button shows a fixed panel: bnt_search shows Appsetting, bnt_about and
		/// bnt_recentsearch show Search, bnt_retune shows About and bnt_realtimesearch shows
		/// RecentSearch. All of them pass true, so the fly-out is toggled too.
		/// </summary>
		private void SetEventFlyoutMenu()
		{
			LinearLayout bnt_search = FindViewById<LinearLayout>(Resource.Id.bnt_search);
			bnt_search.Click += (object sender, EventArgs e) =>
			{
				LinearLayout Linear_Appsetting = FindViewById<LinearLayout>(Resource.Id.bnt_linear_Appsetting);
				setViewEnable(Linear_Appsetting, true);
			};


			LinearLayout bnt_about = FindViewById<LinearLayout>(Resource.Id.bnt_about);
			bnt_about.Click += (object sender, EventArgs e) =>
			{
				LinearLayout Linear_Search = FindViewById<LinearLayout>(Resource.Id.bnt_linear_Search);
				setViewEnable(Linear_Search, true);

			};

			LinearLayout bnt_retune = FindViewById<LinearLayout>(Resource.Id.bnt_retune);
			bnt_retune.Click += (object sender, EventArgs e) =>
			{
				LinearLayout Linear_About = FindViewById<LinearLayout>(Resource.Id.bnt_linear_About);
				setViewEnable(Linear_About, true);
			};

			LinearLayout bnt_recentsearch = FindViewById<LinearLayout>(Resource.Id.bnt_recentsearch);
			bnt_recentsearch.Click += (object sender, EventArgs e) =>
			{
				LinearLayout Linear_Search = FindViewById<LinearLayout>(Resource.Id.bnt_linear_Search);
				setViewEnable(Linear_Search, true);
			};

			LinearLayout bnt_realtimesearch = FindViewById<LinearLayout>(Resource.Id.bnt_realtimesearch);
			bnt_realtimesearch.Click += (object sender, EventArgs e) =>
			{
				LinearLayout Linear_RecentSearch = FindViewById<LinearLayout>(Resource.Id.bnt_linear_RecentSearch);
				setViewEnable(Linear_RecentSearch, true);
			};

		}

		/// <summary>
		/// Hiding comes before showing, so passing the panel already shown leaves it visible.
		/// Invisible keeps the hidden panel's layout space, unlike Gone.
		/// </summary>
		private void setViewEnable(LinearLayout viewShow, bool IsAnimate)
		{
			ViewEnable.Visibility = ViewStates.Invisible;
			viewShow.Visibility = ViewStates.Visible;
			ViewEnable = viewShow;
			if (IsAnimate)
			{
				// Flips the open state rather than forcing it closed.
				flyoutContainer.AnimatedOpened = !flyoutContainer.AnimatedOpened;
			}
		}

		/// <summary>
		/// The export lets the layout call this method by name from an onClick attribute.
		/// </summary>
		[Java.Interop.Export("onClickmenubutton")]
		public void onClickmenubutton(View v)
		{
			// When dismissKeyboard returns true, the tap is used up closing the keyboard and the
			// menu stays as it is.
			bool IsKeyboardOpen = CyrafenView.dismissKeyboard(CyrafenView._MainActivity, CyrafenView._MainActivity.FindViewById<EditText>(Resource.Id.txtSearch));

			if (IsKeyboardOpen)
			{
				return;
			}

			flyoutContainer.AnimatedOpened = !flyoutContainer.AnimatedOpened;

		}

		[Java.Interop.Export("onClicksearchbutton")]
		public void onClicksearchbutton(View v)
		{
			//
			//Set Enable search layout
			//

			LinearLayout Linear_Search = FindViewById<LinearLayout>(Resource.Id.bnt_linear_Search);
			// Passing false switches panels without toggling the fly-out.
			setViewEnable(Linear_Search, false);
		}

		/// <summary>
		/// Maps a panel id string to its panel without moving the fly-out;
		/// "bnt_linear_RetuneSearch" shows the search panel, and an unknown id does nothing.
		/// </summary>
		public void CallSetEnableView(string Id)
		{
			switch (Id)
			{
				case "bnt_linear_Search":
					{
						LinearLayout Linear_Search = FindViewById<LinearLayout>(Resource.Id.bnt_linear_Search);
						setViewEnable(Linear_Search, false);

						break;
					}
				case "bnt_linear_Appsetting":
					{
						LinearLayout Linear_Appsetting = FindViewById<LinearLayout>(Resource.Id.bnt_linear_Appsetting);
						setViewEnable(Linear_Appsetting, false);
						break;
					}
				case "bnt_linear_About":
					{
						LinearLayout Linear_About = FindViewById<LinearLayout>(Resource.Id.bnt_linear_About);
						setViewEnable(Linear_About, false);
						break;
					}

				case "bnt_linear_RetuneSearch":
					{
						LinearLayout bnt_retune = FindViewById<LinearLayout>(Resource.Id.bnt_linear_Search);
						setViewEnable(bnt_retune, false);
						break;
					}
				case "bnt_linear_RecentSearch":
					{
						LinearLayout Linear_RecentSearch = FindViewById<LinearLayout>(Resource.Id.bnt_linear_RecentSearch);
						setViewEnable(Linear_RecentSearch, false);
						break;
					}
			}
		}

		#endregion
	}
}
