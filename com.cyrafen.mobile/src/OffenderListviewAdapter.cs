/*
 * Binds a list of offenders to recycled rows of the layoutitem layout, with an optional final row
 * that links to more offenders. Count adds one slot for that row when showSeeMore is set, and
 * GetView decides for each position whether to draw it or an offender. Because rows are reused,
 * GetView first makes every part visible again and then hides what the chosen row does not need.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Net;
using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Util;
using Android.Graphics;
using UrlImageViewHelper;

namespace com.cyrafen.mobile
{
    /// <summary>
    /// Offender list view adapter
    /// </summary>
    public class OffenderListviewAdapter : BaseAdapter<Business.Offender>
    {
        const string Tag = "com.cyrafen.mobile_OffenderListViewAdapter";
        /// <summary>
        /// Kept as the caller's list reference; Count and GetView read it on every call.
        /// </summary>
        List<Business.Offender> items;
        Activity context;
        /// <summary>
        /// When true, position items.Count is the extra see-more row.
        /// </summary>
        bool showSeeMore;

        /// <summary>
        /// Offenders the listview adapter.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="items">Items.</param>
        /// <param name="showSeeMore">Show see more.</param>
        public OffenderListviewAdapter(Activity context, List<Business.Offender> items, bool showSeeMore)
        {
            this.context = context;
            this.items = items;
            this.showSeeMore = showSeeMore;
        }

        /// <param name="position">Position.</param>
        public override long GetItemId(int position)
        {
            // The position doubles as the id.
            return position;
        }
        /// <param name="position">Position.</param>
        public override Business.Offender this[int position]
        {
            // Valid only below items.Count; the see-more position has no item and throws here.
            get { return items[position]; }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public override int Count
        {
            get
            {
                if (!showSeeMore)
                {
                    return items.Count;
                }
                else
                {
                    // For example, 10 offenders give 11 rows, the last being see-more.
                    return items.Count + 1;
                }
            }
        }

        /// <param name="convertView">Convert view.</param>
        /// <param name="parent">Parent.</param>
        /// <param name="position">Position.</param>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            View view = convertView; // re-use an existing view, if one is available

            if (view == null) // otherwise create a new one
                view = context.LayoutInflater.Inflate(Resource.Layout.layoutitem, null);

            try
            {
                // Bind data
                view.FindViewById<ImageView>(Resource.Id.profileimage).Visibility = ViewStates.Visible;

                view.FindViewById<LinearLayout>(Resource.Id.rowtext).Visibility = ViewStates.Visible;

                view.FindViewById<RelativeLayout>(Resource.Id.imageRightLeftA).Visibility = ViewStates.Visible;

                var rowResult = view.FindViewById<RelativeLayout>(Resource.Id.itemrow);

                // With 10 items and showSeeMore set, only position 10 takes this branch; positions
                // 0 to 9 bind offenders.
                if (position == items.Count && showSeeMore)
                {
                    var seeMore = view.FindViewById<TextView>(Resource.Id.tvSeeMore);
                    seeMore.Text = "View all offenders in this area on Cyrafen.com";
                    seeMore.Visibility = ViewStates.Visible;

                    view.FindViewById<ImageView>(Resource.Id.profileimage).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.rowtext).Visibility = ViewStates.Gone;
                    view.FindViewById<RelativeLayout>(Resource.Id.imageRightLeftA).Visibility = ViewStates.Gone;


                    // Shrinks the row to the text's height; the normal branch restores the layout's
                    // wrap_content height for a recycled row.
                    rowResult.LayoutParameters.Height = seeMore.LayoutParameters.Height;
                }
                else
                {
                    Business.Offender item = items[position];
                    rowResult.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    var profileImage = view.FindViewById<ImageView>(Resource.Id.profileimage);
                    var textTop = view.FindViewById<TextView>(Resource.Id.textTop);
                    var leftOfTheText = view.FindViewById<TextView>(Resource.Id.leftOfTheText);
                    // Alternating background: even positions are light gray (244, 244, 244) and
                    // odd positions are white.
                    if (position % 2 == 0)
                    {
                        rowResult.SetBackgroundColor(Color.Rgb(244, 244, 244));
                    }
                    else
                    {
                        rowResult.SetBackgroundColor(Color.White);
                    }
                   
                    // Loads the photo URL, with the default avatar as the placeholder.
                    profileImage.SetUrlDrawable(item.PhotoUrl, Resource.Drawable.offenderAvatar);
                    textTop.Text = item.Name;
                    leftOfTheText.Text = Constants.DistanceMile(item.Distance);
                    // Hidden here because a recycled see-more row would otherwise keep its text
                    // visible.
                    view.FindViewById<TextView>(Resource.Id.tvSeeMore).Visibility = ViewStates.Gone;

                }
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and the row is replaced by an empty View, so
                // the list still draws.
                Business.Common.Log(Tag, "GetView", ex.Message.ToString(), ex.ToString());
                return new View(context);
            }
            return view;
        }
    }
}
