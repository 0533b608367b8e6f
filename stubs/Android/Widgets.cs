// Stand-in for Android.Widget (text, image, layout and scroll views, ListView with BaseAdapter<T>),
// Android.Webkit (WebView keeping the page it is given) and Android.Graphics (Color, Bitmap, BitmapFactory).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int r, int g, int b) { R = (byte)r; G = (byte)g; B = (byte)b; }
		public byte R { get; }
		public byte G { get; }
		public byte B { get; }
		public static Color Black { get { return new Color(0, 0, 0); } }
		public static Color White { get { return new Color(255, 255, 255); } }
		public static Color Rgb(int red, int green, int blue) { return new Color(red, green, blue); }
		internal static Color Parse(string hex)
		{
			int v = Convert.ToInt32(hex.Substring(hex.Length > 7 ? hex.Length - 6 : 1), 16);
			return new Color(v >> 16 & 255, v >> 8 & 255, v & 255);
		}
		public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}", R, G, B); }
	}

	public sealed class Bitmap : Java.Lang.Object
	{
		internal Bitmap() { }
	}

	public static class BitmapFactory
	{
		/// <summary>A Bitmap for PNG, JPEG or GIF bytes; null for anything else.</summary>
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			bool Starts(params byte[] magic) { return length >= magic.Length && magic.Select((b, i) => data[offset + i] == b).All(x => x); }
			// Only the leading bytes are matched and the Bitmap holds no pixels; Android decodes
			// the whole image, so damaged data with a right start gives null there but a Bitmap
			// here.
			return Starts(0x89, 0x50, 0x4E, 0x47) || Starts(0xFF, 0xD8, 0xFF) || Starts(0x47, 0x49, 0x46, 0x38) ? new Bitmap() : null;
		}
	}
}

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public class TextView : View
	{
		string text = "";

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public string Text
		{
			get { return text; }
			set { Changed(); text = value ?? ""; }
		}

		public Color TextColor { get; private set; }
		public void SetTextColor(Color color) { TextColor = color; }
		/// <summary>
		/// Only the default colour is kept; Android keeps the whole list and picks by state.
		/// </summary>
		public void SetTextColor(ColorStateList colors) { TextColor = colors.DefaultColor; }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ImageView : View
	{
		/// <summary>The address SetUrlDrawable is loading into this view.</summary>
		internal string Url;

		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Drawable Drawable { get; private set; }

		internal void SetImage(Drawable drawable) { Changed(); Drawable = drawable; Url = null; }
		public void SetImageResource(int resId) { SetImage(resId == 0 ? null : Drawable.FromResource(resId)); }
		public void SetImageBitmap(Bitmap bm) { SetImage(bm == null ? null : new BitmapDrawable(bm)); }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Orientation Orientation { get; set; }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public float Weight { get; set; }
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context) : base(context) { }
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Jumps at once and unclamped; Android animates and keeps the scroll inside the content.
		/// </summary>
		public void SmoothScrollTo(int x, int y) { ScrollTo(x, y); }
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
	}

	/// <summary>The rows are the adapter's views, made in the layout pass after the adapter is set.</summary>
	public class ListView : AdapterView
	{
		IListAdapter adapter;
		bool stale;

		public ListView(Context context) : this(context, null) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public IListAdapter Adapter
		{
			get { return adapter; }
			set { Changed(); adapter = value; stale = true; }
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal override void Layout()
		{
			if (stale)
			{
				stale = false;
				RemoveAllViews();
				for (int i = 0; adapter != null && i < adapter.Count; i++)
					AddView(adapter.GetView(i, null, this));
			}
			base.Layout();
		}

		internal void PerformItemClick(int position)
		{
			Layout();
			if (position < 0 || position >= ChildCount)
				throw new ArgumentOutOfRangeException(nameof(position), "The list has " + ChildCount + " row(s); there is no row " + position);
			ItemClick?.Invoke(this, new ItemClickEventArgs(this, GetChildAt(position), position, adapter.GetItemId(position)));
		}
	}

	public interface IListAdapter
	{
		int Count { get; }
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}
}

namespace Android.Webkit
{
	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool DomStorageEnabled { get; set; }
	}

	public class WebChromeClient : Java.Lang.Object { }

	public class WebView : View
	{
		const string AssetBase = "file:///android_asset/";

		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings();
		internal string Page;

		public void SetWebChromeClient(WebChromeClient client) { }

		/// <summary>Keeps the page. With the asset base, each relative src or href must be one of the app's assets.</summary>
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			// A missing asset throws here; Android's WebView never throws for one but just fails
			// to load that resource.
			if (baseUrl == AssetBase)
				foreach (Match m in Regex.Matches(data ?? "", @"\b(?:src|href)\s*=\s*[""']([^""']*)[""']"))
				{
					string path = m.Groups[1].Value.Split('?', '#')[0];
					if (path.Length > 0 && !path.StartsWith("//") && !Regex.IsMatch(path, "^[a-zA-Z][a-zA-Z0-9+.-]*:") && !Package.Exists("Assets/" + path))
						throw new Resources.NotFoundException("Asset " + path + " (from the page's " + m.Value + ") is not in the app's Assets");
				}
			Page = data;
		}
	}
}
