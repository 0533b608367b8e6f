/*
 * Binds a list of DrugLab records to list rows. It inflates a row layout only when the list view
 * hands no recycled row, and it refills all four text fields on every call.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using com.cyrafen.mobile.Business;

namespace com.cyrafen.mobile
{
    /// <summary>
    /// Adapter for the former drug labs: address, city and state, seizure date and distance. Each
    /// row's item id is its position.
    /// </summary>
    public class DrugLabsListviewAdapter : BaseAdapter<DrugLab>
    {
        /// <summary>
        /// The caller's list is kept by reference, so rows built after the caller changes it show
        /// those changes.
        /// </summary>
        List<DrugLab> items;
        Activity context;
        public DrugLabsListviewAdapter(Activity context, List<DrugLab> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// The position doubles as the id, so an item's id changes when items before it are added
        /// or removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override DrugLab this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DrugLab item = items[position];
            View view = convertView;
            // A recycled row is reused as it is, which is fine because every field is overwritten
            // below and no text of the earlier item remains.
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.DrugLabsItem, null);

            view.FindViewById<TextView>(Resource.Id.txtDrugAddress).Text = item.Address;
            view.FindViewById<TextView>(Resource.Id.txtDrugCityState).Text = string.Format("{0}, {1}", item.City, item.State);
            view.FindViewById<TextView>(Resource.Id.txtDrugDate).Text = "Seizure Date: " + item.Meth_Date;
            view.FindViewById<TextView>(Resource.Id.txtDrugDistance).Text = Constants.DistanceMile(item.Distance);
            return view;
        }
    }
}
