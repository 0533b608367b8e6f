/*
 * Holds tornado data: a risk level, Largest, Closest and Recent items, and point and history
 * lists. Both constructors fill placeholders ("N/A", 0, fresh items, empty lists), and
 * TornadoItem.Parse overwrites only the fields whose lowercase JSON keys pass
 * Common.IsNullOrEmptyToken.
 */
using System;
using System.Collections.Generic;
using Android.Util;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	public class Tornado
	{
        public string  RiskLevel { get; set; }
        public TornadoItem Largest { get; set; }
        public TornadoItem Closest { get; set; }
        public TornadoItem Recent { get; set; }

        public List<PointTornado> liPoints { get; set; }
        public List<EarthquakeOcc> liHistory { get; set; }

        public Tornado()
        {
            RiskLevel = "N/A";
            Largest = new TornadoItem();
            Closest = new TornadoItem();
            Recent = new TornadoItem();
            liPoints = new List<PointTornado>();
            liHistory = new List<EarthquakeOcc>();
        }
    }

    public class TornadoItem{
        public TornadoItem(){
            Date = "N/A";
            Mag = "N/A";
            Distance = 0.0;
        }

        public string Date { get; set; }
        public string Mag { get; set; }
        public double Distance { get; set; }
        /// <summary>
        /// The JSON "force" value is stored in Mag. Keys are read directly from the token, so a
        /// missing key skips only that field. A failed cast, such as a non-numeric distance, is
        /// logged and the partly filled item is returned. Null json returns the placeholders.
        /// </summary>
        public static TornadoItem Parse(JToken json)
        {
            TornadoItem entity = new TornadoItem();

            if (json != null)
            {

                try
                {
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("date")))
                    {
                        entity.Date = (string)json.SelectToken("date");
                    }
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("force")))
                    {
                        entity.Mag = (string)json.SelectToken("force");
                    }
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("distance")))
                    {
                        entity.Distance = (double)json.SelectToken("distance");
                    }
                }
                catch (Exception ex)
                {
                    Common.Log("com.cyrafen.mobile.Business_TornadoItem", "Parse", ex.Message.ToString(), ex.ToString());
                }
            }
            return entity;
        }
    }
}
