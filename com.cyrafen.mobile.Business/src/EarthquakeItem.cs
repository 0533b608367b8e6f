/*
 * Reads one earthquake summary from JSON, keeping the magnitude as text and taking the distance
 * from "l_dist" as a double. Absent keys leave "N/A" or 0, and a conversion error is logged with
 * the remaining keys left at their defaults.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	public class EarthquakeItem
	{
		public EarthquakeItem()
		{
			Date = "N/A";
			Mag = "N/A";
			Distance = 0;
		}
		
		/// <summary>
		/// Date is stored as the JSON text, with no date parsing.
		/// </summary>
		public string Date { get; set; }
		public string Mag { get; set; }
		public double Distance { get; set; }
		
		public static EarthquakeItem Parse(JToken json) {
			EarthquakeItem obj = new EarthquakeItem();
			if ( json != null )
			{
				try
				{
					#region read data from json
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("date")) )
						obj.Date = json.SelectToken("date").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("magnitude")) )
						obj.Mag = json.SelectToken("magnitude").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("l_dist")) )
						obj.Distance = json.SelectToken("l_dist").Value<double>();		
					
					#endregion
				}
				catch(Exception e)
				{
					Common.Log("com.cyrafen.mobile.Business_EarthquakeItem", "Parse", e.Message.ToString(), e.ToString());
				}
			}
			
			return obj;
		}
	}
}
