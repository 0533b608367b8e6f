/*
 * Shows an earthquake-risk screen for the location held in static CyrafenView fields. OnCreate
 * picks the address bar text, builds navigation and sizes six summary panels from the display
 * width. It then starts a background fetch of an Earthquake object for either the property or the
 * search coordinates. On the UI context, the continuation calls loaddata, which draws the
 * occurrence history as a Morris line chart in a WebView and fills the risk, largest, recent,
 * closest and per-magnitude fields, then hides the loading panel. data is written by the task and
 * read by the continuation.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;

using com.cyrafen.mobile.Business;
using System.Threading.Tasks;

#region Chart 
using Android.Util;
using Java.Text;
using Android.Webkit;
#endregion

namespace com.cyrafen.mobile
{
    [Activity (Label = "EarthquakeDetail",
		Theme="@android:style/Theme.NoTitleBar",
		ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait 
	)]	
    public class EarthquakeDetail : Activity
    {
		/// <summary>
		/// Starts as an empty Earthquake, so a failed fetch still leaves an object for loadWebview
		/// to read.
		/// </summary>
		private Earthquake data = new Earthquake ();
		private const string TitleEarthquake = "Earthquake Risk: {0}";

		private const string Tag = "com.cyrafen.mobile_EarthquakeData";
		
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Create your application here
            SetContentView (Resource.Layout.EarthquakeDetail);
			// The address bar shows the property address when a property is selected, otherwise
			// the search title.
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

			// Example: a 1100-pixel display leaves 1080. Recent and largest get 540 each and
			// severe gets 360; then 1080 - 360 = 720 is split into three 240-pixel continent
			// panels.
			int width = WindowManager.DefaultDisplay.Width - 20 ;
            FindViewById<LinearLayout>(Resource.Id.RecentMagnituded).LayoutParameters.Width = width / 2;
            FindViewById<LinearLayout>(Resource.Id.LargestMagnituded).LayoutParameters.Width = width / 2;
            FindViewById<LinearLayout>(Resource.Id.SevereEarthquakes).LayoutParameters.Width = width / 3;
			
			width = width - (width / 3);
            FindViewById<LinearLayout>(Resource.Id.Recent_Countinent).LayoutParameters.Width = width / 3;
            FindViewById<LinearLayout>(Resource.Id.Unitend_States).LayoutParameters.Width = width / 3;
            FindViewById<LinearLayout>(Resource.Id.Closest_Countinent).LayoutParameters.Width = width / 3;

			//Common.GetEarthquake
			
			Task.Factory.StartNew(() =>{
				if (CyrafenView.isProperty) {
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.TitleEarthquakeRisk).Text = string.Format(TitleEarthquake, CyrafenView.CityStateProperty));
					this.data = Common.GetEarthquake (CyrafenView.AddressProperty, CyrafenView._PropertyLatitude, CyrafenView._PropertyLongitude, Constants.RADIUS);
				} else {
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.TitleEarthquakeRisk).Text = string.Format(TitleEarthquake, CyrafenView.citytext));
					this.data = Common.GetEarthquake (CyrafenView.searchtext, CyrafenView._Latitude,CyrafenView._Longitude, Constants.RADIUS);
				}
			}).ContinueWith((t) =>{
				// Runs on the UI context captured in OnCreate, after the task finishes whether or
				// not it faulted.
				loaddata();
				FindViewById (Resource.Id.LinearLoading).Visibility = ViewStates.Gone;
			},TaskScheduler.FromCurrentSynchronizationContext ());		
				

        }
		
		private void loaddata(){
			try{
			loadWebview();
				
				
			}
			catch(Exception){
				
			}
		
		}
		
		/// <summary>
		/// Everything sits in one try block, so an exception at any step leaves the views after it
		/// as laid out.
		/// </summary>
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
  ykeys: ['Value'],
  labels: ['Value',],
  lineWidth: 1,
  pointSize: 4,
  smooth: false,
  lineColors: [
      '#4b98c8',
      '#86a300',
      '#b84300',
      '#95D7BB'
    ],
});
</script>
</body>


";
				data.liOccurrence.Reverse();
						// Builds a JavaScript array literal of single-quoted objects, each
						// followed by a comma, which array literals accept. Years 2010 and 2011
						// with values 3 and 5 yield
						// [{'year':'2010','Value':'3'},{'year':'2011','Value':'5'},], and an empty
						// list yields [].
						string LinearMorris = "[";
						string itemmorris;
						foreach (EarthquakeOcc item in data.liOccurrence) {
							itemmorris = "{'year':'" + item.Year + "','Value':'" + item.Value.ToString() + "'},";
							LinearMorris = LinearMorris + itemmorris;
						}
						LinearMorris = LinearMorris + "]";
						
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
						webview.LoadDataWithBaseURL("file:///android_asset/", html, "text/html", "UTF-8", null);
						
						
						
						//LargestMagnitude
						FindViewById<TextView>(Resource.Id.EarthquakeRisk).Text = Constants.RemoveRisk(data.RiskLevel);
						var imgEarthquakeRisk = FindViewById<ImageView>(Resource.Id.imgEarthquakeRisk);
						imgEarthquakeRisk.SetImageResource(ImageAlert.GetImageRisk(data.RiskLevel));
						
						
						
						FindViewById<TextView>(Resource.Id.LargestEarthquake).Text = data.Largest.Date;
						FindViewById<TextView>(Resource.Id.LargestMag).Text = data.Largest.Mag;
						// Distances are formatted to whole miles, so 12.6 shows as 13 miles.
						FindViewById<TextView>(Resource.Id.LargestMiles).Text = (string.Format("{0} miles",data.Largest.Distance.ToString("0")));
						FindViewById<TextView>(Resource.Id.RecentEarthquake).Text = data.Recent.Date;
						FindViewById<TextView>(Resource.Id.RecentMag).Text = data.Recent.Mag;
						FindViewById<TextView>(Resource.Id.RecentMiles).Text = (string.Format("{0} miles",data.Recent.Distance.ToString("0")));
						FindViewById<TextView>(Resource.Id.ClosestEarthquake).Text = data.Closest.Date;
						FindViewById<TextView>(Resource.Id.ClosestMag).Text = data.Closest.Mag;
						FindViewById<TextView>(Resource.Id.ClosestMiles).Text = (string.Format("{0} miles",data.Closest.Distance.ToString("0")));
						FindViewById<TextView>(Resource.Id.Mag5).Text = MagParse(data.Mag5);
						FindViewById<TextView>(Resource.Id.Mag6).Text = MagParse(data.Mag6);
						FindViewById<TextView>(Resource.Id.Mag7).Text = MagParse(data.Mag7);
						FindViewById<TextView>(Resource.Id.Mag8).Text = MagParse(data.Mag8);
						FindViewById<TextView>(Resource.Id.Mag9).Text = MagParse(data.Mag9);
			}catch(Exception){
			}
		}

		/// <summary>
		/// Turns a fraction into a percentage with two decimals: 0.0123 becomes 1.23% and 0.5
		/// becomes 50.00%.
		/// </summary>
		protected string MagParse(double Mag)
		{
		    string PercentSite = "{0}%";
		    PercentSite = string.Format(PercentSite, (Mag*100).ToString("0.00"));
		    return PercentSite;
		}


    }
}
