// Stand-in for Android's resources and layout inflation: the app's Resource class and its packaged files
// (Android.Content.Res), LayoutInflater building view trees from layout XML (Android.Views), drawables
// (Android.Graphics.Drawables) and view animations (Android.Views.Animations).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string message) : base(message) { }
		}
	}

	public class ColorStateList : Java.Lang.Object
	{
		ColorStateList(Android.Graphics.Color color) { DefaultColor = color; }
		public Android.Graphics.Color DefaultColor { get; }
		public static ColorStateList ValueOf(Android.Graphics.Color color) { return new ColorStateList(color); }
	}

	/// <summary>
	/// The app's resources: its assembly (the one carrying ResourceDesignerAttribute), the constants of its
	/// Resource class by id, and the files embedded under Resources/ and Assets/.
	/// </summary>
	internal static class Package
	{
		static Assembly app;
		static readonly Dictionary<int, (string Kind, string Name)> names = new Dictionary<int, (string, string)>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		internal static Assembly App
		{
			get
			{
				lock (names)
				{
					if (app == null)
						Load();
					return app;
				}
			}
		}

		static void Load()
		{
			var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>()?.IsApplication == true)
				?? Assembly.Load("com.cyrafen.mobile");
			var designer = assembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>()
				?? throw new InvalidOperationException(assembly.GetName().Name + " carries no ResourceDesignerAttribute");
			foreach (var kind in assembly.GetType(designer.FullName, true).GetNestedTypes())
				foreach (var field in kind.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)))
				{
					int value = (int)field.GetRawConstantValue();
					names[value] = (kind.Name, field.Name);
					if (kind.Name == "Id")
						ids[field.Name] = value;
				}
			app = assembly;
		}

		/// <summary>The name of resource id of the given kind (Layout, Drawable, Animation, Id).</summary>
		internal static string Name(int id, params string[] kinds)
		{
			_ = App;
			if (names.TryGetValue(id, out var n) && kinds.Contains(n.Kind))
				return n.Name;
			throw new Resources.NotFoundException(string.Format("Resource ID #0x{0:x} is no {1}", id, string.Join(" or ", kinds)));
		}

		internal static string Kind(int id) { _ = App; return names.TryGetValue(id, out var n) ? n.Kind : null; }

		internal static string IdName(int id) { _ = App; return names.TryGetValue(id, out var n) && n.Kind == "Id" ? n.Name : null; }

		internal static int Id(string name)
		{
			_ = App;
			return ids.TryGetValue(name, out int id) ? id : throw new ArgumentException("'" + name + "' is no id in Resource.Id");
		}

		internal static bool Exists(string path) { return App.GetManifestResourceInfo(path) != null; }

		internal static Stream Open(string path)
		{
			return App.GetManifestResourceStream(path) ?? throw new Resources.NotFoundException("File " + path + " is not in the app's package");
		}

		/// <summary>The file of a drawable: Resources/drawable/name.png or .xml.</summary>
		internal static string DrawablePath(string name)
		{
			// Only Resources/drawable itself is searched; the density and qualifier folders such
			// as drawable-hdpi, which real resources choose among, are never looked at.
			foreach (var ext in new[] { ".png", ".xml", ".gif", ".jpg" })
				if (Exists("Resources/drawable/" + name + ext))
					return "Resources/drawable/" + name + ext;
			throw new Resources.NotFoundException("Drawable " + name + " is not in the app's package (Resources/drawable/" + name + ".png or .xml)");
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		/// <summary>What the screen shows: the drawable's name, "bitmap", or the address a picture came from.</summary>
		internal string Name;

		/// <summary>The drawable of a Resource.Drawable id; an animation-list gives an AnimationDrawable.</summary>
		internal static Drawable FromResource(int id)
		{
			return FromName(Package.Name(id, "Drawable"));
		}

		internal static Drawable FromName(string name)
		{
			string path = Package.DrawablePath(name);
			bool frames = false;
			if (path.EndsWith(".xml"))
				using (var s = Package.Open(path))
					frames = XDocument.Load(s).Root.Name.LocalName == "animation-list";
			var d = frames ? new AnimationDrawable() : new Drawable();
			d.Name = name;
			return d;
		}
	}

	public class AnimationDrawable : Drawable
	{
		public bool IsRunning { get; private set; }
		/// <summary>
		/// Only sets the flag; no frames are shown or advanced.
		/// </summary>
		public void Start() { IsRunning = true; }
	}

	public class BitmapDrawable : Drawable
	{
		internal BitmapDrawable(Android.Graphics.Bitmap bitmap) { Bitmap = bitmap; Name = "bitmap"; }
		public Android.Graphics.Bitmap Bitmap { get; }
	}
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object
	{
		internal string Name;
	}

	public static class AnimationUtils
	{
		/// <summary>Loads anim/name.xml for a Resource.Animation id, drawable/name.xml for a Resource.Drawable id.</summary>
		public static Animation LoadAnimation(Context context, int id)
		{
			string name = Package.Name(id, "Animation", "Drawable");
			string path = (Package.Kind(id) == "Animation" ? "Resources/anim/" : "Resources/drawable/") + name + ".xml";
			using (var s = Package.Open(path))
				XDocument.Load(s);
			// The XML is only parsed, so a malformed file throws; the returned animation keeps
			// just its name, with nothing of what the file describes.
			return new Animation { Name = name };
		}
	}
}

namespace Android.Views
{
	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message) { }
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;
		internal LayoutInflater(Context context) { this.context = context; }

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Inflater.Inflate(context, resource);
			// Without attaching, root is ignored, whereas the real inflater still takes layout
			// parameters for the new view from it.
			if (root == null || !attachToRoot)
				return view;
			root.AddView(view);
			return root;
		}
	}

	/// <summary>Builds a view tree from Resources/layout/Name.xml of the app.</summary>
	internal static class Inflater
	{
		const string AndroidNs = "http://schemas.android.com/apk/res/android";
		const string MapFragmentClass = "com.google.android.gms.maps.MapFragment";
		/// <summary>
		/// Only these classes can be named without a package; the real inflater also finds other
		/// android.widget, android.view and android.webkit classes and handles include and merge
		/// tags, which here throw an InflateException.
		/// </summary>
		static readonly Dictionary<string, Type> framework = new[]
		{
			typeof(View), typeof(LinearLayout), typeof(RelativeLayout), typeof(FrameLayout), typeof(ScrollView),
			typeof(HorizontalScrollView), typeof(TextView), typeof(EditText), typeof(Button), typeof(ImageView),
			typeof(ImageButton), typeof(ListView), typeof(Android.Webkit.WebView),
		}.ToDictionary(t => t.Name);

		sealed class AttributeSet : Android.Util.IAttributeSet { }

		internal static View Inflate(Context context, int layout)
		{
			string name = Package.Name(layout, "Layout");
			XDocument doc;
			using (var s = Package.Open("Resources/layout/" + name + ".xml"))
				doc = XDocument.Load(s);
			return Build(context, doc.Root, name);
		}

		static View Build(Context context, XElement e, string layout)
		{
			string tag = e.Name.LocalName;
			string Attr(string attr) { return (string)e.Attribute(XName.Get(attr, AndroidNs)); }
			View view;
			if (tag == "fragment")
			{
				// Any fragment other than a MapFragment in an activity throws here; the real
				// inflater creates whatever fragment class is named.
				if (((string)e.Attribute("class") ?? Attr("name")) != MapFragmentClass || !(context is Activity activity))
					throw new InflateException(layout + ".xml: a <fragment> must be a " + MapFragmentClass + " in an activity's layout");
				var fragment = new Android.Gms.Maps.MapFragment();
				view = fragment.View = new Android.Gms.Maps.MapSurface(context, fragment);
				activity.FragmentManager.Fragments[IdOf(Attr("id"), layout)] = fragment;
			}
			else
			{
				Type type = tag.Contains('.')
					? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(tag)).FirstOrDefault(t => t != null)
					: framework.GetValueOrDefault(tag);
				if (type == null || !typeof(View).IsAssignableFrom(type))
					throw new InflateException(layout + ".xml: Error inflating class " + tag);
				try { view = (View)Activator.CreateInstance(type, context, new AttributeSet()); }
				catch (TargetInvocationException x) { ExceptionDispatchInfo.Capture(x.InnerException).Throw(); throw; }
			}

			// Only the attributes read from here on are applied; every other attribute in the XML
			// is ignored.
			if (Attr("id") != null)
				view.Id = IdOf(Attr("id"), layout);
			if (Attr("text") != null && view is TextView text)
				text.Text = Attr("text");
			if (Attr("tag") != null)
				view.Tag = Attr("tag");
			switch (Attr("visibility"))
			{
				case "invisible": view.Visibility = ViewStates.Invisible; break;
				case "gone": view.Visibility = ViewStates.Gone; break;
			}
			if (Attr("onClick") != null)
				BindOnClick(context, view, Attr("onClick"));
			if (Attr("src") is string src && src.StartsWith("@drawable/") && view is ImageView image)
				image.SetImage(Drawable.FromName(src.Substring(10)));
			if (Attr("background") is string background)
			{
				// A drawable background is only checked to exist and is not set on the view; a
				// colour background is set.
				if (background.StartsWith("@drawable/"))
					Package.DrawablePath(background.Substring(10));
				else if (background.StartsWith("#"))
					view.SetBackgroundColor(Android.Graphics.Color.Parse(background));
			}
			view.LayoutParameters = new ViewGroup.LayoutParams(Dimension(Attr("layout_width")), Dimension(Attr("layout_height")));
			if (view is LinearLayout linear)
				linear.Orientation = Attr("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;

			foreach (var child in e.Elements().Where(c => c.Name.LocalName != "requestFocus"))
			{
				if (!(view is ViewGroup group) || view is ListView)
					throw new InflateException(layout + ".xml: " + tag + " can't hold the child " + child.Name.LocalName);
				group.AddView(Build(context, child, layout));
			}
			return view;
		}

		static int IdOf(string value, string layout)
		{
			var m = Regex.Match(value ?? "", @"^@\+?id/(\w+)$");
			try { return Package.Id(m.Groups[1].Value); }
			catch (ArgumentException) { throw new InflateException(layout + ".xml: android:id \"" + value + "\" is not in Resource.Id"); }
		}

		static int Dimension(string value)
		{
			if (value == null || value == "wrap_content")
				return ViewGroup.LayoutParams.WrapContent;
			if (value == "match_parent" || value == "fill_parent")
				return ViewGroup.LayoutParams.MatchParent;
			var m = Regex.Match(value, @"^(-?[\d.]+)(dp|dip|sp|px)?$");
			if (!m.Success)
				return ViewGroup.LayoutParams.WrapContent;
			double n = double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
			// sp is scaled by density alone, like dp; real resources also apply the user's font
			// scale.
			return (int)Math.Round(m.Groups[2].Value == "px" || m.Groups[2].Value == "" ? n : n * WindowManagerImpl.Density);
		}

		/// <summary>android:onClick calls the context's method exported under that name, with the view.</summary>
		static void BindOnClick(Context context, View view, string name)
		{
			view.Click += (sender, args) =>
			{
				var method = context.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == name)
					?? throw new Java.Lang.RuntimeException("Could not find method " + name + "(View) exported in " + context.GetType().Name + " for android:onClick on the view with id '" + Package.IdName(view.Id) + "'");
				try { method.Invoke(context, new object[] { view }); }
				catch (TargetInvocationException x) { ExceptionDispatchInfo.Capture(x.InnerException).Throw(); }
			};
		}
	}
}
