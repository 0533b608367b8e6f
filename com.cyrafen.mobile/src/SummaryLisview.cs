/*
 * Shows a summary of neighborhood statistics for a searched place or for the device location, with
 * a horizontal strip of nearby properties under it. OnCreate runs ProcessData on a background
 * task. ProcessData geocodes the search text and writes coordinates and texts into shared static
 * fields on CyrafenView. The task then fetches a Summary, and back on the UI thread addListSummary
 * builds the views. Rows come from reflecting over Summary's public properties: CreateItemList
 * turns each one into a TableItem, and a row click maps the same reflected index back to a
 * property name to pick a detail screen. OnRestart fetches again only when the shared coordinates
 * have moved since the last load.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using FlyOutMenu;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Java.Util;
using UrlImageViewHelper;
using com.cyrafen.mobile.Business;

namespace com.cyrafen.mobile
{
    [Activity (Label = "SummaryLisview", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@android:style/Theme.NoTitleBar")]
    public class SummaryLisview : Activity, View.IOnTouchListener
    {
        const string Tag = "com.cyrafen.mobile_SummaryListpage";
        /// <summary>
        /// These names are compared with the reflected property names of Summary in GetImageIcon,
        /// GetDisplayProperty and the row click handler. Renaming a Summary property without
        /// updating the matching constant drops that row's label, icon and navigation.
        /// </summary>
        const string OFFENDER = "OffenderCount";
        const string SCHOOL = "SchoolCount";
        const string UNEMPLOYMENT = "UnemploymentPercentage";
        const string CRIME = "Crime";
        const string MEDIANPROPERTY = "MedianProperty";
        const string EARTHQUAKE_RISK = "EarthquakeRisk";
        const string TORNADO_RISK = "TornadoRisk";
        const string AIR_QUALITY = "AirQuality";
        const string DRUG_LAB_COUNT = "DrugLabCount";
        const string NEARBYPROPERTY = "NearbyProperty";
        /// <summary>
        /// Letter grades that ConvertCrimeValue groups into the three LOW, MODERATE and HIGH labels
        /// below.
        /// </summary>
        const string AP = "A+";
        const string A = "A";
        const string AM = "A-";
        const string BP = "B+";
        const string B = "B";
        const string BM = "B-";
        const string CP = "C+";
        const string C = "C";
        const string CM = "C-";
        const string DP = "D+";
        const string D = "D";
        const string DM = "D-";
        const string F = "F";
        const string LOW = "Low";
        const string HIGH = "High";
        const string MODERATE = "Moderate";
        /// <summary>
        /// Copied from CyrafenView.searchtext on create and on restart. An empty value makes
        /// ProcessData use the current device coordinates instead of geocoding.
        /// </summary>
        public string SearchText { get; set; }
        /// <summary>
        /// Passed by ref to Common.GetGeoLocation, so the geocoding call can update it.
        /// </summary>
        public bool isAddressSearch = false;
        /// <summary>
        /// Records whether the last addListSummary call found any nearby properties.
        /// </summary>
        private bool NearbyProperties = false;

        /// <summary>
        /// These are written on the background task and read in the UI-thread continuation that
        /// follows it. lat and lon also let OnRestart detect that the shared location has changed.
        /// </summary>
        private Summary summary;
        private string address;
        private double lat;
        private double lon;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SummaryListPageView);

            FindViewById(Resource.Id.lockBtn).Click +=delegate {};

            CyrafenView.loadingAnimation(this);
            SearchText = CyrafenView.searchtext;


            if (!string.IsNullOrEmpty(SearchText))
            {
                FindViewById<TextView>(Resource.Id.header_text).Text = SearchText;
            }

            // The continuation is scheduled on the UI thread's synchronization context, which is
            // why it can touch views. It hides the loading panel even when ProcessData failed and
            // no list was built.
            Task.Factory.StartNew(() =>
            {
                // ProcessData runs first because it geocodes the search text and writes the shared
                // coordinates and texts that are read on the next lines. When it fails, nothing is
                // fetched and the list is not built.
                if (!ProcessData())
                    return false;

                lat = CyrafenView._Latitude;
                lon = CyrafenView._Longitude;
                address = CyrafenView.searchtext;

                // Constants.RADIUS sets the search radius used for the counts. The same data later
                // supplies the "(n miles)" text through GetRadius.
                summary = Common.GetSummary(address, lat, lon, Constants.RADIUS);
                return true;
            }).ContinueWith(t =>
            {
                if (t.Result)
                    SetupUI();
                FindViewById (Resource.Id.loading).Visibility = ViewStates.Gone ;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// Coming back from a detail or map screen reloads only if another screen changed the
        /// shared coordinates. Otherwise the current list stays as it is.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();
            // Clears the shared isProperty flag each time this screen is resumed.
            CyrafenView.isProperty = false;
            if (lat != CyrafenView._Latitude || lon != CyrafenView._Longitude)
            {
                FindViewById (Resource.Id.loading).Visibility = ViewStates.Visible;
                CyrafenView.loadingAnimation(this);
                SearchText = CyrafenView.searchtext;


                if (!string.IsNullOrEmpty(SearchText))
                {
                    FindViewById<TextView>(Resource.Id.header_text).Text = SearchText;
                }

                Task.Factory.StartNew(() =>
                {
                    lat = CyrafenView._Latitude;
                    lon = CyrafenView._Longitude;
                    // Unlike OnCreate, the address passed here is the "City, State" text rather
                    // than the raw search text. The same string is what addListSummary records as
                    // a recent search.
                    address = CyrafenView.citytext;

                    summary = Common.GetSummary(address, lat, lon, Constants.RADIUS);

                }).ContinueWith(t =>
                {
                    // The continuation runs whether or not GetSummary succeeded. If it fails,
                    // summary keeps its earlier value.
                    ReloadSetupUI();
                    FindViewById (Resource.Id.loading).Visibility = ViewStates.Gone;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
        /// <summary>
        /// Returns false when geocoding places the search text nowhere, after posting the error
        /// dialog, or when anything throws. OnCreate then fetches no summary.
        /// </summary>
        private bool ProcessData()
        {
            try
            {
                if (!string.IsNullOrEmpty(SearchText))
                {
                    var geo = Common.GetGeoLocation(SearchText, 0, 0, ref isAddressSearch);
                    // A null result skips all writes but still reports true, so OnCreate fetches
                    // with the coordinates already held in CyrafenView.
                    if (geo != null)
                    {
                        // A latitude of exactly 0 is treated as "no result". The user gets the
                        // error dialog, on the UI thread, and this method reports false.
                        if (geo.Latitude != 0)
                        {
                            CyrafenView._Latitude = geo.Latitude;
                            CyrafenView._Longitude = geo.Longitude;
                            CyrafenView.SearchRemember = SearchText;

                            CyrafenView.texttitle = SearchText;
                            CyrafenView.searchtext = SearchText;
                            // The title and the search text keep what the user typed. citytext
                            // gets the geocoder's "City, State" form.
                            CyrafenView.citytext = string.Format("{0}, {1}", geo.City, geo.State);
                        }
                        else
                        {
                            RunOnUiThread(GotoSearch);
                            return false;
                        }
                    }
                }
                else
                {
                    CyrafenView.texttitle = Constants.YOURLOCATION;
                    CyrafenView.citytext = string.Empty;
                    CyrafenView.searchtext = string.Empty;

                    // With no search text, the current coordinates are reverse-geocoded only to
                    // fill citytext. A null result posts the error dialog, yet this method still
                    // returns true.
                    var geo = Common.GetLocationByGeo(CyrafenView._Latitude, CyrafenView._Longitude);
                    if (geo != null)
                    {
                        CyrafenView.citytext = string.Format("{0}, {1}", geo.City, geo.State);
                    }
                    else
                    {
                        RunOnUiThread(GotoSearch);
                    }
                }
                // The view is looked up on the background thread, but its text is set through
                // RunOnUiThread because views may only be changed on the UI thread.
                TextView title = FindViewById<TextView>(Resource.Id.header_text);
                RunOnUiThread(() => title.Text = CyrafenView.texttitle);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passing true rebuilds the adapter and the nearby strip without adding a second ItemClick
        /// handler. The handler attached on the first build reads the summary field at click time,
        /// so it sees the reloaded data.
        /// </summary>
        private void ReloadSetupUI()
        {
            TextView title = FindViewById<TextView>(Resource.Id.header_text);
            title.Text = CyrafenView.texttitle;

            addListSummary (true);

        }

        /// <summary>
        /// Runs only once, from OnCreate, so the two map buttons get one handler each.
        /// </summary>
        private void SetupUI()
        {
            FindViewById(Resource.Id.switchToMapView).Click +=
                delegate(object sender, EventArgs args)
                {
                    GotoSummaryMap();
                };

            FindViewById(Resource.Id.taphereviewmap).Click += 
                delegate(object sender, EventArgs args)
                {
                    GotoSummaryMap();
                };

            addListSummary ();
        }

        /// <summary>
        /// Without connectivity it returns before navigating. Helper.checkingInternetConnection
        /// decides how the user is told. The three extras ask the map to start with the offender,
        /// school and drug lab layers on.
        /// </summary>
        private void GotoSummaryMap()
        {
            if (!Helper.checkingInternetConnection(this, "connectivity"))
            {
                return;
            }
            Intent i = new Intent(this, typeof(SummaryMap));
            i.PutExtra("showOffender", true);
            i.PutExtra("showSchool", true);
            i.PutExtra("showDrugLab", true);
            StartActivity(i);
        }
        private void searchClick(object sender, EventArgs e)
        {
            this.OnBackPressed();
        }

        #region summary list
        /// <summary>
        /// Builds the statistics list and the nearby-property strip from summary. A null summary
        /// shows the no-results dialog instead. Any exception, for example from Int32.Parse in
        /// GetImageIcon, is caught and logged under Tag, which leaves the screen partly built.
        /// </summary>
        private void addListSummary(bool reloadData = false)
        {
            try
            {
                if (summary != null)
                {

                    if (!string.IsNullOrEmpty(address))
                    {
                        // Records the searched address in the recent list and refreshes the main
                        // activity's recent-search view.
                        RecentSearchesmanager.InsertList(address);
                        Helper.UpdateRecentSearchView(CyrafenView._MainActivity, false);
                    }

                    var itemList = CreateItemList(summary);

                    ListView sumaryListview = FindViewById<ListView> (Resource.Id.sumaryListview);
                    sumaryListview.Adapter = new SummaryListviewAdapter(this, itemList);
                    if (!reloadData) 
                    {
                        // Attached only on the first build, because adding it again on reload
                        // would open every screen once per handler.
                        sumaryListview.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
                        {
                            if (!Helper.checkingInternetConnection(this, "connectivity"))
                            {
                                return;
                            }
                            Task.Factory.StartNew(() =>
                                {
                                    Type type = summary.GetType();
                                    // e.Id is used as an index into a fresh GetProperties array.
                                    // This matches the rows only while the adapter's item ids
                                    // equal positions in the list that CreateItemList built in the
                                    // same reflection order.
                                    PropertyInfo prop = type.GetProperties()[e.Id];
                                    // Rows not listed here, such as air quality, open nothing when
                                    // clicked.
                                    switch(prop.Name)
                                    {
                                        case OFFENDER: {
                                                Intent i = new Intent(this, typeof(OffendersList));
                                                StartActivity(i);
                                            }
                                            ;
                                            break;
                                        case SCHOOL: {
                                                Intent i = new Intent(this, typeof(SchoolsList));
                                                StartActivity(i);
                                            }
                                            ;
                                            break;
                                        case UNEMPLOYMENT: {
                                                Intent i = new Intent(this, typeof(Unemployment));
                                                StartActivity(i);
                                            }
                                            ;
                                            break;
                                        case CRIME: {
                                                Intent i = new Intent(this, typeof(CrimeDetail));
                                                StartActivity(i);
                                            }
                                            ;
                                            break;
                                        case MEDIANPROPERTY: {
                                                Intent i = new Intent(this, typeof(PopulationDetail));
                                                StartActivity(i);
                                            }
                                            ;
                                            break;
                                        case EARTHQUAKE_RISK: {
                                                Intent i = new Intent(this, typeof(EarthquakeDetail));
                                                StartActivity(i);
                                            }
                                            ;
                                            break;
                                        case TORNADO_RISK: {
                                                Intent i = new Intent(this, typeof(TornadoRiskDetail));
                                                StartActivity(i);
                                            }
                                            ;
                                            break;
                                        case DRUG_LAB_COUNT: {
                                                Intent i = new Intent(this, typeof(DrugLabsList));
                                                StartActivity(i);
                                            }
                                            ;
                                            break;
                                    }

                                }).ContinueWith(t =>
                                    {
                                    }, TaskScheduler.FromCurrentSynchronizationContext());

                        };
                    }


                    LinearLayout panelNearbyProperties = FindViewById<LinearLayout>(Resource.Id.panelNearbyProperties);
                    HorizontalScrollView horiPager = FindViewById<HorizontalScrollView> (Resource.Id.horiPager);
                    // This activity is the touch listener, so releasing a swipe snaps the strip to
                    // a whole property card (see OnTouch).
                    horiPager.SetOnTouchListener (this);

                    LinearLayout view_pager_content = FindViewById<LinearLayout>(Resource.Id.view_pager_content);
                    // Clears the cards from any earlier build so that a reload does not append
                    // duplicates.
                    view_pager_content.RemoveAllViews();


                    if (summary.Propertys.Count > 0)
                    {
                        NearbyProperties = true;
                        panelNearbyProperties.Visibility = ViewStates.Visible;
                        FindViewById<TextView>(Resource.Id.panelNearbyProperties_total).Text = string.Format("({0})", summary.Propertys.Count);
                        var display =  WindowManager.DefaultDisplay;
                        for (int i = 0; i < summary.Propertys.Count; i++)
                        {
                            // tmpProp is declared inside the loop, so each card's click handler
                            // captures its own property.
                            var tmpProp = summary.Propertys[i];

                            View v = LayoutInflater.Inflate(Resource.Layout.summary_panelnearbyprop, null);

                            v.FindViewById<TextView>(Resource.Id.nearbyproperty_address).Text = tmpProp.FullAddress;
                            try
                            {
                                // Distance is stored in meters and shown in miles with two
                                // decimals, for example "0.62 miles away". If the conversion
                                // throws, the card shows "N/A".
                                v.FindViewById<TextView>(Resource.Id.nearbyproperty_distance).Text = string.Format("{0:0.00}", Helper.ConvertMetersToMiles(tmpProp.Distance)) + " miles away";
                            }
                            catch (Exception)
                            {
                                v.FindViewById<TextView>(Resource.Id.nearbyproperty_distance).Text = "N/A";
                            }

                            // Each card's web view is half the display width and 200 pixels tall,
                            // so about two cards fit across the screen.
                            int widthpanel = display.Width / 2;
                            string fullUrl = Constants.GetUrlImage(tmpProp.FullAddress, tmpProp.City, tmpProp.State, widthpanel, 200);
                            string shtml = @"
							[NearbyView]
							<script type=""text/javascript"">
								var urlimage=""[fullUrl]"";
						        $(document).ready(function() {
							        var myPano = createStreetMap('[address]');
							    });
							</script>						
							<img id=""imageview"" style=""width:[width] ;height:[height];-webkit-user-select: none;"" src=""html/loading1.gif"" >

							";
                            // Values placed inside the template's JavaScript string literals go
                            // through EncodeJsString, so a quote or backslash in an address cannot
                            // end the literal early.
                            shtml = shtml.Replace("[fullUrl]", EncodeJsString(fullUrl));
                            shtml = shtml.Replace("[width]", "100%");
                            shtml = shtml.Replace("[height]", "100%");
                            shtml = shtml.Replace("[NearbyView]", Constants.NearbyView());
                            string streetAddress = tmpProp.FullAddress + " " + tmpProp.City + ", " + tmpProp.State;
                            shtml = shtml.Replace("[address]", EncodeJsString(streetAddress));

                            WebView webview_image = v.FindViewById<WebView>(Resource.Id.webview_image);
                            webview_image.LayoutParameters.Width = widthpanel;
                            webview_image.LayoutParameters.Height = 200;


                            webview_image.Settings.JavaScriptEnabled = true;
                            webview_image.SetWebChromeClient(new WebChromeClient());

                            webview_image.Settings.DomStorageEnabled = true;

                            // With the asset base URL, the relative "html/loading1.gif" and any
                            // scripts in the NearbyView block resolve against the app's assets
                            // folder.
                            webview_image.LoadDataWithBaseURL("file:///android_asset/", shtml, "text/html", "UTF-8", null);
                            v.Click += new EventHandler(delegate(object sender, EventArgs args)
                                {
                                    if (!Helper.checkingInternetConnection(this, "connectivity"))
                                    {
                                        return;
                                    }

                                    Intent i = new Intent(this, typeof(PropertyDetail));
                                    i.PutExtra("id", tmpProp.PropertyParcelID);
                                    i.PutExtra("texttitle", tmpProp.FullAddress);
                                    StartActivity(i);

                                });
                            view_pager_content.AddView(v);
                        }
                    }
                    else
                    {
                        NearbyProperties = false;
                        panelNearbyProperties.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    GotoSearch();
                }
            }
            catch (Exception e)
            {
                Common.Log(Tag, "CreateSummaryList", e.Message.ToString(), e.ToString());
            }
        }

        /// <summary>
        /// Snaps the nearby strip when a touch ends. The child's width is split into equal slots,
        /// one per property, and a slot advances once 40% of it has been scrolled past. With a
        /// 1080-pixel child and 3 properties, the slot is 360 pixels and the threshold 144. A
        /// scrollX of 500 leaves 140, so it snaps back to 360, while 510 leaves 150 and moves on to
        /// 720.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
            {
                HorizontalScrollView svHome = FindViewById<HorizontalScrollView> (Resource.Id.horiPager);
                int scrollX = v.ScrollX;
                int slotWidth = svHome.GetChildAt (0).Width/summary.Propertys.Count;
                int snapDistance = (slotWidth*4)/10;
                int slot = scrollX / slotWidth;
                int diff = scrollX % slotWidth;
                if(diff >= snapDistance)
                {
                    slot ++;
                }
                svHome.SmoothScrollTo (slot * slotWidth, 0);
                // Returning true consumes the up or cancel event, so the scroll view's own fling
                // does not fight the smooth scroll.
                return true;
            }
            return false;
        }
        private static string EncodeJsString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || c == ',' || c == '.' || c == '-')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
            }
            return sb.ToString();
        }
        private void ShowView(string Name)
        {
            CyrafenView.OpenLoading(this, FindViewById(Resource.Id.lockBtn));
        }
        private void horiPager_ScreenChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Creates one row per reflected Summary property, except the last two in GetProperties
        /// order. The result depends on the order in which reflection returns the properties.
        /// </summary>
        public List<TableItem> CreateItemList(Summary data)
        {
            List<TableItem> listItem = new List<TableItem>();

            Type type = data.GetType();
            PropertyInfo[] propertyInfos = type.GetProperties();
            for (int i = 0; i < propertyInfos.Length - 2; i++)
            {
                PropertyInfo propInfo = propertyInfos[i];
                var tableItem = GetDisplayProperty(propInfo, data);
                listItem.Add(tableItem);
            }
            return listItem;
        }

        /// <summary>
        /// Maps a letter grade to a risk word: A+ through B give Low, B- through C give Moderate,
        /// and C- through F give High. Any other text, including lowercase grades, becomes an empty
        /// string.
        /// </summary>
        private string ConvertCrimeValue(string value)
        {
            string convertedValue = string.Empty;
            switch (value)
            {
            case AP:
            case A:
            case AM:
            case BP:
            case B:
                convertedValue = LOW;
                break;
            case BM:
            case CP:
            case C:
                convertedValue = MODERATE;
                break;
            case  CM:
            case  DP:
            case  D:
            case  DM:
            case  F:
                convertedValue = HIGH;
                break;
            }
            return convertedValue;
        }

        /// <summary>
        /// Returns a drawable resource id for the value's status icon, or 0 where no lookup is
        /// made. Offender and drug lab values are parsed as integers, so non-numeric text throws
        /// FormatException.
        /// </summary>
        private int GetImageIcon(PropertyInfo propertyInfo, string data)
        {
            switch (propertyInfo.Name)
            {
            case OFFENDER:
                {
                    return ImageAlert.GetImageOffender(Int32.Parse(data));
                }
            case SCHOOL:
                {
                    return ImageAlert.GetImageSchoolSum(data);
                }
            case UNEMPLOYMENT:
                {
                    return 0;
                }
            case CRIME:
                {
                    return ImageAlert.GetImageSchoolSum(data);
                }
            case MEDIANPROPERTY:
                {
                    return 0;
                }
            case EARTHQUAKE_RISK:
                {
                    return ImageAlert.GetImageRisk(data);
                }
            case TORNADO_RISK:
                {
                    return ImageAlert.GetImageRisk(data);
                }
            case AIR_QUALITY:
                {
                    return ImageAlert.GetImageAir(data);
                }
            case DRUG_LAB_COUNT:
                {
                    return ImageAlert.GetImageOffender(Int32.Parse(data));
                }
            }

            return 0;
        }
        /// <summary>
        /// The raw value is first formatted with ToString, then some cases reformat it.
        /// Unemployment 5.2 becomes "5.2%", a median of 250000 becomes "$250000", and crime "B-"
        /// becomes "Moderate". The value icon is always computed from the unformatted string.
        /// </summary>
        private TableItem GetDisplayProperty(PropertyInfo propertyInfo, Summary data)
        {
            var tableItem = new TableItem();
            var itemValue = propertyInfo.GetValue(data);
            tableItem.Value = itemValue.ToString();
            tableItem.ValueIcon = GetImageIcon(propertyInfo, itemValue.ToString());

            switch (propertyInfo.Name)
            {
            case OFFENDER:
                {
                    tableItem.Text = string.Format("Offenders ({0} miles)", data.GetRadius().ToString());
                    tableItem.Icon = Resource.Drawable.sumrisk;
                }
                break;
            case SCHOOL:
                {
                    tableItem.Text = string.Format("Schools ({0} miles)", data.GetRadius().ToString());
                    tableItem.Icon = Resource.Drawable.sumscholor;
                }
                break;
            case UNEMPLOYMENT:
                {
                    tableItem.Text = "Unemployment";
                    tableItem.Icon = Resource.Drawable.sumuner;
                    tableItem.Value = tableItem.Value + "%";
                }
                break;
            case CRIME:
                {
                    tableItem.Text = "Crime Risk";
                    tableItem.Icon = Resource.Drawable.sumcrime;
                    tableItem.Value = ConvertCrimeValue(itemValue.ToString());
                }
                break;
            case MEDIANPROPERTY:
                {
                    tableItem.Text = "Median Home Value";
                    tableItem.Icon = Resource.Drawable.sumearth;
                    tableItem.Value = "$" + tableItem.Value;
                }
                break;
            case EARTHQUAKE_RISK:
                {
                    tableItem.Text = "Earthquake Risk";
                    tableItem.Icon = Resource.Drawable.sumear;
                }
                break;
            case TORNADO_RISK:
                {
                    tableItem.Text = "Tornado Risk";
                    tableItem.Icon = Resource.Drawable.sumtor;
                }
                break;
            case AIR_QUALITY:
                {
                    tableItem.Text = "Air Quality";
                    tableItem.Icon = Resource.Drawable.sumaq;
                }
                break;
            case DRUG_LAB_COUNT:
                {
                    tableItem.Text = string.Format("Former Drug Labs ({0} miles)", data.GetRadius().ToString());
                    tableItem.Icon = Resource.Drawable.sumdruglab;
                }
                break;
            case NEARBYPROPERTY:
                {
                    tableItem.Text = "Find Nearby Properties";
                    tableItem.Icon = Resource.Drawable.mappropertyMarer;
                }
                break;

            }
            return tableItem;
        }

        /// <summary>
        /// Shows a dialog that cannot be cancelled. Its OK button finishes this activity and brings
        /// an existing MainActivity to the front through ReorderToFront. It must run on the UI
        /// thread, so ProcessData posts it with RunOnUiThread.
        /// </summary>
        private void GotoSearch()
        {
            var confirmation = new AlertDialog.Builder(this);
            confirmation.SetTitle("Error");
            confirmation.SetMessage("Your search didn't yield any results. Please try to be more specific and try again.");
            confirmation.SetCancelable(false);
            confirmation.SetPositiveButton("OK", (senderAlert, args) =>
                {
                    this.Finish();
                    Intent intent = new Intent();
                    intent.SetClass(this.BaseContext, typeof(MainActivity));
                    intent.SetFlags(ActivityFlags.ReorderToFront);
                    StartActivity(intent);
                });
            confirmation.Show();
        }

		/// <summary>
		/// Export exposes this method to Java under the given name, so the layout's onClick
		/// attribute can call it. Each call toggles the fly-out menu open or closed.
		/// </summary>
		[Java.Interop.Export("menubuttonclick")]
		public void onClickmenubutton(View v)
		{
			var menu = FindViewById<FlyOutContainer> (Resource.Id.MenuMain);
			menu.AnimatedOpened = !menu.AnimatedOpened;
		}

		[Java.Interop.Export("onClickItemmenubutton")]
		public void onClickItemmenubutton(View v)
		{
			// Passes the tapped menu item's Tag to the main activity and then leaves this screen
			// to show it.
			CyrafenView._MainActivity.CallSetEnableView (v.Tag.ToString());
			this.OnBackPressed ();
		}

        [Java.Interop.Export("searchbuttonclick")]
        public void searchbuttonclick(View v)
        {
            Finish();
            Intent intent = new Intent(this, typeof(MainActivity));
            // ClearTop removes any activities above an existing MainActivity on the back stack.
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }
    }
    #endregion
    /// <summary>
    /// Holds one summary row for SummaryListviewAdapter. Text is the label, Value is the formatted
    /// figure, and Icon and ValueIcon are drawable resource ids, with ValueIcon 0 when no status
    /// icon was looked up.
    /// </summary>
    public class TableItem
    {
        public string Text
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }

        public int Icon
        {
            get;
            set;
        }

        public int ValueIcon
        {
            get;
            set;
        }
    }
}
