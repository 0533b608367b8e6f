/*
 * Shows one drug lab's details and a map with two markers: the lab, and the place that was
 * searched. The lab comes from CyrafenView.SelectedDrugLab and the search point from CyrafenView's
 * static coordinates, so both must be set before this activity starts. The map camera is fitted to
 * the box that holds both points.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using com.cyrafen.mobile.Business;

namespace com.cyrafen.mobile
{
    /// <summary>
    /// Shows the drug lab chosen in the list or on the map (CyrafenView.SelectedDrugLab), with a map
    /// of the lab and the searched place.
    /// </summary>
    [Activity(Label = "DrugLabsDetailActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.NoTitleBar")]
    public class DrugLabsDetailActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.DrugLabsDetail);

            // When the search was for a property, the header shows that property's address;
            // otherwise it shows the stored title.
            string title = CyrafenView.isProperty ? CyrafenView.AddressProperty : CyrafenView.texttitle;
            Navigation_Bar.CreateNavigation(this, title, FindViewById<TextView>(Resource.Id.txtHeadertitle), FindViewById<LinearLayout>(Resource.Id.linear_back), FindViewById<LinearLayout>(Resource.Id.linear_Map), FindViewById<ImageButton>(Resource.Id.bnt_Cancel), FindViewById<ImageButton>(Resource.Id.bnt_Map));

            // The selection must be set before launch, because a null here makes the next line
            // throw.
            DrugLab data = CyrafenView.SelectedDrugLab;
            FindViewById<TextView>(Resource.Id.txtDrugAddress).Text = data.Address;
            FindViewById<TextView>(Resource.Id.txtDrugCityState).Text = string.Format("{0}, {1}", data.City, data.State);
            FindViewById<TextView>(Resource.Id.txtDrugDate).Text = "Seizure Date: " + data.Meth_Date;
            FindViewById<TextView>(Resource.Id.txtDrugDistance).Text = Constants.DistanceMile(data.Distance);

            MapFragment mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);
            // The map can be null, and then the markers and camera are skipped, so only the text
            // fields are filled.
            GoogleMap map = mapFragment.Map;
            if (map != null)
            {
                MarkerOptions mo = new MarkerOptions();
                mo.SetPosition(new LatLng(data.Latitude, data.Longitude));
                mo.SetTitle(data.Address);
                mo.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.pinhouse));
                map.AddMarker(mo);

                MarkerOptions moSearch = new MarkerOptions();
                moSearch.SetPosition(new LatLng(CyrafenView._Latitude, CyrafenView._Longitude));
                moSearch.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.new_map_flag_1));
                map.AddMarker(moSearch);

                // Each corner is taken axis by axis, so the box is valid whichever point lies
                // further north or east. For example, a lab at (40.1, -83.2) and a search at
                // (39.9, -83.0) give southwest (39.9, -83.2) and northeast (40.1, -83.0).
                var southWest = new LatLng(Math.Min(data.Latitude, CyrafenView._Latitude), Math.Min(data.Longitude, CyrafenView._Longitude));
                var northEast = new LatLng(Math.Max(data.Latitude, CyrafenView._Latitude), Math.Max(data.Longitude, CyrafenView._Longitude));
                // The overload with an explicit width and height sets the camera without waiting
                // for the map's own layout. It takes the fragment view's measured size and keeps
                // 150 pixels of padding on every side.
                map.MoveCamera(CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(southWest, northEast), mapFragment.View.MeasuredWidth, mapFragment.View.MeasuredHeight, 150));
            }
        }
    }
}
