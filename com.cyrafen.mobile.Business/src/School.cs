/*
 * Turns one JSON token into a school summary with identity, location, contact, grades served,
 * enrollment, overall grade and distance. The constructor seeds strings with "N/A" and numbers
 * with 0. Parse copies each value whose token Common.IsNullOrEmptyToken does not reject, in a
 * fixed order inside one try block. A thrown conversion is logged through Common.Log and the
 * partly filled object is still returned, so Parse never returns null.
 */
using System;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
    public class School
    {
        /// <summary>
        /// Latitude, Longitude and Distance are set to 0 explicitly; those are also their values
        /// whenever the feed omits them.
        /// </summary>
        public School()
        {
            Id= "N/A";
            Name = "N/A";
            Latitude = 0;
            Longitude = 0;
            Address = "N/A";
            City = "N/A";
            State = "N/A";
            Zip = "N/A";
            PhoneNumber = "N/A";
            GradesServed = "N/A";
            SchoolEnrollment = "N/A";
            TotalGrade = "N/A";
            Distance = 0;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string PhoneNumber { get; set; }

        public string GradesServed { get; set; }

        public string SchoolEnrollment { get; set; }

        public string TotalGrade { get; set; }

        /// <summary>
        /// Distance is a float taken as-is from the feed's "distance" value; no unit conversion
        /// happens here.
        /// </summary>
        public float Distance { get; set; }

        /// <summary>
        /// Keys mix casing, as in "ID", "LATITUDE", "State" and "total_grade", and each must match
        /// the feed as spelled. A bad coordinate stops the run early: if "LATITUDE" cannot convert
        /// to double, Id and Name are kept, and every field from Longitude to Distance keeps its
        /// default.
        /// </summary>
        public static School Parse(JToken json)
        {
            School pPS = new School();

            if (json != null)
            {
                try
                {
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("ID")))
                    {
                        pPS.Id = json.SelectToken("ID").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("SchoolDisplayName")))
                    {
                        pPS.Name = json.SelectToken("SchoolDisplayName").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("LATITUDE")))
                    {
                        pPS.Latitude = json.SelectToken("LATITUDE").Value<double>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("LONGITUDE")))
                    {
                        pPS.Longitude = json.SelectToken("LONGITUDE").Value<double>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("ADDRESS")))
                    {
                        pPS.Address = json.SelectToken("ADDRESS").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("CITY")))
                    {
                        pPS.City = json.SelectToken("CITY").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("State")))
                    {
                        pPS.State = json.SelectToken("State").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Zip")))
                    {
                        pPS.Zip = json.SelectToken("Zip").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("PhoneNumber")))
                    {
                        pPS.PhoneNumber = json.SelectToken("PhoneNumber").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("GradesServed")))
                    {
                        pPS.GradesServed = json.SelectToken("GradesServed").Value<string>();
                    }

                    // The ?? fallback keeps "N/A" instead of null if Value<string>() yields null
                    // for a token the helper lets through; the earlier string fields have no such
                    // fallback.
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("SchoolEnrollment")))
                    {
                        pPS.SchoolEnrollment = json.SelectToken("SchoolEnrollment").Value<string>() ?? "N/A";
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("total_grade")))
                    {
                        pPS.TotalGrade = json.SelectToken("total_grade").Value<string>() ?? "N/A";
                    }

                    // Distance is read last, so any earlier failure leaves it at 0.
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("distance")))
                    {
                        pPS.Distance = json.SelectToken("distance").Value<float>();
                    }

                }
                catch (Exception e)
                {
                    Common.Log("com.cyrafen.mobile.Business_School", "Parse",
                        e.Message.ToString(),e.ToString());
                }
            }

            return pPS;
        }
    }
}
