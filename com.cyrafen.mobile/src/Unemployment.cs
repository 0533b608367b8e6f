/*
 * Shows unemployment rates for the location held in static CyrafenView fields. OnCreate builds
 * navigation and fetches a Business.Unemployment object on a background task for the property or
 * the search coordinates, posting the location label to the UI thread. The UI-context continuation
 * calls loaddata. It fills the grade and the latest city, state and national rates, loads a Morris
 * line chart with one point per year and three lines, and then hides the loading panel.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Util;
using Android.Webkit;

using com.cyrafen.mobile.Business;
using System.Threading.Tasks;

#region Chart 
using Android.Util;
using Java.Text;
#endregion

namespace com.cyrafen.mobile
{
	[Activity (Label = "Unemployment", 
		Theme="@android:style/Theme.NoTitleBar",
		ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait 
	)]			
	public class Unemployment: Activity
	{
		private const string TAG = "com.cyrafen.mobile_UnemploymentChart";
		/// <summary>
		/// The type is qualified with Business because inside this class the bare name Unemployment
		/// refers to the activity itself.
		/// </summary>
		private Business.Unemployment data = new Business.Unemployment();
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.UnemploymentChart);
			string addressbar="";
			if (CyrafenView.isProperty) {
				addressbar = CyrafenView.AddressProperty;
			} else {
				addressbar = CyrafenView.texttitle;
			}
			
			Navigation_Bar.CreateNavigation (
				this, 
				addressbar,
				this.FindViewById<TextView> (Resource.Id.AddressText),
				this.FindViewById<LinearLayout> (Resource.Id.LinearRight),
				this.FindViewById<LinearLayout> (Resource.Id.LinearLeft),
				this.FindViewById<ImageButton> (Resource.Id.btnSearch),
				this.FindViewById<ImageButton> (Resource.Id.btnSetting)
			);
			
			
			
			CyrafenView.loadingAnimation(this);
			
			
			// Runs off the UI thread; the label update is posted with RunOnUiThread for that
			// reason.
			Task.Factory.StartNew(() =>{
				if (CyrafenView.isProperty) {
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.LocationLabel).Text = CyrafenView.CityStateProperty);
					data = Common.GetUnemployment (CyrafenView.AddressProperty, CyrafenView._PropertyLatitude, CyrafenView._PropertyLongitude, Constants.RADIUS);
				} else {
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.LocationLabel).Text = CyrafenView.citytext);
					data = Common.GetUnemployment (CyrafenView.searchtext, CyrafenView._Latitude,CyrafenView._Longitude, Constants.RADIUS);
				}
			}).ContinueWith((t) =>{
				// loaddata has no try of its own; loadWebview catches any exception inside it.
				loaddata();
				FindViewById (Resource.Id.LinearLoading).Visibility = ViewStates.Gone;
			},TaskScheduler.FromCurrentSynchronizationContext ());		
					
		}
		
		private void loaddata(){
			loadWebview();
		}
		
		private void loadWebview(){
			try{
			string html = @"
<!doctype html>
<head>
[ScriptmorrisChart]
</head>
<body>
<div id=""graph""></div>
<div style=""width:100%;height:50px;margin-top: -35px;position: relative;"" ></div>
<script type=""text/javascript"">
  var day_data = [data];
Morris.Line({
  element: 'graph',
  data: day_data,
  xkey: 'year',
  ykeys: ['National', 'State','City'],
  labels: ['National', 'State','City'],
  lineWidth: 1,
  pointSize: 4,
  smooth: false,
  lineColors: [
      '#004696',
      '#86a300',
      '#b84300',
      '#95D7BB'
    ],
});
</script>
</body>


";
						// Load Data
						string LinearMorris = "[";
						string itemmorris;
						// Each year becomes one object with National, State and City keys matching
						// the chart's ykeys. For example, 2012 with 8.1, 7.5 and 9 gives
						// {'year':'2012','National':'8.1','State':'7.5','City':'9'}, followed by a
						// comma, which array literals accept.
						foreach (OBUnemployment item in data.liObUnemployment) {
							itemmorris = "{'year':'" + item.Year + "','National':'" + item.ItemUnemployment.National.ToString() + "','State':'" + item.ItemUnemployment.State.ToString() + "','City':'" + item.ItemUnemployment.City.ToString() + "'},";
							LinearMorris = LinearMorris + itemmorris;
						}
						LinearMorris = LinearMorris + "]";
						 
						
							FindViewById<TextView>(Resource.Id.GradeLabel).Text = data.grade;
							// Each latest rate is shown as its string form with a percent sign
							// appended.
							FindViewById<TextView>(Resource.Id.PercenCity).Text = data.LatestCity + "%";
							FindViewById<TextView>(Resource.Id.PercenUnitedStates).Text = data.LatestNational + "%";
							FindViewById<TextView>(Resource.Id.PercenState).Text = data.LatestState + "%";
							
						
				
						//Set Imageview
						var img = FindViewById<ImageView>(Resource.Id.imgStar);
						// The same grade string drives both the label text and the image chosen by
						// GetImageRisk.
						img.SetImageResource(ImageAlert.GetImageRisk(data.grade));
						
						html = html.Replace("[data]",LinearMorris);
						#region Script morris chart
						// The chart script goes into the head, ahead of the body script that calls
						// Morris.Line.
						html = html.Replace("[ScriptmorrisChart]",Constants.ScriptmorrisChart());
						#endregion
						var webview = this.FindViewById<WebView>(Resource.Id.webView1);
						webview.Settings.JavaScriptEnabled = true;
						webview.SetWebChromeClient(new WebChromeClient());
						webview.Settings.DomStorageEnabled = true;
						// Relative references in the HTML resolve against the app's bundled
						// assets.
						webview.LoadDataWithBaseURL("file:///android_asset/", html, "text/html", "UTF-8", null);
			}catch(Exception){
			}
		}
	}
}
