/*
 * Drives the app's main screen through Phone taps, typing and key presses, then checks the
 * rendered Screen text, row lists and view texts. Tests search by text and by location, open
 * panels through the flyout menu, and change the radius and network before asserting. Text reads
 * one view by resource id from whichever activity is in front. ShowPanel taps the menu button
 * before the item because the items sit inside the flyout.
 */
using Android.Device;
using Android.Widget;
using com.cyrafen.mobile;
using FlyOutMenu;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The main screen's jobs: start, search, location, recent searches, radius, menu, about, no
	/// connection and the summary's menu.
	/// </summary>
	public class MainScreenTests : AppTest
	{
		/// <summary>
		/// Row labels expected for the default 2 mile radius, in order; the text search test
		/// compares them with each row's text cut out between its index prefix and " | ".
		/// </summary>
		static readonly string[] SummaryRows = { "Offenders (2 miles)", "Schools (2 miles)", "Unemployment", "Crime Risk", "Median Home Value", "Earthquake Risk", "Tornado Risk", "Former Drug Labs (2 miles)" };

		public MainScreenTests(ServerFixture server) : base(server)
		{
		}

		static string Text(int id) => Phone.Current.FindViewById<TextView>(id).Text;
		/// <summary>
		/// True while the flyout menu is open; the menu tests check it both before and after an
		/// item tap.
		/// </summary>
		static bool MenuOpened => Phone.Current.FindViewById<FlyOutContainer>(Resource.Id.flyout).AnimatedOpened;

		static void ShowPanel(string item)
		{
			Phone.Tap("menubutton");
			Phone.Tap(item);
		}

		[Fact]
		public void StartShowsTheSearchPanelWithTheMenuClosed()
		{
			Assert.IsType<MainActivity>(Phone.Current);
			Assert.Contains("txtSearch EditText", Screen);
			// The recent-search item lives in the closed flyout, so it must not be on screen at
			// start.
			Assert.DoesNotContain("bnt_realtimesearch", Screen);
			Assert.False(MenuOpened);
			// 2 Miles is shown before any choice is made; ChosenRadiusIsKeptAndAsked changes it
			// from here.
			Assert.Equal("2 Miles", Text(Resource.Id.txtRadius));
		}

		[Fact]
		public void TextSearchShowsTheSummaryOfThePlace()
		{
			Phone.Type("txtSearch", Norman);
			Phone.Enter("txtSearch");

			Assert.IsType<SummaryLisview>(Phone.Current);
			Assert.Equal(Norman, Text(Resource.Id.header_text));
			var rows = Rows("sumaryListview");
			// A row reads like "[0] Offenders (2 miles) | 5 ...": " | " sits at index 23, so
			// Substring(4, 19) keeps "Offenders (2 miles)"; the fixed 4 fits single-digit indexes,
			// which eight rows keep.
			Assert.Equal(SummaryRows, rows.Select(r => r.Substring(4, r.IndexOf(" | ") - 4)));
			// Five offenders earn the red cross; bracketed names are the row's drawables.
			Assert.StartsWith("[0] Offenders (2 miles) | 5 [sumrisk] [red_x_blur_circle]", rows[0]);
			Assert.Contains("[4] Median Home Value | $163,400", rows[4]);
			Assert.Equal("(3)", Text(Resource.Id.panelNearbyProperties_total));
			// Tiles are counted by screen line, so the count must agree with the (3) total above.
			Assert.Equal(3, Screen.Split('\n').Count(l => l.Contains("nearbyproperty_address TextView")));
			Assert.NotNull(Phone.Current.FindViewById<ImageView>(Resource.Id.FirstLoading).Animation);
		}

		/// <summary>
		/// Empty and one-letter entries get the same prompt, while an unknown place gets the
		/// no-results message.
		/// </summary>
		[Theory]
		[InlineData("", "Please Enter an Address, City or Zip Code.")]
		[InlineData("a", "Please Enter an Address, City or Zip Code.")]
		[InlineData("Atlantis, ZZ", "Your search didn't yield any results. Please try to be more specific and try again.")]
		public void SearchOfNothingOrOfAnUnknownPlaceIsRefused(string text, string message)
		{
			Search(text);

			// Single also fails if the same error dialog shows twice.
			Assert.Single(Screen.Split('\n'), l => l.Contains("dialog \"Error\" \"" + message + "\" [OK]"));
			Phone.PressButton("OK");
			Assert.IsType<MainActivity>(Phone.Current);
			Assert.Contains("txtSearch EditText", Screen);
		}

		[Fact]
		public void LocationSearchNeedsAFixAndSummarizesIt()
		{
			// With no location set, the first tap only shows the status dialog.
			Phone.Tap("img_search");
			Assert.Contains("dialog \"Status\" \"To re-enable, please go to Settings and turn on Location Service for this app.\"", Screen);
			Phone.PressButton("OK");

			Phone.SetLocation(35.2226, -97.4395);
			Phone.Tap("img_search");

			Assert.IsType<SummaryLisview>(Phone.Current);
			Assert.Equal("Your Current Location", Text(Resource.Id.header_text));
			// The static city text holds the resolved town, while the header keeps its fixed
			// wording.
			Assert.Equal("Norman, OK", CyrafenView.citytext);
			Assert.StartsWith("[0] Offenders (2 miles) | 5", Rows("sumaryListview")[0]);
		}

		[Fact]
		public void RecentSearchesAreKeptNewestFirstAndOpenTheirSummary()
		{
			ShowPanel("bnt_realtimesearch");
			Assert.Contains("RecentSearchesmanager TextView \"No recent searches\"", Screen);

			// The third search repeats the first in capitals; the list keeps one entry, in the
			// first spelling, moved to the front.
			foreach (var place in new[] { Norman, "stillwater, ok", "NORMAN, OK" })
			{
				// searchbutton brings the search panel forward; Back then leaves the summary for
				// the main screen.
				Phone.Tap("searchbutton");
				Search(place);
				Phone.Back();
			}
			// Starting again shows the list is kept across a new start.
			Phone.Start();
			ShowPanel("bnt_realtimesearch");

			Assert.Equal(new[] { "[0] Norman, OK", "[1] stillwater, ok" }, Rows("listview_recentsearch"));
			Assert.DoesNotContain("RecentSearchesmanager", Screen);
			Phone.TapRow("listview_recentsearch", 1);
			Assert.IsType<SummaryLisview>(Phone.Current);
			Assert.Equal("stillwater, ok", Text(Resource.Id.header_text));
		}

		[Fact]
		public void ChosenRadiusIsKeptAndAsked()
		{
			// The radius chooser sits on the panel that bnt_search shows, bnt_linear_Appsetting.
			ShowPanel("bnt_search");
			Phone.Tap("linear_location");
			Assert.Contains("popup", Screen);
			Assert.Contains("txtradius1 TextView \"1 Mile\"", Screen);
			Assert.Contains("txtradius2 TextView \"2 Miles\"", Screen);
			Phone.Tap("txtradius5");

			Assert.DoesNotContain("popup", Screen);
			Assert.Equal("5 Miles", Text(Resource.Id.txtRadius));
			// After a new start the choice is still shown, and the next search uses 5 miles,
			// counting 6 offenders.
			Phone.Start();
			Assert.Equal("5 Miles", Text(Resource.Id.txtRadius));
			Search(Norman);
			Assert.StartsWith("[0] Offenders (5 miles) | 6", Rows("sumaryListview")[0]);
		}

		/// <summary>
		/// Item and panel names do not match: bnt_retune opens About and bnt_realtimesearch opens
		/// recent searches.
		/// </summary>
		[Theory]
		[InlineData("bnt_search", "bnt_linear_Appsetting")]
		[InlineData("bnt_about", "bnt_linear_Search")]
		[InlineData("bnt_retune", "bnt_linear_About")]
		[InlineData("bnt_recentsearch", "bnt_linear_Search")]
		[InlineData("bnt_realtimesearch", "bnt_linear_RecentSearch")]
		public void MenuItemsShowTheirPanel(string item, string panel)
		{
			Phone.Tap("menubutton");
			Assert.True(MenuOpened);
			Phone.Tap(item);

			Assert.False(MenuOpened);
			// Exactly one of the four panels may be in the layout, so showing one hides the rest.
			Assert.Single(new[] { "bnt_linear_Search", "bnt_linear_Appsetting", "bnt_linear_About", "bnt_linear_RecentSearch" }, p => Screen.Contains(p + " LinearLayout"));
			Assert.Contains(panel + " LinearLayout", Screen);
			Phone.Tap("searchbutton");
			Assert.Contains("bnt_linear_Search LinearLayout", Screen);
			Assert.False(MenuOpened);
		}

		[Fact]
		public void AboutOpensItsPagesInTheBrowser()
		{
			ShowPanel("bnt_retune");
			Phone.Tap("about_home");
			Phone.Tap("about_terms");
			Phone.Tap("about_policy");

			Assert.Equal(new[] { Constants.HOMEPAGE, Constants.TERMPAGE, Constants.POLICYPAGE }, Phone.Browser);
		}

		[Fact]
		public void NothingLoadsWithoutAConnection()
		{
			Search(Norman);
			// The network goes off only after the summary loaded, so the row's list load fails and
			// the summary stays in front.
			Phone.SetNetwork(false);
			Phone.TapRow("sumaryListview", 0);
			Assert.IsType<SummaryLisview>(Phone.Current);
			Assert.Contains("dialog \"Error\" \"No Internet Connection\"", Screen);
			Phone.PressButton("OK");
			Phone.Back();

			// Back on the main screen, a new search fails too and the main screen stays in front.
			Search("Stillwater, OK");
			Assert.IsType<MainActivity>(Phone.Current);
			Assert.Contains("dialog \"Error\" \"No Internet Connection\"", Screen);
		}

		[Fact]
		public void SummaryMenuReturnsToTheNamedPanel()
		{
			Search(Norman);
			// The summary's own menu returns to the main screen with About in front instead of
			// search.
			Phone.Tap("menubutton");
			Phone.Tap("item_about");

			Assert.IsType<MainActivity>(Phone.Current);
			Assert.Contains("bnt_linear_About LinearLayout", Screen);
			Assert.DoesNotContain("bnt_linear_Search LinearLayout", Screen);
		}
	}
}
