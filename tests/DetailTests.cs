/*
 * Drives the app through a search, the summary list and each detail screen, and rebuilds the
 * expected texts, rows, pins, chart scripts and grades from data.json. Each test searches a place
 * and taps a summary row by index: 0 offenders, 1 schools, 2 unemployment, 3 crime, 4 population,
 * 5 quakes, 6 tornadoes, 7 drug labs. It then reads the screen dump through Show, Rows and Pins.
 * Near returns the expected records nearest first, so a row index in a test matches the same
 * record on screen. The helpers in the first region parse the screen text format, so any change to
 * that format must be matched there.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Device;
using Android.Views;
using Android.Widget;
using com.cyrafen.mobile;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The summary's lists and detail screens, checked against what the stand-in
	/// server's data set holds near the place searched, at the default radius of 2 miles.
	/// </summary>
	public class DetailTests : AppTest
	{
		/// <summary>
		/// Base of every link the app opens in the browser.
		/// </summary>
		const string Site = "http://www.cyrafen.example";
		/// <summary>
		/// Letter grades from best to worst; an index into this array is the numeric form that
		/// grades are averaged in, so A+ is 0 and F is 12.
		/// </summary>
		static readonly string[] Letters = { "A+", "A", "A-", "B+", "B", "B-", "C+", "C", "C-", "D+", "D", "D-", "F" };
		/// <summary>
		/// Maps the unemployment grade word to the icon shown beside it.
		/// </summary>
		static readonly Dictionary<string, string> RiskIcons = new() { ["Low"] = "green_tick_blur_circle", ["Moderate"] = "yellow_exlamation", ["High"] = "red_x_blur_circle" };

		public DetailTests(ServerFixture server) : base(server)
		{
		}

		#region Data set and screen
		/// <summary>
		/// S reads any property as text, D reads it as a double, and Pos prints lat,lon invariantly
		/// with at most five decimals to match the pin text.
		/// </summary>
		static string S(JsonElement e, string name) => e.GetProperty(name).ToString();
		static double D(JsonElement e, string name) => e.GetProperty(name).GetDouble();
		static DateTime Date(JsonElement e, string name) => DateTime.Parse(S(e, name), CultureInfo.InvariantCulture);
		static string Pos(JsonElement e) => FormattableString.Invariant($"{D(e, "lat"):0.#####},{D(e, "lon"):0.#####}");
		static JsonElement Place(string name) => Data.GetProperty("places").EnumerateArray().First(p => S(p, "name") == name);
		/// <summary>
		/// A record's city is the town whose centre is nearest; on a tie, MinBy keeps the first
		/// town in the data set.
		/// </summary>
		static JsonElement TownAt(JsonElement e) => Data.GetProperty("towns").EnumerateArray().MinBy(t => Miles(D(e, "lat"), D(e, "lon"), D(t, "lat"), D(t, "lon")));
		static string City(JsonElement e) => S(TownAt(e), "city") + ", " + S(TownAt(e), "state");
		/// <summary>
		/// A+ becomes result_yellow_aplus and B- becomes result_yellow_bminus.
		/// </summary>
		static string Grade(string letter) => "result_yellow_" + letter.ToLowerInvariant().Replace("+", "plus").Replace("-", "minus");
		// The service's grades: a school's total is its three grades' mean; for crime 100 is a C and every 15 points a step.
		static string Total(JsonElement s) => Letters[(int)Math.Round(new[] { "math", "la", "science" }.Average(g => Array.IndexOf(Letters, S(s, g))))];
		/// <summary>
		/// Index 100 gives 7, a C; index 130 gives 9, a D+; index 70 gives 5, a B-. The clamp makes
		/// anything at 175 or above an F.
		/// </summary>
		static string CrimeGrade(double index) => Letters[Math.Clamp((int)Math.Round(7 + (index - 100) / 15), 0, 12)];
		/// <summary>
		/// A record whose photo is false shows the default avatar; otherwise, including when photo
		/// is absent, the expected URL is built from its id.
		/// </summary>
		static string Photo(JsonElement o) => o.TryGetProperty("photo", out var p) && !p.GetBoolean() ? "offenderAvatar" : $"http://propertyapi.example/photos/{S(o, "id")}.png";

		/// <summary>The records of that kind within those miles of the place, nearest first, as the service counts them.</summary>
		static List<(JsonElement E, double Miles)> Near(string kind, string place, double miles)
		{
			// Measures from the coordinates the data set lists for the named place.
			return Near(kind, D(Place(place), "lat"), D(Place(place), "lon"), miles);
		}

		/// <summary>What the screen shows for the view with that id: its text, else its image's name.</summary>
		static string Show(string id)
		{
			// Matches a dump line of the form id, type, then a quoted text or a bracketed image
			// name, and returns whichever is present; the first matching line wins.
			var m = Regex.Match(Screen, "^ *" + id + @" \w+ (?:""(.*)""|\[(.*)\])$", RegexOptions.Multiline);
			Assert.True(m.Success, id + " shows nothing");
			return m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
		}

		/// <summary>The map's pins as "title" [icon] lat,lon.</summary>
		static string[] Pins() => Regex.Matches(Screen, @"^ *pin \w+ (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

		/// <summary>
		/// Row indexes follow the summary's fixed order of sections.
		/// </summary>
		static void Open(string place, int summaryRow)
		{
			Search(place);
			Phone.TapRow("sumaryListview", summaryRow);
		}
		#endregion

		[Theory]
		[InlineData(Norman, "ok/norman")]
		[InlineData(Far, "ok/boise-city")]
		public void OffendersListRowsOrGreatNewsThenTheCityListingAndTheMap(string place, string city)
		{
			var near = Near("offenders", place, 2);
			Open(place, 0);
			Assert.Equal("Nearest " + near.Count + " Offender", Show("tvOffendar"));
			// Each row is index, name, distance in miles to two decimals and photo; a link row
			// always follows, at index near.Count.
			Assert.Equal(near.Select((o, i) => $"[{i}] {S(o.E, "name")} | {o.Miles:0.00} Miles Away [{Photo(o.E)}]")
				.Append($"[{near.Count}] View all offenders in this area on Cyrafen.com"), Rows("lvOffendar"));
			// The popup appears exactly when no offender is near.
			Assert.Equal(near.Count == 0, Screen.Contains("value_popup TextView \"Great News! Currently, our records indicate 0 offenders residing within 2 miles of this location."));

			Phone.TapRow("lvOffendar", near.Count);
			Assert.Equal(new[] { Site + "/offenders/" + city }, Phone.Browser);
			Phone.Tap("value_map");
			Assert.IsType<SummaryMap>(Phone.Current);
			// One pin per offender, titled with its address and nearest town, in any order; the
			// search pin, drawn as pinsearchblue, is left out.
			Assert.Equal(near.Select(o => $"\"{S(o.E, "address")}, {City(o.E)}\" [pinholocaust] {Pos(o.E)}").Order(),
				Pins().Where(p => !p.Contains("[pinsearchblue]")).Order());
		}

		[Fact]
		public void OffenderDetailShowsTheRecordEachOffenseTheMapAndTheLink()
		{
			const string place = "Stillwater, OK";
			var near = Near("offenders", place, 2);
			int row = near.FindIndex(o => S(o.E, "name") == "Wesley Dunn"); // two offenses and an alias
			// The record's place in the nearest-first list is also its row on screen.
			var (o, miles) = near[row];
			Open(place, 0);
			Phone.TapRow("lvOffendar", row);

			foreach (var field in new[] { "name", "race", "sex", "eyes", "hair", "height" })
				Assert.Equal(S(o, field), Show(field));
			// The address line uses the searched place, not the nearest town.
			Assert.Equal(S(o, "address") + ", " + place, Show("offenderaddress"));
			Assert.Equal($"{miles:0.00} Miles Away", Show("distance"));
			// Dates follow the current culture's short date format.
			Assert.Equal(Date(o, "dob").ToShortDateString(), Show("dob"));
			Assert.Equal(Photo(o), Show("avatar"));
			// Aliases are joined with semicolons.
			Assert.Equal(string.Join(";", o.GetProperty("aliases").EnumerateArray()), Show("tvOffenderAlias"));
			var offenses = Phone.Current.FindViewById<ViewGroup>(Resource.Id.layoutOfence);
			// Each offense adds two rows to layoutOfence, one for the statute and one for the
			// conviction date; each row's first two text views are joined here with a space.
			Assert.Equal(o.GetProperty("offenses").EnumerateArray().SelectMany(x => new[] { "Offense / Statute: " + S(x, "statute"), "Date Convicted: " + Date(x, "date").ToShortDateString() }),
				Enumerable.Range(0, offenses.ChildCount).Select(i => (ViewGroup)offenses.GetChildAt(i)).Select(r => ((TextView)r.GetChildAt(0)).Text + " " + ((TextView)r.GetChildAt(1)).Text));
			// The detail map holds the offender's pin, then an untitled flag at the searched
			// place.
			Assert.Equal(new[] { $"\"{S(o, "address")}, {place}\" [new_offendermarker] {Pos(o)}", $"\"\" [new_map_flag_1] {Pos(Place(place))}" }, Pins());

			Phone.Tap("label");
			Assert.Equal(new[] { Site + "/offender/" + S(o, "id") }, Phone.Browser);
		}

		[Theory]
		[InlineData(Norman, "ok/norman")]
		[InlineData(Far, "ok/boise-city")]
		public void SchoolsListRowsOrTheNoSchoolsMessageThenTheCityListing(string place, string city)
		{
			var near = Near("schools", place, 2);
			Open(place, 1);
			// The schools list reuses the tvOffendar title id.
			Assert.Equal("Nearest " + near.Count + " Schools", Show("tvOffendar"));
			// Each row's icon is the image for the school's total grade.
			Assert.Equal(near.Select((s, i) => $"[{i}] {S(s.E, "name")} | {s.Miles:0.00} Miles Away [{Grade(Total(s.E))}]")
				.Append($"[{near.Count}] View all schools in this area on Cyrafen.com"), Rows("lvSchool"));
			Assert.Equal(near.Count == 0, Screen.Contains("value_popup TextView \"Currently, our records indicate 0 schools are located within 2 miles of this location."));

			Phone.TapRow("lvSchool", near.Count);
			Assert.Equal(new[] { Site + "/schools/" + city }, Phone.Browser);
		}

		[Fact]
		public void SchoolDetailShowsGradesContactAndTheMap()
		{
			var (s, miles) = Near("schools", Norman, 2)[0];
			Open(Norman, 1);
			Phone.TapRow("lvSchool", 0);

			Assert.Equal("School: " + S(s, "name"), Show("schoolname"));
			// The four grade images, in the order total, math, la and science, are read from these
			// ids.
			Assert.Equal(new[] { Total(s), S(s, "math"), S(s, "la"), S(s, "science") }.Select(Grade),
				new[] { "NumberageView", "AgeView", "housesholdIncoView", "loanToValueView" }.Select(Show));
			Assert.Equal(s.GetProperty("students").GetInt32().ToString("N0"), Show("tvEnroll"));
			Assert.Equal(S(s, "grades"), Show("tvGrade"));
			Assert.Matches(@"^\(\d{3}\) \d{3}-\d{4}$", Show("tvContact"));
			// Stripping the non-digits must give back the data set's phone.
			Assert.Equal(S(s, "phone"), Regex.Replace(Show("tvContact"), @"\D", ""));
			string address = $"{S(s, "address")}, {City(s)} {S(s, "zip")}";
			Assert.Equal(address, Show("tvAddrs"));
			Assert.Equal($"{miles:0.00} Miles Away", Show("tvDistance"));
			Assert.Equal(new[] { $"\"{address}\" [new_schoolmarker] {Pos(s)}", $"\"\" [new_map_flag_1] {Pos(Place(Norman))}" }, Pins());
		}

		[Fact]
		public void UnemploymentChartsEveryYearAndShowsTheLatestRatesAndGrade()
		{
			var town = TownAt(Place(Norman));
			// National, Oklahoma and nearest-town rates; the town's years set the chart's years.
			var rates = new[] { Data.GetProperty("national"), Data.GetProperty("states").GetProperty("OK"), town.GetProperty("jobless") };
			var years = rates[2].EnumerateObject().Select(y => y.Name).Order().ToList();
			// Rates print through float ToString in the current culture, matching the chart
			// script's text.
			string Rate(int i, string year) => rates[i].GetProperty(year).GetSingle().ToString();
			Open(Norman, 2);

			Assert.Equal("Norman, OK", Show("LocationLabel"));
			// The web view script lists every year in ascending order with its national, state and
			// city rates, each entry followed by a comma.
			Assert.Contains("var day_data = [" + string.Concat(years.Select(y => $"{{'year':'{y}','National':'{Rate(0, y)}','State':'{Rate(1, y)}','City':'{Rate(2, y)}'}},")) + "];",
				Phone.WebPage("webView1"));
			// The three percentages are the latest year's city, state and national rates.
			Assert.Equal(new[] { 2, 1, 0 }.Select(i => Rate(i, years.Last()) + "%"), new[] { "PercenCity", "PercenState", "PercenUnitedStates" }.Select(Show));
			Assert.Equal(RiskIcons[Show("GradeLabel")], Show("imgStar"));
		}

		[Fact]
		public void CrimeChartsTheNineIndexesAndGradesEachKindByItsOwnGrade()
		{
			// Crime figures come from the nearest town.
			var c = TownAt(Place(Norman)).GetProperty("crime");
			string[] violentKinds = { "murder", "forciblerape", "robbery", "aggravatedassault" }, propertyKinds = { "burglary", "larcenytheft", "motorvehicletheft" };
			int Index(string kind) => c.GetProperty(kind + "index").GetInt32();
			double violent = violentKinds.Average(Index), property = propertyKinds.Average(Index);
			// The chart order is the rounded violent mean, the four violent kinds, the rounded
			// property mean, then the three property kinds: nine bars.
			var indexes = violentKinds.Select(Index).Prepend((int)Math.Round(violent)).Append((int)Math.Round(property)).Concat(propertyKinds.Select(Index));
			Open(Norman, 3);

			Assert.Equal("Crime Risk: Norman, OK", Show("LocationLabel"));
			var bars = Regex.Matches(Phone.WebPage("webView1"), @"percenttext"">(\d+)%</div>\s*<div class=""percent"">\s*<div class=""bar color\d"" style=""width:([^%]+)%");
			// Each bar shows its index as a percent label, with a width of index / 3 percent, so
			// index 150 gives width 50.
			Assert.Equal(indexes.Select(i => $"{i} {i / 3f}"), bars.Select(m => m.Groups[1].Value + " " + m.Groups[2].Value));
			// The total grade comes from the mean of the two means, not from all nine indexes.
			Assert.Equal(new[] { violent, property, (violent + property) / 2 }.Select(i => Grade(CrimeGrade(i))), new[] { "imgviolent", "imgproperty", "imgtotal" }.Select(Show));
		}

		[Fact]
		public void PopulationShowsTheCityAgainstTheNation()
		{
			var (city, nation) = (TownAt(Place(Norman)).GetProperty("demo"), Data.GetProperty("nationalDemo"));
			// Bachelors and vacant print as a number and percent sign; the rest print as dollars
			// with N0 grouping.
			string Value(JsonElement d, string key) => key is "bachelors" or "vacant" ? D(d, key) + "%" : "$" + D(d, key).ToString("N0");
			var rows = new[] { ("Bachelors Degree or Higher", "bachelors"), ("Median Household Income", "income"), ("Vacant Housing Units", "vacant"),
				("Median Property Value", "value"), ("Median Monthly Rent", "rent") };
			Open(Norman, 4);

			Assert.Equal("Population: Norman, OK", Show("TitlePopulation"));
			Assert.Equal("*Data represents Norman, OK", Show("LocationLabel"));
			Assert.Equal(D(city, "population").ToString("N0"), Show("TitlePopulationTotal"));
			Assert.Equal(rows.Select((r, i) => $"[{i}] {r.Item1} | {Value(city, r.Item2)} | {Value(nation, r.Item2)}"), Rows("listtoview"));
		}

		/// <summary>
		/// Quakes use row 5, 50 miles and magnitude; tornadoes use row 6, 25 miles and an
		/// F-prefixed force. fields holds format strings filled with Largest, Recent and Closest to
		/// name the view ids, and odds names the quake probability views.
		/// </summary>
		[Theory]
		[InlineData(5, "quakes", 50, "mag", "0.0", "", "EarthquakeRisk imgEarthquakeRisk", "{0}Earthquake {0}Mag {0}Miles", "Mag5 Mag6 Mag7 Mag8 Mag9")]
		[InlineData(6, "tornadoes", 25, "force", "0", "F", "tvmessLevel imgLevel", "tv{0}Date tv{0}mag tv{0}Closest", "")]
		public void HazardChartsEveryYearAndShowsRiskLargestRecentClosest(int row, string kind, double miles, string size, string format, string scale,
			string risk, string fields, string odds)
		{
			var near = Near(kind, Norman, miles);
			// The years of every record of the kind, near or not, set the chart's span.
			var all = Data.GetProperty(kind).EnumerateArray().Select(e => Date(e, "date").Year).ToList();
			Search(Norman);
			// The risk word and icon are read from the summary row before the tap, and the detail
			// must repeat them.
			var level = Regex.Match(Rows("sumaryListview")[row], @"\| (\w+) Risk Area \[\w+\] \[(\w+)\]");
			Phone.TapRow("sumaryListview", row);

			// The chart has one entry per year from the earliest to the latest, counting only
			// nearby records and including years with zero.
			Assert.Contains("var day_data = [" + string.Concat(Enumerable.Range(all.Min(), all.Max() - all.Min() + 1)
				.Select(y => $"{{'year':'{y}','Value':'{near.Count(x => Date(x.E, "date").Year == y)}'}},")) + "];", Phone.WebPage("webView1"));
			Assert.Equal(new[] { level.Groups[1].Value, level.Groups[2].Value }, risk.Split(' ').Select(Show));
			// The largest by size, the most recent by date, and the nearest; MaxBy keeps the first
			// of equals in nearest-first order.
			var items = new[] { near.MaxBy(x => D(x.E, size)), near.MaxBy(x => Date(x.E, "date")), near[0] };
			var ids = new[] { "Largest", "Recent", "Closest" }.SelectMany(w => fields.Split(' ').Select(f => string.Format(f, w)));
			// Each shows its date, its size with prefix and format (5.8 or F3), and its miles
			// rounded to two places, then printed as a whole number.
			Assert.Equal(items.SelectMany(x => new[] { Day(x.E, "date"), scale + D(x.E, size).ToString(format), Math.Round(x.Miles, 2).ToString("0") + " miles" }), ids.Select(Show));
			// The chance of at least one quake of each magnitude in 50 years, from the yearly rate of M3+ quakes.
			double rate = near.Count(x => D(x.E, size) >= 3) / (double)(all.Max() - all.Min() + 1);
			// For magnitude m the yearly rate scales by 10^(3-m); with 2 M3+ quakes a year, Mag5
			// gives 1 - e^-1, printed as 63.21%. Tornadoes list no ids, so nothing runs.
			foreach (var id in odds.Split(' ', StringSplitOptions.RemoveEmptyEntries))
				Assert.Equal((100 * Math.Round(1 - Math.Exp(-rate * Math.Pow(10, 3 - int.Parse(id[3..])) * 50), 4)).ToString("0.00") + "%", Show(id));
		}

		[Theory]
		[InlineData(Norman)]
		[InlineData(Far)]
		public void DrugLabsListRowsOrGreatNewsThenTheMap(string place)
		{
			var near = Near("labs", place, 2);
			Open(place, 7);
			Assert.Equal(near.Count + " Former Drug Labs", Show("tvTitle"));
			// Each row shows the address, the nearest town, the seizure date and the distance in
			// miles.
			Assert.Equal(near.Select((l, i) => $"[{i}] {S(l.E, "address")} | {City(l.E)} | Seizure Date: {Day(l.E, "seized")} | {l.Miles:0.00} Miles Away"), Rows("listDrugLab"));
			Assert.Equal(near.Count == 0, Screen.Contains("messageNodata TextView \"Great News! Currently, our records indicate that there have been 0 former drug labs within 2 miles of this location."));

			// Lab pins are titled with the address alone; the search pin is again excluded.
			Phone.Tap("bnt_Map");
			Assert.IsType<SummaryMap>(Phone.Current);
			Assert.Equal(near.Select(l => $"\"{S(l.E, "address")}\" [pinhouse] {Pos(l.E)}").Order(), Pins().Where(p => !p.Contains("[pinsearchblue]")).Order());
		}

		[Fact]
		public void DrugLabDetailShowsTheRowsLabAndItsMap()
		{
			// Uses the second-nearest lab, so the check does not only hold for row 0.
			var (l, miles) = Near("labs", Norman, 2)[1];
			Open(Norman, 7);
			Phone.TapRow("listDrugLab", 1);

			Assert.Equal(new[] { S(l, "address"), City(l), "Seizure Date: " + Day(l, "seized"), $"{miles:0.00} Miles Away" },
				new[] { "txtDrugAddress", "txtDrugCityState", "txtDrugDate", "txtDrugDistance" }.Select(Show));
			// The detail map holds the lab's pin, then an untitled flag at the searched place.
			Assert.Equal(new[] { $"\"{S(l, "address")}\" [pinhouse] {Pos(l)}", $"\"\" [new_map_flag_1] {Pos(Place(Norman))}" }, Pins());
		}
	}
}
