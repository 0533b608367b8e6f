/*
 * Holds earthquake figures for a location. Parse fills only the five magnitude values, from the
 * keys "M5_0m" to "M9_0m". The occurrence list, the largest, closest and recent items, the point
 * list and RiskLevel keep their constructor values until other code sets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	public class Earthquake
	{
		public double Mag5 { get; set;}
		public double Mag6 { get; set;}
		public double Mag7 { get; set;}
		public double Mag8 { get; set;}
		public double Mag9 { get; set;}
		
		public List<EarthquakeOcc> liOccurrence {get;set;}	
		public EarthquakeItem Largest { get; set; }
		public EarthquakeItem Closest { get; set; }
		public EarthquakeItem Recent { get; set; }
		
		public string RiskLevel { get; set; }
		public List<PointEarthquake> liPoints { get; set; }
		
		/// <summary>
		/// Takes a JObject rather than a JToken. A failed conversion is logged, and the magnitudes
		/// read before it are kept.
		/// </summary>
		public static Earthquake Parse(JObject json) {
			Earthquake obj = new Earthquake();
			if ( json != null )
			{
				try
				{
					#region read data from json
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("M5_0m")) )
						obj.Mag5 = json.SelectToken("M5_0m").Value<double>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("M6_0m")) )
						obj.Mag6 = json.SelectToken("M6_0m").Value<double>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("M7_0m")) )
						obj.Mag7 = json.SelectToken("M7_0m").Value<double>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("M8_0m")) )
						obj.Mag8 = json.SelectToken("M8_0m").Value<double>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("M9_0m")) )
						obj.Mag9 = json.SelectToken("M9_0m").Value<double>();					
					
					#endregion
				}
				catch(Exception e)
				{
					Common.Log("com.cyrafen.mobile.Business_Earthquake", "Parse", e.Message.ToString(), e.ToString());
				}
			}
			
			return obj;
		}
		
		/// <summary>
		/// Every nested item and list gets a fresh empty instance, so callers can add to the lists
		/// or read item fields without null checks.
		/// </summary>
		public Earthquake() {
			Mag5 = 0;
			Mag6 = 0;
			Mag7 = 0;
			Mag8 = 0;
			Mag9 = 0;
			RiskLevel = "N/A";
			liOccurrence = new List<EarthquakeOcc>();
			Largest = new EarthquakeItem();
			Closest = new EarthquakeItem();
			Recent = new EarthquakeItem();

			liPoints = new List<PointEarthquake>();
		}
		
	}
}
