using System.Globalization;
using System.Text.Json;
using Android.Device;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each app test starts the app from its launcher on the Android stand-in, on a device with no
	/// saved settings, against the property data stand-in server.
	/// </summary>
	[Collection("server")]
	public abstract class AppTest
	{
		protected const string Norman = "Norman, OK";
		protected const string Far = "Boise City, OK";

		/// <summary>The stand-in server's data set, which its build copies beside the tests.</summary>
		protected static readonly JsonElement Data = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")),
			new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement;

		protected AppTest(ServerFixture server)
		{
			Phone.DataDir = Directory.CreateTempSubdirectory("cyrafen-device").FullName;
			Phone.Start();
		}

		protected static string Screen => Phone.Screen();

		/// <summary>Types the place into the search field and taps the search button.</summary>
		protected static void Search(string place)
		{
			Phone.Type("txtSearch", place);
			Phone.Tap("btn_search");
		}

		/// <summary>Great-circle miles, as the service counts them.</summary>
		protected static double Miles(double la1, double lo1, double la2, double lo2)
		{
			double k = Math.PI / 180, a = Math.Sin((la2 - la1) * k / 2), b = Math.Sin((lo2 - lo1) * k / 2);
			return 7917.6 * Math.Asin(Math.Sqrt(a * a + Math.Cos(la1 * k) * Math.Cos(la2 * k) * b * b));
		}

		/// <summary>The records of that kind within those miles of the point, nearest first, as the service counts them.</summary>
		protected static List<(JsonElement E, double Miles)> Near(string kind, double lat, double lon, double miles)
		{
			return Data.GetProperty(kind).EnumerateArray().Select(e => (e, Miles(lat, lon, e.GetProperty("lat").GetDouble(), e.GetProperty("lon").GetDouble())))
				.Where(x => x.Item2 <= miles).OrderBy(x => x.Item2).ToList();
		}

		/// <summary>A date of the data set as the app shows it.</summary>
		protected static string Day(JsonElement e, string name)
		{
			return DateTime.Parse(e.GetProperty(name).ToString(), CultureInfo.InvariantCulture).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
		}

		/// <summary>The rows of the list shown under that id, as the screen reads them.</summary>
		protected static string[] Rows(string list)
		{
			var lines = Screen.Split('\n').Select(l => l.Trim()).ToList();
			int start = lines.FindIndex(l => l.StartsWith(list + " ListView"));
			return lines.Skip(start + 1).TakeWhile(l => l.StartsWith("[")).ToArray();
		}
	}
}
