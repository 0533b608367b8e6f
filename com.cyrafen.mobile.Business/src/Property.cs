/*
 * Plain data holder for one property record with parcel ID, address parts and distance, filled
 * field by field by Summary.GetPropertys from a JSON array.
 */
using Android.Content;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
    public class Property
    {
        public string PropertyParcelID { get; set; }
        public string FullAddress { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public float Distance { get; set; }
    }
}
