/*
 * Shows population figures for the location held in static CyrafenView fields. OnCreate builds the
 * navigation bar and gives three header columns a third of the display width each. It then fetches
 * a Population object on a background task for either the property or the search coordinates,
 * posting the footnote and title text to the UI thread. The continuation runs on the UI context.
 * It calls LoadData to show the city total and bind the population items to a ListView through
 * PopulationListviewAdapter, then hides the loading panel.
 */
using System;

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
#endregion

namespace com.cyrafen.mobile
{
    [Activity (Label = "PopulationDetail",
		Theme="@android:style/Theme.NoTitleBar",
		ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait 
	)]	
    public class PopulationDetail : Activity
    {
        /// <summary>
        /// Starts empty so LoadData has an object to read if the fetch throws.
        /// </summary>
        private Population data = new Population();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Create your application here
            SetContentView (Resource.Layout.PopulationDetail);
			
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
			
			int width = WindowManager.DefaultDisplay.Width;
			// Integer division gives each column width/3 pixels, such as 360 on a 1080-pixel
			// display.
			FindViewById<TextView>(Resource.Id.PopulationJune2013).LayoutParameters.Width = width /3;
	        FindViewById<TextView>(Resource.Id.PopulationJune2012).LayoutParameters.Width = width/3;
	        FindViewById<TextView>(Resource.Id.PopulationDifference).LayoutParameters.Width = width/3;
			//GetPopulation
			CyrafenView.loadingAnimation(this);
			
			
			// Views are only touched through RunOnUiThread inside this task, because it runs off
			// the UI thread.
			Task.Factory.StartNew(() =>{
				
				if (CyrafenView.isProperty) {
					/*Update footnote*/
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.LocationLabel).Text = "*Data represents " + CyrafenView.CityStateProperty);
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.TitlePopulation).Text = "Population: " + CyrafenView.CityStateProperty);
					data = Common.GetPopulation (CyrafenView.AddressProperty, CyrafenView._PropertyLatitude, CyrafenView._PropertyLongitude, Constants.RADIUS);
	
				} else {
					/*Update footnote*/
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.LocationLabel).Text = "*Data represents " + CyrafenView.citytext);
					RunOnUiThread(() => FindViewById<TextView> (Resource.Id.TitlePopulation).Text = "Population: " + CyrafenView.citytext);
					data = Common.GetPopulation (CyrafenView.searchtext, CyrafenView._Latitude,CyrafenView._Longitude, Constants.RADIUS);
				}
			}).ContinueWith((t) =>{
				// Runs on the UI context captured in OnCreate once the fetch ends, faulted or not.
				LoadData();
				FindViewById (Resource.Id.LinearLoading).Visibility = ViewStates.Gone;
			},TaskScheduler.FromCurrentSynchronizationContext ());		
				
		
        }
		
        private void LoadData()
        {
            // An exception here is discarded: views set before the failure keep their new values
            // and the rest stay as laid out.
            try
            {
              TextView PopulationTotal = FindViewById<TextView>(Resource.Id.TitlePopulationTotal);
                PopulationTotal.Text = data.CityPopulation.ToString();
              
	              // The adapter receives the fetched item list, so the ListView shows one entry
	              // per element the adapter reports.
	              var adapter = new PopulationListviewAdapter(this, data.liPopulationItem);
	              var liscells = FindViewById<ListView>(Resource.Id.listtoview);
	              liscells.Adapter = adapter;
            }
            catch (Exception)
            {

            }

        }



    }
}
