/*
 * Turns one JSON property into a year and count pair: for example, "2001": 4 gives Year 2001 and
 * Value 4.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	public class EarthquakeOcc
	{
		public EarthquakeOcc() {
			Year = 0;
			Value = 0;
		}
		
		public int Year { get; set; }
		public int Value { get; set; }
		
		public static EarthquakeOcc Parse(JProperty json) {
			EarthquakeOcc obj = new EarthquakeOcc();
			if ( json != null )
			{
				try
				{
					#region read data from json
					// A non-integer name throws here and leaves both fields at 0; a bad value
					// leaves only Value at 0.
					obj.Year = int.Parse(json.Name);
					obj.Value = int.Parse(json.Value.ToString());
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
