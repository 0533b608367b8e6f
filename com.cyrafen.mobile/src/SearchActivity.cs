/*
 * Controller for MainActivity's search panel; it is a plain class, not an Android activity. Its
 * constructor wires the Enter key of the search box and btn_search to a text search, and
 * img_search to a search around the device's current location. Both paths first check
 * connectivity, then write the search settings into CyrafenView's static fields and start
 * SummaryLisview. When input is missing, or no location is known, an alert is shown instead.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using System.Threading.Tasks;

namespace com.cyrafen.mobile
{
	public class SearchActivity
	{
	    private MainActivity SearchView;

		public bool isAddressSearch;
		public string SearchText { get; set; }
		ProgressDialog progress;

	    public SearchActivity(MainActivity view)
	    {
			
	        SearchView = view;
	        CreateSearch();
	    }

		private void CreateSearch()
	    {
	        EditText txtSearch = SearchView.FindViewById<EditText>(Resource.Id.txtSearch);
			// Restores text remembered in CyrafenView, if any, when the panel is built.
			if (!string.IsNullOrEmpty(CyrafenView.SearchRemember))
				txtSearch.Text = CyrafenView.SearchRemember;
			// pressed enter search on the keyborad
			txtSearch.KeyPress += (object sender, View.KeyEventArgs e) =>
			{
				// Other keys stay unhandled so the EditText still receives them; only Enter on
				// key-down runs the search and is consumed.
				e.Handled = false;
				if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
				{
					SearchMap(sender, e);
					e.Handled = true;
				}
			};


			ImageButton img_search = SearchView.FindViewById<ImageButton>(Resource.Id.img_search);
	        img_search.Click += searchLocation;

			

	        ImageButton btn_search = SearchView.FindViewById<ImageButton>(Resource.Id.btn_search);
	        btn_search.Click += SearchMap;
	    }

	    private void SearchMap(object sender, EventArgs e)
	    {
			//
			//checking internet connection
			//
			if (!Helper.checkingInternetConnection(SearchView, CyrafenView._ConnectivityService))
			{
				return;
			}


	        EditText txtSearch = SearchView.FindViewById<EditText>(Resource.Id.txtSearch);
	        string SummarySearch = txtSearch.Text.ToString();
	        // Both flags are cleared before the search so SummaryLisview starts from a plain text
	        // search.
	        CyrafenView.OnRefreshMap = false;
			CyrafenView.isProperty = false;
	        SubmitSearch(SummarySearch);
	    }

		public void SubmitSearch(string Search)
		{

			// The text is trimmed and must then be longer than one character: " a " becomes "a"
			// and gets the error alert, while "NY" passes.
			Search = Search.Trim();
			if (!string.IsNullOrEmpty(Search) && Search.Length > 1)
			{
				Search = Search.Trim();
				// The spaced form is replaced first so a spaced symbol becomes one space: "Bed &
				// Bath" becomes "Bed Bath"; "#" and "?" are treated the same way.
				Search = Search.Replace(" & ", " ");
				Search = Search.Replace("&", " ");

				Search = Search.Replace(" # ", " ");
				Search = Search.Replace("#", " ");

				Search = Search.Replace(" ? ", " ");
				Search = Search.Replace("?", " ");
				CyrafenView.searchtext = Search;
				CyrafenView._Latitude = 0;
				CyrafenView._Longitude = 0;
				CyrafenView.texttitle = string.Empty;
				CyrafenView.SearchRemember = string.Empty;
				CyrafenView.isAddressSearch = false;
				SearchText = Search;

					// StartActivity runs inside a task started by Task.Factory.StartNew; the
					// continuation scheduled on the UI context has an empty body.
					Task.Factory.StartNew(() =>
					{
						var summaryact = new Intent(SearchView, typeof(SummaryLisview));
						SearchView.StartActivity(summaryact);
					}).ContinueWith(t =>
					{
					}, TaskScheduler.FromCurrentSynchronizationContext());
			}
			else
			{
				AlertDialog.Builder alert = new AlertDialog.Builder(SearchView);
				alert.SetTitle("Error");
				alert.SetMessage("Please Enter an Address, City or Zip Code.");
				alert.SetPositiveButton("OK", (senderAlert, args) =>
				{
				});
				alert.Show();
				return;
			}
		}

		private void searchLocation(object sender, EventArgs e)
		{
			//
			//checking internet connection
			//
			if (!Helper.checkingInternetConnection(SearchView, CyrafenView._ConnectivityService))
			{
				return;
			}

			// Uses the fix MainActivity keeps from its location listener; null means no fix has
			// been seen yet.
			if (this.SearchView._currentLocation != null)
			{
				CyrafenView.isProperty = false;
				CyrafenView.OnRefreshMap = false;
				CyrafenView._Latitude = SearchView._currentLocation.Latitude;
				CyrafenView._Longitude = SearchView._currentLocation.Longitude;
				CyrafenView.SearchRemember = string.Empty;
				CyrafenView.searchtext = string.Empty;
				CyrafenView.texttitle = string.Empty;
				// Coordinates set, text cleared and isAddressSearch true mark a location search,
				// the reverse of SubmitSearch's settings.
				CyrafenView.isAddressSearch = true;
				Task.Factory.StartNew(() =>
				{
					var summaryact = new Intent(SearchView, typeof(SummaryLisview));
					SearchView.StartActivity(summaryact);
				}).ContinueWith(t =>
				{
				}, TaskScheduler.FromCurrentSynchronizationContext());
			}
			else
			{
				AlertDialog.Builder alert = new AlertDialog.Builder(SearchView);
				alert.SetTitle("Status");
				alert.SetMessage("To re-enable, please go to Settings and turn on Location Service for this app.");
				alert.SetPositiveButton("OK", (senderAlert, args) =>
				{
				});
				alert.Show();
			}

		}
	}
}
