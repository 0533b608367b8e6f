/*
 * Shows one offender's detail screen: a header titled from the shared CyrafenView state, the photo
 * and attributes, two rows per offense, and a map with the offender and the searched point.
 * OnCreate reads the id, distance and name from the Intent on a background task and fetches the
 * record with Business.Common.GetOffenderDetail into the data field. It then continues on the UI
 * thread to run LoadData and hide the loading layer. LoadData must run after that fetch, because
 * every view it fills reads data. OnTouch keeps the enclosing ScrollView from taking over gestures
 * made inside the layout it is attached to.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Text;
using Android.Views;
using Android.Content.Res;
using Android.Graphics;
using System.Net;
using UrlImageViewHelper;

namespace com.cyrafen.mobile
{
    /// <summary>
    /// Activity locked to portrait with no title bar. It also receives touches on one inner layout
    /// through OnTouch.
    /// </summary>
    [Activity(Label = "OffenderDetail", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.NoTitleBar")]
    public class OffenderDetail : Activity, View.IOnTouchListener
    {
        private const string Tag = "com.cyrafen.mobile_OffenderDetailView";
        /// <summary>
        /// Set from the "Id" Intent extra on the background task, just before the fetch uses it.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Miles to display, from the "Distance" extra; 0 when the extra is absent.
        /// </summary>
        public float Distance { get; set; }
        private const string OFFENDER = "offender";
        private const string PIN = "Pin";

        /// <summary>
        /// Filled by the background fetch and read only afterwards, in LoadData and the link click
        /// handler.
        /// </summary>
        private Business.Offender data;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.OffenderDetailScreen);

            string title = "";

            // The title shows the property address when the shared view is in property mode, and
            // its stored title text otherwise.
            if (CyrafenView.isProperty)
            {
                title = CyrafenView.AddressProperty;
            }
            else
            {
                title = CyrafenView.texttitle;
            }

            Navigation_Bar.CreateNavigation(this, title, FindViewById<TextView>(Resource.Id.tvPath), FindViewById<LinearLayout>(Resource.Id.backlayout), FindViewById<LinearLayout>(Resource.Id.removeLayout), FindViewById<ImageButton>(Resource.Id.backbutton), FindViewById<ImageButton>(Resource.Id.removebutton));

            // The loading overlay appears here; the continuation hides layoutLoadingId once the
            // data is bound.
            CyrafenView.loadingAnimation(this);

            // A placeholder avatar is shown until LoadData swaps in the photo URL.
            FindViewById<ImageView>(Resource.Id.avatar).SetImageResource(Resource.Drawable.offenderAvatar);
            // The continuation is scheduled on the synchronization context captured here on the UI
            // thread, so LoadData can touch views. It runs whether or not the fetch succeeded. If
            // data is still null, LoadData's first access throws and its catch logs the error.
            Task.Factory.StartNew(() =>
            {
                Id = Intent.GetStringExtra("Id");
                Distance = Intent.GetFloatExtra("Distance", 0);
                // The name is shown at once, on the UI thread, while the detail is fetched.
                RunOnUiThread(() => FindViewById<TextView>(Resource.Id.name).Text = Intent.GetStringExtra("Name"));
                data = Business.Common.GetOffenderDetail(Id);
            })
            .ContinueWith(t =>
            {
                LoadData();
                FindViewById(Resource.Id.layoutLoadingId).Visibility = ViewStates.Gone;
            }, TaskScheduler.FromCurrentSynchronizationContext());

        }
        private void LoadData()
        {
            try
            {
                var imgAvatar = FindViewById<ImageView>(Resource.Id.avatar);
                // Loads the photo from its URL, keeping offenderAvatar as the placeholder.
                imgAvatar.SetUrlDrawable(data.PhotoUrl, Resource.Drawable.offenderAvatar);
                var tvLabel = FindViewById<TextView>(Resource.Id.lblNumberOfOffense);
                var tvValue = FindViewById<TextView>(Resource.Id.offenderaddress);
                FindViewById<TextView>(Resource.Id.offenderaddress).Text = data.Address;
                // Formats two decimals followed by the unit, e.g. 1.256 gives "1.26 Miles Away".
                FindViewById<TextView>(Resource.Id.distance).Text = string.Format("{0} Miles Away", string.Format("{0:0.00}", Distance));
                FindViewById<TextView>(Resource.Id.race).Text = data.Race;
                FindViewById<TextView>(Resource.Id.sex).Text = data.Sex;
                FindViewById<TextView>(Resource.Id.eyes).Text = data.Eyes;
                FindViewById<TextView>(Resource.Id.hair).Text = data.Hair;
                FindViewById<TextView>(Resource.Id.height).Text = data.Height;
                FindViewById<TextView>(Resource.Id.dob).Text = data.DOB.ToShortDateString();
                //(Statutes)-(Date Convicted)
                for (int i = 0; i < data.Offenses.Count; i++)
                {
                    // Each offense adds two horizontal rows to layoutOfence: "Offense / Statute:"
                    // with its text, and "Date Convicted:" with its date. Labels and values reuse
                    // the layout parameters of lblNumberOfOffense and offenderaddress, so they
                    // line up with the fixed fields above.
                    LinearLayout ll = new LinearLayout(this);
                    ll.Orientation = Android.Widget.Orientation.Horizontal;
                    ll.SetPadding(0, 10, 0, 0);
                    TextView tv = new TextView(this);
                    tv.Text = "Offense / Statute:";
                    tv.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(Color.Rgb(49, 49, 49)));
                    tv.LayoutParameters = tvLabel.LayoutParameters;
                    ll.AddView(tv);

                    TextView tvStatute = new TextView(this);
                    // The statute text is HTML-decoded, so "&amp;" shows as "&".
                    tvStatute.Text = WebUtility.HtmlDecode(data.Offenses[i].Statute);
                    tvStatute.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(Color.Rgb(49, 49, 49)));
                    tvStatute.LayoutParameters = tvValue.LayoutParameters;
                    tvStatute.SetPadding(20, 0, 0, 0);
                    ll.AddView(tvStatute);

                    FindViewById<LinearLayout>(Resource.Id.layoutOfence).AddView(ll);

                    LinearLayout ll1 = new LinearLayout(this);
                    ll1.Orientation = Android.Widget.Orientation.Horizontal;
                    ll1.SetPadding(0, 10, 0, 0);
                    TextView tv1 = new TextView(this);
                    tv1.Text = "Date Convicted:";
                    tv1.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(Color.Rgb(49, 49, 49)));
                    tv1.LayoutParameters = tvLabel.LayoutParameters;
                    ll1.AddView(tv1);

                    TextView tvConvicted = new TextView(this);
                    tvConvicted.Text = data.Offenses[i].Convicted.ToShortDateString();
                    tvConvicted.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(Color.Rgb(49, 49, 49)));
                    tvConvicted.LayoutParameters = tvValue.LayoutParameters;
                    tvConvicted.SetPadding(20, 0, 0, 0);
                    ll1.AddView(tvConvicted);

                    FindViewById<LinearLayout>(Resource.Id.layoutOfence).AddView(ll1);
                }

                FindViewById<TextView>(Resource.Id.tvOffenderAlias).Text = data.Aliases;

                // The markers and the camera move are skipped when the fragment returns no map.
                MapFragment mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);
                GoogleMap map = mapFragment.Map;
                if (map != null)
                {
                    MarkerOptions mo = new MarkerOptions();
                    mo.SetPosition(new LatLng(data.Latitude, data.Longitude));
                    mo.SetTitle(data.Address);
                    mo.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.new_offendermarker));
                    map.AddMarker(mo);

                    MarkerOptions moSearch = new MarkerOptions();
                    moSearch.SetPosition(new LatLng(CyrafenView._Latitude, CyrafenView._Longitude));
                    moSearch.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.new_map_flag_1));
                    map.AddMarker(moSearch);

                    // The bounds are the min and max of both points' coordinates. For example,
                    // offender (33.1, -97.2) and search point (33.0, -97.0) give southwest (33.0,
                    // -97.2) and northeast (33.1, -97.0). The camera fits these bounds inside the
                    // map view's measured size with 150 px padding.
                    var southWest = new LatLng(Math.Min(data.Latitude, CyrafenView._Latitude), Math.Min(data.Longitude, CyrafenView._Longitude));
                    var northEast = new LatLng(Math.Max(data.Latitude, CyrafenView._Latitude), Math.Max(data.Longitude, CyrafenView._Longitude));
                    map.MoveCamera(CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(southWest, northEast), mapFragment.View.MeasuredWidth, mapFragment.View.MeasuredHeight, 150));
                }


                // Tapping the label opens data.Link with ACTION_VIEW, in whatever app handles that
                // URI.
                FindViewById<TextView>(Resource.Id.label).Click += (sender, args) =>
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse(data.Link);
                    Intent intent = new Intent(Intent.ActionView, uri);
                    StartActivity(intent);
                };
                FindViewById<LinearLayout>(Resource.Id.wrapvcontent).SetOnTouchListener(this);
            }
            catch (Exception ex)
            {
                Business.Common.Log(Tag, "LoadData", ex.Message.ToString(), ex.ToString());
            }
        }
        /// <summary>
        /// Down and Move ask the ScrollView not to intercept, so drags inside the content stay
        /// there instead of scrolling the page; Up hands interception back. Down and Move return
        /// false so the touched view still handles the event. Up returns true, and every other
        /// action, Cancel included, also returns true and leaves the flag unchanged.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            MotionEventActions eventaction = e.Action;
            ScrollView _scrlMainView = FindViewById<ScrollView>(Resource.Id.mainView);
            switch (eventaction)
            {
                case MotionEventActions.Down:
                    _scrlMainView.RequestDisallowInterceptTouchEvent(true);
                    return false;
                case MotionEventActions.Up:
                    _scrlMainView.RequestDisallowInterceptTouchEvent(false);
                    return true;
                case MotionEventActions.Move:
                    _scrlMainView.RequestDisallowInterceptTouchEvent(true);
                    return false;
                default:
                    return true;
            }
        }
    }
}
