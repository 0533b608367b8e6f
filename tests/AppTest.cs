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

		/// <summary>The rows of the list shown under that id, as the screen reads them.</summary>
		protected static string[] Rows(string list)
		{
			var lines = Screen.Split('\n').Select(l => l.Trim()).ToList();
			int start = lines.FindIndex(l => l.StartsWith(list + " ListView"));
			return lines.Skip(start + 1).TakeWhile(l => l.StartsWith("[")).ToArray();
		}
	}
}
