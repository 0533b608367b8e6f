// Stands in for the property data web service (http://propertyapi.example/api/...) that
// com.cyrafen.mobile.Business.Common calls. Every answer is computed from data.json for the
// request. Start it with --urls http://127.0.0.1:PORT; it answers direct requests and, used as
// the HTTP proxy, the absolute-form requests for the service's own URLs (routed by path).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")),
	new JsonSerializerOptions(JsonSerializerDefaults.Web) { ReadCommentHandling = JsonCommentHandling.Skip })!;
var inv = CultureInfo.InvariantCulture;
string[] letters = { "A+", "A", "A-", "B+", "B", "B-", "C+", "C", "C-", "D+", "D", "D-", "F" };
const double QuakeMiles = 50, TornadoMiles = 25;
const string Site = "http://www.cyrafen.example";
// A 1x1 PNG for the offender photos.
var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

app.MapGet("/photos/{id}.png", (string id) =>
	data.Offenders.Any(o => o.Id == id && o.Photo) ? Results.File(png, "image/png") : Results.NotFound());

// Only Response=JSON&isApp=1 with a token is answered.
var api = app.MapGroup("/api").AddEndpointFilter(async (ctx, next) =>
{
	var q = ctx.HttpContext.Request.Query;
	return q["Response"] == "JSON" && q["isApp"] == "1" && !string.IsNullOrEmpty(q["Token"]) ? await next(ctx) : Results.BadRequest();
});

api.MapGet("/GetGeoLocation", (HttpRequest r) =>
{
	var p = Find(r.Query["fulladdress"]);
	if (p == null) return Results.Json(new { code = "none", GeoInfo = new { latitude = 0, longitude = 0 } });
	var t = TownAt(p.Lat, p.Lon);
	return Results.Json(new { code = p.Type, GeoInfo = new { city = t.City, state = t.State, county = t.County, latitude = p.Lat, longitude = p.Lon, type = p.Type } });
});

api.MapGet("/GetLocationByGeo", (HttpRequest r) => At(r, (la, lo, _) =>
{
	var t = TownAt(la, lo);
	return new { CITY = t.City, STATE = t.State, COUNTY_NAME = t.County };
}));

api.MapGet("/HfAppGetSummary", (HttpRequest r) =>
{
	string? parcel = r.Query["Propertyparcelid"];
	if (string.IsNullOrEmpty(parcel)) return At(r, (la, lo, rd) => Summary(la, lo, rd, null, r));
	var p = data.Properties.FirstOrDefault(x => x.Id == parcel);
	return p == null ? Null() : Results.Json(Summary(p.Lat, p.Lon, Radius(r), p, r));
});

api.MapGet("/GetOffendersList", (HttpRequest r) => At(r, (la, lo, rd) => new
{
	url_to_city = CityUrl("offenders", la, lo),
	offenders = Near(data.Offenders, la, lo, rd).Select(x => OffenderJson(x.Item, x.Miles))
}));

api.MapGet("/GetOffenderDetails", (HttpRequest r) =>
{
	var o = data.Offenders.FirstOrDefault(x => x.Id == r.Query["Offenderid"]);
	return o == null ? Null() : Results.Json(OffenderJson(o, null));
});

api.MapGet("/GetSchoolList", (HttpRequest r) => At(r, (la, lo, rd) => new
{
	url_to_city = CityUrl("schools", la, lo),
	schools = Near(data.Schools, la, lo, rd).Select(x =>
	{
		var (s, t) = (x.Item, TownAt(x.Item.Lat, x.Item.Lon));
		return new { ID = s.Id, SchoolDisplayName = s.Name, LATITUDE = s.Lat, LONGITUDE = s.Lon, ADDRESS = s.Address, CITY = t.City, State = t.State, Zip = s.Zip,
			PhoneNumber = s.Phone, GradesServed = s.Grades, SchoolEnrollment = s.Students.ToString(), total_grade = letters[Total(s)], distance = Math.Round(x.Miles, 2) };
	})
}));

api.MapGet("/GetSchoolDetails", (HttpRequest r) =>
{
	var s = data.Schools.FirstOrDefault(x => x.Id == r.Query["School_Identifier"]);
	if (s == null) return Null();
	var t = TownAt(s.Lat, s.Lon);
	return Results.Json(new { TOTALSTUDENTS = s.Students, SCHOOL_GRADES = s.Grades, SCHOOL_CONTACT = s.Phone, ADDRESS = s.Address, CITY = t.City, STATE = t.State, ZIP = s.Zip,
		LATITUDE = s.Lat, LONGITUDE = s.Lon, MATHGRADESCHOOL = s.Math, LAGRADESCHOOL = s.La, SCIENCEGRADESCHOOL = s.Science, TOTALGRADESCHOOL = letters[Total(s)],
		DISPLAY_NAME = s.Name, TOTAL_GRADE = letters[Total(s)], ENROLLMENT = s.Students.ToString("N0", inv) });
});

api.MapGet("/GetUnemploymentDetails", (HttpRequest r) => At(r, (la, lo, _) => Unemployment(TownAt(la, lo))));
api.MapGet("/GetCrimeInfo", (HttpRequest r) => At(r, (la, lo, _) => Crime(TownAt(la, lo))));
api.MapGet("/GetDemographicsInfo", (HttpRequest r) => At(r, (la, lo, _) =>
	new { City = Demographics(TownAt(la, lo).Demo), National = Demographics(data.NationalDemo) }));

api.MapGet("/GetDruglabList", (HttpRequest r) => At(r, (la, lo, rd) => Near(data.Labs, la, lo, rd).Select(x =>
{
	var t = TownAt(x.Item.Lat, x.Item.Lon);
	return new { ID = x.Item.Id, ADDRESS = x.Item.Address, CITY = t.City, STATE = t.State, DISTANCE = Math.Round(x.Miles, 2),
		LATITUDE = x.Item.Lat, LONGITUDE = x.Item.Lon, meth_date = Day(x.Item.Seized) };
})));

api.MapGet("/GetEarthquakeInfo", (HttpRequest r) => At(r, (la, lo, _) => Earthquakes(la, lo)));
api.MapGet("/GetTornadoInfo", (HttpRequest r) => At(r, (la, lo, _) => Tornadoes(la, lo)));

app.Run();

// Answers for the place of the request: its coordinates when given, else the geocoded fulladdress.
IResult At(HttpRequest r, Func<double, double, float, object> answer)
{
	double la = 0, lo = 0;
	var q = r.Query;
	if (!double.TryParse(q["Latitude"], NumberStyles.Float, inv, out la) | !double.TryParse(q["Longitude"], NumberStyles.Float, inv, out lo) || la == 0 || lo == 0)
	{
		var p = Find(q["fulladdress"]);
		if (p == null) return Null();
		(la, lo) = (p.Lat, p.Lon);
	}
	return Results.Json(answer(la, lo, Radius(r)));
}

IResult Null() => Results.Content("null", "application/json");
float Radius(HttpRequest r) => float.TryParse(r.Query["Radius"], NumberStyles.Float, inv, out var v) && v > 0 ? v : 2;
Place? Find(string? text) => data.Places.FirstOrDefault(p => string.Equals(p.Name, text?.Trim(), StringComparison.OrdinalIgnoreCase));
Town TownAt(double la, double lo) => data.Towns.MinBy(t => Miles(la, lo, t.Lat, t.Lon))!;
string Day(DateTime d) => d.ToString("MM/dd/yyyy", inv);
string CityUrl(string kind, double la, double lo)
{
	var t = TownAt(la, lo);
	return $"{Site}/{kind}/{t.State.ToLowerInvariant()}/{t.City.ToLowerInvariant().Replace(' ', '-')}";
}

// Great-circle distance in miles.
double Miles(double la1, double lo1, double la2, double lo2)
{
	double k = Math.PI / 180, a = Math.Sin((la2 - la1) * k / 2), b = Math.Sin((lo2 - lo1) * k / 2);
	return 7917.6 * Math.Asin(Math.Sqrt(a * a + Math.Cos(la1 * k) * Math.Cos(la2 * k) * b * b));
}

// What lies within the radius, nearest first.
List<(T Item, double Miles)> Near<T>(IEnumerable<T> items, double la, double lo, double radius) where T : ISpot =>
	items.Select(i => (i, Miles(la, lo, i.Lat, i.Lon))).Where(x => x.Item2 <= radius).OrderBy(x => x.Item2).ToList();

int Total(School s) => (int)Math.Round(new[] { s.Math, s.La, s.Science }.Average(g => Array.IndexOf(letters, g)));
// 100 is the national average and gets a C; every 15 points is one step.
string CrimeGrade(double index) => letters[Math.Clamp((int)Math.Round(7 + (index - 100) / 15), 0, 12)];
string Risk(double value, double moderate, double high) => value >= high ? "High Risk Area" : value >= moderate ? "Moderate Risk Area" : "Low Risk Area";
double Latest(Dictionary<string, double> rates) => rates[rates.Keys.Max()!];

object Summary(double la, double lo, float rd, Property? self, HttpRequest r)
{
	var t = TownAt(la, lo);
	var schools = Near(data.Schools, la, lo, rd);
	int count = int.TryParse(r.Query["NearbyPropertiesCount"], out var n) ? n : 5;
	var d = new Dictionary<string, object>
	{
		["Offenders"] = new { Count = Near(data.Offenders, la, lo, rd).Count, Radius = rd },
		["Schools"] = new { Count = schools.Count.ToString(), Grade = schools.Count == 0 ? "N/A" : letters[(int)Math.Round(schools.Average(s => Total(s.Item)))] },
		["Unemployment"] = new { PERCENTAGE = Latest(t.Jobless) },
		["Crime"] = new { total_crime_grade = Crime(t)["total_crime_grade"] },
		["MedianPropertyValue"] = t.Demo.Value,
		["Earthquake"] = Earthquakes(la, lo)["RiskLevel"],
		["Tornado"] = Tornadoes(la, lo)["RiskLevel"],
		["Property"] = Near(data.Properties, la, lo, rd).Where(x => x.Item != self).Take(count).Select(x => new { PropertyParcelID = x.Item.Id,
			FullAddress = x.Item.Address, City = TownAt(x.Item.Lat, x.Item.Lon).City, State = TownAt(x.Item.Lat, x.Item.Lon).State, Zip = x.Item.Zip,
			Distance = Math.Round(x.Miles * 1609.344) }),
		["Druglabs"] = new { Count = Near(data.Labs, la, lo, rd).Count },
	};
	if (self != null)
	{
		var pt = TownAt(self.Lat, self.Lon);
		d["PropertyDetails"] = new { description = self.Description, City = pt.City, State = pt.State, Zip = self.Zip, latitude = self.Lat, longitude = self.Lon,
			beds = self.Beds.ToString(inv), baths = self.Baths.ToString(inv), squareFeet = self.SqFt.ToString("N0", inv), lotSizeSqFt = self.Lot.ToString("N0", inv),
			yearBuilt = self.Year.ToString(), estimatedValue = self.Value.ToString("$#,0", inv), saleDate = Day(self.SaleDate),
			salePrice = self.SalePrice.ToString("$#,0", inv), FullAddress = self.Address };
	}
	return d;
}

object OffenderJson(Offender o, double? miles)
{
	var t = TownAt(o.Lat, o.Lon);
	return new { id = o.Id, name = o.Name, distance = miles == null ? (double?)null : Math.Round(miles.Value, 2), latitude = o.Lat, longitude = o.Lon,
		address = $"{o.Address}, {t.City}, {t.State}", image = $"http://propertyapi.example/photos/{o.Id}.png", race = o.Race, sex = o.Sex,
		height = o.Height, weight = o.Weight, eyes = o.Eyes, hair = o.Hair, dob = o.Dob.ToString("yyyy-MM-dd"),
		criminal_record_link = $"{Site}/offender/{o.Id}", aliases = o.Aliases,
		offenses = o.Offenses.Select(x => new { offense = x.Statute, convicteddate = x.Date.ToString("yyyy-MM-dd") }) };
}

object Unemployment(Town t)
{
	var d = new Dictionary<string, object>();
	var state = data.States[t.State];
	foreach (var (year, rate) in t.Jobless.OrderBy(x => x.Key))
		d[year] = new { city = rate, state = state[year], national = data.National[year] };
	d["Latest"] = new { CITY = Latest(t.Jobless), STATE = Latest(state), NATIONAL = Latest(data.National) };
	// Low below 85% of the national rate, High above 105%.
	d["grade"] = Risk(Latest(t.Jobless) / Latest(data.National), 0.85, 1.05).Split(' ')[0];
	return d;
}

Dictionary<string, object> Crime(Town t)
{
	var c = t.Crime;
	double violent = new[] { "murderindex", "forciblerapeindex", "robberyindex", "aggravatedassaultindex" }.Average(k => c[k]);
	double property = new[] { "burglaryindex", "larcenytheftindex", "motorvehicletheftindex" }.Average(k => c[k]);
	var d = c.ToDictionary(x => x.Key, x => (object)x.Value);
	d["violentcrimeindex"] = (int)Math.Round(violent);
	d["propertycrimeindex"] = (int)Math.Round(property);
	d["totalcrimeindex"] = (int)Math.Round((violent + property) / 2);
	d["place"] = $"{t.City}, {t.State}";
	d["type"] = "city";
	d["violent_crime_grade"] = CrimeGrade(violent);
	d["property_crime_grade"] = CrimeGrade(property);
	d["total_crime_grade"] = CrimeGrade((violent + property) / 2);
	return d;
}

JsonObject Demographics(Demo d)
{
	var root = new JsonObject();
	foreach (var (path, value) in new[] {
		("Population/Total Population/Total/number", d.Population),
		("Educational Attainment/Population 25 years and over/Bachelor's Degree/percent", d.Bachelors),
		("Income/Income and benefits/Median household income/number", d.Income),
		("Housing/Housing Occupancy/Vacant Housing Units/percent", d.Vacant),
		("Housing/Value/Median Dollars/number", d.Value),
		("Housing/Gross Rent/Median Dollars/number", d.Rent) })
	{
		var keys = path.Split('/');
		var node = root;
		foreach (var k in keys[..^1]) node = (JsonObject)(node[k] ??= new JsonObject());
		node[keys[^1]] = value.ToString(inv);
	}
	return root;
}

// Occurrences a year (newest first) for every year of the data set.
Dictionary<string, int> ByYear<T>(IEnumerable<DateTime> all, List<(T Item, double Miles)> near, Func<T, DateTime> date)
{
	int first = all.Min(d => d.Year), last = all.Max(d => d.Year);
	return Enumerable.Range(first, last - first + 1).Reverse().ToDictionary(y => y.ToString(), y => near.Count(x => date(x.Item).Year == y));
}

Dictionary<string, object> Earthquakes(double la, double lo)
{
	var near = Near(data.Quakes, la, lo, QuakeMiles);
	var years = ByYear(data.Quakes.Select(q => q.Date), near, q => q.Date);
	// Gutenberg-Richter (b = 1) from the yearly rate of M3+ quakes: the chance of at least one
	// quake of each magnitude within 50 years.
	double rate3 = near.Count(x => x.Item.Mag >= 3) / (double)years.Count;
	var odds = Enumerable.Range(5, 5).ToDictionary(m => $"M{m}_0m", m => Math.Round(1 - Math.Exp(-rate3 * Math.Pow(10, 3 - m) * 50), 4));
	object Item((Quake Item, double Miles) x) => new { date = Day(x.Item.Date), magnitude = x.Item.Mag.ToString("0.0", inv), latitude = x.Item.Lat, longitude = x.Item.Lon,
		distance = Math.Round(x.Miles, 2), l_dist = Math.Round(x.Miles, 2) };
	var d = new Dictionary<string, object> { ["Probability"] = odds, ["Occurrence"] = years, ["RiskLevel"] = Risk(odds["M5_0m"], 0.1, 0.5),
		["History"] = near.Select(Item) };
	if (near.Count > 0)
	{
		d["Largest"] = Item(near.MaxBy(x => x.Item.Mag));
		d["Closest"] = Item(near[0]);
		d["Recent"] = Item(near.MaxBy(x => x.Item.Date));
	}
	return d;
}

Dictionary<string, object> Tornadoes(double la, double lo)
{
	var near = Near(data.Tornadoes, la, lo, TornadoMiles);
	var years = ByYear(data.Tornadoes.Select(t => t.Date), near, t => t.Date);
	object Item((Twister Item, double Miles) x) => new { date = Day(x.Item.Date), force = x.Item.Force, distance = Math.Round(x.Miles, 2), lat = x.Item.Lat, @long = x.Item.Lon };
	// High from one tornado a year on average, Moderate from one every two and a half years.
	var d = new Dictionary<string, object> { ["RiskLevel"] = Risk(near.Count / (double)years.Count, 0.4, 1), ["Points"] = near.Select(Item), ["History"] = years };
	if (near.Count > 0)
	{
		d["Largest"] = Item(near.MaxBy(x => x.Item.Force));
		d["Closest"] = Item(near[0]);
		d["Recent"] = Item(near.MaxBy(x => x.Item.Date));
	}
	return d;
}

interface ISpot { double Lat { get; } double Lon { get; } }
record Place(string Name, string Type, double Lat, double Lon) : ISpot;
record Demo(long Population, double Bachelors, long Income, double Vacant, long Value, long Rent);
record Town(string City, string State, string County, double Lat, double Lon, Dictionary<string, double> Jobless, Demo Demo, Dictionary<string, int> Crime) : ISpot;
record Offense(string Statute, DateTime Date);
record Offender(string Id, string Name, string Address, double Lat, double Lon, string Race, string Sex, string Height, string Weight, string Eyes, string Hair,
	DateTime Dob, string[] Aliases, Offense[] Offenses, bool Photo = true) : ISpot;
record School(string Id, string Name, string Address, string Zip, double Lat, double Lon, string Phone, string Grades, int Students, string Math, string La, string Science) : ISpot;
record Lab(string Id, string Address, double Lat, double Lon, DateTime Seized) : ISpot;
record Property(string Id, string Address, string Zip, double Lat, double Lon, int Beds, double Baths, int SqFt, int Lot, int Year, int Value,
	DateTime SaleDate, int SalePrice, string Description) : ISpot;
record Quake(DateTime Date, double Lat, double Lon, double Mag) : ISpot;
record Twister(DateTime Date, double Lat, double Lon, int Force) : ISpot;
record Data(Place[] Places, Town[] Towns, Dictionary<string, Dictionary<string, double>> States, Dictionary<string, double> National, Demo NationalDemo,
	Offender[] Offenders, School[] Schools, Lab[] Labs, Property[] Properties, Quake[] Quakes, Twister[] Tornadoes);
