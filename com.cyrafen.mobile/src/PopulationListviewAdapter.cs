/*
 * Binds PopulationItem records to rows of three text fields. It reuses a recycled row when the
 * list view gives one and fills every field on each call, so a reused row shows only the new item.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using com.cyrafen.mobile.Business;

namespace com.cyrafen.mobile
{
    /// <summary>
    /// Adapter for the demographic rows: the demographic, the city's figure and the national one.
    /// </summary>
    public class PopulationListviewAdapter : BaseAdapter<PopulationItem>
    {
        /// <summary>
        /// The caller's list is kept by reference, so the count and the rows follow its current
        /// contents.
        /// </summary>
        List<PopulationItem> items;
        Activity context;
        public PopulationListviewAdapter(Activity context, List<PopulationItem> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// The id is just the position, so it is not stable when the list changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override PopulationItem this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            PopulationItem item = items[position];
            View view = convertView;
            // Inflated without a parent, so the root element's layout_ attributes are dropped.
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.PopulationItem, null);

            view.FindViewById<TextView>(Resource.Id.txtDemographic).Text = item.Demographic;
            view.FindViewById<TextView>(Resource.Id.txtPopulationCity).Text = item.City;
            view.FindViewById<TextView>(Resource.Id.txtPopulationNational).Text = item.National;
            return view;
        }
    }
}
