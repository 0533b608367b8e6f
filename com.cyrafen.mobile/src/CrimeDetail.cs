/*
 * Shows a crime-risk screen for the location chosen elsewhere and kept in static CyrafenView
 * fields. OnCreate builds the navigation bar and the loading animation. A background task then
 * fetches a CrimeInfo for either the saved property or the current search, and posts its label
 * update back to the UI thread. The continuation runs on the UI context. It calls loaddata, which
 * sizes the three grade panels, fills the HTML bar-chart template and sets the grade images, and
 * then hides the loading panel. oCrimeInfo is the only state handed from the task to the
 * continuation.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Webkit;
using Android.Provider;
using com.cyrafen.mobile.Business;

using System.Threading.Tasks;

namespace com.cyrafen.mobile
{
	[Activity (Label = "CrimeDetail",
		Theme="@android:style/Theme.NoTitleBar",
		ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait 
	)]		
    public class CrimeDetail : Activity
    {
		/// <summary>
		/// Starts as an empty CrimeInfo, so if the fetch throws, the continuation still renders
		/// this default object.
		/// </summary>
		private CrimeInfo oCrimeInfo = new CrimeInfo();
		
		private const string Tag = "com.cyrafen.mobile_CrimeChart";

		/// <summary>
		/// Title template where {0} takes the property's city and state or the search's city text.
		/// </summary>
		private const string TitleCrime = "Crime Risk: {0}";
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.CrimeDetail);
			string addressbar=CyrafenView.texttitle;
			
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
			
			
			// The fetch runs off the UI thread, so any view change inside it goes through
			// RunOnUiThread, as the label updates below do.
			Task.Factory.StartNew(() =>{
				
				// isProperty picks which saved address and coordinates are queried; both branches
				// pass the same Constants.RADIUS.
				if (CyrafenView.isProperty) {
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.LocationLabel).Text = string.Format(TitleCrime, CyrafenView.CityStateProperty));
					oCrimeInfo = Common.GetCrimeInfo (CyrafenView.AddressProperty, CyrafenView._PropertyLatitude, CyrafenView._PropertyLongitude, Constants.RADIUS);
				} else {
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.LocationLabel).Text = string.Format(TitleCrime, CyrafenView.citytext));
					oCrimeInfo = Common.GetCrimeInfo (CyrafenView.searchtext, CyrafenView._Latitude,CyrafenView._Longitude, Constants.RADIUS);
				}
			}).ContinueWith((t) =>{
				// The continuation uses the synchronization context captured in OnCreate, which
				// runs on the UI thread, so loaddata may touch views directly. ContinueWith fires
				// once the task ends in any state, including a fault.
				loaddata();
				// Hiding the loading panel comes last, so the spinner stays up until the chart and
				// images are set.
				FindViewById (Resource.Id.LinearLoading).Visibility = ViewStates.Gone;
			},TaskScheduler.FromCurrentSynchronizationContext ());		
				
		}
		
		/// <summary>
		/// Splits the display width among the violent, property and total crime panels, then
		/// renders the chart; any exception from either step is caught and discarded here.
		/// </summary>
		private void loaddata(){
			try{
				
				// Integer division: a 1080-pixel display gives 360 pixels per panel, and 1000
				// gives 333 with one pixel left over.
				int width = WindowManager.DefaultDisplay.Width;
				FindViewById<LinearLayout>(Resource.Id.ViolentCrime).LayoutParameters.Width = width / 3;
				FindViewById<LinearLayout>(Resource.Id.PropertyCrime).LayoutParameters.Width = width / 3;
				FindViewById<LinearLayout>(Resource.Id.TotalCrime).LayoutParameters.Width = width / 3;
				loadWebview();
			}
			catch(Exception){
			}
			

		}
		
		/// <summary>
		/// Fills a fixed HTML template by replacing bracketed tokens, sets the three grade images
		/// and loads the result into the WebView; one try block covers it all, so a throw leaves
		/// later steps undone.
		/// </summary>
		private void loadWebview(){
			try{
		// Each index appears twice in the template: [Name] as the printed percentage and [Name1]
		// as the bar width.
		string html = @"
[ScriptBarChart]
<div id=""titlehtml"">
    Crime Index by Offense Type
</div>
<div id=""localCrimeChart"" class=""rPane"">
        <div id=""chartitle"">
            <div id=""average"">National Average</div>
            <div id=""percent200"">200%</div>
			<div id=""percent300"">300%</div>
        </div>
        <div class=""chart"">
                <div class=""chartitem"">
                    <div class=""Name"">Violent Crime</div>
                    <div class=""percenttext"">[ViolentCrime]%</div>
                    <div class=""percent"">
                        <div class=""bar color1"" style=""width:[ViolentCrime1]%""></div>

                    </div>
                </div>
                            <div class=""chartitem"">
                    <div class=""Name"">Murder</div>
                    <div class=""percenttext"">[MurderIndex]%</div>
                    <div class=""percent"">
                        <div class=""bar color2"" style=""width:[MurderIndex1]%""></div>

                    </div>
                </div>
                            <div class=""chartitem"">
                    <div class=""Name"">Forcible Rape</div>
                    <div class=""percenttext"">[Forciblerapeindex]%</div>
                    <div class=""percent"">
                        <div class=""bar color3"" style=""width:[Forciblerapeindex1]%""></div>

                    </div>
                </div>
                            <div class=""chartitem"">
                    <div class=""Name"">Robbery</div>
                    <div class=""percenttext"">[RobberyIndex]%</div>
                    <div class=""percent"">
                        <div class=""bar color4"" style=""width:[RobberyIndex1]%""></div>

                    </div>
                </div>
                        <div class=""chartitem"">
                <div class=""Name"">Aggr. Assault</div>
                <div class=""percenttext"">[AssaultIndex]%</div>
                <div class=""percent"">
                    <div class=""bar color5"" style=""width:[AssaultIndex1]%""></div>

                </div>
            </div>
                        <div class=""chartitem"">
                <div class=""Name"">Property Crime</div>
                <div class=""percenttext"">[PropertyIndex]%</div>
                <div class=""percent"">
                    <div class=""bar color6"" style=""width:[PropertyIndex1]%""></div>

                </div>
            </div>
                        <div class=""chartitem"">
                <div class=""Name"">Burglary</div>
                <div class=""percenttext"">[BurglaryIndex]%</div>
                <div class=""percent"">
                    <div class=""bar color7"" style=""width:[BurglaryIndex1]%""></div>

                </div>
            </div>
                        <div class=""chartitem"">
                <div class=""Name"">Larceny Theft</div>
                <div class=""percenttext"">[LarcenyIndex]%</div>
                <div class=""percent"">
                    <div class=""bar color8"" style=""width:[LarcenyIndex1]%""></div>

                </div>
            </div>
                        <div class=""chartitem"">
                <div class=""Name"">Vehicle</div>
                <div class=""percenttext"">[MotorIndex]%</div>
                <div class=""percent"">
                    <div class=""bar color9"" style=""width:[MotorIndex1]%"">School Average 74</div>

                </div>
            </div>
        </div>
        <div class=""note"">* 100 is national average. Greater than 100 means higher crimes, less than 100 means less crimes.</div>
    </div>";
				

						
						// The chart script from Constants goes where the template's first token
						// sits, ahead of the chart markup.
						html = html.Replace("[ScriptBarChart]", Constants.ScriptBarChart());
						// A token such as [ViolentCrime] is not a substring of [ViolentCrime1],
						// because the digit comes before the closing bracket, so the two
						// replacement passes do not interfere.
						html = html.Replace("[ViolentCrime]",oCrimeInfo.ViolentIndex.ToString());
						html = html.Replace("[MurderIndex]",oCrimeInfo.MurderIndex.ToString());
						html = html.Replace("[Forciblerapeindex]",oCrimeInfo.Forciblerapeindex.ToString());
						html = html.Replace("[RobberyIndex]",oCrimeInfo.RobberyIndex.ToString());
						html = html.Replace("[AssaultIndex]",oCrimeInfo.AssaultIndex.ToString());
						html = html.Replace("[PropertyIndex]",oCrimeInfo.PropertyIndex.ToString());
						html = html.Replace("[BurglaryIndex]",oCrimeInfo.BurglaryIndex.ToString());
						html = html.Replace("[LarcenyIndex]",oCrimeInfo.LarcenyIndex.ToString());
						html = html.Replace("[MotorIndex]",oCrimeInfo.MotorIndex.ToString());
						
						// Bar width is the index divided by 3, so an index of 300 fills the whole
						// track to line up with the 300% header. An index of 150 gives 50, and 100
						// gives about 33.33.
						html = html.Replace("[ViolentCrime1]",(oCrimeInfo.ViolentIndex/3f).ToString());
						html = html.Replace("[MurderIndex1]",(oCrimeInfo.MurderIndex/3f).ToString());
						html = html.Replace("[Forciblerapeindex1]",(oCrimeInfo.Forciblerapeindex/3f).ToString());
						html = html.Replace("[RobberyIndex1]",(oCrimeInfo.RobberyIndex/3f).ToString());
						html = html.Replace("[AssaultIndex1]",(oCrimeInfo.AssaultIndex/3f).ToString());
						html = html.Replace("[PropertyIndex1]",(oCrimeInfo.PropertyIndex/3f).ToString());
						html = html.Replace("[BurglaryIndex1]",(oCrimeInfo.BurglaryIndex/3f).ToString());
						html = html.Replace("[LarcenyIndex1]",(oCrimeInfo.LarcenyIndex/3f).ToString());
						html = html.Replace("[MotorIndex1]",(oCrimeInfo.MotorIndex/3f).ToString());
						
			
						var imgviolent = FindViewById<ImageView>(Resource.Id.imgviolent);
						var imgproperty = FindViewById<ImageView>(Resource.Id.imgproperty);
						var imgtotal = FindViewById<ImageView>(Resource.Id.imgtotal);
			
						// GetImageSchool turns each grade into a drawable resource id for
						// SetImageResource.
						imgviolent.SetImageResource(ImageAlert.GetImageSchool(oCrimeInfo.ViolentCrimeGrade));
						imgproperty.SetImageResource(ImageAlert.GetImageSchool(oCrimeInfo.PropertyCrimeGrade));
						imgtotal.SetImageResource(ImageAlert.GetImageSchool(oCrimeInfo.TotalCrimeGrade));

						var webview = this.FindViewById<WebView>(Resource.Id.webView1);
						// JavaScript must be on for the injected chart script to run.
						webview.Settings.JavaScriptEnabled = true;
						webview.SetWebChromeClient(new WebChromeClient());
						webview.Settings.DomStorageEnabled = true;
						// The asset base URL lets relative references in the HTML load from the
						// app's bundled assets.
						webview.LoadDataWithBaseURL("file:///android_asset/", html, "text/html", "UTF-8", null);
				}catch(Exception){
				}		
			}
    }
}
