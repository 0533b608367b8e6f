/*
 * Holds unemployment rates at city, state and national level as floats read from the matching
 * lower-case JSON keys. Each rate starts at 0, so a missing key looks the same as a rate of 0.
 * Errors are logged, and the object is returned as filled so far.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	public class ItemUnemployment
	{
		public ItemUnemployment() {
			City = 0;
			State = 0;
			National = 0;
		}
		
		public float City { get; set; }
		public float State { get; set; }
		public float National { get; set; }
		
		public static ItemUnemployment Parse(JToken json) {
			ItemUnemployment obj = new ItemUnemployment();
			if ( json != null )
			{
				try
				{
					#region read data from json
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("city")) )
						obj.City = json.SelectToken("city").Value<float>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("state")) )
						obj.State = json.SelectToken("state").Value<float>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("national")) )
						obj.National = json.SelectToken("national").Value<float>();					
					
					#endregion
				}
				catch(Exception e)
				{
					Common.Log("com.cyrafen.mobile.Business_ItemUnemployment", "Parse", e.Message.ToString(), e.ToString());
				}
			}
			
			return obj;
		}
	}
}
