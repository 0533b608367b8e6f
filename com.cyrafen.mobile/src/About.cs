using System;
using Android.Content;
using Android.Widget;

namespace com.cyrafen.mobile
{
	/// <summary>
	/// Not an Android activity. It wires the about panel inside MainActivity: each row opens its
	/// page in the browser.
	/// </summary>
	public class About
	{
		MainActivity _mainview;

		public About (MainActivity view)
		{
			_mainview = view;
			OpenOnClick (Resource.Id.about_home, Constants.HOMEPAGE);
			OpenOnClick (Resource.Id.about_terms, Constants.TERMPAGE);
			OpenOnClick (Resource.Id.about_policy, Constants.POLICYPAGE);
		}

		void OpenOnClick (int id, string url)
		{
			_mainview.FindViewById<LinearLayout> (id).Click += (object sender, EventArgs e) => {
				_mainview.StartActivity (new Intent (Intent.ActionView, Android.Net.Uri.Parse (url)));
			};
		}
	}
}
