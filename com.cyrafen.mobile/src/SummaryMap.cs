/*
 * Shows a landscape Google Map centred on the searched place or property. Five pin layers
 * (offenders, schools, drug labs, tornadoes, earthquakes) can be switched on and off, each from a
 * row in the layout. Start values come from Intent boolean extras and static CyrafenView fields.
 * Each layer loader fetches its list once on a background task, then on the UI thread creates
 * markers and records each marker id against its data object in markerData; after that, toggling
 * only changes marker visibility. markerData feeds the custom info window and the tap-through to
 * detail screens, and Refresh re-centres on the camera, resets every cache and reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using com.cyrafen.mobile.Business;
using Android.Graphics.Drawables;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace com.cyrafen.mobile
{
    /// <summary>
    /// The activity is locked to landscape and is itself the map's info-window adapter, info-window
    /// click listener and the touch listener of the map-size bar.
    /// </summary>
    [Activity(Label = "SummaryMap", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Landscape, Theme = "@android:style/Theme.NoTitleBar")]
    public class SummaryMap : Activity, GoogleMap.IInfoWindowAdapter, GoogleMap.IOnInfoWindowClickListener, global::Android.Views.View.IOnTouchListener
    {
        #region Private Properties
        /// <summary>
        /// Each flag says whether a layer is wanted right now. The checkbox rows flip it, and the
        /// continuations read it again, so a layer switched off during its fetch is not drawn.
        /// </summary>
        private bool showOffender;
        private bool showTornados;
        private bool showSchool;
        private bool showDrugLab;
        private bool showEarthquake;
        /// <summary>
        /// True while the map is expanded, which hides baseLayout; flipped only by
        /// Collapse_OnClick.
        /// </summary>
        private bool showBigMap;

        /// <summary>
        /// Centre and text passed to every Common fetch; InitData sets all three, and
        /// Refresh_OnClick changes only the coordinates.
        /// </summary>
        private string mapSearchText { get; set; }
        private double mapLat { get; set; }
        private double mapLong { get; set; }

        /// <summary>
        /// Fetched results per layer, null until the first fetch; a non-empty list counts as cached
        /// and is not fetched again, while an empty one is fetched again on the next toggle.
        /// </summary>
        private List<Offender> offenders;
        private List<School> schools;
        private List<DrugLab> drugLabs;
        private List<PointTornado> tornados;
        private List<PointEarthquake> earthquakes;

        /// <summary>
        /// Markers per layer; an empty list means the pins have not been created yet, and a
        /// non-empty one is only shown or hidden afterwards.
        /// </summary>
        private List<Marker> offenderMarkers;
        private List<Marker> schoolMarkers;
        private List<Marker> drugLabMarkers;
        private List<Marker> tornadoMarkers;
        private List<Marker> earthquakeMarkers;

        /// <summary>
        /// Maps a layer marker's Id to the Offender, School, DrugLab, PointTornado or
        /// PointEarthquake it shows; the centre search pin is never added.
        /// </summary>
        private Dictionary<string, object> markerData;

        #endregion


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must be set before any FindViewById call below or in SetupUI and the
            // loaders.
            SetContentView(Resource.Layout.searchsummarymap);

            // InitData must run first: it fills mapLat, mapLong and mapSearchText for the search
            // pin and creates the marker lists that the loaders' hide branches iterate.
            InitData();
            // Centre pin: with center true the marker is not stored in any list, so a null list is
            // allowed here, and the camera moves onto it.
            AddMapMarker(null, mapLat, mapLong, mapSearchText, Resource.Drawable.pinsearchblue, true);

            MapFragment mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);
            GoogleMap mapView = mapFragment.Map;
            // Registering this instance routes info-window building to GetInfoContents and taps on
            // a popup to OnInfoWindowClick.
            mapView.SetInfoWindowAdapter(this);
            mapView.SetOnInfoWindowClickListener(this);
            mapView.UiSettings.ZoomControlsEnabled = false;


            // The title shows the property address in property mode and the current title text
            // otherwise.
            string addr = "";
            if (CyrafenView.isProperty)
                addr = CyrafenView.AddressProperty;
            else
                addr = CyrafenView.texttitle;
            Navigation_Bar.CreateNavigation(this, addr, FindViewById<TextView>(Resource.Id.TitleLabel), FindViewById<LinearLayout>(Resource.Id.mapLayout), FindViewById<LinearLayout>(Resource.Id.Layout1), FindViewById<ImageButton>(Resource.Id.mapButton), FindViewById<ImageButton>(Resource.Id.portfolioButton));

            SetupUI();
            // Starts a fetch for every layer whose Intent flag was true; the others only set their
            // indicator to white.
            LoadData();
        }

        private void InitData()
        {
            // A missing extra gives false, so the layer starts off.
            showOffender = Intent.GetBooleanExtra("showOffender", false);
            showTornados = Intent.GetBooleanExtra("showTornados", false);
            showSchool = Intent.GetBooleanExtra("showSchool", false);
            showDrugLab = Intent.GetBooleanExtra("showDrugLab", false);
            showEarthquake = Intent.GetBooleanExtra("showEarthquake", false);

            // Property mode takes its centre from the property fields and search mode from the
            // search fields; the two sets are kept apart in CyrafenView.
            if (CyrafenView.isProperty)
            {
                mapSearchText = CyrafenView.AddressProperty;
                mapLat = CyrafenView._PropertyLatitude;
                mapLong = CyrafenView._PropertyLongitude;
            }
            else
            {
                mapSearchText = CyrafenView.searchtext;
                mapLat = CyrafenView._Latitude;
                mapLong = CyrafenView._Longitude;
            }

            offenderMarkers = new List<Marker>();
            schoolMarkers = new List<Marker>();
            drugLabMarkers = new List<Marker>();
            tornadoMarkers = new List<Marker>();
            earthquakeMarkers = new List<Marker>();

            markerData = new Dictionary<string, object>();
        }

        private void SetupUI()
        {
            var mapSizeButton = FindViewById<LinearLayout>(Resource.Id.map_navigation);
            mapSizeButton.SetOnTouchListener(this);

            FindViewById<ImageView>(Resource.Id.collapseImage).Click += Collapse_OnClick;

            // Refreshing to the camera position is offered only in search mode. In property mode
            // the controls are made Invisible, which keeps their space in the layout, unlike Gone.
            if (!CyrafenView.isProperty)
            {
                FindViewById<TextView>(Resource.Id.refreshLocationText).Click += Refresh_OnClick;
                FindViewById<ImageButton>(Resource.Id.refreshLocationButton).Click += Refresh_OnClick;
            }
            else
            {
                FindViewById<TextView>(Resource.Id.refreshLocationText).Visibility = ViewStates.Invisible;
                FindViewById<ImageButton>(Resource.Id.refreshLocationButton).Visibility = ViewStates.Invisible;
            }

            BindCheckboxEvent();
        }

        #region TouchMap layout
        /// <summary>
        /// Every action is logged; Up returns false and all other actions return true, and
        /// returning true for Down makes Android send the rest of the gesture to this listener.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            var action = e.Action;

            System.Console.WriteLine(action);

            switch (action)
            {
                case MotionEventActions.Down:
                    {
                        break;
                    }
                case MotionEventActions.Up:
                    {
                        return false;
                    }
                case MotionEventActions.Move:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return true;
        }
        #endregion

        #region UI events
        /// <summary>
        /// Flips between the expanded map, with baseLayout Gone and the inverted button image, and
        /// the normal split view.
        /// </summary>
        private void Collapse_OnClick(object sender, EventArgs e)
        {
            showBigMap = !showBigMap;

            var img = (ImageView)sender;
            var baselayout = FindViewById<LinearLayout>(Resource.Id.baseLayout);

            if (showBigMap)
            {
                img.SetImageResource(Resource.Drawable.btnsummaryinvert);
                baselayout.Visibility = ViewStates.Gone;
            }
            else
            {
                img.SetImageResource(Resource.Drawable.btnsummary);
                baselayout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Refreshes only if the camera target differs, by exact double comparison, from the stored
        /// search coordinates; otherwise nothing happens.
        /// </summary>
        private void Refresh_OnClick(object sender, EventArgs e)
        {
            MapFragment mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);
            GoogleMap mapView = mapFragment.Map;

            if (mapView.CameraPosition.Target.Latitude != CyrafenView._Latitude || mapView.CameraPosition.Target.Longitude != CyrafenView._Longitude)
            {
                // The camera's centre becomes the new query centre for every layer fetch;
                // mapSearchText is left as it was.
                mapLat = mapView.CameraPosition.Target.Latitude;
                mapLong = mapView.CameraPosition.Target.Longitude;

                // Clear removes every marker, the search pin included, so all marker lists and
                // markerData are replaced below to match the empty map.
                mapView.Clear();

                // The pin takes the title current before the reverse lookup below.
                AddMapMarker(null, mapLat, mapLong, CyrafenView.texttitle, Resource.Drawable.pinsearchblue, true);

                // The new center is written back to the shared CyrafenView state, so other
                // screens and the next comparison above see the panned position.
                CyrafenView._Latitude = mapLat;
                CyrafenView._Longitude = mapLong;

                // Reverse lookup of the new centre; if it returns null, citytext keeps its earlier
                // value and that value is still copied into the title and search text.
                var geoPosition = Common.GetLocationByGeo(CyrafenView._Latitude, CyrafenView._Longitude);
                if (geoPosition != null)
                {
                    CyrafenView.citytext = geoPosition.City + ", " + geoPosition.State;
                }

                CyrafenView.texttitle = CyrafenView.citytext;
                CyrafenView.searchtext = CyrafenView.citytext; 
                FindViewById<TextView>(Resource.Id.TitleLabel).Text = CyrafenView.texttitle;

                // Fresh empty lists make each loader's empty check fetch again for the new centre
                // instead of reusing the old results.
                offenders = new List<Offender>();
                schools = new List<School>();
                drugLabs = new List<DrugLab>();
                tornados = new List<PointTornado>();
                earthquakes = new List<PointEarthquake>();

                // Empty marker lists make the loaders build new pins; the old Marker objects were
                // already removed by Clear.
                offenderMarkers = new List<Marker>();
                schoolMarkers = new List<Marker>();
                drugLabMarkers = new List<Marker>();
                tornadoMarkers = new List<Marker>();
                earthquakeMarkers = new List<Marker>();

                markerData = new Dictionary<string, object>();

                // Only layers whose flags are on fetch again; layers that are off just walk their
                // new empty marker lists.
                LoadData();
            }
        }
        #endregion

        #region Load data
        /// <summary>
        /// The five loaders each start their own task, so their fetches and UI continuations finish
        /// in any order.
        /// </summary>
        private void LoadData()
        {
            LoadOffender();
            LoadSchool();
            LoadDrugLab();
            LoadTornado();
            LoadEarthquake();
        }

        /// <summary>
        /// One call either shows or hides the offender layer, depending on showOffender. Trace:
        /// first on fetches and builds pins; off hides them; on again skips the fetch (the list is
        /// non-empty) and only makes the pins visible. If the fetch gives an empty list, the next
        /// on fetches again.
        /// </summary>
        private void LoadOffender()
        {
            var img = FindViewById<ImageView>(Resource.Id.loadImageOffender);
            // White means off or loading; a layer colour is set only when its pins are on the map.
            img.SetBackgroundColor(Color.White);

            if (showOffender)
            {
                img.SetImageResource(Resource.Drawable.progressanimation);
                // The cast relies on progressanimation being a frame animation drawable; the
                // continuation swaps in summaryImage to end it.
                AnimationDrawable frameAnimation = (AnimationDrawable)img.Drawable;
                frameAnimation.Start();

                // The background task reads and writes the same fields that the UI thread changes
                // through toggles and Refresh.
                Task.Factory.StartNew(() =>
                {
                    var seeMore = "";
                    // The flag is checked again because the user may have switched the layer off
                    // before the task started.
                    if (showOffender)
                        if (offenders == null || offenders.Count == 0)
                        {
                            offenders = Common.GetOffendersList(mapSearchText, mapLat, mapLong, Constants.RADIUS, ref seeMore);
                        }
                }).ContinueWith((Task t) =>
                {
                    // The layer may have been switched off while the fetch ran: then no pin is
                    // added or shown, and the spinner stops.
                    if (!showOffender)
                    {
                        img.SetImageResource(Resource.Drawable.summaryImage);
                        return;
                    }
                    // Pins are created only once; later turns of the layer only flip visibility on
                    // the existing markers.
                    if (offenderMarkers == null || offenderMarkers.Count == 0)
                    {
                        foreach (Offender offender in offenders)
                        {
                            AddMapMarker(offenderMarkers, offender.Latitude, offender.Longitude, offender.Address, Resource.Drawable.pinholocaust, false);
                            // Last() is the marker AddMapMarker has just appended, so each marker
                            // Id is paired with the record it was built from.
                            markerData.Add(offenderMarkers.Last().Id, offender);
                        }
                    }
                    else
                    {
                        foreach (var marker in offenderMarkers)
                            marker.Visible = true;
                    }
                    img.SetImageResource(Resource.Drawable.summaryImage);
                    img.SetBackgroundColor(Color.Rgb(183, 66, 0));
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // Hiding leaves markers and data in place, so turning the layer on again needs no
                // fetch.
                img.SetBackgroundColor(Color.White);
                foreach (var marker in offenderMarkers)
                    marker.Visible = false;
            }
        }

        /// <summary>
        /// Same show/hide and caching pattern as LoadOffender, for schools, with school pins and
        /// its own indicator colour.
        /// </summary>
        private void LoadSchool()
        {
            var img = FindViewById<ImageView>(Resource.Id.loadImageSchool);
            img.SetBackgroundColor(Color.White);

            if (showSchool)
            {
                img.SetImageResource(Resource.Drawable.progressanimation);
                AnimationDrawable frameAnimation = (AnimationDrawable)img.Drawable;
                frameAnimation.Start();

                Task.Factory.StartNew(() =>
                {
                    var seeMore = "";
                    if (showSchool)
                        if (schools == null || schools.Count == 0)
                        {
                            schools = Common.GetSchoolList(mapSearchText, mapLat, mapLong, Constants.RADIUS, ref seeMore);
                        }

                }).ContinueWith((Task t) =>
                {
                    if (!showSchool)
                    {
                        img.SetImageResource(Resource.Drawable.summaryImage);
                        return;
                    }
                    if (schoolMarkers == null || schoolMarkers.Count == 0)
                    {
                        foreach (School school in schools)
                        {
                            AddMapMarker(schoolMarkers, school.Latitude, school.Longitude, school.Address, Resource.Drawable.pinschool, false);
                            markerData.Add(schoolMarkers.Last().Id, school);
                        }
                    }
                    else
                    {
                        foreach (var marker in schoolMarkers)
                            marker.Visible = true;
                    }
                    img.SetImageResource(Resource.Drawable.summaryImage);
                    img.SetBackgroundColor(Color.Rgb(184, 106, 0));
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                img.SetBackgroundColor(Color.White);
                foreach (var marker in schoolMarkers)
                    marker.Visible = false;
            }
        }

        /// <summary>
        /// Same pattern for drug labs; this fetch takes no seeMore argument.
        /// </summary>
        private void LoadDrugLab()
        {
            var img = FindViewById<ImageView>(Resource.Id.loadImageDrug);
            img.SetBackgroundColor(Color.White);

            if (showDrugLab)
            {
                img.SetImageResource(Resource.Drawable.progressanimation);
                AnimationDrawable frameAnimation = (AnimationDrawable)img.Drawable;
                frameAnimation.Start();

                Task.Factory.StartNew(() =>
                {
                    if (showDrugLab)
                        if (drugLabs == null || drugLabs.Count == 0)
                        {
                            drugLabs = Common.GetDrugLabList(mapSearchText, mapLat, mapLong, Constants.RADIUS);
                        }
                }).ContinueWith((Task t) =>
                {
                    if (!showDrugLab)
                    {
                        img.SetImageResource(Resource.Drawable.summaryImage);
                        return;
                    }
                    if (drugLabMarkers == null || drugLabMarkers.Count == 0)
                    {
                        foreach (var drugLab in drugLabs)
                        {
                            AddMapMarker(drugLabMarkers, drugLab.Latitude, drugLab.Longitude, drugLab.Address, Resource.Drawable.pinhouse, false);
                            markerData.Add(drugLabMarkers.Last().Id, drugLab);
                        }
                    }
                    else
                    {
                        foreach (var marker in drugLabMarkers)
                            marker.Visible = true;
                    }
                    img.SetImageResource(Resource.Drawable.summaryImage);
                    img.SetBackgroundColor(Color.Rgb(0, 23, 134));
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                img.SetBackgroundColor(Color.White);
                foreach (var marker in drugLabMarkers)
                    marker.Visible = false;
            }
        }

        /// <summary>
        /// Same pattern for tornadoes; the points come from the result's liPoints, and each pin's
        /// title is the event date.
        /// </summary>
        private void LoadTornado()
        {
            var img = FindViewById<ImageView>(Resource.Id.loadImageTornado);
            img.SetBackgroundColor(Color.White);

            if (showTornados)
            {
                img.SetImageResource(Resource.Drawable.progressanimation);
                AnimationDrawable frameAnimation = (AnimationDrawable)img.Drawable;
                frameAnimation.Start();

                Task.Factory.StartNew(() =>
                {
                    if(showTornados)
                        if (tornados == null || tornados.Count == 0)
                        {
                            tornados = Common.GetTornado(mapSearchText, mapLat, mapLong, Constants.RADIUS).liPoints;
                        }
                }).ContinueWith((Task t) =>
                {
                    if (!showTornados)
                    {
                        img.SetImageResource(Resource.Drawable.summaryImage);
                        return;
                    }
                    if (tornadoMarkers == null || tornadoMarkers.Count == 0)
                    {
                        foreach (var tornado in tornados)
                        {
                            AddMapMarker(tornadoMarkers, tornado.Latitude, tornado.Longitude, tornado.Date, Resource.Drawable.pintripod, false);
                            markerData.Add(tornadoMarkers.Last().Id, tornado);
                        }
                    }
                    else
                    {
                        foreach (var marker in tornadoMarkers)
                            marker.Visible = true;
                    }
                    img.SetImageResource(Resource.Drawable.summaryImage);
                    img.SetBackgroundColor(Color.Rgb(0, 133, 148));
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                img.SetBackgroundColor(Color.White);
                foreach (var marker in tornadoMarkers)
                    marker.Visible = false;
            }
        }

        /// <summary>
        /// Same pattern for earthquakes, using liPoints and the date as the pin title.
        /// </summary>
        private void LoadEarthquake()
        {
            var img = FindViewById<ImageView>(Resource.Id.loadImageEarthquake);
            img.SetBackgroundColor(Color.White);

            if (showEarthquake)
            {
                img.SetImageResource(Resource.Drawable.progressanimation);
                AnimationDrawable frameAnimation = (AnimationDrawable)img.Drawable;
                frameAnimation.Start();

                Task.Factory.StartNew(() =>
                {
                    if (showEarthquake)
                        if (earthquakes == null || earthquakes.Count == 0)
                        {
                            earthquakes = Common.GetEarthquake(mapSearchText, mapLat, mapLong, Constants.RADIUS).liPoints;
                        }
                }).ContinueWith((Task t) =>
                {
                    if (!showEarthquake)
                    {
                        img.SetImageResource(Resource.Drawable.summaryImage);
                        return;
                    }
                    if (earthquakeMarkers == null || earthquakeMarkers.Count == 0)
                    {
                        foreach (var earthquake in earthquakes)
                        {
                            AddMapMarker(earthquakeMarkers, earthquake.Latitude, earthquake.Longitude, earthquake.Date, Resource.Drawable.pinearthquake, false);
                            markerData.Add(earthquakeMarkers.Last().Id, earthquake);
                        }
                    }
                    else
                    {
                        foreach (var marker in earthquakeMarkers)
                            marker.Visible = true;
                    }
                    img.SetImageResource(Resource.Drawable.summaryImage);
                    img.SetBackgroundColor(Color.Rgb(11, 138, 5));
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                img.SetBackgroundColor(Color.White);
                foreach (var marker in earthquakeMarkers)
                    marker.Visible = false;
            }
        }
        #endregion

        #region Bind checkbox event 
        /// <summary>
        /// Each row flips its flag first, then calls its loader, which reads the flag to decide
        /// whether to show or hide.
        /// </summary>
        private void BindCheckboxEvent()
        {
            FindViewById<LinearLayout>(Resource.Id.offenderLayout).Click += (sender, e) =>
            {
                showOffender = !showOffender;
                LoadOffender();
            };

            FindViewById<LinearLayout>(Resource.Id.tornadosLayout).Click += (sender, e) =>
            {
                showTornados = !showTornados;
                LoadTornado();
            };

            FindViewById<LinearLayout>(Resource.Id.schoolLayout).Click += (sender, e) =>
            {
                showSchool = !showSchool;
                LoadSchool();
            };

            FindViewById<LinearLayout>(Resource.Id.drugLabLayout).Click += (sender, e) =>
            {
                showDrugLab = !showDrugLab;
                LoadDrugLab();
            };

            FindViewById<LinearLayout>(Resource.Id.earthquakesLayout).Click += (sender, e) =>
            {
                showEarthquake = !showEarthquake;
                LoadEarthquake();
            };
        }
        #endregion
        #region Google Map

        #region Add Marker
        /// <summary>
        /// Adds one pin with the given icon. With center true the camera jumps to it and zooms to
        /// level 13 and the marker is kept nowhere; otherwise it is appended to lst, so callers
        /// must then pass a list. If the fragment has no map yet, nothing is added.
        /// </summary>
        private void AddMapMarker(List<Marker> lst, double latitude, double longitude, string title, int resource, bool center = false)
        {
            MapFragment mapFragment = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.map);
            GoogleMap mapView = mapFragment.Map;

            if (mapView != null)
            {
                var options = new MarkerOptions();
                options.SetPosition(new LatLng(latitude, longitude));
                options.SetTitle(title);
                options.InvokeIcon(BitmapDescriptorFactory.FromResource(resource));

                var marker = mapView.AddMarker(options);

                if (center)
                {
                    var positionUpdate = CameraUpdateFactory.NewLatLng(options.Position);
                    var zoomUpdate = CameraUpdateFactory.ZoomTo(13);

                    // MoveCamera jumps at once and AnimateCamera then zooms smoothly around the
                    // new centre.
                    mapView.MoveCamera(positionUpdate);
                    mapView.AnimateCamera(zoomUpdate);
                }
                else
                {
                    lst.Add(marker);
                }
            }
        }
        #endregion

        #region Info Window
        /// <summary>
        /// Returning null keeps the map's default window frame and makes it call GetInfoContents
        /// for the inner content.
        /// </summary>
        public View GetInfoWindow(Marker marker)
        {
            return null;
        }

        /// <summary>
        /// Builds the popup body from the record stored for the tapped marker. The search pin has
        /// no markerData entry, so the lookup throws, the catch returns null, and the map shows its
        /// default window with the pin's title.
        /// </summary>
        public View GetInfoContents(Marker marker)
        {
            try
            {
                // Full width with layout weight 1 and 10 px side margins; tornado and earthquake
                // popups narrow it to wrap their content.
                var param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1);
                param.SetMargins(10, 0, 10, 0);

                var obj = markerData[marker.Id];

                var ret = LayoutInflater.Inflate(Resource.Layout.MapPinLayout2, null);
                var imgIcon = ret.FindViewById<ImageView>(Resource.Id.imgIcon);
                var title = ret.FindViewById<TextView>(Resource.Id.txtTitle);
                var content = ret.FindViewById<TextView>(Resource.Id.txtContent);
                var viewDetail = ret.FindViewById<ImageView>(Resource.Id.viewDetail);

                if (obj is Offender)
                {
                    var offender = (Offender)obj;

                    imgIcon.SetImageResource(Resource.Drawable.offenderball);

                    // The ball icon set just before is replaced by the bitmap loaded from the
                    // offender's photo URL.
                    Bitmap bitmap = CyrafenView.GetImageBitmapFromUrl(offender.PhotoUrl);
                    imgIcon.SetImageBitmap(bitmap);

                    Task.Factory.StartNew(() =>
                    {
                        
                    })
                    .ContinueWith((Task t) =>
                                      {

                                      }, TaskScheduler.FromCurrentSynchronizationContext());

                    title.Text = offender.Name;
                    content.Text = offender.Address;
                    viewDetail.SetImageResource(Resource.Drawable.viewDetail);

                }
                else if (obj is School)
                {
                    var school = (School)obj;

                    imgIcon.SetImageResource(Resource.Drawable.schoolball);

                    title.Text = school.Name;
                    // Schools show their total grade, drug labs their seizure date, tornadoes
                    // their F scale and earthquakes their magnitude.
                    content.Text = "Overall Rating: " + school.TotalGrade;
                    viewDetail.SetImageResource(Resource.Drawable.viewDetail);
                }
                else if (obj is DrugLab)
                {
                    var drugLab = (DrugLab)obj;

                    imgIcon.SetImageResource(Resource.Drawable.drugball);

                    title.Text = drugLab.Address;
                    content.Text = "Seizure Date: " + drugLab.Meth_Date;
                    viewDetail.SetImageResource(Resource.Drawable.viewDetail);
                }
                else if (obj is PointTornado)
                {
                    var tornado = (PointTornado)obj;

                    imgIcon.SetImageResource(Resource.Drawable.tornadoball);

                    title.Text = "Date: " + tornado.Date;
                    content.Text = "Scale: F" + tornado.force;
                    // Tornado and earthquake popups have no detail screen. The width shrinks to
                    // the content and the detail arrow is removed.
                    param.Width = ViewGroup.LayoutParams.WrapContent;
                    ret.FindViewById(Resource.Id.viewDetail).Visibility = ViewStates.Gone;
                }
                else if (obj is PointEarthquake)
                {
                    var earthquake = (PointEarthquake)obj;

                    imgIcon.SetImageResource(Resource.Drawable.earthquakeball);

                    title.Text = "Date: " + earthquake.Date;
                    content.Text = "Magnitude: " + earthquake.magnitude;
                    param.Width = ViewGroup.LayoutParams.WrapContent;
                    ret.FindViewById(Resource.Id.viewDetail).Visibility = ViewStates.Gone;
                }
                // The params, possibly narrowed above, are set on the inflated root before the map
                // measures it.
                ret.LayoutParameters = param;

                return ret;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Opens the detail screen for offender, school and drug lab pins. Tornado and earthquake
        /// pins match no branch and do nothing, and the search pin's missing markerData key throws
        /// inside the try and is swallowed there.
        /// </summary>
        public void OnInfoWindowClick(Marker marker)
        {
            try
            {
                var obj = markerData[marker.Id];

                if (obj is Offender)
                {
                    var offender = (Offender)obj;

                    //offender detail
                    var intent = new Intent(this, typeof(OffenderDetail));
                    // Extra keys are case-sensitive: offenders use "Id" and "Distance", schools
                    // "id" and "distance", so each must match what its detail activity reads.
                    intent.PutExtra("Id", offender.Id);
                    intent.PutExtra("Distance", offender.Distance);
                    intent.PutExtra("Name", offender.Name);


                    StartActivity(intent);
                }
                else if (obj is School)
                {
                    var school = (School)obj;

                    //school detail
                    var intent = new Intent(this, typeof(SchoolDetail));
                    intent.PutExtra("id", school.Id);
                    intent.PutExtra("distance", school.Distance);
                    intent.PutExtra("Name",school.Name);
                    StartActivity(intent);
                }
                else if (obj is DrugLab)
                {
                    var drugLab = (DrugLab)obj;
                    // The drug lab is handed over through the static CyrafenView field rather than
                    // Intent extras, so it must be set before the activity starts.
                    CyrafenView.SelectedDrugLab = drugLab;
                    var intent = new Intent(this, typeof(DrugLabsDetailActivity));
                    StartActivity(intent);
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #endregion
    }
}
