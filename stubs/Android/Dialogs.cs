// Stand-in for Android's dialogs and popups: Android.App.AlertDialog with its Builder, ProgressDialog, and
// Android.Widget.PopupWindow. Each stands above its activity (in Activity.Windows) until it is closed, and
// like a phone, refuses to be shown from a thread other than the main one.
using System;
using Android.Content;
using Android.Views;

namespace Android.App
{
	public class AlertDialog : Java.Lang.Object
	{
		internal string Title, Message, Button;
		internal EventHandler<DialogClickEventArgs> Handler;
		internal bool Cancelable = true;
		internal Activity Owner;

		internal static Activity ShowOn(Context context, Java.Lang.Object window)
		{
			if (!Android.OS.Looper.IsMain)
				throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
			if (!(context is Activity activity) || activity.Destroyed)
				throw new Java.Lang.RuntimeException("Unable to add window -- token is not valid; is your activity running?");
			activity.Windows.Add(window);
			Android.OS.Looper.Dirty = true;
			return activity;
		}

		public void Dismiss() { Owner?.Windows.Remove(this); }

		/// <summary>A button: its handler runs, then the dialog closes.</summary>
		internal void Press(string text)
		{
			if (Button != text)
				throw new InvalidOperationException("The dialog \"" + Title + "\" has no button \"" + text + "\" (it has \"" + Button + "\")");
			Handler?.Invoke(this, new DialogClickEventArgs(-1));
			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly AlertDialog dialog = new AlertDialog();

			public Builder(Context context) { this.context = context; }

			public Builder SetTitle(string title) { dialog.Title = title; return this; }
			public Builder SetMessage(string message) { dialog.Message = message; return this; }
			public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Button = text;
				dialog.Handler = handler;
				return this;
			}

			public AlertDialog Show()
			{
				dialog.Owner = ShowOn(context, dialog);
				return dialog;
			}
		}
	}

	public class ProgressDialog : AlertDialog { }
}

namespace Android.Widget
{
	public class PopupWindow : Java.Lang.Object
	{
		internal readonly View ContentView;
		Android.App.Activity owner;

		/// <summary>
		/// The focusable argument is ignored in this stub, unlike Android, where it decides whether
		/// the popup takes focus and key input.
		/// </summary>
		public PopupWindow(View contentView, int width, int height, bool focusable)
		{
			ContentView = contentView;
			contentView.LayoutParameters = new ViewGroup.LayoutParams(width, height);
		}

		/// <summary>
		/// Gravity, x and y are ignored here, and the popup is only recorded above its activity.
		/// Android places the popup by these values.
		/// </summary>
		public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
		{
			owner = Android.App.AlertDialog.ShowOn(parent?.Context ?? ContentView.Context, this);
		}

		public void Dismiss() { owner?.Windows.Remove(this); }
	}
}
