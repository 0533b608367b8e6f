/*
 * Shows one school's detail screen. It displays grade badges for total, math, language and
 * science, plus enrollment, grades served, phone, address, distance, and a map with the school and
 * the search point. OnCreate reads the id, name and distance extras on a background task and
 * fetches the record with Business.Common.GetSchoolDetail. It then continues on the UI thread to
 * run LoadData and hide the loading layer. Camera fitting waits for OnGlobalLayout, which LoadData
 * registers after adding the markers, so the map view has its measured size by then.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Views;
namespace com.cyrafen.mobile
{
    [Activity(Label = "SchoolDetail", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.NoTitleBar")]
    public class SchoolDetail : Activity, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Set by the background fetch; LoadData and OnGlobalLayout read it only afterwards.
        /// </summary>
        Business.SchoolDetail data;
        float distance;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SchoolDetailScreen);

            string title = "";

            if (CyrafenView.isProperty)
            {
                title = CyrafenView.AddressProperty;
            }
            else
            {
                title = CyrafenView.texttitle;
            }

            Navigation_Bar.CreateNavigation(this, title, FindViewById<TextView>(Resource.Id.tvPath), FindViewById<LinearLayout>(Resource.Id.backlayout), FindViewById<LinearLayout>(Resource.Id.removeLayout), FindViewById<ImageButton>(Resource.Id.backbutton), FindViewById<ImageButton>(Resource.Id.removebutton));


            // Splits the screen width into four detail columns, the last one 5 px wider; a 1080 px
            // display gives 270, 270, 270 and 275.
            int intWidth = WindowManager.DefaultDisplay.Width;
            FindViewById<LinearLayout>(Resource.Id.DetailLayout).LayoutParameters.Width = intWidth / 4;
            FindViewById<LinearLayout>(Resource.Id.DetailLayout1).LayoutParameters.Width = intWidth / 4;
            FindViewById<LinearLayout>(Resource.Id.DetailLayout2).LayoutParameters.Width = intWidth / 4;
            FindViewById<LinearLayout>(Resource.Id.DetailLayout3).LayoutParameters.Width = (intWidth / 4) + 5;


            CyrafenView.loadingAnimation(this);
            
            Task.Factory.StartNew(() =>
            {
                // These extras use the lowercase keys "id" and "distance", while the name uses
                // "Name".
                var Id = Intent.GetStringExtra("id");
                distance = Intent.GetFloatExtra("distance", 0);
                RunOnUiThread(() => FindViewById<TextView>(Resource.Id.schoolname).Text = "School: " + Intent.GetStringExtra("Name"));
                data = Business.Common.GetSchoolDetail(Id);
            })
            .ContinueWith(t =>
            {
                LoadData();
                FindViewById(Resource.Id.layoutLoadingId).Visibility = ViewStates.Gone;
            }, TaskScheduler.FromCurrentSynchronizationContext()
            );
        }
        private void LoadData()
        {            
            try
            {
                // The phone digits are parsed as a number and reformatted, e.g. "5551234567"
                // becomes "(555) 123-4567". Text that does not parse throws, and the empty catch
                // leaves the original string in place.
                data.SchoolContact = string.Format("{0:(###) ###-####}", double.Parse(data.SchoolContact));
            }
            catch (Exception) { }
            // Joins address, city, state and zip, with commas before city and state and a space
            // before zip.
            string address = string.Format("{0}, {1}, {2} {3}", data.Address, data.City, data.State, data.Zip);
            // Each badge comes from ImageAlert.GetImageSchool, so missing or unknown grades show
            // the blank badge.
            FindViewById<ImageView>(Resource.Id.NumberageView).SetImageResource(ImageAlert.GetImageSchool(data.TotalGradeSchool));
            FindViewById<ImageView>(Resource.Id.AgeView).SetImageResource(ImageAlert.GetImageSchool(data.MathGradeSchool));
            FindViewById<ImageView>(Resource.Id.housesholdIncoView).SetImageResource(ImageAlert.GetImageSchool(data.LaGradeSchool));
            FindViewById<ImageView>(Resource.Id.loanToValueView).SetImageResource(ImageAlert.GetImageSchool(data.ScienceGradeSchool));
            FindViewById<TextView>(Resource.Id.tvEnroll).Text = data.Enrollment;
            FindViewById<TextView>(Resource.Id.tvGrade).Text = data.SchoolGrades;
            FindViewById<TextView>(Resource.Id.tvContact).Text = data.SchoolContact;
            FindViewById<TextView>(Resource.Id.tvAddrs).Text = address;
            FindViewById<TextView>(Resource.Id.tvDistance).Text = string.Format("{0:0.00}", distance) + " Miles Away";
            MapFragment mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);
            GoogleMap map = mapFragment.Map;
            if (map != null)
            {
                MarkerOptions mo = new MarkerOptions();
                mo.SetPosition(new LatLng(data.Latitude, data.Longitude));
                mo.SetTitle(address);
                mo.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.new_schoolmarker));
                map.AddMarker(mo);

                MarkerOptions moSearch = new MarkerOptions();
                moSearch.SetPosition(new LatLng(CyrafenView._Latitude, CyrafenView._Longitude));
                moSearch.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.new_map_flag_1));
                map.AddMarker(moSearch);

                // The listener stays registered, so every later global layout re-fits the camera
                // to both markers.
                mapFragment.View.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            }

        }

        /// <summary>
        /// Fits the min/max bounds of both points into the map view's measured size with 150 px
        /// padding. For example, school (30.2, -97.8) and search point (30.3, -97.7) give southwest
        /// (30.2, -97.8) and northeast (30.3, -97.7). The map is not null-checked here because the
        /// listener is added only after LoadData found one.
        /// </summary>
        public void OnGlobalLayout()
        {
            MapFragment mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);
            GoogleMap map = mapFragment.Map;
            var southWest = new LatLng(Math.Min(data.Latitude, CyrafenView._Latitude), Math.Min(data.Longitude, CyrafenView._Longitude));
            var northEast = new LatLng(Math.Max(data.Latitude, CyrafenView._Latitude), Math.Max(data.Longitude, CyrafenView._Longitude));
            map.MoveCamera(CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(southWest, northEast), mapFragment.View.MeasuredWidth, mapFragment.View.MeasuredHeight, 150));
        }
    }
}
