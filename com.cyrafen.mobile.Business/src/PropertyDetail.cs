/*
 * Maps one JSON token onto a property record of address, coordinates, size, year and sale fields.
 * The constructor sets every string to "N/A", so display code never sees null for fields the token
 * lacks. Parse then overwrites a field only when Common.IsNullOrEmptyToken returns false for its
 * key. Any exception inside Parse is logged via Common.Log and swallowed, and the partly filled
 * record is returned.
 */
using System;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
    public class PropertyDetail
    {
        /// <summary>
        /// Latitude and Longitude are not set here and start at 0, which is also what remains when
        /// the token has no coordinates.
        /// </summary>
        public PropertyDetail()
        {
            description = "N/A";
            City = "N/A";
            State = "N/A";
            Zip = "N/A";
            beds = "N/A";
            baths = "N/A";
            squareFeet = "N/A";
            lotSizeSqFt = "N/A";
            yearBuilt = "N/A";
            estimatedValue = "N/A";
            saleDate = "N/A";
            salePrice = "N/A";
            FullAddress = "N/A";
        }

        public string description { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Counts and sizes such as beds and squareFeet are kept as strings, so a numeric JSON
        /// value like 3 is stored as its text "3" and can share the field with the "N/A" default.
        /// </summary>
        public string beds { get; set; }

        public string baths { get; set; }

        public string squareFeet { get; set; }

        public  string lotSizeSqFt { get; set; }

        public string yearBuilt { get; set; }

        public string estimatedValue { get; set; }

        public string saleDate { get; set; }

        public string salePrice { get; set; }

        public string FullAddress { get; set; }
        /// <summary>
        /// Each key is looked up by SelectToken exactly as spelled, so the mixed casing of "City"
        /// and "latitude" must match the feed. Steps run top to bottom in one try block. If
        /// "latitude" holds text that Value&lt;double&gt; cannot convert, the exception ends
        /// parsing: description, City, State and Zip keep their parsed values, and every later
        /// field keeps its default. A null token returns the all-default record.
        /// </summary>
        public static PropertyDetail Parse(JToken json)
        {
            PropertyDetail pPropertyDetail = new PropertyDetail();

            if (json != null)
            {
                try
                {
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("description")))
                    {
                        pPropertyDetail.description = json.SelectToken("description").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("City")))
                    {
                        pPropertyDetail.City = json.SelectToken("City").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("State")))
                    {
                        pPropertyDetail.State = json.SelectToken("State").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Zip")))
                    {
                        pPropertyDetail.Zip = json.SelectToken("Zip").Value<string>();
                    }

                    // Unlike the string fields, these need the token to convert to double; a text
                    // value such as "unknown" throws and aborts all the fields after it.
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("latitude")))
                    {
                        pPropertyDetail.Latitude = json.SelectToken("latitude").Value<double>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("longitude")))
                    {
                        pPropertyDetail.Longitude = json.SelectToken("longitude").Value<double>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("beds")))
                    {
                        pPropertyDetail.beds = json.SelectToken("beds").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("baths")))
                    {
                        pPropertyDetail.baths = json.SelectToken("baths").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("squareFeet")))
                    {
                        pPropertyDetail.squareFeet = json.SelectToken("squareFeet").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("lotSizeSqFt")))
                    {
                        pPropertyDetail.lotSizeSqFt = json.SelectToken("lotSizeSqFt").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("yearBuilt")))
                    {
                        pPropertyDetail.yearBuilt = json.SelectToken("yearBuilt").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("estimatedValue")))
                    {
                        pPropertyDetail.estimatedValue = json.SelectToken("estimatedValue").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("saleDate")))
                    {
                        pPropertyDetail.saleDate = json.SelectToken("saleDate").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("salePrice")))
                    {
                        pPropertyDetail.salePrice = json.SelectToken("salePrice").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("FullAddress")))
                    {
                        pPropertyDetail.FullAddress = json.SelectToken("FullAddress").Value<string>();
                    }

                }
                catch (Exception e)
                {
                    // Errors are logged and not rethrown, so callers cannot tell a partial record
                    // from a complete one except by fields still reading "N/A" or 0.
                    Common.Log("com.cyrafen.mobile.Business_PropertyDetail", "Parse",
                        e.Message.ToString(), e.ToString());
                }
            }

            return pPropertyDetail;
        }
    }
}
