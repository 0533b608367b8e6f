/*
 * Binds a list of TableItem rows to a ListView, filling the row layout with an icon, a label, a
 * value and an optional value icon, all in black text. Rows are recycled through convertView, and
 * every field is set again on every call, so a reused row keeps nothing from its last item. Even
 * and odd positions get alternating background colours.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;  
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace com.cyrafen.mobile
{
    public class SummaryListviewAdapter : BaseAdapter<TableItem>
    {
        List<TableItem> items;
        Activity context;
        public SummaryListviewAdapter(Activity context, List<TableItem> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// The item id is just the position, so row 3 reports id 3.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override TableItem this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
         
            TableItem item = items[position];
            View view = convertView;
            // Inflated with a null parent, so the row is not attached here; the ListView adds it.
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.View_AssignmentRow, null);


            ImageView Icon = view.FindViewById<ImageView>(Resource.Id.Image);
            Icon.SetImageResource(item.Icon);

            TextView TextLabel = view.FindViewById<TextView>(Resource.Id.label);
            TextLabel.Text = item.Text;
            TextLabel.SetTextColor(Android.Graphics.Color.Black);

            TextView TextValue = view.FindViewById<TextView>(Resource.Id.value);
            TextValue.Text = item.Value;
            TextValue.SetTextColor(Android.Graphics.Color.Black);

			ImageView ValueIcon = view.FindViewById<ImageView>(Resource.Id.image_value_icon);
			// Resource ids are positive, so zero or less means the row has no value icon.
			// Invisible hides the icon but keeps its space; a recycled row shows it again.
			if (item.ValueIcon > 0) {
				ValueIcon.SetImageResource(item.ValueIcon);
				ValueIcon.Visibility = ViewStates.Visible;
			} else {
				ValueIcon.Visibility = ViewStates.Invisible;
			}
			
			// Even positions such as 0 and 2 get light grey (244, 244, 244) and odd ones white;
			// the colour is reset every time because rows are reused.
			if (position % 2 == 0) {
                view.SetBackgroundColor(Android.Graphics.Color.Rgb(244,244,244));
            } else {
                view.SetBackgroundColor(Android.Graphics.Color.White);
            }

            return view;
        }
    }
}
