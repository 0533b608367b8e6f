/*
 * Shows one property on a landscape screen, with a tappable list of neighbourhood figures for the
 * area around it. OnCreate reads the "texttitle" and "id" extras, builds the navigation bar and
 * fetches a Summary on a background task. A continuation on the UI thread then runs LoadData,
 * which copies the property's coordinates and address into static CyrafenView fields and fills the
 * web view and text fields. It then builds list rows by reflecting over Summary's public
 * properties. A row tap uses the row's Id as an index into that same property array to choose
 * which detail screen to open.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using System.Reflection;


using com.cyrafen.mobile.Business;
using Android.Net;
using Android.Webkit;

namespace com.cyrafen.mobile
{
    //Remove title activity (Cyrafen Page)
    [Activity(Label = "PropertyDetail", ScreenOrientation = ScreenOrientation.Landscape, Theme = "@android:style/Theme.NoTitleBar")]
    public class PropertyDetail : Activity
    {
        /// <summary>
        /// Log tag passed to Common.Log when building the summary list fails.
        /// </summary>
        const string Tag = "com.cyrafen.mobile_PropertyDetailPage";
        #region "Constants"

        /// <summary>
        /// These values must equal Summary property names exactly, because rows and taps are
        /// matched on PropertyInfo.Name; a property whose name matches none of them gets no label,
        /// no icon and no tap action.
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

        //Crime
        const string AP = "A+";
        /// <summary>
        /// Letter grades that ConvertCrimeValue folds into the three risk labels below.
        /// </summary>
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

        #endregion

        #region Binding & Databinding
        /// <summary>
        /// Null until the background fetch in OnCreate assigns it; it is written on the worker
        /// thread and read by LoadData in the UI-thread continuation.
        /// </summary>
        private Summary summary;

        #endregion
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.PropertyDetail);
            // The title goes to the navigation bar and also seeds CityStateProperty, which
            // LoadData later replaces with the fetched "City, State".
            string title = Intent.GetStringExtra("texttitle");
            CyrafenView.CityStateProperty = Intent.GetStringExtra("texttitle");
            FindViewById<TextView>(Resource.Id.txtRadius).Text = string.Format("within {0} miles", Constants.RADIUS);
            Navigation_Bar.CreateNavigation(this, title,
                                FindViewById<TextView>(Resource.Id.txtPlace),
                                FindViewById<LinearLayout>(Resource.Id.layoutChaneLocation),
                                FindViewById<LinearLayout>(Resource.Id.layoutInstruction),
                                FindViewById<ImageButton>(Resource.Id.BtnChaneLocation),
                                FindViewById<ImageButton>(Resource.Id.BtnInstruction)
                                );

            FindViewById<ScrollView>(Resource.Id.layoutScroll).ScrollTo(0, 0);
            
            CyrafenView.loadingAnimation(this);
            // The continuation runs whether or not the fetch succeeded; if GetSummaryProperty
            // throws, summary stays null and LoadData shows the error dialog.
            Task.Factory.StartNew(() =>
            {
                // The "id" extra and Constants.RADIUS together select the summary to fetch.
                string idTrulia = Intent.GetStringExtra("id");
                summary = Common.GetSummaryProperty(
                            idTrulia,
                            Constants.RADIUS);
            }).ContinueWith(t =>
            {
                LoadData();
                // The loading overlay is hidden on both paths, after the data or the error dialog
                // is shown.
                FindViewById(Resource.Id.loading).Visibility = ViewStates.Invisible;
            }, TaskScheduler.FromCurrentSynchronizationContext());



            // The image and its title open the same map screen.
            FindViewById(Resource.Id.imageView1).Click += delegate
            {
                GotoSummaryMap();
            };
            FindViewById(Resource.Id.txtImageTitle).Click += delegate
            {
                GotoSummaryMap();
            };

        }

        private void GotoSummaryMap()
        {
            // With no connection the tap does nothing further here.
            if (!Helper.checkingInternetConnection(this, "connectivity"))
                return;
            // The map gets only these three flags; it takes the location from the CyrafenView
            // statics set in LoadData.
            Intent intentSub = new Intent(this, typeof(SummaryMap));
            intentSub.PutExtra("showOffender", true);
            intentSub.PutExtra("showSchool", true);
            intentSub.PutExtra("showDrugLab", true);
            StartActivity(intentSub);

        }

        /// <summary>
        /// Runs on the UI thread after the fetch; a null summary means nothing was found, and the
        /// screen is left with an error dialog.
        /// </summary>
        private void LoadData()
        {
            if (summary != null)
            {
                FindViewById(Resource.Id.layoutScroll).Visibility = ViewStates.Visible;

                // These shared CyrafenView fields are read by the screens opened from here, so
                // they are set before the list becomes tappable.
                CyrafenView._PropertyLatitude = this.summary.PropertyDetail.Latitude;
                CyrafenView._PropertyLongitude = this.summary.PropertyDetail.Longitude;

                CyrafenView.AddressProperty =
                    string.Format("{0} {1}, {2}",
                                  this.summary.PropertyDetail.FullAddress,
                                   this.summary.PropertyDetail.City,
                                   this.summary.PropertyDetail.State);

                // Replaces the value taken from the "texttitle" extra in OnCreate.
                CyrafenView.CityStateProperty =
                    this.summary.PropertyDetail.City + ", " + this.summary.PropertyDetail.State;
                CyrafenView.isProperty = true;

                GeoLocation geo = new GeoLocation();
                // A zero latitude or longitude counts as missing, and the address is geocoded
                // instead, off the UI thread.
                if (CyrafenView._PropertyLatitude == 0 || CyrafenView._PropertyLongitude == 0)
                {
                    // This task is not awaited, so the rows below are built before any geocoded
                    // result arrives; the statics are replaced only when both returned values are
                    // non-zero.
                    Task.Factory.StartNew(() =>
                    {
                        bool isResult = false;
                        geo = Common.GetGeoLocation(
                                                this.summary.PropertyDetail.FullAddress, 0, 0, ref isResult);
                        if (geo != null)
                        {
                            if (geo.Latitude != 0 && geo.Longitude != 0)
                            {
                                CyrafenView._PropertyLatitude = geo.Latitude;
                                CyrafenView._PropertyLongitude = geo.Longitude;
                            }
                        }
                    });
                }

                // Property header and web view first, then the tappable summary list.
                loadPropertyInfo(this.summary);


                addListSummary(summary);
            }
            else
            {
                // The dialog cannot be cancelled, so OK is the only way out; it finishes the
                // activity and then goes back.
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle("Error");
                builder.SetMessage("Your search didn't yield any results. Please try to be more specific and try again."); ;
                builder.SetCancelable(false);
                builder.SetPositiveButton("OK", delegate(object senderAlert, DialogClickEventArgs args)
                {
                    Finish();
                    OnBackPressed();
                });

                builder.Show();
            }
        }
        #region Load Data Binding


        /// <summary>
        /// Fills the street-view web view and the address, value and size fields from
        /// summary.PropertyDetail.
        /// </summary>
        private void loadPropertyInfo(Summary summary)
        {
            string UrlAddressImg = Constants.GetUrlImage(summary.PropertyDetail.FullAddress, summary.PropertyDetail.City, summary.PropertyDetail.State, Constants.RADIUS);

            // The placeholders [NearbyView], [fullUrl] and [address] are replaced below;
            // $(document).ready and createStreetMap must come from the NearbyView markup or from
            // files under the asset base URL.
            string str = @"
						[NearbyView]
						<script type=""text/javascript"">
							var urlimage=""[fullUrl]"";
					        $(document).ready(function() {
						        var myPano = createStreetMap('[address]');
						    });
						</script>						
						<img id=""imageview"" style=""width:100%;height:100%;-webkit-user-select: none;"" src=""abc.gif"">
						";
            // The image URL and address sit inside JavaScript string literals, so they are
            // escaped; the NearbyView markup is inserted as-is.
            str = str.Replace("[fullUrl]", EscapeJsString(UrlAddressImg));
            str = str.Replace("[NearbyView]", Constants.NearbyView());
            str = str.Replace("[address]", EscapeJsString(summary.PropertyDetail.FullAddress + " " + summary.PropertyDetail.City + ", " + summary.PropertyDetail.State));

            WebView mWebView = FindViewById<WebView>(Resource.Id.ImageId);
            mWebView.Settings.JavaScriptEnabled = true;
            mWebView.SetWebChromeClient(new WebChromeClient());
            mWebView.Settings.DomStorageEnabled = true;
            // With the asset folder as base URL, relative references such as abc.gif resolve
            // against the app's assets.
            mWebView.LoadDataWithBaseURL("file:///android_asset/", str, "text/html", "UTF-8", null);

            FindViewById<TextView>(Resource.Id.txtproAddress).Text = summary.PropertyDetail.FullAddress;
            FindViewById<TextView>(Resource.Id.txtCity).Text = string.Format("{0}, {1}", summary.PropertyDetail.City, summary.PropertyDetail.State);
            FindViewById<TextView>(Resource.Id.txtestimatedValue).Text = summary.PropertyDetail.estimatedValue;
            FindViewById<TextView>(Resource.Id.txtbeds).Text = summary.PropertyDetail.beds;
            FindViewById<TextView>(Resource.Id.txtbaths).Text = summary.PropertyDetail.baths;
            FindViewById<TextView>(Resource.Id.txtsquareFeet).Text = summary.PropertyDetail.squareFeet;
            FindViewById<TextView>(Resource.Id.txtlotSizeSqFt).Text = summary.PropertyDetail.lotSizeSqFt; 
            FindViewById<TextView>(Resource.Id.txtdescription).Text = summary.PropertyDetail.description;
            FindViewById<TextView>(Resource.Id.txtRadiusSummary).Text = string.Format("within {0} miles", Constants.RADIUS);   
        }

        private static string EscapeJsString(string value)
        {
            if (value == null)
                return string.Empty;
            var sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == ' ')
                    sb.Append(c);
                else
                    sb.AppendFormat("\\u{0:x4}", (int)c);
            }
            return sb.ToString();
        }
        #endregion


        #region Create list of data
        /// <summary>
        /// The try covers only building the list and attaching the handler; exceptions from a later
        /// tap are not caught here.
        /// </summary>
        private void addListSummary(Summary summary)
        {
            try
            {
                if (summary != null)
                {

                    List<TableItem> listitems = CreateItemList(summary);
                    ListView listview = FindViewById<ListView>(Resource.Id.listSummary);
                    SummaryListviewAdapter adapter = new SummaryListviewAdapter(this, listitems);
                    listview.Adapter = adapter;
                    // Each call adds another handler, so this relies on LoadData building the list
                    // once per screen.
                    listview.ItemClick += (sender, e) =>
                    {
                        if (!Helper.checkingInternetConnection(this, "connectivity"))
                        {
                            return;
                        }

                        // The switch and the StartActivity calls run on the worker thread; the
                        // UI-thread continuation after it does nothing.
                        Task.Factory.StartNew(() =>
                        {
                            Type type = summary.GetType();
                            // Assumes the adapter reports each row's position as its Id, and that
                            // GetProperties returns the order CreateItemList saw.
                            PropertyInfo prop = type.GetProperties()[e.Id];
                            switch (prop.Name)
                            {
                                case OFFENDER:
                                    Intent OffenderList = new Intent(this, typeof(OffendersList));
                                    StartActivity(OffenderList);
                                    break;
                                case SCHOOL:
                                    Intent SchoolList = new Intent(this, typeof(SchoolsList));
                                    StartActivity(SchoolList);
                                    break;
                                case UNEMPLOYMENT:
                                    Intent UnEmployment = new Intent(this, typeof(Unemployment));
                                    StartActivity(UnEmployment);
                                    break;
                                case CRIME:
                                    Intent Crime = new Intent(this, typeof(CrimeDetail));
                                    StartActivity(Crime);
                                    break;
                                case MEDIANPROPERTY:
                                    Intent EducationHousing = new Intent(this, typeof(PopulationDetail));
                                    StartActivity(EducationHousing);
                                    break;
                                case EARTHQUAKE_RISK:
                                    Intent EarthquakeRisk = new Intent(this, typeof(EarthquakeDetail));
                                    StartActivity(EarthquakeRisk);
                                    break;
                                case TORNADO_RISK:
                                    Intent TornadoRisk = new Intent(this, typeof(TornadoRiskDetail));
                                    StartActivity(TornadoRisk);
                                    break;
                                case DRUG_LAB_COUNT:
                                    Intent DrugLabCount = new Intent(this, typeof(DrugLabsList));
                                    StartActivity(DrugLabCount);
                                    break;
                                // Air quality, nearby properties and any other property open
                                // nothing.
                                default:
                                    break;
                            }
                        }).ContinueWith(t =>
                        {

                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    };
                }
            }
            catch (Exception ex)
            {
                Common.Log(Tag, "CreateSummaryList", ex.Message.ToString(), ex.ToString());
            }
        }
        /// <summary>
        /// Makes one row per public property of Summary except the last two in reflection order.
        /// For example, 12 properties give rows for indexes 0 to 9. With two or fewer properties
        /// the list is empty. GetRadius is a method, so it is never a row.
        /// </summary>
        public List<TableItem> CreateItemList(Summary data)
        {
            List<TableItem> item = new List<TableItem>();
            Type type = data.GetType();
            PropertyInfo[] properties = type.GetProperties();
            for (int i = 0; i < properties.Length - 2; i++)
            {
                var property = properties[i];
                var value = GetDisplayProperty(property, data);
                item.Add(value);
            }
            return item;
        }

        /// <summary>
        /// A+ through B map to Low, B- through C to Moderate, and C- through F to High. Any other
        /// text, including lowercase grades, gives an empty string. For example "B-" gives
        /// "Moderate".
        /// </summary>
        private string ConvertCrimeValue(string value)
        {
            string result = string.Empty;
            switch (value)
            {
                case AP:
                case A:
                case AM:
                case BP:
                case B:
                    result = LOW;
                    break;
                case BM:
                case CP:
                case C:
                    result = MODERATE;
                    break;
                case CM:
                case DP:
                case D:
                case DM:
                case F:
                    result = HIGH;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Returns a drawable id chosen from the raw value, or 0 for no icon. Unemployment, median
        /// value and unknown names always get 0.
        /// </summary>
        private int GetImageIcon(PropertyInfo propertyInfo, string data)
        {
            switch (propertyInfo.Name)
            {
                case OFFENDER:
                    // int.Parse throws on non-integer text; the exception passes through
                    // CreateItemList to the catch in addListSummary, and no adapter is set.
                    return ImageAlert.GetImageOffender(int.Parse(data));
                case SCHOOL:
                    return ImageAlert.GetImageSchoolSum(data);
                case UNEMPLOYMENT:
                    return 0;
                case CRIME:
                    // Crime grades go through the same helper as school values.
                    return ImageAlert.GetImageSchoolSum(data);
                case MEDIANPROPERTY:
                    return 0;
                case EARTHQUAKE_RISK:
                    return ImageAlert.GetImageRisk(data);
                case TORNADO_RISK:
                    return ImageAlert.GetImageRisk(data);
                case AIR_QUALITY:
                    return ImageAlert.GetImageAir(data);
                case DRUG_LAB_COUNT:
                    return ImageAlert.GetImageOffender(int.Parse(data));

                default:
                    return 0;
            }
        }
        /// <summary>
        /// Builds one row: label, category icon and value. The value icon comes from the raw value
        /// before any suffix or prefix is added. A null property value makes ToString throw, which
        /// addListSummary logs.
        /// </summary>
        private TableItem GetDisplayProperty(PropertyInfo propertyInfo, Summary data)
        {
            TableItem item = new TableItem();
            var value = propertyInfo.GetValue(data);
            item.Value = value.ToString();
            item.ValueIcon = GetImageIcon(propertyInfo, value.ToString());
            switch (propertyInfo.Name)
            {
                case OFFENDER:
                    item.Text = string.Format("Offenders ({0} miles)", data.GetRadius().ToString());
                    item.Icon = Resource.Drawable.iconsex_offender;
                    break;
                case SCHOOL:
                    item.Text = string.Format("Schools ({0} miles)", data.GetRadius().ToString());
                    item.Icon = Resource.Drawable.iconschools;
                    break;
                case UNEMPLOYMENT:
                    item.Text = "Unemployment";
                    item.Icon = Resource.Drawable.iconunemployment;
                    // Unemployment 5.2 is shown as "5.2%".
                    item.Value += "%"; ;
                    break;
                case CRIME:
                    item.Text = "Crime Risk";
                    item.Icon = Resource.Drawable.iconcrime;
                    // The grade is replaced by its label, so "C" shows as "Moderate".
                    item.Value = this.ConvertCrimeValue(value.ToString());
                    break;
                case MEDIANPROPERTY:
                    item.Text = "Median Home Value";
                    item.Icon = Resource.Drawable.iconhomecost;
                    // Median 250000 is shown as "$250000"; the number is not reformatted.
                    item.Value = "$" + item.Value;
                    break;
                case EARTHQUAKE_RISK:
                    item.Text = "Earthquake Risk";
                    item.Icon = Resource.Drawable.iconearthquakes;
                    break;
                case TORNADO_RISK:
                    item.Text = "Tornado Risk";
                    item.Icon = Resource.Drawable.icontornado;
                    break;
                case AIR_QUALITY:
                    item.Text = "Air Quality";
                    item.Icon = Resource.Drawable.iconair;
                    break;
                case DRUG_LAB_COUNT:
                    item.Text = string.Format("Former Drug Labs ({0} miles)", data.GetRadius().ToString());
                    item.Icon = Resource.Drawable.icon_drug;
                    break;
                // Has a label here, but because the last two properties are skipped it is only
                // shown if it falls within the listed range.
                case NEARBYPROPERTY:
                    item.Text = "Find Nearby Properties";
                    item.Icon = Resource.Drawable.FindNearbyProperties;
                    break;
            }
            return item;
        }
        #endregion

        /// <summary>
        /// Same effect as the OK delegate in LoadData: finish the activity, then go back. The
        /// signature matches a dialog button handler.
        /// </summary>
        void CloseOnOk(object senderAlert, DialogClickEventArgs args)
        {
            Finish();
            OnBackPressed();
        }
    }
}
