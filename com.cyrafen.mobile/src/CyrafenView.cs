/*
 * Holds static state shared across activities: the current main and list activities, the selected
 * drug lab, the searched location and the property being viewed. It also offers UI helpers for
 * loading indicators, hiding the keyboard and fetching images. Activities write the search or
 * property fields before starting a detail screen, and those screens read them in OnCreate, so the
 * fields must be set first. The loading helpers start two animations on FirstLoading and
 * SecondLoading views, either in a full-screen popup or in the activity's own layout.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Java.Lang.Reflect;
using Exception = System.Exception;

using Android.Locations;
using com.cyrafen.mobile.Business;
using Android.Telephony;

using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Net;

namespace com.cyrafen.mobile
{
    public static class CyrafenView
    {
		static MainActivity _mainactivity;
		static DrugLabsList _drugLabsListactivity;
		static string _connectivityService;

		public static string _ConnectivityService {
			get { return _connectivityService; }
			set { _connectivityService = value; }
		}

		public static DrugLabsList _DrugLabsListactivity {
			get { return _drugLabsListactivity; }
			set { _drugLabsListactivity = value; }
		}

		public static DrugLab SelectedDrugLab { get; set; }
		public static MainActivity _MainActivity {
			set { _mainactivity = value; }
			get {
				return _mainactivity;
			}
		}
		public static bool OnRefreshMap = false; 

		public static string texttitle{get;set;}
		public static string  searchtext{get;set;}
		public static string  SearchRemember{get;set;}
		public static string  citytext{get;set;}
		public static double _Latitude{get;set;}
		public static double _Longitude{get;set;}
		public static double _PropertyLatitude{get;set;}
		public static double _PropertyLongitude{get;set;}
		/// <summary>
		/// When true, detail screens read the property address and coordinates instead of the
		/// search text and search coordinates.
		/// </summary>
		public static bool isProperty{get;set;}
		public static string CityStateProperty{get;set;}
		public static string AddressProperty{get;set;}
		public static bool isAddressSearch{get;set;}
		/// <summary>
		/// Returns the popup already shown; the caller keeps it and passes it to CloseLoading to
		/// remove it. Must be called on the UI thread, since
		/// TaskScheduler.FromCurrentSynchronizationContext throws where no synchronization context
		/// exists.
		/// </summary>
		public static PopupWindow  OpenLoading(Activity  activity,View Parent)
		{
			LayoutInflater layoutInflater = (LayoutInflater) activity.GetSystemService(Context.LayoutInflaterService);
			var width =  activity.WindowManager.DefaultDisplay.Width;
			var height = activity.WindowManager.DefaultDisplay.Height;
			var popupView = layoutInflater.Inflate(Resource.Layout.loading_layout, null, false);
			PopupWindow  pw = new PopupWindow(popupView,width,height,true);
			pw.ShowAtLocation(Parent,GravityFlags.Center,0,0);
			var hyperspaceAnimation = AnimationUtils.LoadAnimation(activity, Resource.Drawable.cycle); 
			var AnimationSmall = AnimationUtils.LoadAnimation(activity, Resource.Drawable.cyclerotate);

			new TaskFactory(TaskScheduler.FromCurrentSynchronizationContext()).StartNew(()=>{
						
					// These StartAnimation calls run on the UI thread: the task is scheduled there,
					// like its empty continuation.
					popupView.FindViewById<ImageView>(Resource.Id.FirstLoading).StartAnimation (hyperspaceAnimation);
					popupView.FindViewById<ImageView>(Resource.Id.SecondLoading).StartAnimation (AnimationSmall);                
					
					
			}).ContinueWith(t=>{
			
			}, TaskScheduler.FromCurrentSynchronizationContext());  // We're scheduling it to execute on the same thread as 'this'.
			
			
			return pw;
		}
		/// <summary>
		/// Needs FirstLoading and SecondLoading in the activity's own layout and, like OpenLoading,
		/// has to be called from the UI thread.
		/// </summary>
		public static void  loadingAnimation(Activity  activity)
		{			
			var Animation = AnimationUtils.LoadAnimation (activity, Resource.Drawable.cycle); 
			var AnimationSmall = AnimationUtils.LoadAnimation (activity, Resource.Drawable.cyclerotate);
			new TaskFactory(TaskScheduler.FromCurrentSynchronizationContext()).StartNew(()=>{
					
					activity.FindViewById<ImageView>(Resource.Id.FirstLoading).StartAnimation (Animation);
					activity.FindViewById<ImageView>(Resource.Id.SecondLoading).StartAnimation (AnimationSmall);                
				
				
			}).ContinueWith(t=>{
				
			}, TaskScheduler.FromCurrentSynchronizationContext());  // We're scheduling it to execute on the same thread as 'this'.
			
		}

		public static void CloseLoading(PopupWindow pw)
		{		
				pw.Dismiss();
		}


		//Dismiss Keyboard


		public static bool dismissKeyboard(Activity _context, EditText input)
		{
			InputMethodManager imm = (InputMethodManager) _context.GetSystemService(Context.InputMethodService);

			// Returns whether the soft keyboard was hidden for the field's window.
			return imm.HideSoftInputFromWindow (input.WindowToken, HideSoftInputFlags.None);
					
		}

		/// <summary>
		/// Downloads synchronously and blocks the calling thread; returns null for an empty
		/// response, and also when BitmapFactory cannot decode the bytes.
		/// </summary>
		public static Bitmap GetImageBitmapFromUrl(string url)
		{
			Bitmap imageBitmap = null;

			using (var webClient = new WebClient()) 
			{
				var imageBytes = webClient.DownloadData(url);
				if (imageBytes != null && imageBytes.Length > 0)
				{
					imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
				}
			}

			return imageBitmap;
		}


		/// <summary>
		/// Being async void, a failed download cannot be caught by the caller. ConfigureAwait(true)
		/// resumes on the captured context, so SetImageBitmap runs on the UI thread when the call
		/// starts there.
		/// </summary>
		public static async void GetImageBitmapFromUrl(string url, ImageView imgView, Activity context)
		{
			
			using (var webClient = new WebClient ()) {
				
				var imageBytes = await webClient.DownloadDataTaskAsync (url).ConfigureAwait(true);

				imgView.SetImageBitmap (BitmapFactory.DecodeByteArray (imageBytes, 0, imageBytes.Length));

			}

		}
    }
}
