/*
 * Lists the schools near a location taken from static CyrafenView state, using the property
 * address and coordinates when isProperty is set and the search values otherwise. OnCreate fetches
 * through Common.GetSchoolList on a background task. A continuation on the UI thread calls
 * LoadData to bind a SchoolListViewAdapter and attach handlers, then toggles the loading and
 * no-data panels. OnRestart fetches again in search mode when the shared coordinates have moved,
 * and rebinds through ReloadData without adding handlers. SeeMore, set by reference during the
 * fetch, decides whether the list ends with an extra row that opens a link.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Threading.Tasks;


using com.cyrafen.mobile.Business;
using Android.Net;
using Android.Content.PM;
using FlyOutMenu;

namespace com.cyrafen.mobile
{
	[Activity (Label = "SchoolsList", Theme = "@android:style/Theme.NoTitleBar",ScreenOrientation = ScreenOrientation.Portrait)]			
	public class SchoolsList : Activity
	{
		/// <summary>
		/// Link for the extra last row; null or empty means that row is absent.
		/// </summary>
		private string SeeMore;
		List<com.cyrafen.mobile.Business.School> data;
		string address;
		/// <summary>
		/// Coordinates of the last fetch; OnRestart compares them with the shared values.
		/// </summary>
		double lat = 0;
		double lon = 0;
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.Short);
			
			string title = "";
			// Only the title is chosen here; the query values are chosen inside the background
			// task below.
			if (CyrafenView.isProperty) {
				title = CyrafenView.AddressProperty;
			} else {
				title = CyrafenView.texttitle;
			}

			Navigation_Bar.CreateNavigation(this, title, FindViewById<TextView>(Resource.Id.Navigation_HeaderTitle),
			                                FindViewById<LinearLayout> (Resource.Id.Body_Filter), FindViewById<LinearLayout>(Resource.Id.Header_Filter),
			                                FindViewById<ImageButton>(Resource.Id.Filter_Back), FindViewById<ImageButton>(Resource.Id.Filter_Filter));


			CyrafenView.loadingAnimation (this);

			// The fetch runs on the thread pool; the continuation runs on the UI thread captured
			// here, so it can update views.
			Task.Factory.StartNew(() =>{

				if (CyrafenView.isProperty) {
					address = CyrafenView.AddressProperty;
					lat = CyrafenView._PropertyLatitude;
					lon = CyrafenView._PropertyLongitude;
				} else {
					address = CyrafenView.searchtext;
					lat = CyrafenView._Latitude;
					lon = CyrafenView._Longitude;
				}
				data = Common.GetSchoolList(address,lat,lon,Constants.RADIUS, ref SeeMore);
			}).ContinueWith (t => {
				LoadData();
				
				FindViewById(Resource.Id.loadingPanel).Visibility = ViewStates.Gone;
				
				// An empty result shows the no-data panel, whose message quotes the configured
				// radius.
				if (data.Count == 0) {
					FindViewById<TextView>(Resource.Id.value_popup).Text = "Currently, our records indicate 0 schools are located within "+ Constants.RADIUS +" miles of this location. Widen your search radius in the app settings menu to expand your results.";
					FindViewById<RelativeLayout>(Resource.Id.no_data).Visibility = ViewStates.Visible;
				} else {
					FindViewById<RelativeLayout>(Resource.Id.no_data).Visibility = ViewStates.Gone;
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());

		}

		protected override void OnRestart ()
		{
			base.OnRestart ();
			// Property mode never fetches again. The exact comparison of doubles means any change
			// to the shared coordinates triggers a new fetch.
			if (!CyrafenView.isProperty) {
				if (lat != CyrafenView._Latitude || lon != CyrafenView._Longitude) {
					FindViewById(Resource.Id.loadingPanel).Visibility = ViewStates.Visible;
					CyrafenView.loadingAnimation(this);
					Task.Factory.StartNew(() =>{
						lat = CyrafenView._Latitude;
						lon = CyrafenView._Longitude;
						// The new query uses citytext, while OnCreate used searchtext.
						address = CyrafenView.citytext;
						data = Common.GetSchoolList(address,lat,lon,Constants.RADIUS,ref SeeMore);
					}).ContinueWith (t => {
						ReloadData();					
						FindViewById(Resource.Id.loadingPanel).Visibility = ViewStates.Gone;
						
						if (data.Count == 0) {
							FindViewById<TextView>(Resource.Id.value_popup).Text = "Currently, our records indicate 0 schools are located within "+ Constants.RADIUS +" miles of this location. Widen your search radius in the app settings menu to expand your results.";
							FindViewById<RelativeLayout>(Resource.Id.no_data).Visibility = ViewStates.Visible;
						} else {
							FindViewById<RelativeLayout>(Resource.Id.no_data).Visibility = ViewStates.Gone;
						}
					}, TaskScheduler.FromCurrentSynchronizationContext());
				}
			}
		}

		/// <summary>
		/// Updates the header to the search title and binds a new adapter; the ItemClick handler
		/// from LoadData reads the data field at tap time, so it sees the new list.
		/// </summary>
		private void ReloadData () {	
			TextView header = FindViewById<TextView>(Resource.Id.Navigation_HeaderTitle);
			header.Text = CyrafenView.texttitle;

			TextView tvOffendar = (TextView)FindViewById(Resource.Id.tvOffendar);
			// With 8 results this reads "Nearest 8 Schools".
			tvOffendar.Text = "Nearest " + data.Count + " Schools";
			var lvSchool = (ListView)FindViewById(Resource.Id.lvSchool);
			bool showSeeMore = !string.IsNullOrEmpty(SeeMore);
			lvSchool.Adapter = new SchoolListViewAdapter(this, data, showSeeMore);
		}
		
		/// <summary>
		/// Called once, from OnCreate, since it also attaches the click handlers.
		/// </summary>
		private void LoadData()
		{	
			TextView tvOffendar = (TextView)FindViewById(Resource.Id.tvOffendar);
			tvOffendar.Text = "Nearest " + data.Count + " Schools";
			var lvSchool = (ListView)FindViewById(Resource.Id.lvSchool);
			bool showSeeMore = !string.IsNullOrEmpty(SeeMore);
			lvSchool.Adapter = new SchoolListViewAdapter(this, data, showSeeMore);
			lvSchool.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {
				
				if (!Helper.checkingInternetConnection(this,"connectivity"))
					return;

				// The "see more" row is at index data.Count. For example, with 8 schools, position
				// 8 opens SeeMore in the browser. SeeMore is read at the tap, since a reload may
				// bring or drop the row.
				if(!string.IsNullOrEmpty(SeeMore) && e.Position == data.Count){
					var uri = Android.Net.Uri.Parse(SeeMore);
					var intent = new Intent(Intent.ActionView, uri);
					StartActivity(intent);
					return;
				}

				// The school is looked up by e.Id, the item id reported by the adapter, cast to an
				// index into data.
				com.cyrafen.mobile.Business.School selectedItem = data[(int)e.Id];
				Intent details = new Intent(this, typeof(SchoolDetail));
				details.PutExtra("id", selectedItem.Id);
				details.PutExtra("distance", selectedItem.Distance);
				details.PutExtra("Name", selectedItem.Name);
				StartActivity(details);
			};

			FindViewById(Resource.Id.value_map).Click += (object sender, EventArgs args) => {
					GotoSummaryMap();
			};
			FindViewById(Resource.Id.singledot_map).Click += (object sender, EventArgs args) => {
					GotoSummaryMap();
			};
		}

		/// <summary>
		/// Opens SummaryMap with a showSchool extra set to true; unlike a row tap, it does no
		/// connectivity check first.
		/// </summary>
		private void GotoSummaryMap() {
			var intent = new Intent(this, typeof(SummaryMap));
			intent.PutExtra("showSchool", true);
			StartActivity(intent);
		}

	}
}
