// Stand-in for the person holding the phone: the device controls used by the console (stubs/Device) and the
// tests. Each control runs on the main thread as a plain message, rethrows what the app's code threw there,
// then waits until the app is idle. Screen() reads the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Maps;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;

namespace Android.Device
{
	public static class Phone
	{
		/// <summary>Where the app's files (shared preferences) are kept: $CYRAFEN_DEVICE_DATA, else ~/.cyrafen-device.</summary>
		public static string DataDir { get; set; } = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CYRAFEN_DEVICE_DATA"))
			? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cyrafen-device")
			: Environment.GetEnvironmentVariable("CYRAFEN_DEVICE_DATA");

		public static Activity Current { get { return Looper.Invoke(() => Activity.Top); } }

		/// <summary>The addresses the app opened in the browser, oldest first.</summary>
		public static IReadOnlyList<string> Browser { get { return Looper.Invoke(() => Activity.Browser.ToList()); } }

		/// <summary>
		/// Starts the app from its launcher icon on a fresh device (network on, no GPS fix, keyboard down, no
		/// activity, nothing opened in the browser); the app's saved preferences are read again from DataDir.
		/// </summary>
		public static void Start()
		{
			try { Looper.WaitIdle(5000); }
			catch (Exception) { }
			while (Looper.Crashes.TryDequeue(out _)) { }
			Looper.Invoke(() =>
			{
				Activity.Reset();
				LocationManager.Instance = new LocationManager();
				Android.Net.ConnectivityManager.On = true;
				InputMethodManager.KeyboardUp = false;
				SharedPreferences.Reset();
				var launcher = Package.App.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
					?? throw new InvalidOperationException("The app has no activity with [Activity(MainLauncher = true)]");
				Application.Context.StartActivity(new Intent(Application.Context, launcher));
				return 0;
			});
			WaitIdle();
		}

		/// <summary>Waits until the main thread's queue is empty and none of the app's work is in flight; throws on time-out or if the app crashed.</summary>
		public static void WaitIdle(int timeoutMs = 30000)
		{
			Looper.WaitIdle(timeoutMs);
		}

		static void Do(Action action)
		{
			Looper.Invoke(() => { action(); return 0; });
			WaitIdle();
		}

		/// <summary>Taps the view with that id (name, or name[n] for the n-th shown one, from 0) in the window in front.</summary>
		public static void Tap(string idName)
		{
			Do(() =>
			{
				var view = Find(idName);
				if (view is EditText)
					InputMethodManager.KeyboardUp = true;
				// The touch goes to the nearest view that reacts to it, as a phone does.
				var target = view;
				while (target != null && !target.Reacts && !(target.Parent is ListView))
					target = target.Parent;
				if (target == null)
					return;
				if (target.Parent is ListView list && !target.Reacts)
				{
					list.PerformItemClick(list.Children.IndexOf(target));
					return;
				}
				if (target.Touch != null && (target.Touch.OnTouch(target, new MotionEvent(MotionEventActions.Down)) | target.Touch.OnTouch(target, new MotionEvent(MotionEventActions.Up))))
					return;
				target.PerformClick();
			});
		}

		/// <summary>Types text into the field, in place of what it held; the keyboard comes up.</summary>
		public static void Type(string idName, string text)
		{
			Do(() =>
			{
				var field = Find(idName) as EditText ?? throw new InvalidOperationException("'" + idName + "' is no text field");
				InputMethodManager.KeyboardUp = true;
				field.Text = text;
			});
		}

		/// <summary>Presses Enter in the field: a key down, then a key up.</summary>
		public static void Enter(string idName)
		{
			Do(() =>
			{
				var view = Find(idName);
				view.Key(KeyEventActions.Down, Keycode.Enter);
				view.Key(KeyEventActions.Up, Keycode.Enter);
			});
		}

		public static void TapRow(string listIdName, int position)
		{
			Do(() => (Find(listIdName) as ListView ?? throw new InvalidOperationException("'" + listIdName + "' is no list")).PerformItemClick(position));
		}

		/// <summary>Back: puts the keyboard down if it is up, else closes the dialog (if cancelable) or popup in front, else the activity's OnBackPressed.</summary>
		public static void Back()
		{
			Do(() =>
			{
				var top = Activity.Top ?? throw new InvalidOperationException("The app is closed");
				var window = top.Windows.LastOrDefault();
				if (InputMethodManager.KeyboardUp)
					InputMethodManager.KeyboardUp = false;
				else if (window is AlertDialog dialog)
				{
					if (dialog.Cancelable)
						dialog.Dismiss();
				}
				else if (window is PopupWindow popup)
					popup.Dismiss();
				else
					top.OnBackPressed();
			});
		}

		/// <summary>Presses the button with that text on the dialog in front.</summary>
		public static void PressButton(string text)
		{
			Do(() => (Activity.Top?.Windows.LastOrDefault() as AlertDialog ?? throw new InvalidOperationException("No dialog is showing")).Press(text));
		}

		/// <summary>A GPS fix: the last known location from now on, delivered to the app's location listeners.</summary>
		public static void SetLocation(double latitude, double longitude)
		{
			Do(() => LocationManager.Instance.SetFix(latitude, longitude));
		}

		public static void SetNetwork(bool on)
		{
			Do(() => Android.Net.ConnectivityManager.On = on);
		}

		/// <summary>Taps the shown pin with that title on the map: the camera centres on it and its info window opens.</summary>
		public static void TapPin(string title)
		{
			Do(() =>
			{
				var map = Map();
				map.TapMarker(map.Markers.FirstOrDefault(m => m.Visible && m.Title == title)
					?? throw new InvalidOperationException("No pin titled \"" + title + "\" is shown on the map"));
			});
		}

		/// <summary>Taps the info window open on the map.</summary>
		public static void TapPinWindow()
		{
			Do(() => Map().TapWindow());
		}

		/// <summary>Moves the map's camera to a new centre, as a user's drag would.</summary>
		public static void MoveMap(double latitude, double longitude)
		{
			Do(() => Map().Target = new Android.Gms.Maps.Model.LatLng(latitude, longitude));
		}

		/// <summary>The page the web view with that id holds (null when none was loaded).</summary>
		public static string WebPage(string idName)
		{
			return Looper.Invoke(() => (Find(idName, false) as WebView ?? throw new InvalidOperationException("'" + idName + "' is no web view")).Page);
		}

		#region Finding views
		static GoogleMap Map()
		{
			var surface = Activity.Top?.Content?.Tree().OfType<MapSurface>().FirstOrDefault(Shown)
				?? throw new InvalidOperationException("No map is showing");
			return surface.Fragment.Map;
		}

		static bool Shown(View view)
		{
			for (; view != null; view = view.Parent)
				if (view.Visibility != ViewStates.Visible)
					return false;
			return true;
		}

		/// <summary>The shown view with that id in the window in front: a dialog takes no input, then the popup, then the activity.</summary>
		static View Find(string idName, bool input = true)
		{
			var top = Activity.Top ?? throw new InvalidOperationException("The app is closed");
			var m = Regex.Match(idName, @"^(\w+)(?:\[(\d+)\])?$");
			int id = Package.Id(m.Groups[1].Value);
			int index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
			var window = top.Windows.LastOrDefault(w => input || w is PopupWindow);
			if (window is AlertDialog dialog)
				throw new InvalidOperationException("A dialog is in front (\"" + dialog.Title + "\": " + dialog.Message + "): press its button or back");
			var root = window is PopupWindow popup ? popup.ContentView : top.Content;
			root?.Layout();
			var found = root?.Tree().Where(v => v.Id == id && Shown(v)).ElementAtOrDefault(index);
			if (found != null)
				return found;
			if (root != top.Content && top.Content?.Tree().Any(v => v.Id == id) == true)
				throw new InvalidOperationException("'" + idName + "' is behind the popup in front");
			throw new InvalidOperationException("No shown view '" + idName + "' on " + top.GetType().Name);
		}
		#endregion

		#region Screen
		/// <summary>
		/// The screen as text, one line an item, indented by depth: the activity's class name; each shown view
		/// with an id, a text or an image as "id Kind "text" [image] x=translation"; list rows as "[n] texts [images]";
		/// map pins, camera and info window; then the popup and the dialog in front; the addresses opened in the browser.
		/// </summary>
		public static string Screen()
		{
			return Looper.Invoke(() =>
			{
				var sb = new StringBuilder();
				var top = Activity.Top;
				if (top == null)
					sb.AppendLine("(the app is closed)");
				else
				{
					sb.AppendLine(top.GetType().Name);
					Render(sb, top.Content, 1);
					foreach (var window in top.Windows)
					{
						if (window is PopupWindow popup)
						{
							sb.AppendLine("  popup");
							Render(sb, popup.ContentView, 2);
						}
						else if (window is AlertDialog d)
							sb.AppendLine("  dialog \"" + d.Title + "\" \"" + d.Message + "\" [" + d.Button + "]");
					}
					if (InputMethodManager.KeyboardUp)
						sb.AppendLine("  keyboard up");
				}
				foreach (var address in Activity.Browser)
					sb.AppendLine("browser " + address);
				return sb.ToString();
			});
		}

		static void Render(StringBuilder sb, View view, int depth)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				return;
			view.Layout();
			string line = Describe(view);
			if (line != null)
				sb.Append(' ', 2 * depth++).AppendLine(line);
			if (view is ListView list)
			{
				for (int i = 0; i < list.ChildCount; i++)
					sb.Append(' ', 2 * depth).Append('[').Append(i).Append("] ").AppendLine(Row(list.GetChildAt(i)));
				return;
			}
			if (view is MapSurface surface)
				RenderMap(sb, surface.Fragment.Map, depth);
			if (view is ViewGroup group)
				foreach (var child in group.Children.ToList())
					Render(sb, child, depth);
		}

		static string Describe(View view)
		{
			string id = Package.IdName(view.Id);
			string text = (view as TextView)?.Text;
			string image = (view as ImageView)?.Drawable?.Name;
			bool kindMatters = view is ListView || view is WebView || view is MapSurface || view is EditText;
			if (id == null && string.IsNullOrEmpty(text) && image == null && view.TranslationX == 0 && !kindMatters)
				return null;
			var s = new StringBuilder(id ?? "-").Append(' ').Append(view is MapSurface ? "Map" : view.GetType().Name);
			if (!string.IsNullOrEmpty(text) || view is EditText)
				s.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
			if (image != null)
				s.Append(" [").Append(image).Append(']');
			if (view.TranslationX != 0)
				s.Append(" x=").Append(view.TranslationX.ToString(CultureInfo.InvariantCulture));
			if (view is WebView web)
				s.Append(web.Page == null ? " (no page)" : " page of " + web.Page.Length + " chars");
			return s.ToString();
		}

		/// <summary>A list row on one line: the texts of its shown views, then their images.</summary>
		static string Row(View row)
		{
			var shown = row.Tree().Where(Shown).ToList();
			var texts = shown.OfType<TextView>().Select(t => t.Text).Where(t => t.Length > 0);
			var images = shown.OfType<ImageView>().Where(i => i.Drawable != null).Select(i => " [" + i.Drawable.Name + "]");
			return string.Join(" | ", texts) + string.Concat(images);
		}

		static void RenderMap(StringBuilder sb, GoogleMap map, int depth)
		{
			string pad = new string(' ', 2 * depth);
			sb.Append(pad).Append("camera ").Append(map.Target).Append(" zoom ").AppendLine(map.Zoom.ToString(CultureInfo.InvariantCulture));
			foreach (var m in map.Markers.Where(m => m.Visible))
				sb.Append(pad).Append("pin ").Append(m.Id).Append(" \"").Append(m.Title).Append("\" [").Append(m.Icon).Append("] ").Append(m.Position).AppendLine();
			if (map.Window != null)
			{
				sb.Append(pad).Append("window ").Append(map.Window.Id);
				if (map.WindowView == null)
					sb.Append(" \"").Append(map.Window.Title).AppendLine("\"");
				else
				{
					sb.AppendLine();
					Render(sb, map.WindowView, depth + 1);
				}
			}
		}
		#endregion
	}
}
