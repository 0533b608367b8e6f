using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace com.cyrafen.mobile
{
    /// <summary>
    /// Adapter for the recent searches, one row a search. Each row's item id is its position, which
    /// the item click handler uses as the index into the list.
    /// </summary>
    public class RecentSearchAdapter : BaseAdapter<string>
    {
        List<string> items;
        Activity context;
        public RecentSearchAdapter(Activity context, List<string> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override string this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.RecentSearchItem, null);

            view.FindViewById<TextView>(Resource.Id.txtRecentSearch).Text = items[position];
            return view;
        }
    }
}
