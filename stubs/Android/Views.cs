// Stand-in for Android.Views: the view tree (View, ViewGroup with its LayoutParams), clicks, touch and key
// events, the ViewTreeObserver's global layout listeners, and the window manager with its one display. As on a
// phone, a view is changed on the main thread only.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	[Flags]
	public enum GravityFlags { Center = 17 }

	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

	public enum KeyEventActions { Down = 0, Up = 1 }

	public enum Keycode { Enter = 66 }

	public sealed class MotionEvent : Java.Lang.Object
	{
		internal MotionEvent(MotionEventActions action) { Action = action; }
		public MotionEventActions Action { get; }
	}

	public sealed class KeyEvent : Java.Lang.Object
	{
		internal KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
	}

	public class View : Java.Lang.Object
	{
		internal ViewGroup Parent;
		ViewStates visibility;
		ViewGroup.LayoutParams layoutParameters;
		internal IOnTouchListener Touch;
		internal Color? Background;

		public View(Context context) { Context = context; }
		public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }

		public Context Context { get; }
		public int Id { get; set; } = -1;
		public Java.Lang.Object Tag { get; set; }
		public float TranslationX { get; set; }
		public int ScrollX { get; set; }
		public int ScrollY { get; set; }
		public Android.Views.Animations.Animation Animation { get; private set; }

		public ViewStates Visibility
		{
			get { return visibility; }
			set { Changed(); visibility = value; }
		}

		public ViewGroup.LayoutParams LayoutParameters
		{
			get { return layoutParameters; }
			set { Changed(); layoutParameters = value; }
		}

		/// <summary>Sizes come from the layout parameters: a fixed size, else the parent's, else the display's.</summary>
		int Measure(bool width)
		{
			int size = layoutParameters == null ? -1 : width ? layoutParameters.Width : layoutParameters.Height;
			if (size > 0)
				return size;
			return Parent != null ? Parent.Measure(width) : width ? WindowManagerImpl.Width : WindowManagerImpl.Height;
		}

		/// <summary>
		/// Both sizes come from Measure, WrapContent counting as the parent's; Android reads 0
		/// until measure and layout.
		/// </summary>
		public int MeasuredWidth { get { return Measure(true); } }
		public int MeasuredHeight { get { return Measure(false); } }
		public int Width { get { return MeasuredWidth; } }
		public int Height { get { return MeasuredHeight; } }

		/// <summary>
		/// Each view, attached or not, gets the one shared token; Android gives null for a view not
		/// in a window.
		/// </summary>
		public Android.OS.IBinder WindowToken { get { return WindowManagerImpl.Instance; } }

		/// <summary>
		/// Outside an Activity each call yields a new, never dispatched observer; Android merges a
		/// detached view's observer into the window's on attach.
		/// </summary>
		public ViewTreeObserver ViewTreeObserver { get { return (Context as Activity)?.Observer ?? new ViewTreeObserver(); } }

		public event EventHandler Click;
		public event EventHandler<KeyEventArgs> KeyPress;

		internal bool Reacts { get { return Click != null || Touch != null; } }

		public bool PerformClick()
		{
			var handler = Click;
			handler?.Invoke(this, EventArgs.Empty);
			return handler != null;
		}

		/// <summary>A key reaching the view; true when a handler took it.</summary>
		internal bool Key(KeyEventActions action, Keycode code)
		{
			var args = new KeyEventArgs(false, code, new KeyEvent(action, code));
			KeyPress?.Invoke(this, args);
			return args.Handled;
		}

		public void SetOnTouchListener(IOnTouchListener l) { Touch = l; }
		public void SetBackgroundColor(Color color) { Background = color; }
		/// <summary>
		/// Padding is dropped; Android keeps it and lays out with it.
		/// </summary>
		public void SetPadding(int left, int top, int right, int bottom) { }
		public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
		public void StartAnimation(Android.Views.Animations.Animation animation) { Changed(); Animation = animation; }

		/// <summary>A change to the view tree: as on a phone, only the main thread may make it; a layout pass follows.</summary>
		internal static void Changed()
		{
			// Detached views are checked too; Android throws only for views attached to a window,
			// as CalledFromWrongThreadException.
			if (!Android.OS.Looper.IsMain)
				throw new Java.Lang.RuntimeException("Only the original thread that created a view hierarchy can touch its views.");
			Android.OS.Looper.Dirty = true;
		}

		/// <summary>
		/// Id -1 matches a view left with the default id; Android returns null for it.
		/// </summary>
		public View FindViewById(int id)
		{
			return Find(v => v.Id == id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return Cast<T>(FindViewById(id));
		}

		/// <summary>As the binding's FindViewById&lt;T&gt;: a view of another type throws.</summary>
		internal static T Cast<T>(View view) where T : View
		{
			if (view == null || view is T)
				return (T)view;
			throw new InvalidCastException("Unable to convert instance of type '" + view.GetType().FullName + "' to type '" + typeof(T).FullName + "'.");
		}

		internal virtual View Find(Func<View, bool> match) { return match(this) ? this : null; }

		internal IEnumerable<View> Tree()
		{
			yield return this;
			if (this is ViewGroup group)
				foreach (var child in group.Children.ToList())
					foreach (var v in child.Tree())
						yield return v;
		}

		/// <summary>The layout pass: lists make their rows.</summary>
		internal virtual void Layout() { }

		public interface IOnTouchListener
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public class KeyEventArgs : EventArgs
		{
			public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
			public bool Handled { get; set; }
			public Keycode KeyCode { get; }
			public KeyEvent Event { get; }
		}
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

		public int ChildCount { get { return Children.Count; } }

		public View GetChildAt(int index)
		{
			return index >= 0 && index < Children.Count ? Children[index] : null;
		}

		public void AddView(View child)
		{
			// Android throws IllegalStateException here; a catch of that narrower type misses this
			// one.
			if (child.Parent != null)
				throw new Java.Lang.RuntimeException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			Changed();
			child.Parent = this;
			Children.Add(child);
		}

		public void RemoveAllViews()
		{
			Changed();
			foreach (var child in Children)
				child.Parent = null;
			Children.Clear();
		}

		public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

		internal override View Find(Func<View, bool> match)
		{
			if (match(this))
				return this;
			foreach (var child in Children.ToList())
			{
				var found = child.Find(match);
				if (found != null)
					return found;
			}
			return null;
		}

		internal override void Layout()
		{
			foreach (var child in Children.ToList())
				if (child.Visibility != ViewStates.Gone)
					child.Layout();
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public void SetMargins(int left, int top, int right, int bottom) { }
		}
	}

	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();

		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { listeners.Add(listener); }

		internal void Dispatch()
		{
			foreach (var l in listeners.ToList())
				l.OnGlobalLayout();
		}

		public interface IOnGlobalLayoutListener
		{
			void OnGlobalLayout();
		}
	}

	public interface IWindowManager : Android.Runtime.IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	public class Display : Java.Lang.Object
	{
		public int Width { get { return WindowManagerImpl.Width; } }
		public int Height { get { return WindowManagerImpl.Height; } }
		/// <summary>
		/// Only Density is set; Android also fills pixel sizes and dpi.
		/// </summary>
		public void GetMetrics(Android.Util.DisplayMetrics outMetrics) { outMetrics.Density = WindowManagerImpl.Density; }
	}

	/// <summary>The window service: one display of 720x1280 pixels at density 2. Also the token of every window.</summary>
	internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager, Android.OS.IBinder
	{
		internal const int Width = 720, Height = 1280;
		internal const float Density = 2;
		internal static readonly WindowManagerImpl Instance = new WindowManagerImpl();
		public Display DefaultDisplay { get; } = new Display();
	}
}
