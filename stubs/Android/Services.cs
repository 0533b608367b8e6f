// Stand-in for the system services the app asks for and for shared preferences: Android.Locations (the GPS,
// its fix set by the device controls), Android.Net (connectivity, switched by the device controls; Uri),
// Android.Views.InputMethods (the soft keyboard) and Android.Content/Android.Preferences (shared preferences,
// kept in a file in the device's data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content;
using Android.OS;

namespace Android.Locations
{
	public enum Accuracy { Fine = 1, Coarse = 2 }

	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }
	}

	public class Location : Java.Lang.Object
	{
		public Location(string provider) { Provider = provider; }
		public string Provider { get; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	/// <summary>The GPS: the fix is the one the device controls set, delivered to the listeners on the main thread.</summary>
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		internal static LocationManager Instance = new LocationManager();
		readonly List<ILocationListener> listeners = new List<ILocationListener>();
		(double Lat, double Lon)? fix;

		Location Fix() { return fix == null ? null : new Location(GpsProvider) { Latitude = fix.Value.Lat, Longitude = fix.Value.Lon }; }

		/// <summary>
		/// Criteria and enabledOnly are ignored and gps is the only provider, where the real
		/// manager can also list network and passive.
		/// </summary>
		public IList<string> GetProviders(Criteria criteria, bool enabledOnly) { return new List<string> { GpsProvider }; }
		public string GetBestProvider(Criteria criteria, bool enabledOnly) { return GpsProvider; }
		public Location GetLastKnownLocation(string provider) { return Fix(); }

		/// <summary>A listener that registers while there is a fix gets it soon after, as from a GPS that has one.</summary>
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
		{
			// Provider, minTime and minDistance are ignored; the same listener added twice is held
			// twice and gets each fix twice, where the real manager replaces its earlier request.
			listeners.Add(listener);
			Looper.Post(() =>
			{
				if (fix != null && listeners.Contains(listener))
					listener.OnLocationChanged(Fix());
			});
		}

		public void RemoveUpdates(ILocationListener listener) { listeners.Remove(listener); }

		internal void SetFix(double latitude, double longitude)
		{
			fix = (latitude, longitude);
			foreach (var l in listeners.ToList())
				l.OnLocationChanged(Fix());
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string value;
		Uri(string value) { this.value = value; }
		public static Uri Parse(string uriString) { return new Uri(uriString); }
		public override string ToString() { return value; }
	}

	public enum ConnectivityType { Mobile = 0, Wifi = 1 }

	public class NetworkInfo : Java.Lang.Object
	{
		public enum State { Connected, Disconnected }

		readonly State state;
		internal NetworkInfo(bool connected) { state = connected ? State.Connected : State.Disconnected; }
		public bool IsConnected { get { return state == State.Connected; } }
		public State GetState() { return state; }
	}

	/// <summary>Connected over Wi-Fi unless the device controls switch the network off.</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		internal static readonly ConnectivityManager Instance = new ConnectivityManager();
		internal static volatile bool On = true;

		public NetworkInfo ActiveNetworkInfo { get { return On ? new NetworkInfo(true) : null; } }

		public NetworkInfo GetNetworkInfo(ConnectivityType networkType)
		{
			return new NetworkInfo(On && networkType == ConnectivityType.Wifi);
		}
	}
}

namespace Android.Views.InputMethods
{
	[Flags]
	public enum HideSoftInputFlags { None = 0 }

	/// <summary>The soft keyboard: up once a field is typed into or tapped, down when hidden or another screen shows.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		internal static readonly InputMethodManager Instance = new InputMethodManager();
		internal static volatile bool KeyboardUp;

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			bool wasUp = KeyboardUp;
			KeyboardUp = false;
			return wasUp;
		}
	}
}

namespace Android.Content
{
	public interface ISharedPreferences
	{
		int GetInt(string key, int defValue);
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
		void Apply();
	}

	/// <summary>One preferences file, DataDir/shared_prefs/name.json, read when the app first asks for it after a start.</summary>
	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
		readonly string file;
		readonly Dictionary<string, JsonElement> values;

		SharedPreferences(string name)
		{
			file = Path.Combine(Android.Device.Phone.DataDir, "shared_prefs", name + ".json");
			values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
		}

		internal static SharedPreferences Get(string name)
		{
			lock (open)
			{
				if (!open.TryGetValue(name, out var p))
					open[name] = p = new SharedPreferences(name);
				return p;
			}
		}

		internal static void Reset() { lock (open) open.Clear(); }

		public int GetInt(string key, int defValue)
		{
			// A key holding another type throws InvalidOperationException from JsonElement here,
			// where the real preferences throw ClassCastException.
			lock (values) return values.TryGetValue(key, out var v) ? v.GetInt32() : defValue;
		}

		public string GetString(string key, string defValue)
		{
			lock (values) return values.TryGetValue(key, out var v) ? v.GetString() : defValue;
		}

		public ISharedPreferencesEditor Edit() { return new Editor(this); }

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences prefs;
			readonly Dictionary<string, JsonElement> changes = new Dictionary<string, JsonElement>();
			internal Editor(SharedPreferences prefs) { this.prefs = prefs; }

			public ISharedPreferencesEditor PutInt(string key, int value) { changes[key] = JsonSerializer.SerializeToElement(value); return this; }
			/// <summary>
			/// A null value is stored as JSON null, so GetString later returns null rather than the
			/// default; the real editor removes the key instead.
			/// </summary>
			public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = JsonSerializer.SerializeToElement(value); return this; }
			/// <summary>
			/// Writes the file at once, like Commit; the real Apply writes in the background.
			/// </summary>
			public void Apply() { Commit(); }

			public bool Commit()
			{
				lock (prefs.values)
				{
					foreach (var c in changes)
						prefs.values[c.Key] = c.Value;
					Directory.CreateDirectory(Path.GetDirectoryName(prefs.file));
					File.WriteAllText(prefs.file, JsonSerializer.Serialize(prefs.values));
				}
				return true;
			}
		}
	}
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context)
		{
			return SharedPreferences.Get(Android.Content.Res.Package.App.GetName().Name + "_preferences");
		}
	}
}
