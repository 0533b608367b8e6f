/*
 * Turns one JSON record with upper-case keys such as "ADDRESS" and "LATITUDE" into a DrugLab,
 * keeping "N/A" or 0 for absent keys. Parse errors are logged instead of thrown, and the partly
 * filled object is returned.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	public class DrugLab
	{
		/// <summary>
		/// Latitude and Longitude default to 0, which is also a real coordinate, so 0,0 can mean
		/// that no position was supplied.
		/// </summary>
		public DrugLab ()
		{
			Address = "N/A";
			City = "N/A";
			State = "N/A";
			Distance = 0;
			Latitude = 0;
			Longitude = 0;
			Meth_Date = "N/A";
			Id = "N/A";
		}
		
		public string Address { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public float Distance { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string Meth_Date { get; set; }
		public string Id { get; set; }
		
		public static DrugLab Parse(JToken json) {
			DrugLab obj = new DrugLab();
			if ( json != null )
			{
				// One try covers every read, so a bad "DISTANCE" value stops the reads of
				// coordinates, date and ID, and those keep their defaults.
				try
				{
					#region read data from json
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("ADDRESS")) )
						obj.Address = json.SelectToken("ADDRESS").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("CITY")) )
						obj.City = json.SelectToken("CITY").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("STATE")) )
						obj.State = json.SelectToken("STATE").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("DISTANCE")) )
						obj.Distance = json.SelectToken("DISTANCE").Value<float>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("LATITUDE")) )
						obj.Latitude = json.SelectToken("LATITUDE").Value<double>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("LONGITUDE")) )
						obj.Longitude = json.SelectToken("LONGITUDE").Value<double>();
					
					// This is the only lower-case key in the record, and the lookup matches the
					// exact case shown.
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("meth_date")) )
						obj.Meth_Date = json.SelectToken("meth_date").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("ID")) )
						obj.Id = json.SelectToken("ID").Value<string>();					
					
					#endregion
				}
				catch(Exception e)
				{
					Common.Log("com.cyrafen.mobile.Business_DrugLab", "Parse", e.Message.ToString(), e.ToString());
				}
			}
			
			return obj;
		}
	}
}
