/*
 * Reads one earthquake point, keeping magnitude and date as text and position and distance as
 * numbers. A failed conversion is logged, and the object is returned as filled so far.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	/// <summary>
	/// With no constructor, missing keys leave Date and magnitude null and the numbers at 0, unlike
	/// the "N/A" defaults of the other records.
	/// </summary>
	public class PointEarthquake
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string Date { get; set; }
		public string magnitude { get; set; }
		public float Distance { get; set; }
		
		public static PointEarthquake Parse(JToken json) {
			PointEarthquake obj = new PointEarthquake();
			if ( json != null )
			{
				try
				{
					#region read data from json
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("magnitude")) ) 
						obj.magnitude = json.SelectToken("magnitude").Value<string>();

					if ( !Common.IsNullOrEmptyToken(json.SelectToken("latitude")) )
						obj.Latitude = json.SelectToken("latitude").Value<double>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("longitude")) )
						obj.Longitude = json.SelectToken("longitude").Value<double>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("date")) )
						obj.Date = json.SelectToken("date").Value<string>();
					
					// Distance is a float here, while EarthquakeItem stores its distance as a
					// double.
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("distance")) )
						obj.Distance = json.SelectToken("distance").Value<float>();					
					
					#endregion
				}
				catch(Exception e)
				{
					Common.Log("com.cyrafen.mobile.Business_Point", "Parse", e.Message.ToString(), e.ToString());
				}
			}
			
			return obj;
		}
	}
}
