/*
 * Exercises the Common business calls against the shared server, and separately checks the parsers
 * the screens rely on. BusinessCallTests geocodes a place through Geo when it needs coordinates,
 * then makes the same lookup by place text with zero coordinates and by empty text with those
 * coordinates, and requires both to agree. The summary tests compare each summary figure with the
 * matching detailed call, so a change to one call's output has to be matched in the summary.
 * ParserTests needs no server: it feeds hand-built JSON to the static Parse methods and pins down
 * their defaults and fallbacks.
 */
using System.Globalization;
using com.cyrafen.mobile.Business;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The business calls through Common against the stand-in server, as the screens make them.
	/// </summary>
	[Collection("server")]
	public class BusinessCallTests
	{
		/// <summary>
		/// Norman's full street address is expected to geocode as an address. Far is only a city,
		/// and the data set has no records within 5 miles of it.
		/// </summary>
		const string Norman = "418 Cedar Lane, Norman, OK 73069";
		const string Stillwater = "207 Maple Ridge Dr, Stillwater, OK 74074";
		const string Far = "Boise City, OK";

		/// <summary>
		/// Passes zero coordinates and drops the isAddress result, for tests that only need the
		/// coordinates or city.
		/// </summary>
		static GeoLocation Geo(string place)
		{
			bool isAddress = false;
			return Common.GetGeoLocation(place, 0, 0, ref isAddress);
		}

		/// <summary>
		/// Forward then reverse geocoding must land on the same city; the cases cover a street
		/// address, mixed-case city and state, a bare ZIP code and a far city.
		/// </summary>
		[Theory]
		[InlineData(Norman, true, "Norman")]
		[InlineData("NORMAN, ok", false, "Norman")]
		[InlineData("74074", false, "Stillwater")]
		[InlineData(Far, false, "Boise City")]
		public void GeocodesAndReverseGeocodes(string place, bool address, string city)
		{
			// The flag starts as the opposite of the expected answer, so the assertion only passes
			// if the call writes it.
			bool isAddress = !address;
			var geo = Common.GetGeoLocation(place, 0, 0, ref isAddress);
			Assert.Equal(address, isAddress);
			Assert.Equal(city, geo.City);
			Assert.Equal("OK", geo.State);
			// Loose bounds for Oklahoma: a positive latitude and a longitude west of -90 catch a
			// zero or swapped pair.
			Assert.True(geo.Latitude > 1 && geo.Longitude < -90);

			var back = Common.GetLocationByGeo(geo.Latitude, geo.Longitude);
			Assert.Equal(city, back.City);
			Assert.Equal("OK", back.State);
			// N/A is the value the parsers use for a missing field, so it must not appear here.
			Assert.NotEqual("N/A", back.County);
		}

		[Fact]
		public void UnknownPlaceYieldsNothing()
		{
			// An unknown place yields zero latitude, null summaries and an empty list rather than
			// an exception.
			string seeMore = null;
			Assert.Equal(0, Geo("Atlantis, ZZ").Latitude);
			Assert.Null(Common.GetSummary("Atlantis, ZZ", 0, 0, 2));
			Assert.Null(Common.GetSummaryProperty("NO-SUCH-PARCEL", 2));
			Assert.Empty(Common.GetOffendersList("Atlantis, ZZ", 0, 0, 2, ref seeMore));
		}

		[Theory]
		[InlineData(Norman, 1)]
		[InlineData(Norman, 2)]
		[InlineData("73069", 5)]
		[InlineData(Stillwater, 5)]
		[InlineData(Far, 5)]
		public void SummaryAgreesWithTheDetails(string place, int radius)
		{
			var geo = Geo(place);
			string seeMore = null;
			var population = Common.GetPopulation(place, 0, 0, radius);
			var schools = Common.GetSchoolList(place, 0, 0, radius, ref seeMore);
			// One summary is fetched by text and one by the geocoded coordinates; both must match
			// the detail calls made by text.
			foreach (var s in new[] { Common.GetSummary(place, 0, 0, radius), Common.GetSummary("", geo.Latitude, geo.Longitude, radius) })
			{
				Assert.Equal(radius, s.GetRadius());
				Assert.Equal(Common.GetOffendersList(place, 0, 0, radius, ref seeMore).Count, s.OffenderCount);
				Assert.Equal(schools.Count.ToString(), s.SchoolCount);
				// The school grade is N/A exactly when there are no schools.
				Assert.Equal(schools.Count == 0, s.GetSchoolGrade() == "N/A");
				Assert.Equal(Common.GetDrugLabList(place, 0, 0, radius).Count, s.DrugLabCount);
				Assert.Equal(Common.GetUnemployment(place, 0, 0, radius).LatestCity, s.UnemploymentPercentage);
				Assert.Equal(Common.GetCrimeInfo(place, geo.Latitude, geo.Longitude, radius).TotalCrimeGrade, s.Crime);
				// The fourth population row holds the city's median property value, which the
				// summary shows without its dollar sign.
				Assert.Equal(population.liPopulationItem[3].City, "$" + s.MedianProperty);
				Assert.Equal(Common.GetEarthquake(place, 0, 0, radius).RiskLevel, s.EarthquakeRisk);
				Assert.Equal(Common.GetTornado(place, 0, 0, radius).RiskLevel, s.TornadoRisk);
				// Property tile distances are in metres, so the radius in miles is multiplied by
				// 1609.344; a tile at distance zero would fail the lower bound of 1.
				Assert.All(s.Propertys, p => Assert.InRange(p.Distance, 1, radius * 1609.344));
				// A place summary carries no property detail; the property summary below does.
				Assert.Null(s.PropertyDetail);
			}
		}

		[Fact]
		public void SummaryForANearbyProperty()
		{
			// Takes the first nearby tile and asks for that parcel's own summary at the same
			// radius.
			var tile = Common.GetSummary(Norman, 0, 0, 2).Propertys[0];
			var s = Common.GetSummaryProperty(tile.PropertyParcelID, 2);
			var d = s.PropertyDetail;
			Assert.Equal(tile.FullAddress, d.FullAddress);
			Assert.Equal("Norman", d.City);
			Assert.StartsWith("$", d.estimatedValue);
			Assert.All(new[] { d.beds, d.baths, d.squareFeet, d.lotSizeSqFt, d.description }, v => Assert.NotEqual("N/A", v));
			// The property's own tile must be left out of its neighbours.
			Assert.DoesNotContain(s.Propertys, p => p.PropertyParcelID == tile.PropertyParcelID);
			// The offender count must equal a fresh summary at the property's coordinates.
			Assert.Equal(Common.GetSummary("", d.Latitude, d.Longitude, 2).OffenderCount, s.OffenderCount);
		}

		/// <summary>
		/// rows tells whether the data set has records near the place.
		/// </summary>
		[Theory]
		[InlineData(Norman, 2, true)]
		[InlineData(Stillwater, 5, true)]
		[InlineData(Far, 5, false)]
		public void ListsAndTheirDetails(string place, int radius, bool rows)
		{
			var geo = Geo(place);
			string seeMore = null;
			var offenders = Common.GetOffendersList(place, 0, 0, radius, ref seeMore);
			// The see-more link is filled even when the list is empty.
			Assert.StartsWith("http://", seeMore);
			Assert.Equal(rows, offenders.Count > 0);
			// Listing by text and by coordinates must give the same IDs in the same order.
			Assert.Equal(offenders.Select(o => o.Id), Common.GetOffendersList(place, geo.Latitude, geo.Longitude, radius, ref seeMore).Select(o => o.Id));
			// Rows arrive nearest first, so sorting by distance must leave them unchanged.
			Assert.Equal(offenders.OrderBy(o => o.Distance), offenders);
			foreach (var o in offenders)
			{
				// List distances are in miles, unlike the property tiles' metres.
				Assert.InRange(o.Distance, 0, radius);
				// Each row's ID fetches its detail, which must repeat the row's name and latitude.
				var d = Common.GetOffenderDetail(o.Id);
				Assert.Equal(o.Name, d.Name);
				Assert.Equal(o.Latitude, d.Latitude);
				Assert.StartsWith("http://", d.PhotoUrl);
				Assert.StartsWith("http://", d.Link);
				Assert.NotEqual(DateTime.MinValue, d.DOB);
				Assert.NotEqual("N/A", d.Aliases);
				Assert.All(new[] { d.Address, d.Race, d.Sex, d.Eyes, d.Hair, d.Height }, v => Assert.NotEqual("N/A", v));
				Assert.NotEmpty(d.Offenses);
				// Every offense needs a statute and a conviction date other than the
				// DateTime.MinValue default.
				Assert.All(d.Offenses, x => Assert.True(x.Statute != null && x.Convicted > DateTime.MinValue));
			}

			var schools = Common.GetSchoolList(place, geo.Latitude, geo.Longitude, radius, ref seeMore);
			Assert.StartsWith("http://", seeMore);
			Assert.Equal(rows, schools.Count > 0);
			Assert.Equal(schools.OrderBy(s => s.Distance), schools);
			foreach (var s in schools)
			{
				Assert.InRange(s.Distance, 0, radius);
				var d = Common.GetSchoolDetail(s.Id);
				Assert.Equal(s.Name, d.DisplayName);
				Assert.Equal(s.TotalGrade, d.TotalGradeSchool);
				Assert.Equal(s.GradesServed, d.SchoolGrades);
				// The contact is ten bare digits; the detail screen adds the formatting.
				Assert.Matches(@"^\d{10}$", d.SchoolContact);
				// Grades are A to D with an optional plus or minus, or a bare F.
				Assert.All(new[] { d.MathGradeSchool, d.LaGradeSchool, d.ScienceGradeSchool, d.TotalGradeSchool }, g => Assert.Matches("^([A-D][+-]?|F)$", g));
				Assert.All(new[] { d.Enrollment, d.Address, d.City, d.State, d.Zip }, v => Assert.NotEqual("N/A", v));
				Assert.NotEqual(0, d.Latitude);
			}

			var labs = Common.GetDrugLabList(place, geo.Latitude, geo.Longitude, radius);
			Assert.Equal(rows, labs.Count > 0);
			Assert.Equal(labs.OrderBy(l => l.Distance), labs);
			Assert.All(labs, l =>
			{
				Assert.InRange(l.Distance, 0, radius);
				// Seizure dates arrive already as MM/dd/yyyy text.
				Assert.Matches(@"^\d\d/\d\d/\d{4}$", l.Meth_Date);
				Assert.All(new[] { l.Address, l.City, l.State, l.Id }, v => Assert.NotEqual("N/A", v));
			});
		}

		/// <summary>
		/// Each case calls the figures by text alone or by coordinates alone, at radius 2.
		/// </summary>
		[Theory]
		[InlineData(Stillwater, "Stillwater", false)]
		[InlineData(Stillwater, "Stillwater", true)]
		[InlineData("73069", "Norman", true)]
		[InlineData(Far, "Boise City", false)]
		public void ChartsAndFigures(string place, string city, bool byCoordinates)
		{
			var geo = Geo(place);
			// By coordinates the text is empty, and by text the coordinates are zero, so each call
			// gets only one usable input.
			double la = byCoordinates ? geo.Latitude : 0, lo = byCoordinates ? geo.Longitude : 0;
			string text = byCoordinates ? "" : place;

			var u = Common.GetUnemployment(text, la, lo, 2);
			Assert.True(u.liObUnemployment.Count > 1);
			// Unemployment years must come in ascending order.
			Assert.Equal(u.liObUnemployment.Select(x => x.Year).Order(), u.liObUnemployment.Select(x => x.Year));
			var last = u.liObUnemployment.Last().ItemUnemployment;
			// The Latest figures are the last year's rates.
			Assert.Equal((last.City, last.State, last.National), (u.LatestCity, u.LatestState, u.LatestNational));
			Assert.All(u.liObUnemployment, x => Assert.True(x.ItemUnemployment.City > 0 && x.ItemUnemployment.State > 0 && x.ItemUnemployment.National > 0));
			Assert.Contains(u.grade, new[] { "Low", "Moderate", "High" });

			var c = Common.GetCrimeInfo(text, la, lo, 2);
			// Place reads as city and OK whichever input was used.
			Assert.Equal(city + ", OK", c.Place);
			Assert.True(c.TotalIndex > 0 && c.ViolentIndex > 0 && c.PropertyIndex > 0 && c.BurglaryIndex > 0 && c.Year > 2000);
			Assert.All(new[] { c.ViolentCrimeGrade, c.PropertyCrimeGrade, c.TotalCrimeGrade }, g => Assert.Matches("^([A-D][+-]?|F)$", g));

			var p = Common.GetPopulation(text, la, lo, 2);
			// The population is comma-grouped and at least four digits long, such as 1,234.
			Assert.Matches(@"^\d{1,3}(,\d{3})+$", p.CityPopulation);
			Assert.Equal(5, p.liPopulationItem.Count);
			// Each of the five rows is a number with an optional leading dollar and trailing
			// percent.
			Assert.All(p.liPopulationItem.SelectMany(i => new[] { i.City, i.National }), v => Assert.Matches(@"^\$?[\d.,]+%?$", v));

			var e = Common.GetEarthquake(text, la, lo, 2);
			Assert.EndsWith("Risk Area", e.RiskLevel);
			// Earthquake years run newest first, unlike unemployment, and their yearly counts add
			// up to the number of points.
			Assert.True(e.liOccurrence.Count > 1 && e.liOccurrence[0].Year > e.liOccurrence[1].Year);
			Assert.Equal(e.liPoints.Count, e.liOccurrence.Sum(o => o.Value));
			// Mag5 to Mag9 are probabilities of at most 1 that do not rise as the magnitude grows.
			Assert.True(1 >= e.Mag5 && e.Mag5 >= e.Mag6 && e.Mag6 >= e.Mag7 && e.Mag7 >= e.Mag8 && e.Mag8 >= e.Mag9);
			// With no quake points, Largest, Closest and Recent are not checked.
			if (e.liPoints.Count > 0)
			{
				// Magnitudes are strings, so they are compared as invariant-culture numbers.
				Assert.Equal(e.liPoints.Max(x => double.Parse(x.magnitude, CultureInfo.InvariantCulture)), double.Parse(e.Largest.Mag, CultureInfo.InvariantCulture));
				Assert.Equal(e.liPoints.Min(x => x.Distance), e.Closest.Distance, 0.01);
				Assert.Equal(e.liPoints.Max(x => DateTime.Parse(x.Date, CultureInfo.InvariantCulture)), DateTime.Parse(e.Recent.Date, CultureInfo.InvariantCulture));
				Assert.All(e.liPoints, x => Assert.NotEqual(0, x.Latitude));
			}

			var t = Common.GetTornado(text, la, lo, 2);
			Assert.EndsWith("Risk Area", t.RiskLevel);
			Assert.True(t.liHistory.Count > 1 && t.liHistory[0].Year > t.liHistory[1].Year);
			Assert.Equal(t.liPoints.Count, t.liHistory.Sum(o => o.Value));
			// Unlike quakes, tornado points are required, so their summaries are always checked.
			Assert.NotEmpty(t.liPoints);
			// The largest integer force becomes Largest.Mag.
			Assert.Equal(t.liPoints.Max(x => int.Parse(x.force)), int.Parse(t.Largest.Mag));
			Assert.Equal(t.liPoints.Min(x => x.Distance), t.Closest.Distance, 0.01);
			Assert.Equal(t.liPoints.Max(x => DateTime.Parse(x.Date, CultureInfo.InvariantCulture)), DateTime.Parse(t.Recent.Date, CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// The parser rules the screens rely on.
	/// </summary>
	public class ParserTests
	{
		[Fact]
		public void SummaryParseKeepsDefaultsAfterAMissingParent()
		{
			// A null parent gives every default: zero counts, N/A text, no tiles and no detail.
			var none = Summary.Parse(null);
			Assert.Equal((0, "N/A", "N/A", "N/A", 0), (none.OffenderCount, none.SchoolCount, none.GetSchoolGrade(), none.Crime, none.DrugLabCount));
			Assert.Empty(none.Propertys);
			Assert.Null(none.PropertyDetail);

			// Without Offenders nothing is read.
			var noOffenders = Summary.Parse(JObject.Parse("{Schools:{Count:'4'},Earthquake:'Low Risk Area'}"));
			Assert.Equal(("N/A", "N/A"), (noOffenders.SchoolCount, noOffenders.EarthquakeRisk));

			// A missing Schools parent stops the parse after the offenders.
			var noSchools = Summary.Parse(JObject.Parse("{Offenders:{Count:3,Radius:5},Crime:{total_crime_grade:'B'}}"));
			// Offenders.Radius comes back from GetRadius as a float.
			Assert.Equal((3, 5f, "N/A"), (noSchools.OffenderCount, noSchools.GetRadius(), noSchools.Crime));

			// Empty values keep their defaults; the median value gets group separators.
			var empty = Summary.Parse(JObject.Parse("{Offenders:{Count:''},Schools:{},Unemployment:{},Crime:{},MedianPropertyValue:'250000',Property:[{}],Druglabs:{Count:2}}"));
			Assert.Equal((0, "N/A", "N/A", 2), (empty.OffenderCount, empty.SchoolCount, empty.TornadoRisk, empty.DrugLabCount));
			// The expected text uses the same #,## format in the current culture, so the separator
			// follows the machine's culture.
			Assert.Equal(250000.ToString("#,##"), empty.MedianProperty);
			// An empty property object still yields one tile, with a null address.
			Assert.Null(Assert.Single(empty.Propertys).FullAddress);
		}

		/// <summary>
		/// Only whole integers are grouped, so 1234567 becomes 1,234,567 in a comma culture;
		/// decimals, N/A, empty and null come back unchanged.
		/// </summary>
		[Theory]
		[InlineData("1234567", true)]
		[InlineData("812", true)]
		[InlineData("43.2", false)]
		[InlineData("N/A", false)]
		[InlineData("", false)]
		[InlineData(null, false)]
		public void ParseValueToStringGroupsIntegersOnly(string value, bool grouped)
		{
			Assert.Equal(grouped ? int.Parse(value).ToString("#,##") : value, Common.ParseValueToString(value));
		}

		[Fact]
		public void IsNullOrEmptyToken()
		{
			// Null, JSON null and the empty string count as empty; zero does not.
			Assert.True(Common.IsNullOrEmptyToken(null));
			Assert.True(Common.IsNullOrEmptyToken(JValue.CreateNull()));
			Assert.True(Common.IsNullOrEmptyToken(new JValue("")));
			Assert.False(Common.IsNullOrEmptyToken(new JValue(0)));
			Assert.False(Common.IsNullOrEmptyToken(new JValue("x")));
		}

		/// <summary>
		/// Lower-case dob wins when it parses; an empty one falls back to DOB; an unparseable one
		/// with no DOB leaves MinValue, and a non-numeric distance leaves 0.
		/// </summary>
		[Theory]
		[InlineData("{name:'A',dob:'1970-05-06',DOB:'1980-01-02'}", "1970-05-06")]
		[InlineData("{name:'A',DOB:'1980-01-02'}", "1980-01-02")]
		[InlineData("{name:'A',dob:'',DOB:'1980-01-02'}", "1980-01-02")]
		[InlineData("{name:'A',dob:'not a date',distance:'far'}", null)]
		public void OffenderDateOfBirthFallsBack(string json, string dob)
		{
			var o = Offender.Parse(JToken.Parse(json));
			Assert.Equal(dob == null ? DateTime.MinValue : DateTime.Parse(dob, CultureInfo.InvariantCulture), o.DOB);
			Assert.Equal("A", o.Name);
			Assert.Equal(0, o.Distance);
		}

		[Fact]
		public void YearCountsAndItemsParse()
		{
			// A year-count property maps its name to Year and its value to Value.
			var occ = EarthquakeOcc.Parse(new JProperty("2001", 3));
			Assert.Equal((2001, 3), (occ.Year, occ.Value));
			var quake = EarthquakeItem.Parse(JToken.Parse("{date:'09/03/2016',magnitude:5.8,l_dist:24.27}"));
			// The numeric magnitude comes back as text, and l_dist becomes the distance.
			Assert.Equal(("09/03/2016", "5.8", 24.27), (quake.Date, quake.Mag, quake.Distance));
			var tornado = TornadoItem.Parse(JToken.Parse("{date:'05/20/2013',force:5}"));
			// Tornado force becomes Mag, and with no distance field the distance stays 0.
			Assert.Equal(("05/20/2013", "5", 0.0), (tornado.Date, tornado.Mag, tornado.Distance));
		}
	}
}
