/*
 * Builds an offender record from one JSON token, copying name, id, position, physical description,
 * photo link, record link and date of birth into properties that otherwise keep "N/A", 0 or
 * DateTime.MinValue. Distance and date of birth are read inside their own try blocks, so a bad
 * value there is logged and parsing goes on. A failure on any other key ends the reads after it.
 * Parse leaves Offenses empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	public class Offender
	{
		public Offender() {
			Name = "N/A";
			Id = "N/A";
			Distance = 0;
			Latitude = 0;
			Longitude = 0;
			Address = "N/A";
			PhotoUrl = "N/A";
			Race = "N/A";
			Sex = "N/A";
			Height = "N/A";
			Weight = "N/A";
			Eyes = "N/A";
			Hair = "N/A";
			// DateTime.MinValue marks a birth date that was not read.
			DOB = DateTime.MinValue;
			Aliases = "N/A";
			
			Offenses = new List<Offense>();
		}
		
		public string Name { get; set; }
		public string Id { get; set; }
		
		public float Distance { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string Address { get; set; }
		public string PhotoUrl { get; set; }
		public string Race { get; set; }
		public string Sex { get; set; }
		public string Height { get; set; }
		public string Weight { get; set; }
		public string Eyes { get; set; }
		public string Hair { get; set; }
		public DateTime DOB { get; set; }
		public string Aliases { get; set; }
		/// <summary>
		/// Link gets no default here, so it is null, not "N/A", when "criminal_record_link" is
		/// absent.
		/// </summary>
		public string Link { get; set; }
		
		public List<Offense> Offenses { get; set; }
		
		public static Offender Parse(JToken json) {
			Offender obj = new Offender();
			if ( json != null )
			{
				try
				{
					#region read data from json
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("name")) ) 
						obj.Name = json.SelectToken("name").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("id")) ) 
						obj.Id = json.SelectToken("id").Value<string>();
					
					// The inner catch keeps a non-numeric distance from aborting the rest of the
					// parse; Distance then stays 0.
					try {
						if ( !Common.IsNullOrEmptyToken(json.SelectToken("distance")) ) 
							obj.Distance = json.SelectToken("distance").Value<float>();
					} catch(Exception e) {
						Common.Log("com.cyrafen.mobile.Business_Offender", "Parse", e.Message.ToString(), e.ToString());
					}
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("latitude")) )
						obj.Latitude = json.SelectToken("latitude").Value<double>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("longitude")) )
						obj.Longitude = json.SelectToken("longitude").Value<double>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("address")) )
						obj.Address = json.SelectToken("address").Value<string>();
					
					// The photo address comes from the "image" key.
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("image")) )
						obj.PhotoUrl = json.SelectToken("image").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("race")) )
						obj.Race = json.SelectToken("race").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("sex")) )
						obj.Sex = json.SelectToken("sex").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("height")) )
						obj.Height = json.SelectToken("height").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("weight")) )
						obj.Weight = json.SelectToken("weight").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("eyes")) )
						obj.Eyes = json.SelectToken("eyes").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("hair")) )
						obj.Hair = json.SelectToken("hair").Value<string>();					

					if ( !Common.IsNullOrEmptyToken(json.SelectToken("criminal_record_link")) )
						obj.Link = json.SelectToken("criminal_record_link").Value<string>();					
					
					// Lower-case "dob" wins, and "DOB" is tried only when "dob" is absent or
					// empty. A "dob" value that cannot convert is logged, and the upper-case key
					// is not tried.
					try {
						if ( !Common.IsNullOrEmptyToken(json.SelectToken("dob")) )
							obj.DOB = json.SelectToken("dob").Value<DateTime>();
						else if ( !Common.IsNullOrEmptyToken(json.SelectToken("DOB")) )
							obj.DOB = json.SelectToken("DOB").Value<DateTime>();
					} catch(Exception e) {
						Common.Log("com.cyrafen.mobile.Business_Offender", "Parse", e.Message.ToString(), e.ToString());
					}
					
					#endregion
				}
				catch(Exception e)
				{
					// All three catches share one tag and method name, so the exception text shows
					// which read failed.
					Common.Log("com.cyrafen.mobile.Business_Offender", "Parse", e.Message.ToString(), e.ToString());
				}
			}
			
			return obj;
		}
		
	}
}
