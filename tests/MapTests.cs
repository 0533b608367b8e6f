/*
 * Checks the map, property and detail screens against the data set the tests hold, computing
 * expected pins, counts and texts with Near, Day and Get instead of fixed values. Layers builds,
 * for a place, each layer's row to tap, the icon its pins carry and their sorted titles. Pins and
 * Text read the same things back from the Screen dump by regular expression, so expected and shown
 * lists compare in one ordinal order. OpenMap searches Norman and switches to the map; tests then
 * tap pins and rows, move the map or go back before asserting.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Device;
using com.cyrafen.mobile;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The map, the property screen and the detail screens' header buttons, checked against what the
	/// stand-in server's data set holds near the place.
	/// </summary>
	public class MapTests : AppTest
	{
		/// <summary>
		/// Norman's coordinates match the search pin the map draws; Stillwater's are where the map
		/// is moved before refreshing.
		/// </summary>
		const double NormanLat = 35.2226, NormanLon = -97.4395, StillwaterLat = 36.1156, StillwaterLon = -97.0584;
		/// <summary>
		/// Expected pins for a layer that is switched off.
		/// </summary>
		static readonly string[] None = new string[0];

		public MapTests(ServerFixture server) : base(server)
		{
		}

		#region Data set
		/// <summary>
		/// ToString gives a string value as is and a number as its raw JSON text, e.g. a force of 2
		/// as "2".
		/// </summary>
		static string Get(JsonElement e, string name) { return e.GetProperty(name).ToString(); }

		/// <summary>The pins the map should show for each layer at that place: offenders, schools, drug labs (2 miles), tornadoes (25), quakes (50).</summary>
		static (string Row, string Icon, string[] Pins)[] Layers(double lat, double lon, string town)
		{
			// Ordinal order keeps the expected side sorted exactly like Pins sorts the screen
			// side, whatever the culture.
			string[] Sorted(IEnumerable<string> titles) => titles.OrderBy(t => t, StringComparer.Ordinal).ToArray();
			// Offender pins are titled with the address plus the town, schools and labs with the
			// bare address, tornadoes and quakes with their day.
			return new[]
			{
				("offenderLayout", "pinholocaust", Sorted(Near("offenders", lat, lon, 2).Select(o => Get(o.E, "address") + ", " + town))),
				("schoolLayout", "pinschool", Sorted(Near("schools", lat, lon, 2).Select(s => Get(s.E, "address")))),
				("drugLabLayout", "pinhouse", Sorted(Near("labs", lat, lon, 2).Select(l => Get(l.E, "address")))),
				("tornadosLayout", "pintripod", Sorted(Near("tornadoes", lat, lon, 25).Select(t => Day(t.E, "date")))),
				("earthquakesLayout", "pinearthquake", Sorted(Near("quakes", lat, lon, 50).Select(q => Day(q.E, "date")))),
			};
		}
		#endregion

		#region Screen
		/// <summary>The titles of the shown pins with that icon, sorted.</summary>
		static string[] Pins(string icon)
		{
			// A line like `  pin p1 "T" [pinschool]` yields T; the multiline anchor and leading
			// spaces let indented lines match, and the bracketed icon separates layers.
			return Regex.Matches(Screen, "^ *pin \\w+ \"(.*)\" \\[" + icon + "\\]", RegexOptions.Multiline).Select(m => m.Groups[1].Value)
				.OrderBy(t => t, StringComparer.Ordinal).ToArray();
		}

		/// <summary>The text of the shown view with that id.</summary>
		static string Text(string id)
		{
			// Takes the first line where the id is followed by a view type and a quoted text; the
			// greedy group runs to the last quote on that line.
			var m = Regex.Match(Screen, "^ *" + id + " \\w+ \"(.*)\"", RegexOptions.Multiline);
			// On failure the whole screen dump is printed, showing what was there instead.
			Assert.True(m.Success, "No text '" + id + "' on\n" + Screen);
			return m.Groups[1].Value;
		}

		static void OpenMap()
		{
			Search(Norman);
			Phone.Tap("switchToMapView");
			Assert.IsType<SummaryMap>(Phone.Current);
		}
		#endregion

		[Fact]
		public void MapShowsThePlaceAndEachLayerSwitchesAndTheLowerPanelCollapses()
		{
			OpenMap();
			Assert.Equal("Norman, OK", Text("TitleLabel"));
			Assert.Matches("pin \\w+ \"Norman, OK\" \\[pinsearchblue\\] 35.2226,-97.4395", Screen);
			var layers = Layers(NormanLat, NormanLon, "Norman, OK");
			for (int i = 0; i < layers.Length; i++)
			{
				var (row, icon, pins) = layers[i];
				// Only the first three layers, offenders, schools and labs, start on; tornadoes
				// and quakes start off. Each row tap flips its layer, so a second tap must restore
				// the start.
				bool on = i < 3;
				// An empty expectation would equal an off layer and let the checks pass vacuously.
				Assert.NotEmpty(pins);
				Assert.Equal(on ? pins : None, Pins(icon));
				Phone.Tap(row);
				Assert.Equal(on ? None : pins, Pins(icon));
				Phone.Tap(row);
				Assert.Equal(on ? pins : None, Pins(icon));
			}

			// Collapsing removes the lower panel and swaps the button to its inverted image; a
			// second tap restores both.
			Phone.Tap("collapseImage");
			Assert.DoesNotContain("baseLayout", Screen);
			Assert.Contains("collapseImage ImageView [btnsummaryinvert]", Screen);
			Phone.Tap("collapseImage");
			Assert.Contains("baseLayout", Screen);
			Assert.Contains("collapseImage ImageView [btnsummary]", Screen);
		}

		[Fact]
		public void PinWindowsShowTheRecordAndOpenItsDetail()
		{
			OpenMap();
			// These two layers start off, so they are switched on before their pins can be tapped.
			Phone.Tap("tornadosLayout");
			Phone.Tap("earthquakesLayout");
			// Each layer's first nearby record is the one whose pin is tapped.
			var offender = Near("offenders", NormanLat, NormanLon, 2)[0].E;
			var school = Near("schools", NormanLat, NormanLon, 2)[0].E;
			var lab = Near("labs", NormanLat, NormanLon, 2)[0].E;
			var tornado = Near("tornadoes", NormanLat, NormanLon, 25)[0].E;
			var quake = Near("quakes", NormanLat, NormanLon, 50)[0].E;

			Phone.TapPin(Day(tornado, "date"));
			Assert.Equal("Date: " + Day(tornado, "date"), Text("txtTitle"));
			Assert.Equal("Scale: F" + Get(tornado, "force"), Text("txtContent"));
			Phone.TapPin(Day(quake, "date"));
			Assert.Equal("Date: " + Day(quake, "date"), Text("txtTitle"));
			// One decimal in invariant culture, e.g. a magnitude of 3 reads "3.0".
			Assert.Equal("Magnitude: " + quake.GetProperty("mag").GetDouble().ToString("0.0", CultureInfo.InvariantCulture), Text("txtContent"));

			Phone.TapPin(Get(offender, "address") + ", Norman, OK");
			Assert.Equal(Get(offender, "name"), Text("txtTitle"));
			// Offender windows carry a bitmap; tapping the window opens that record's detail.
			Assert.Contains("imgIcon ImageView [bitmap]", Screen);
			Phone.TapPinWindow();
			Assert.IsType<OffenderDetail>(Phone.Current);
			Assert.Equal(Get(offender, "name"), Text("name"));
			Phone.Back();

			// Cedar Lane Elementary's A, A- and B+ average to A-.
			Phone.TapPin(Get(school, "address"));
			Assert.Equal(Get(school, "name"), Text("txtTitle"));
			Assert.Equal("Overall Rating: A-", Text("txtContent"));
			Phone.TapPinWindow();
			Assert.IsType<SchoolDetail>(Phone.Current);
			Assert.Equal("School: " + Get(school, "name"), Text("schoolname"));
			Phone.Back();

			Phone.TapPin(Get(lab, "address"));
			// The lab window shows its seizure day; the detail then shows the address.
			Assert.Equal("Seizure Date: " + Day(lab, "seized"), Text("txtContent"));
			Phone.TapPinWindow();
			Assert.IsType<DrugLabsDetailActivity>(Phone.Current);
			Assert.Equal(Get(lab, "address"), Text("txtDrugAddress"));
		}

		[Fact]
		public void RefreshAfterMovingTheMapReloadsTheMapAndTheSummaryForTheNewCentre()
		{
			// Far gives no property tiles, so the tile checked at the end proves the summary was
			// reloaded for the new centre.
			Search(Far);
			Assert.DoesNotContain("nearbyproperty_address", Screen);
			Phone.Tap("switchToMapView");
			// Tornadoes are switched on so four layers can be checked; quakes stay off, hence
			// Take(4).
			Phone.Tap("tornadosLayout");
			Phone.MoveMap(StillwaterLat, StillwaterLon);
			// Moving the map alone reloads nothing; the refresh button reloads for the new centre.
			Phone.Tap("refreshLocationButton");

			Assert.Equal("Stillwater, OK", Text("TitleLabel"));
			// The search pin now sits at Stillwater's coordinates; its title is not checked.
			Assert.Matches("pin \\w+ \".*\" \\[pinsearchblue\\] 36.1156,-97.0584", Screen);
			foreach (var (_, icon, pins) in Layers(StillwaterLat, StillwaterLon, "Stillwater, OK").Take(4))
			{
				Assert.NotEmpty(pins);
				Assert.Equal(pins, Pins(icon));
			}

			Phone.Back();
			Assert.IsType<SummaryLisview>(Phone.Current);
			Assert.Equal("Stillwater, OK", Text("header_text"));
			var rows = Rows("sumaryListview");
			Assert.StartsWith("[0] Offenders (2 miles) | " + Near("offenders", StillwaterLat, StillwaterLon, 2).Count + " [", rows[0]);
			Assert.StartsWith("[1] Schools (2 miles) | " + Near("schools", StillwaterLat, StillwaterLon, 2).Count + " [", rows[1]);
			// The second town in the data set supplies Stillwater's median value, formatted with
			// dollars and thousands separators, e.g. 163400 as "$163,400".
			Assert.StartsWith("[4] Median Home Value | " + Data.GetProperty("towns")[1].GetProperty("demo").GetProperty("value").GetInt32().ToString("$#,0", CultureInfo.InvariantCulture) + " [", rows[4]);
			Assert.StartsWith("[7] Former Drug Labs (2 miles) | " + Near("labs", StillwaterLat, StillwaterLon, 2).Count + " [", rows[7]);
			Assert.Contains("nearbyproperty_address TextView \"215 Maple Ridge Dr\"", Screen);
		}

		[Fact]
		public void ListReloadsForTheMapsNewCentre()
		{
			Search(Norman);
			// Row 1 is Schools; its list's map is moved and refreshed, and Back must show the list
			// reloaded for Stillwater.
			Phone.TapRow("sumaryListview", 1);
			Phone.Tap("value_map");
			Phone.MoveMap(StillwaterLat, StillwaterLon);
			Phone.Tap("refreshLocationButton");
			Phone.Back();

			Assert.IsType<SchoolsList>(Phone.Current);
			Assert.Equal("Stillwater, OK", Text("Navigation_HeaderTitle"));
			Assert.Equal("Nearest " + Near("schools", StillwaterLat, StillwaterLon, 2).Count + " Schools", Text("tvOffendar"));
		}

		[Fact]
		public void PropertyShowsItsDetailsAndItsRowsOpenForIt()
		{
			var p = Data.GetProperty("properties")[0];
			string address = Get(p, "address");
			Search(Norman);
			var tiles = Regex.Matches(Screen, "nearbyproperty_address TextView \"(.*)\"").Select(m => m.Groups[1].Value).ToList();
			// Tiles are tapped by position, so the address's index among the shown tiles picks the
			// first property's tile.
			Phone.Tap("nearbyproperty[" + tiles.IndexOf(address) + "]");

			Assert.IsType<PropertyDetail>(Phone.Current);
			Assert.Equal(address, Text("txtPlace"));
			Assert.Equal(address, Text("txtproAddress"));
			Assert.Equal("Norman, OK", Text("txtCity"));
			// Money gets dollars and commas; square feet and lot use N0, e.g. 1850 as "1,850".
			Assert.Equal(p.GetProperty("value").GetInt32().ToString("$#,0", CultureInfo.InvariantCulture), Text("txtestimatedValue"));
			Assert.Equal(Get(p, "beds"), Text("txtbeds"));
			Assert.Equal(Get(p, "baths"), Text("txtbaths"));
			Assert.Equal(p.GetProperty("sqft").GetInt32().ToString("N0", CultureInfo.InvariantCulture), Text("txtsquareFeet"));
			Assert.Equal(p.GetProperty("lot").GetInt32().ToString("N0", CultureInfo.InvariantCulture), Text("txtlotSizeSqFt"));
			Assert.Equal(Get(p, "description"), Text("txtdescription"));
			Assert.Equal("within 2 miles", Text("txtRadius"));
			Assert.Equal("within 2 miles", Text("txtRadiusSummary"));
			// The street view location is the address and town URL-escaped, so spaces become %20;
			// the page text is unescaped before matching.
			Assert.Contains("/streetview?size=320x206&location=" + Uri.EscapeDataString(address + " Norman, OK") + "&", Regex.Unescape(Phone.WebPage("ImageId")));

			// Row 0 opens offenders around the property's own coordinates, not the town's.
			Phone.TapRow("listSummary", 0);
			Assert.IsType<OffendersList>(Phone.Current);
			Assert.Equal(address + " Norman, OK", Text("Navigation_HeaderTitle"));
			double lat = p.GetProperty("lat").GetDouble(), lon = p.GetProperty("lon").GetDouble();
			var near = Near("offenders", lat, lon, 2);
			var rows = Rows("lvOffendar");
			// The list holds one row more than the nearby offenders, so only the first near.Count
			// rows are compared.
			Assert.Equal(near.Count + 1, rows.Length);
			// Distances show two decimals, e.g. 0.456 miles reads "0.46 Miles Away".
			for (int i = 0; i < near.Count; i++)
				Assert.StartsWith(string.Format(CultureInfo.InvariantCulture, "[{0}] {1} | {2:0.00} Miles Away", i, Get(near[i].E, "name"), near[i].Miles), rows[i]);
		}

		[Fact]
		public void DetailHeaderGoesBackOrToTheExistingMainScreensSearchPanel()
		{
			// Kept so the remove button can be shown to return to this same main screen instance.
			var main = Phone.Current;
			Search(Norman);
			// Back on the main screen with its recent-search panel in front, a recent search leads on.
			Phone.Back();
			Phone.Tap("menubutton");
			Phone.Tap("bnt_realtimesearch");
			Phone.TapRow("listview_recentsearch", 0);
			Phone.TapRow("sumaryListview", 0);
			Phone.TapRow("lvOffendar", 0);
			Assert.IsType<OffenderDetail>(Phone.Current);

			// backbutton goes one screen back, to the offenders list.
			Phone.Tap("backbutton");
			Assert.IsType<OffendersList>(Phone.Current);

			Phone.TapRow("lvOffendar", 0);
			// Remove lands on the kept main screen with the search panel in front, though recent
			// searches were in front before.
			Phone.Tap("removebutton");
			Assert.Same(main, Phone.Current);
			Assert.Contains("bnt_linear_Search LinearLayout", Screen);
			Assert.DoesNotContain("listview_recentsearch", Screen);
			// The detail screen is closed: leaving the main screen shows the list under it.
			Phone.Back();
			Assert.IsType<OffendersList>(Phone.Current);
		}
	}
}
