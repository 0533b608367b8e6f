/*
 * Wires a shared header bar and sets its title. Both back controls act like the system back
 * button, and the other two controls close the current screen and return to MainActivity with its
 * search control enabled.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace com.cyrafen.mobile
{
    public class Navigation_Bar 
    {
        public static void CreateNavigation(Activity view, string TextTitle, TextView title, LinearLayout back, LinearLayout search, ImageButton backBtn, ImageButton searchBtn)
        {
            title.Text = TextTitle;
            back.Click += (object sender, EventArgs e) =>
            {
                view.OnBackPressed();
            };
            backBtn.Click += (object sender, EventArgs e) =>
            {
                view.OnBackPressed();
            };
            search.Click += (object sender, EventArgs e) =>
            {
                DoSearch(view);
            };
            searchBtn.Click += (object sender, EventArgs e) =>
            {
                DoSearch(view);
            };

        }

        /// <summary>
        /// Finish runs first; then MainActivity is brought forward with ReorderToFront, which
        /// reuses an instance already in the task instead of stacking a new one.
        /// </summary>
        private static void DoSearch(Activity view)
        {
            view.Finish();
            // This depends on CyrafenView._MainActivity having been set; if it is null this line
            // throws.
            CyrafenView._MainActivity.CallSetEnableView("bnt_linear_Search");
            Intent intent = new Intent();
            intent.SetClass(view.BaseContext, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ReorderToFront);
            view.StartActivity(intent);
        }
    }
}
