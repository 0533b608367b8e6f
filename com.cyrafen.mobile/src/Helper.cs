/*
 * Static helpers used by the activities: they read a location fix, check network connectivity,
 * convert meters to miles and fill the recent-searches list on the main screen.
 * UpdateRecentSearchView binds RecentSearchesmanager's list to a RecentSearchAdapter. When asked,
 * it also adds a tap handler that writes the chosen search into CyrafenView's static fields and
 * then starts SummaryLisview. checkingInternetConnection both tests connectivity and shows an
 * error alert when there is none, so callers only need to return on false.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Content.PM;
using Android.Graphics;
using Android.Content;
using Android.Net;

namespace com.cyrafen.mobile
{
    public class Helper
    {
        public static Location GetCurrentLocation(Activity activity)
        {

            LocationManager locationManager = (LocationManager)activity.GetSystemService(Context.LocationService);
            Criteria criteria = new Criteria();
            // With enabledOnly true and a Criteria that sets no requirements, this picks among
            // enabled providers; GetLastKnownLocation returns null when that provider has no
            // stored fix.
            String bestProvider = locationManager.GetBestProvider(criteria, true);
            Location currentLocation = locationManager.GetLastKnownLocation(bestProvider);
            return currentLocation;
        }

        public static bool IsConnected(Activity activity)
        {
            ConnectivityManager connect = (ConnectivityManager)activity.GetSystemService(Context.ConnectivityService);
            NetworkInfo netInfo = connect.ActiveNetworkInfo;
            // Only an active network that is connected counts; unlike checkingInternetConnection,
            // this shows no dialog and does not check mobile or Wi-Fi separately.
            if (netInfo != null && netInfo.IsConnected)
                return true;

            return false;

        }

        public static double ConvertMetersToMiles(double meters)
        {
            // 1609.344 meters make one mile, so 500 m gives about 0.311 mi; 10 m gives about
            // 0.0062, which is raised to 0.01, as are zero and negative inputs.
            double miles = meters / 1609.344;
            return miles <= 0.01 ? 0.01 : miles;
        }

        public static void UpdateRecentSearchView(MainActivity SearchView, bool addEvent = false)
        {
            var recentSearches = RecentSearchesmanager.GetList();
            // The TextView is shown only for an empty list and hidden otherwise.
            if (recentSearches.Count == 0)
            {
                SearchView.FindViewById<TextView>(Resource.Id.RecentSearchesmanager).Visibility = ViewStates.Visible;
            }

            else
            {
                SearchView.FindViewById<TextView>(Resource.Id.RecentSearchesmanager).Visibility = ViewStates.Gone;
            }
            var newRecent = new RecentSearchAdapter(SearchView, recentSearches);
            ListView listview = SearchView.FindViewById<ListView>(Resource.Id.listview_recentsearch);
            listview.Adapter = newRecent;

            // Each call with addEvent true adds one more ItemClick handler to the same ListView,
            // while the adapter is replaced on every call.
            if (addEvent)
            {
                listview.ItemClick += (sender, e) =>
                {
                    if (!checkingInternetConnection(SearchView, CyrafenView._ConnectivityService))
                        return;
                    // The list is read again at tap time and indexed by the row id, so the
                    // adapter's ids must be positions in this list.
                    List<string> _recentSearches = RecentSearchesmanager.GetList();
                    string str_search = _recentSearches[(int)e.Id];

                    // Zero coordinates, cleared title and remembered text, and isAddressSearch
                    // false mark a text search, the same settings SearchActivity.SubmitSearch
                    // writes.
                    CyrafenView._Latitude = 0;
                    CyrafenView._Longitude = 0;

                    CyrafenView.texttitle = string.Empty;
                    CyrafenView.SearchRemember = string.Empty;
                    CyrafenView.isAddressSearch = false;
                    CyrafenView.searchtext = str_search;
                        var summaryact = new Intent(SearchView, typeof(SummaryLisview));
                        SearchView.StartActivity(summaryact);


                };
            }
        }



        public static bool checkingInternetConnection(Activity context, string ConnectivityService)
        {

            // The service name comes from the caller: MainActivity passes a literal, other callers
            // pass CyrafenView._ConnectivityService.
            ConnectivityManager cm = (ConnectivityManager)context.GetSystemService(ConnectivityService); ;
            NetworkInfo networkInfo = cm.ActiveNetworkInfo;
            if (networkInfo != null && networkInfo.IsConnected)
                return true;

            // If the active network is not connected, the mobile and then the Wi-Fi network are
            // queried by type; either one being connected is enough.
            NetworkInfo mobileInfo = cm.GetNetworkInfo(ConnectivityType.Mobile);
            if (mobileInfo != null && mobileInfo.GetState() == NetworkInfo.State.Connected)
                return true;

            NetworkInfo wifiInfo = cm.GetNetworkInfo(ConnectivityType.Wifi);
            if (wifiInfo != null && wifiInfo.GetState() == NetworkInfo.State.Connected)
                return true;

            // Show does not wait for OK, so false is returned while the alert is still on screen;
            // the OK button only dismisses it.
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(context);
            alert.SetTitle("Error");
            alert.SetMessage("No Internet Connection");
            alert.SetPositiveButton("OK", (senderAlert, args) =>
            {
            });
            alert.Show();
            return false;
        }



    }

    [Activity(Label = "SearchResultActivity")]
    public class SearchResultActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // A missing "lat" or "lon" extra yields 0.
            double latitude = Intent.GetDoubleExtra("lat", 0);
            // longitude of the property being searched
            double longitude = Intent.GetDoubleExtra("lon", 0);
        }
    }


}
