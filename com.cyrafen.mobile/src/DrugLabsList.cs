/*
 * Shows the former drug labs within the current radius of either the viewed property or the
 * searched location, both read from CyrafenView. OnCreate fetches the list through
 * Common.GetDrugLabList on a background task and fills the ListView in a continuation on the UI
 * thread. OnRestart repeats the fetch when the shared search coordinates have moved. LoadData
 * wires the item and map clicks once, while ReloadData only replaces the title and adapter, so
 * handlers are not added twice. Tapping an item stores it in CyrafenView.SelectedDrugLab and opens
 * the detail screen.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Util;
using System.Threading.Tasks;
using com.cyrafen.mobile.Business;
using Android.Util;
using Android.Animation;
using Android.Views.Animations;

namespace com.cyrafen.mobile
{
    [Activity(Label = "DrugLabsList",ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait,Theme="@android:style/Theme.NoTitleBar")]
	public class DrugLabsList : Activity
	{
		/// <summary>
		/// Written by the background task and read by the UI continuation and the item click
		/// handler; it is the list currently shown.
		/// </summary>
		List<DrugLab> data;
		public DrugLab ItemClick;
		/// <summary>
		/// The address and coordinates of the last query, kept so OnRestart can tell whether the
		/// searched coordinates have changed since then.
		/// </summary>
		string address;
		double lat;
		double lon;
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			this.SetContentView (Resource.Layout.DrugLabsListView);
        
		 
			string texttitle = "";
			if (CyrafenView.isProperty) {
				texttitle = CyrafenView.AddressProperty;
			} else {
				texttitle = CyrafenView.texttitle;
			}
			Navigation_Bar.CreateNavigation (this, texttitle, FindViewById<TextView> (Resource.Id.txtHeadertitle), FindViewById <LinearLayout> (Resource.Id.linear_back), FindViewById <LinearLayout> (Resource.Id.linear_Map), FindViewById <ImageButton> (Resource.Id.bnt_Cancel), FindViewById <ImageButton> (Resource.Id.bnt_Map));

			CyrafenView.loadingAnimation (this);

			Task.Factory.StartNew (() => {
				// Background work that doesn't touch the UI
			
				if (CyrafenView.isProperty) {
					address = CyrafenView.AddressProperty;
					lat = CyrafenView._PropertyLatitude;
					lon = CyrafenView._PropertyLongitude;
				} else {
					address = CyrafenView.searchtext;
					lat = CyrafenView._Latitude;
					lon = CyrafenView._Longitude;
				}
				// Constants.RADIUS is read at this moment; a radius changed afterwards does not by
				// itself make OnRestart refetch.
				data = Common.GetDrugLabList (address, lat, lon, Constants.RADIUS);

			}).ContinueWith (t => {
				// UI-bound work
				LoadData ();
				this.FindViewById (Resource.Id.Linerlayout7).Visibility = ViewStates.Gone;

				// The continuation runs even if the fetch threw, so data must already hold a list
				// here for the Count check.
				if (data.Count == 0) {
					FindViewById<TextView> (Resource.Id.messageNodata).Text = "Great News! " +
					"Currently, our records indicate that there have been 0 former drug labs within " + Constants.RADIUS + " miles" + " of this location. Widen your search radius in the app settings menu to expand your results.";
					FindViewById<RelativeLayout> (Resource.Id.backtext).Visibility = ViewStates.Visible;
				} else {
					FindViewById<RelativeLayout> (Resource.Id.backtext).Visibility = ViewStates.Gone;
				}
			}, TaskScheduler.FromCurrentSynchronizationContext ());  // We're scheduling it to execute on the same thread as 'this'.
		}


		protected override void OnRestart ()
		{
			base.OnRestart ();
			// Property mode never refetches; a search refetches only when its coordinates differ
			// from the stored lat and lon.
			if (!CyrafenView.isProperty) {
				if ((lat != CyrafenView._Latitude) || (lon != CyrafenView._Longitude)) {

					this.FindViewById (Resource.Id.Linerlayout7).Visibility = ViewStates.Visible;
					CyrafenView.loadingAnimation (this);

					Task.Factory.StartNew (() => {
						// Background work that doesn't touch the UI
					
						lat = CyrafenView._Latitude;
						lon = CyrafenView._Longitude;

						// Unlike OnCreate, the refetch passes the city text as the address instead
						// of searchtext.
						address = CyrafenView.citytext;
							
						data = Common.GetDrugLabList (address, lat, lon, Constants.RADIUS);
					}).ContinueWith (t => {
						// UI-bound work
						ReloadData ();
						this.FindViewById (Resource.Id.Linerlayout7).Visibility = ViewStates.Gone;



						if (data.Count == 0) {
							FindViewById<TextView> (Resource.Id.messageNodata).Text = "Great News! " +
					"Currently, our records indicate that there have been 0 former drug labs within " + Constants.RADIUS + " miles" + " of this location. Widen your search radius in the app settings menu to expand your results.";
							FindViewById<RelativeLayout> (Resource.Id.backtext).Visibility = ViewStates.Visible;
						} else {
							FindViewById<RelativeLayout> (Resource.Id.backtext).Visibility = ViewStates.Gone;
						}
					}, TaskScheduler.FromCurrentSynchronizationContext ());  // We're scheduling it to execute on the same thread as 'this'.
				}
			}
		}


		/// <summary>
		/// Leaves the click handlers from LoadData in place; they read the data field when clicked,
		/// so they index into the new list.
		/// </summary>
		private void ReloadData ()
		{
			TextView titleData = FindViewById<TextView> (Resource.Id.txtHeadertitle);
			titleData.Text = CyrafenView.texttitle;

			TextView tvTitle = FindViewById<TextView> (Resource.Id.tvTitle);
			tvTitle.Text = (data.Count + " Former Drug Labs");

			ListView identifiedMeth = FindViewById<ListView> (Resource.Id.listDrugLab);

			identifiedMeth.Adapter = new DrugLabsListviewAdapter (this, data);

		
		}

		private void LoadData ()
		{
			TextView tvTitle = FindViewById<TextView> (Resource.Id.tvTitle);
			tvTitle.Text = (data.Count + " Former Drug Labs");

			ListView identifiedMeth = FindViewById<ListView> (Resource.Id.listDrugLab);

			identifiedMeth.Adapter = new DrugLabsListviewAdapter (this, data);
		
			identifiedMeth.ItemClick += (sender, e) => {
				// Without a connection the tap is ignored and nothing is selected.
				if (!Helper.checkingInternetConnection (this, "connectivity")) {
					return;
				}
				// e.Position indexes data as it is at tap time, which matches the adapter built
				// from that same list.
				var drugLab = data [e.Position];
				CyrafenView.SelectedDrugLab = drugLab;
				Intent drugLabsDetailActivity = new Intent(this, typeof(DrugLabsDetailActivity));
				this.StartActivity(drugLabsDetailActivity);
			};
			FindViewById (Resource.Id.linear_Map).Click += delegate(object sender, EventArgs args) {
				GotoSummaryMap ();
			};
			FindViewById (Resource.Id.bnt_Map).Click += delegate(object sender, EventArgs args) {
				GotoSummaryMap ();
			};



		}

		private void GotoSummaryMap ()
		{
			Intent intent = new Intent (this, typeof(SummaryMap));
			intent.PutExtra ("showDrugLab", true);
			this.StartActivity (intent);
		}
	}
}
