/*
 * Builds a tornado point record from one JSON token, copying force, area, distance, coordinates
 * and date when each is present. PointTornado.Parse starts from a new instance and fills the
 * fields in a fixed order inside one try block. It logs any exception through Common.Log and
 * returns whatever was filled by then.
 */
using System;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
    /// <summary>
    /// With no constructor, unset strings stay null and Distance, Latitude and Longitude stay 0, so
    /// a missing coordinate reads the same as a coordinate of 0.
    /// </summary>
    public class PointTornado
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public float Distance { get; set; }

        public String Date { get; set; }

        public string force { get; set; }

        public string area { get; set; }

        /// <summary>
        /// Never throws and never returns null: a null token yields the bare instance. If a
        /// conversion fails, for example "distance" holds "far", then Value&lt;float&gt; throws. In
        /// that case lat, long and date are skipped, while force and area keep what was already
        /// read.
        /// </summary>
        public static PointTornado Parse(JToken json)
        {
            PointTornado pPointTornado = new PointTornado();

            if (json != null)
            {
                try
                {
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("force")))
                    {
                        pPointTornado.force = json.SelectToken("force").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("area")))
                    {
                        pPointTornado.area = json.SelectToken("area").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("distance")))
                    {
                        pPointTornado.Distance = json.SelectToken("distance").Value<float>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("lat")))
                    {
                        pPointTornado.Latitude = json.SelectToken("lat").Value<double>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("long")))
                    {
                        pPointTornado.Longitude = json.SelectToken("long").Value<double>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("date")))
                    {
                        pPointTornado.Date = json.SelectToken("date").Value<string>();
                    }

                }
                catch (Exception e)
                {
                    Common.Log("com.cyrafen.mobile.Business_Point", "Parse",
                        e.Message.ToString(), e.ToString());
                }
            }

            return pPointTornado;
        }
    }
}
