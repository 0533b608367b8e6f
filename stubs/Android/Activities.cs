// Stand-in for Android's main thread (the Looper with its SynchronizationContext) and for activities:
// Android.App (Activity and its stack, Application, ActivityAttribute, FragmentManager, Fragment),
// Android.Content (Context with its system services, Intent, ActivityFlags) and Android.Content.PM.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.OS
{
	/// <summary>
	/// The main thread: runs posted messages one after the other. Inside a message TaskScheduler.Current
	/// is a scheduler that runs tasks on the thread pool and counts them, so the app's Task.Factory.StartNew
	/// runs in the background; SynchronizationContext.Current posts back here. Idle is: nothing queued,
	/// running or in flight (tasks, async operations, image downloads) for a short moment.
	/// </summary>
	internal static class Looper
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static readonly TaskScheduler scheduler = new TrackingScheduler();
		static int busy;
		static long changed;
		/// <summary>Set when the view tree changed; the layout pass after the message clears it.</summary>
		internal static volatile bool Dirty;
		/// <summary>Exceptions the app's code let out of a message: on a phone, the app would crash.</summary>
		internal static readonly ConcurrentQueue<Exception> Crashes = new ConcurrentQueue<Exception>();
		static readonly Thread thread = StartThread();

		static Thread StartThread()
		{
			var t = new Thread(() =>
			{
				SynchronizationContext.SetSynchronizationContext(new LooperContext());
				foreach (var message in queue.GetConsumingEnumerable())
					Run(message);
			}) { IsBackground = true, Name = "main" };
			t.Start();
			return t;
		}

		internal static bool IsMain { get { return Thread.CurrentThread == thread; } }

		internal static void Busy(int delta)
		{
			Interlocked.Add(ref busy, delta);
			Interlocked.Exchange(ref changed, Environment.TickCount64);
		}

		internal static void Post(Action message)
		{
			Busy(1);
			queue.Add(message);
		}

		static void Run(Action message)
		{
			var task = new Task(() => { message(); Activity.LayoutPass(); });
			try
			{
				task.RunSynchronously(scheduler);
				// The loop goes on with the next message after a fault, whereas Android would stop
				// the process at this point.
				if (task.IsFaulted)
					Crashes.Enqueue(task.Exception.InnerException);
			}
			finally
			{
				Busy(-1);
			}
		}

		/// <summary>Runs func on the main thread and returns its result, or rethrows what it threw.</summary>
		internal static T Invoke<T>(Func<T> func)
		{
			if (IsMain)
				return func();
			T result = default;
			ExceptionDispatchInfo error = null;
			var done = new ManualResetEventSlim();
			Post(() =>
			{
				try { result = func(); }
				catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
				finally { done.Set(); }
			});
			if (!done.Wait(30000))
				throw new TimeoutException("The main thread did not take the input within 30 s: it is blocked.");
			error?.Throw();
			return result;
		}

		internal static void WaitIdle(int timeoutMs)
		{
			var watch = System.Diagnostics.Stopwatch.StartNew();
			while (true)
			{
				if (Crashes.TryDequeue(out var crash))
					throw new InvalidOperationException("The app crashed on its main thread: " + crash.GetType().Name + ": " + crash.Message, crash);
				if (Volatile.Read(ref busy) == 0 && Environment.TickCount64 - Interlocked.Read(ref changed) >= 50)
					return;
				if (watch.ElapsedMilliseconds > timeoutMs)
					throw new TimeoutException(string.Format("The app was not idle after {0} ms: {1} message(s) queued, {2} message(s), task(s), async operation(s) or download(s) in all still running.", timeoutMs, queue.Count, Volatile.Read(ref busy)));
				Thread.Sleep(5);
			}
		}

		sealed class TrackingScheduler : TaskScheduler
		{
			protected override void QueueTask(Task task)
			{
				Busy(1);
				ThreadPool.UnsafeQueueUserWorkItem(_ =>
				{
					try { TryExecuteTask(task); }
					finally { Busy(-1); }
				}, null);
			}

			protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
			{
				return !taskWasPreviouslyQueued && IsMain && TryExecuteTask(task);
			}

			protected override IEnumerable<Task> GetScheduledTasks() { return Array.Empty<Task>(); }
		}

		sealed class LooperContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) { Looper.Post(() => d(state)); }
			public override void Send(SendOrPostCallback d, object state) { Invoke(() => { d(state); return 0; }); }
			public override void OperationStarted() { Busy(1); }
			public override void OperationCompleted() { Busy(-1); }
			public override SynchronizationContext CreateCopy() { return this; }
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags { ReorderToFront = 0x20000, ClearTop = 0x4000000 }

	public enum FileCreationMode { Private = 0 }

	public class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string WindowService = "window";

		public Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case ConnectivityService: return Android.Net.ConnectivityManager.Instance;
				case InputMethodService: return Android.Views.InputMethods.InputMethodManager.Instance;
				case LayoutInflaterService: return new LayoutInflater(this);
				case LocationService: return Android.Locations.LocationManager.Instance;
				case WindowService: return WindowManagerImpl.Instance;
				default: return null;
			}
		}

		/// <summary>Posts the launch to the main thread; it never runs inside its caller.</summary>
		public void StartActivity(Intent intent)
		{
			Android.OS.Looper.Post(() => Activity.Launch(intent));
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			return SharedPreferences.Get(name);
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		readonly Dictionary<string, object> extras = new Dictionary<string, object>();
		internal Type Component;
		internal string Action;
		internal Android.Net.Uri Data;
		internal ActivityFlags Flags;

		public Intent() { }
		public Intent(Context packageContext, Type type) { Component = type; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

		public Intent SetClass(Context packageContext, Type type) { Component = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

		public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, float value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, double value) { extras[name] = value; return this; }

		// As on a phone, an extra put as another type reads as the default.
		T Get<T>(string name, T defaultValue) { return extras.TryGetValue(name, out var v) && v is T t ? t : defaultValue; }
		public string GetStringExtra(string name) { return Get<string>(name, null); }
		public bool GetBooleanExtra(string name, bool defaultValue) { return Get(name, defaultValue); }
		public float GetFloatExtra(string name, float defaultValue) { return Get(name, defaultValue); }
		public double GetDoubleExtra(string name, double defaultValue) { return Get(name, defaultValue); }
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Application : Context
	{
		public static Context Context { get; } = new Application();
	}

	public class Fragment : Java.Lang.Object
	{
		public View View { get; internal set; }
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal readonly Dictionary<int, Fragment> Fragments = new Dictionary<int, Fragment>();

		public Fragment FindFragmentById(int id)
		{
			return Fragments.TryGetValue(id, out var f) ? f : null;
		}
	}

	/// <summary>
	/// An activity on the stack. Its content view, its dialogs and popups (Windows, the last one in front)
	/// and its view tree observer; the static part is the task's stack and the addresses opened in the browser.
	/// </summary>
	public class Activity : Context
	{
		enum State { New, Created, Started, Resumed, Destroyed }

		internal static readonly List<Activity> Stack = new List<Activity>();
		internal static readonly List<string> Browser = new List<string>();
		internal static Activity Top { get { return Stack.Count > 0 ? Stack[Stack.Count - 1] : null; } }

		internal View Content;
		internal readonly List<Java.Lang.Object> Windows = new List<Java.Lang.Object>();
		internal readonly ViewTreeObserver Observer = new ViewTreeObserver();
		State state;
		bool finishing, started;

		public Intent Intent { get; set; }
		public Context BaseContext { get { return Application.Context; } }
		public FragmentManager FragmentManager { get; } = new FragmentManager();
		public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
		public IWindowManager WindowManager { get { return WindowManagerImpl.Instance; } }
		internal bool Destroyed { get { return state == State.Destroyed; } }

		protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }

		public void SetContentView(int layoutResID)
		{
			Content = Inflater.Inflate(this, layoutResID);
			Android.OS.Looper.Dirty = true;
		}

		public View FindViewById(int id)
		{
			return Content?.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return View.Cast<T>(FindViewById(id));
		}

		/// <summary>Runs the action at once on the main thread, else posts it there.</summary>
		public void RunOnUiThread(Action action)
		{
			if (Android.OS.Looper.IsMain)
				action();
			else
				Android.OS.Looper.Post(action);
		}

		/// <summary>Posts the removal; a second call does nothing.</summary>
		public virtual void Finish()
		{
			if (finishing)
				return;
			finishing = true;
			Android.OS.Looper.Post(() => Remove(this));
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		#region The stack, on the main thread
		internal static void Reset()
		{
			Stack.Clear();
			Browser.Clear();
		}

		internal static void Launch(Intent intent)
		{
			// A view intent only records its address in Browser and returns, leaving the stack
			// unchanged. Android would instead start an activity that handles the intent, such as
			// a browser.
			if (intent.Action == Intent.ActionView)
			{
				Browser.Add(intent.Data.ToString());
				return;
			}
			// This throw runs inside the posted launch, so it lands in Crashes instead of reaching
			// the caller. On Android, startActivity throws ActivityNotFoundException in the caller
			// itself.
			if (intent.Component == null || !typeof(Activity).IsAssignableFrom(intent.Component))
				throw new Java.Lang.RuntimeException("Unable to find explicit activity class " + intent.Component + "; have you declared this activity?");
			Android.Views.InputMethods.InputMethodManager.KeyboardUp = false;
			var previous = Top;
			var existing = Stack.LastOrDefault(a => a.GetType() == intent.Component && !a.finishing);
			// With ClearTop, the stub keeps the existing instance and does not replace its Intent.
			// On Android, in the standard launch mode without the single-top flag, that instance
			// would be finished and created anew with the new intent.
			if (existing != null && (intent.Flags & (ActivityFlags.ReorderToFront | ActivityFlags.ClearTop)) != 0)
			{
				if (existing == previous)
					return;
				var above = Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToList();
				Pause(previous);
				if ((intent.Flags & ActivityFlags.ClearTop) != 0)
					Stack.RemoveAll(above.Contains);
				else
				{
					Stack.Remove(existing);
					Stack.Add(existing);
				}
				Show(existing);
				if ((intent.Flags & ActivityFlags.ClearTop) != 0)
					above.ForEach(Destroy);
				else
					Stop(previous);
				return;
			}
			var next = (Activity)Activator.CreateInstance(intent.Component);
			next.Intent = intent;
			Pause(previous);
			Stack.Add(next);
			// The stub never destroys and recreates an activity on a configuration change, so
			// OnCreate always gets null here. Android passes a saved bundle when it recreates an
			// activity.
			next.OnCreate(null);
			next.state = State.Created;
			if (!next.finishing)
				Show(next);
			Stop(previous);
		}

		static void Remove(Activity activity)
		{
			if (!Stack.Contains(activity))
				return;
			Android.Views.InputMethods.InputMethodManager.KeyboardUp = false;
			bool wasTop = activity == Top;
			Pause(activity);
			Stack.Remove(activity);
			if (wasTop && Top != null)
				Show(Top);
			Destroy(activity);
		}

		static void Pause(Activity a)
		{
			if (a != null && a.state == State.Resumed)
			{
				a.OnPause();
				a.state = State.Started;
			}
		}

		static void Stop(Activity a)
		{
			Pause(a);
			if (a != null && a.state == State.Started)
			{
				a.OnStop();
				a.state = State.Created;
			}
		}

		static void Destroy(Activity a)
		{
			Stop(a);
			a.OnDestroy();
			a.state = State.Destroyed;
			// Dialogs and popups still shown are dropped silently, whereas Android logs a leaked
			// window for each one.
			a.Windows.Clear();
		}

		static void Show(Activity a)
		{
			if (a.state == State.Created)
			{
				if (a.started)
					a.OnRestart();
				a.OnStart();
				a.started = true;
				a.state = State.Started;
			}
			if (a.state == State.Started)
			{
				a.OnResume();
				a.state = State.Resumed;
			}
		}

		/// <summary>After each message: makes the rows of the lists in front, then calls the global layout listeners if the tree changed.</summary>
		internal static void LayoutPass()
		{
			var top = Top;
			if (top == null)
				return;
			top.Content?.Layout();
			foreach (var popup in top.Windows.OfType<Android.Widget.PopupWindow>().ToList())
				popup.ContentView.Layout();
			if (Android.OS.Looper.Dirty)
			{
				Android.OS.Looper.Dirty = false;
				top.Observer.Dispatch();
			}
		}
		#endregion
	}
}
