/*
 * Shows tornado history and risk for the viewed property or the searched location. OnCreate sizes
 * four summary columns, then fetches a Tornado record through Common.GetTornado on a background
 * task. On the UI thread, loadWebview draws the yearly history as a Morris line chart in a WebView
 * and fills in the risk level, its icon, and the largest, most recent and closest tornado fields.
 * An exception while filling the screen is caught and stops the remaining fields from being set.
 */
using System;
using System.Linq;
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
using Android.Webkit;

namespace com.cyrafen.mobile
{
    [Activity(Label = "TornadoRiskDetail",ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait,Theme="@android:style/Theme.NoTitleBar")]
	public class TornadoRiskDetail : Activity
    {
        /// <summary>
        /// Replaced by the fetch; if the fetch throws, the continuation still runs with this empty
        /// instance.
        /// </summary>
        private Tornado data = new Tornado();
		private const string TitleTornado = "Tornado Risk: {0}";
		private const string TAG = "com.cyrafen.mobile_TornadoData";

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			this.SetContentView (Resource.Layout.TornadoRiskDetailView);
			string texttitle = "";
			if (CyrafenView.isProperty) {
				texttitle = CyrafenView.AddressProperty;
			} else {
				texttitle = CyrafenView.texttitle;
			}
			Navigation_Bar.CreateNavigation (this, texttitle, FindViewById<TextView> (Resource.Id.txtHeadertitle), FindViewById <LinearLayout> (Resource.Id.linear_back), FindViewById <LinearLayout> (Resource.Id.linear_Map), FindViewById <ImageButton> (Resource.Id.bnt_Cancel), FindViewById <ImageButton> (Resource.Id.bnt_Map));

			// Recent gets a third of the display width less 20, and each of the other three
			// columns gets a third of what is left. For example, width 1080 gives 1060, so Recent
			// gets 353, the remainder is 707 and each other column gets 235.
			int width = WindowManager.DefaultDisplay.Width - 20;


			FindViewById<LinearLayout> (Resource.Id.linear_Recent).LayoutParameters.Width = width / 3;
			
			width = width - width / 3;
			FindViewById<LinearLayout> (Resource.Id.linear_Largest).LayoutParameters.Width = width / 3;

			FindViewById<LinearLayout> (Resource.Id.linear_LargestMag).LayoutParameters.Width = width / 3;

			FindViewById<LinearLayout> (Resource.Id.linear_LargestClosest).LayoutParameters.Width = width / 3;

			CyrafenView.loadingAnimation (this);

			Task.Factory.StartNew (() => {
				if(CyrafenView.isProperty){
					
					// The title goes through RunOnUiThread because this block runs off the UI
					// thread, before the fetch finishes.
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.tvTitle).Text = string.Format (TitleTornado, CyrafenView.CityStateProperty));

					data = Common.GetTornado(
									CyrafenView.AddressProperty,
									CyrafenView._PropertyLatitude,
									CyrafenView._PropertyLongitude,Constants.RADIUS);
				}else{
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.tvTitle).Text = string.Format (TitleTornado, CyrafenView.citytext));

                    data = Common.GetTornado(
									CyrafenView.searchtext,
									CyrafenView._Latitude,
									CyrafenView._Longitude,Constants.RADIUS);
				}
			}).ContinueWith(t => {
				// UI-bound work

				loaddata();
				// Runs after loaddata on the UI thread, whether or not the fetch threw; loaddata
				// swallows its own exceptions, so this line is still reached.
				this.FindViewById (Resource.Id.Linerlayout7).Visibility = ViewStates.Gone;
			
			}, TaskScheduler.FromCurrentSynchronizationContext ());  // We're scheduling it to execute on the same thread as 'this'.
		}
		
		private void loaddata ()
		{
			try {
				loadWebview ();
			
			} catch (Exception ex) {
				
			}


		}

		private void loadWebview ()
		{
			try {


				// [ScriptmorrisChart] and [data] are placeholders replaced below; the chart uses
				// year as its x key and Value as its single series.
				String html = @"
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
				data.liHistory.Reverse ();

				// Builds a JavaScript array literal, e.g. two entries give
				// [{'year':'2001','Value':'3'},{'year':'2002','Value':'5'},]; the trailing comma
				// is accepted in array literals, and an empty history gives [].
				string result = "[";
				String items;
				foreach (var it in data.liHistory) {
					items = "{'year':'" + it.Year + "','Value':'" + it.Value + "'}," ;
					result += items;
				}
				result += "]";

				html = html.Replace ("[data]", result);
				html = html.Replace ("[ScriptmorrisChart]", Constants.ScriptmorrisChart ());

				WebView webView = FindViewById<WebView> (Resource.Id.webView1);
		
				webView.Settings.JavaScriptEnabled = true;
				webView.SetWebChromeClient (new WebChromeClient ());
				webView.Settings.DomStorageEnabled = true;
				// The asset base URL lets the relative html/ script and stylesheet paths from
				// Constants.ScriptmorrisChart load from the app's assets.
				webView.LoadDataWithBaseURL ("file:///android_asset/",
					html, 
					"text/html", 
					"UTF-8",
					null);
			


				String messageFormat="{0} miles";

				// RemoveRisk strips Risk and Area for the label, while the icon lookup below still
				// receives the full risk text.
				FindViewById<TextView> (Resource.Id.tvmessLevel).Text = Constants.RemoveRisk (data.RiskLevel);
			
				ImageView img = FindViewById<ImageView> (Resource.Id.imgLevel);
				img.SetImageResource (ImageAlert.GetImageRisk (data.RiskLevel));

			
		

				FindViewById<TextView> (Resource.Id.tvLargestDate).Text = data.Largest.Date;
				FindViewById<TextView> (Resource.Id.tvLargestmag).Text = "F" + data.Largest.Mag;
				// ToString("0") rounds to a whole mile, e.g. 3.6 shows as 4 miles.
				FindViewById<TextView> (Resource.Id.tvLargestClosest).Text = (string.Format (messageFormat, data.Largest.Distance.ToString ("0")));

				FindViewById<TextView> (Resource.Id.tvRecentDate).Text = data.Recent.Date;
				FindViewById<TextView> (Resource.Id.tvRecentmag).Text = "F" + data.Recent.Mag;
				FindViewById<TextView> (Resource.Id.tvRecentClosest).Text = (string.Format (messageFormat, data.Recent.Distance.ToString ("0")));

				FindViewById<TextView> (Resource.Id.tvClosestDate).Text = data.Closest.Date;
				FindViewById<TextView> (Resource.Id.tvClosestmag).Text = "F" + data.Closest.Mag;
				FindViewById<TextView> (Resource.Id.tvClosestClosest).Text = (string.Format (messageFormat,data.Closest.Distance.ToString ("0")));
			
			} catch (Exception ex) {
		
			}
		}
	}
}
