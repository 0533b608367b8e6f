/*
 * Maps a JSON location token to city, state, county, coordinates and a type string, keeping "N/A"
 * or 0 for any key that is absent or fails the empty check. A conversion error is logged and stops
 * the reads after it.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	public class GeoLocation
	{
		public GeoLocation() {
			City = "N/A";
			State = "N/A";
			County = "N/A";
			Address = "N/A";
			Latitude = 0;
			Longitude = 0;
			type = "N/A";
		}
		
		public string City { get; set; }
		public string State { get; set; }
		public string County { get; set; }
		/// <summary>
		/// Parse never reads an address key, so Address stays "N/A" unless a caller assigns it.
		/// </summary>
		public string Address { get; set; }
		
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string type { get; set; }
		
		public static GeoLocation Parse(JToken json) {
			GeoLocation obj = new GeoLocation();
			if ( json != null )
			{
				try
				{
					#region read data from json
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("city")) ) 
						obj.City = json.SelectToken("city").Value<string>();

					if ( !Common.IsNullOrEmptyToken(json.SelectToken("state")) ) 
						obj.State = json.SelectToken("state").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("county")) ) 
						obj.County = json.SelectToken("county").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("latitude")) )
						obj.Latitude = json.SelectToken("latitude").Value<double>();

					if ( !Common.IsNullOrEmptyToken(json.SelectToken("longitude")) )
						obj.Longitude = json.SelectToken("longitude").Value<double>();

					// "type" is read last, so a bad latitude or longitude value leaves it at "N/A"
					// as well.
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("type")) )
						obj.type = json.SelectToken("type").Value<string>();

					#endregion
				}
				catch(Exception e)
				{
					Common.Log("com.cyrafen.mobile.Business_GeoLocation", "Parse", e.Message.ToString(), e.ToString());
				}
			}
			
			return obj;
		}
	}
}
