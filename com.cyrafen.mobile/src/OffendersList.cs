/*
 * Lists the offenders near a location taken from static CyrafenView state: the saved property's
 * address and coordinates when isProperty is set, otherwise the search fields. OnCreate fetches
 * the list on a background task through Common.GetOffendersList. A continuation on the UI thread
 * then calls LoadData, which binds an OffenderListviewAdapter and attaches the click handlers, and
 * toggles the no-data and loading panels. OnRestart fetches again only in search mode and only
 * when the shared coordinates differ from the ones last used, and it rebinds through ReloadData.
 * SeeMore, filled by reference during each fetch, decides whether the list ends with an extra row
 * that opens a link.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.OS;
using System.Threading.Tasks;


using com.cyrafen.mobile.Business;
using Android.Net;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Diagnostics;
using Android.Util;
using Android.Text.Method;
using Android.Text;

namespace com.cyrafen.mobile
{
	[Activity (Label = "OffendersList", Theme = "@android:style/Theme.NoTitleBar",ScreenOrientation = ScreenOrientation.Portrait)]			
	public class OffendersList : Activity
	{
		private delegate PopupWindow DelegateShowLoading(PopupWindow vLoading, int viewId);
		/// <summary>
		/// Link for the extra last row, written by reference on every fetch; null or empty means
		/// the row is not shown.
		/// </summary>
		private string SeeMore;
		List<com.cyrafen.mobile.Business.Offender> data;
		PopupWindow popup;
		string address;
		/// <summary>
		/// Coordinates of the last fetch, starting at zero; OnRestart compares them with the shared
		/// coordinates to decide whether to fetch again.
		/// </summary>
		double lat = 0;
		double lon = 0;
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.Offendar);
			string title = "";
			// In property mode the same address serves as title and query; in search mode the
			// title and query text come from two different shared fields.
			if (CyrafenView.isProperty) {
				title = CyrafenView.AddressProperty;
				address = CyrafenView.AddressProperty;
				lat = CyrafenView._PropertyLatitude;
				lon = CyrafenView._PropertyLongitude;
			} else {
				title = CyrafenView.texttitle;
				address = CyrafenView.searchtext;
				lat = CyrafenView._Latitude;
				lon = CyrafenView._Longitude;
			}

			Navigation_Bar.CreateNavigation(this, title, FindViewById<TextView>(Resource.Id.Navigation_HeaderTitle),
			                                FindViewById<LinearLayout> (Resource.Id.Body_Filter), FindViewById<LinearLayout>(Resource.Id.Header_Filter),
			                                FindViewById<ImageButton>(Resource.Id.Filter_Back), FindViewById<ImageButton>(Resource.Id.Filter_Filter));

			// The loading panel shown here is hidden again in the continuation, after the list is
			// bound.
			CyrafenView.loadingAnimation (this);

			// The fetch runs on the thread pool; the continuation is scheduled on the
			// synchronization context captured here, the UI thread, so it may touch views.
			Task.Factory.StartNew(() =>{
				data = Common.GetOffendersList(address,lat,lon,Constants.RADIUS,ref SeeMore);
			}).ContinueWith (t => {
				LoadData();
				// An empty result shows a panel whose message quotes the configured radius in
				// miles.
				if (data.Count == 0) {
					FindViewById<TextView>(Resource.Id.value_popup).Text = "Great News! Currently, our records indicate 0 offenders residing within " + Constants.RADIUS + " miles of this location. Widen your search radius in the app settings menu to expand your results.";
					FindViewById<RelativeLayout>(Resource.Id.no_data).Visibility = ViewStates.Visible;
				} else {
					FindViewById<RelativeLayout>(Resource.Id.no_data).Visibility = ViewStates.Gone;
				}

				FindViewById(Resource.Id.loadingPanel).Visibility = ViewStates.Gone;

			}, TaskScheduler.FromCurrentSynchronizationContext());

		}

		protected override void OnRestart ()
		{
			base.OnRestart ();
			// Property mode keeps its first list. The doubles are compared exactly, so any change
			// in the shared coordinates, however small, leads to a new fetch.
			if (!CyrafenView.isProperty) {
				if (lat != CyrafenView._Latitude || lon != CyrafenView._Longitude) {

					FindViewById(Resource.Id.loadingPanel).Visibility = ViewStates.Visible;
					CyrafenView.loadingAnimation(this);
					
					Task.Factory.StartNew(() =>{
						lat = CyrafenView._Latitude;
						lon = CyrafenView._Longitude;
						// The new query uses citytext, whereas OnCreate used searchtext.
						address = CyrafenView.citytext;
						data = Common.GetOffendersList(address,lat,lon,Constants.RADIUS,ref SeeMore);
					}).ContinueWith (t => {
						// ReloadData, not LoadData, so the click handlers attached once in
						// OnCreate are not attached a second time.
						ReloadData();
						
						FindViewById(Resource.Id.loadingPanel).Visibility = ViewStates.Gone;
						
						if (data.Count == 0) {
							FindViewById<TextView>(Resource.Id.value_popup).Text = "Great News! Currently, our records indicate 0 offenders residing within " + Constants.RADIUS + " miles of this location. Widen your search radius in the app settings menu to expand your results.";
							FindViewById<RelativeLayout>(Resource.Id.no_data).Visibility = ViewStates.Visible;
						} else {
							FindViewById<RelativeLayout>(Resource.Id.no_data).Visibility = ViewStates.Gone;
						}
					}, TaskScheduler.FromCurrentSynchronizationContext());
				}
			}
		}

		/// <summary>
		/// Sets the header to the search title and binds a new adapter over the fresh list; the
		/// handlers from LoadData stay attached and read the data field at tap time, so they use
		/// the new list.
		/// </summary>
		private void ReloadData () {
            TextView header = FindViewById<TextView>(Resource.Id.Navigation_HeaderTitle);
			header.Text = CyrafenView.texttitle;

			TextView tvOffendar = (TextView)FindViewById(Resource.Id.tvOffendar);
			// With 12 results this reads "Nearest 12 Offender".
			tvOffendar.Text = "Nearest " + data.Count + " Offender";

			var lvOffendar = this.FindViewById<ListView>(Resource.Id.lvOffendar);
			bool showSeeMore = !string.IsNullOrEmpty(SeeMore);
			lvOffendar.Adapter = new OffenderListviewAdapter(this, data, showSeeMore);
		}

        /// <summary>
        /// Runs once, from OnCreate, because it attaches event handlers as well as binding the
        /// list.
        /// </summary>
        private void LoadData()
        {
			TextView tvOffendar = (TextView)FindViewById(Resource.Id.tvOffendar);
			tvOffendar.Text = "Nearest " + data.Count + " Offender";

			var lvOffendar = this.FindViewById<ListView>(Resource.Id.lvOffendar);
			bool showSeeMore = !string.IsNullOrEmpty(SeeMore);
			lvOffendar.Adapter = new OffenderListviewAdapter(this, data, showSeeMore);
			lvOffendar.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {
				if (!Helper.checkingInternetConnection(this,"connectivity"))
					return;

				// The "see more" row sits at index data.Count, one past the last offender. For
				// example, with 10 offenders, position 10 opens SeeMore in the browser. SeeMore is
				// read at the tap, since a reload may bring or drop the row.
				if (!string.IsNullOrEmpty(SeeMore) && e.Position == data.Count) {
					var uri = Android.Net.Uri.Parse(SeeMore);
					var intent = new Intent(Intent.ActionView, uri);
					StartActivity(intent);
					return;
				}

				// Any other position indexes data directly; Id, Distance and Name go to
				// OffenderDetail as extras.
				com.cyrafen.mobile.Business.Offender selectedItem = data[e.Position];
				Intent details = new Intent(this, typeof(OffenderDetail));
				details.PutExtra("Id", selectedItem.Id);
				details.PutExtra("Distance", selectedItem.Distance);
				details.PutExtra("Name", selectedItem.Name);
				StartActivity(details);
			};


					// Both map views lead to the same summary map.
					FindViewById(Resource.Id.value_map).Click += (object sender, EventArgs args) => {
					GotoSummaryMap();
			};
			FindViewById(Resource.Id.singledot_map).Click += (object sender, EventArgs args) => {
				GotoSummaryMap();
			};
			
		}

		/// <summary>
		/// Checks connectivity first, then opens SummaryMap with a showOffender extra set to true.
		/// </summary>
		private void GotoSummaryMap() {
			if (!Helper.checkingInternetConnection(this, "connectivity"))
				return;
			
			var intent = new Intent(this, typeof(SummaryMap));
			intent.PutExtra("showOffender", true);
			StartActivity(intent);
		}

		/// <summary>
		/// Shows a full-screen, focusable popup centred on the view with id viewId, starts two
		/// rotation animations in it and returns the popup so the caller can dismiss it. It must be
		/// called on a thread that has a synchronization context, since
		/// FromCurrentSynchronizationContext throws otherwise.
		/// </summary>
		public PopupWindow OpenLoading(Activity context, int viewId) {
			LayoutInflater layoutInflater = (LayoutInflater)this.GetSystemService(LayoutInflaterService);
			int width = WindowManager.DefaultDisplay.Width; 
			int height = WindowManager.DefaultDisplay.Height;
	
			View popupView = layoutInflater.Inflate(Resource.Layout.Popup_Loading, null, false);
			PopupWindow popupWindow = new PopupWindow(popupView, width,height, true);
			popupWindow.ShowAtLocation (context.FindViewById (viewId), GravityFlags.Center, 0, 0);

			var hyperspaceAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.imageview_rotation);
			var AnimationSmall = AnimationUtils.LoadAnimation(this, Resource.Animation.imageview_rotation_small);
			
			// The animations start through a task on the UI scheduler rather than inline, after
			// the popup has been shown.
			new TaskFactory(TaskScheduler.FromCurrentSynchronizationContext()).StartNew (() => {
				popupView.FindViewById<ImageView>(Resource.Id.image).StartAnimation(hyperspaceAnimation);
				popupView.FindViewById<ImageView>(Resource.Id.image1).StartAnimation(AnimationSmall);
				
			}).ContinueWith (t => {

			}, TaskScheduler.FromCurrentSynchronizationContext());
			return popupWindow;		
		}
	}
}
