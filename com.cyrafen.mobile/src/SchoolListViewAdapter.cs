/*
 * Binds schools to recycled rows of the layoutitem layout, showing each school's total-grade
 * badge, name and distance. An optional last row points to more schools. Rows follow the same
 * reset and see-more scheme as the offender list. The badge is also scaled to 70 percent of the
 * size first found in the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

namespace com.cyrafen.mobile
{
    /// <summary>
    /// School list view adapter
    /// </summary>
    [Activity(Label = "SchoolListViewAdapter")]
    public class SchoolListViewAdapter : BaseAdapter<Business.School>
    {
        const string Tag = "com.cyrafen.mobile_SchoolListViewAdapter";
        List<Business.School> items;
        Activity context;
        /// <summary>
        /// When true, Count gains one and position items.Count draws the see-more row.
        /// </summary>
        bool showSeeMore;
        /// <summary>
        /// The badge width and height are read once, from the first bound school row; 0 means not
        /// read yet.
        /// </summary>
        int originImgWidth;
        int originImgHeight;

        /// <summary>
        /// Initializes a new instance of the <see cref="com.cyrafen.mobile.SchoolListViewAdapter"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="items">Items.</param>
        public SchoolListViewAdapter(Activity context, List<Business.School> items, bool showSeeMore)
            : base()
        {
            this.context = context;
            this.items = items;
            this.showSeeMore = showSeeMore;
        }

        /// <param name="position">Position.</param>
        public override long GetItemId(int position)
        {
            return position;
        }
        /// <param name="position">Position.</param>
        public override Business.School this[int position]
        {
            // Valid only for positions below items.Count; the see-more slot has no school.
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
                    // For example, 8 schools give 9 rows.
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

                // With 8 schools and showSeeMore set, only position 8 takes this branch.
                if (showSeeMore && position == items.Count)
                {
                    var seeMore = view.FindViewById<TextView>(Resource.Id.tvSeeMore);
                    seeMore.Text = "View all schools in this area on Cyrafen.com";
                    seeMore.Visibility = ViewStates.Visible;

                    view.FindViewById<ImageView>(Resource.Id.profileimage).Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.rowtext).Visibility = ViewStates.Gone;
                    view.FindViewById<RelativeLayout>(Resource.Id.imageRightLeftA).Visibility = ViewStates.Gone;


                    // Row height is set to the text height; normal rows that later reuse this view
                    // restore the layout's wrap_content height.
                    rowResult.LayoutParameters.Height = seeMore.LayoutParameters.Height;
                }
                else
                {
                    Business.School item = items[position];
                    rowResult.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;

                    var profileImage = view.FindViewById<ImageView>(Resource.Id.profileimage);
                    var textTop = view.FindViewById<TextView>(Resource.Id.textTop);
                    var leftOfTheText = view.FindViewById<TextView>(Resource.Id.leftOfTheText);

                    // Even rows are light gray and odd rows are white.
                    if (position % 2 == 0)
                    {
                        rowResult.SetBackgroundColor(Color.Rgb(244, 244, 244));
                    }
                    else
                    {
                        rowResult.SetBackgroundColor(Color.White);
                    }

                    /* Image Size matches with Detail */
                    if (originImgWidth == 0 && originImgHeight == 0)
                    {
                        // The size is captured before any scaling, because the lines below
                        // overwrite these same layout parameters on reused views. Reading them on
                        // every call would shrink the badge by another 30 percent each time a row
                        // is reused.
                        originImgWidth = profileImage.LayoutParameters.Width;
                        originImgHeight = profileImage.LayoutParameters.Height;
                    }
                    // The row shows the total-grade badge in place of a photo.
                    profileImage.SetImageResource(ImageAlert.GetImageSchool(item.TotalGrade));
                    textTop.Text = item.Name;
                    leftOfTheText.Text = Constants.DistanceMile(item.Distance);
                    // Always 70 percent of the cached size, with integer division dropping any
                    // fraction, e.g. 100 by 100 px becomes 70 by 70.
                    profileImage.LayoutParameters.Width = originImgWidth * 7 / 10;
                    profileImage.LayoutParameters.Height = originImgHeight * 7 / 10;
                    view.FindViewById<TextView>(Resource.Id.tvSeeMore).Visibility = ViewStates.Gone;

                }
            }
            catch (Exception ex)
            {
                // Failures are logged and the row becomes an empty View.
                Business.Common.Log(Tag, "GetView", ex.Message.ToString(), ex.ToString());
                return new View(context);
            }
            return view;
        }
    }
}
