/*
 * Builds a crime-statistics record for one place from a JSON token, copying each present key into
 * a typed property and keeping the constructor's defaults for the rest. Parse creates the object
 * before reading anything, so callers always get an instance back, even for null input or a failed
 * read.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
	public class CrimeInfo
	{
		/// <summary>
		/// Numeric indexes start at 0 and text fields at "N/A", so a missing key looks the same as
		/// a real zero index or a literal "N/A" value.
		/// </summary>
		public CrimeInfo() {
			ViolentIndex = 0;
			Forciblerapeindex = 0;
			MurderIndex = 0;
			RobberyIndex = 0;
			AssaultIndex = 0;
			BurglaryIndex = 0;
			LarcenyIndex = 0;
			MotorIndex = 0;
			PropertyIndex = 0;
			TotalIndex = 0;
			
			Place = "N/A";
			Type = "N/A";
			Year = 0;
			ViolentCrimeGrade = "N/A";
			PropertyCrimeGrade = "N/A";
			TotalCrimeGrade = "N/A";
		}
		
		public int ViolentIndex {get;set;}
		public int Forciblerapeindex {get;set;}
		public int MurderIndex { get; set; }
		public int RobberyIndex { get; set; }
		public int AssaultIndex { get; set; }
		public int BurglaryIndex { get; set; }
		public int LarcenyIndex { get; set; }
		public int MotorIndex { get; set; }
		public int PropertyIndex { get; set; }
		public int TotalIndex { get; set; }
		public string Place { get; set; }
		public string Type{ get; set; }
		public int Year { get; set; }
		public string ViolentCrimeGrade { get; set; }
		public string PropertyCrimeGrade { get; set; }
		public string TotalCrimeGrade { get; set; }
		
		/// <summary>
		/// A key is read only when Common.IsNullOrEmptyToken does not report it as empty. JSON key
		/// names differ from the property names: for example, "aggravatedassaultindex" fills
		/// AssaultIndex and "motorvehicletheftindex" fills MotorIndex.
		/// </summary>
		public static CrimeInfo Parse(JToken json) {
			CrimeInfo obj = new CrimeInfo();
			if ( json != null )
			{
				// All reads share one try block and run in this order. If "year" holds text that
				// cannot convert to int, the exception skips every later key, so Year stays 0 and
				// the three grades stay "N/A", while the indexes, Place and Type already read keep
				// their values.
				try
				{
					#region read data from json
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("violentcrimeindex")) )
						obj.ViolentIndex = json.SelectToken("violentcrimeindex").Value<int>();
					
					if (!Common.IsNullOrEmptyToken(json.SelectToken("forciblerapeindex"))) {
						obj.Forciblerapeindex = json.SelectToken("forciblerapeindex").Value<int>();
					}
					
					if (!Common.IsNullOrEmptyToken(json.SelectToken("murderindex")))
						obj.MurderIndex = json.SelectToken("murderindex").Value<int>();
					
					if (!Common.IsNullOrEmptyToken(json.SelectToken("robberyindex")))
						obj.RobberyIndex = json.SelectToken("robberyindex").Value<int>();
					
					if (!Common.IsNullOrEmptyToken(json.SelectToken("aggravatedassaultindex")))
						obj.AssaultIndex = json.SelectToken("aggravatedassaultindex").Value<int>();
					
					if (!Common.IsNullOrEmptyToken(json.SelectToken("burglaryindex")))
						obj.BurglaryIndex = json.SelectToken("burglaryindex").Value<int>();
					
					if (!Common.IsNullOrEmptyToken(json.SelectToken("larcenytheftindex")))
						obj.LarcenyIndex = json.SelectToken("larcenytheftindex").Value<int>();
					
					if (!Common.IsNullOrEmptyToken(json.SelectToken("motorvehicletheftindex")))
						obj.MotorIndex = json.SelectToken("motorvehicletheftindex").Value<int>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("propertycrimeindex")) )
						obj.PropertyIndex = json.SelectToken("propertycrimeindex").Value<int>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("totalcrimeindex")) )
						obj.TotalIndex = json.SelectToken("totalcrimeindex").Value<int>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("place")) )
						obj.Place = json.SelectToken("place").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("type")) )
						obj.Type = json.SelectToken("type").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("year")) )
						obj.Year = json.SelectToken("year").Value<int>();
					
					// Grades are kept as the raw strings from the JSON, with no check on their
					// content.
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("violent_crime_grade")) )
						obj.ViolentCrimeGrade = json.SelectToken("violent_crime_grade").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("property_crime_grade")) )
						obj.PropertyCrimeGrade = json.SelectToken("property_crime_grade").Value<string>();
					
					if ( !Common.IsNullOrEmptyToken(json.SelectToken("total_crime_grade")) )
						obj.TotalCrimeGrade = json.SelectToken("total_crime_grade").Value<string>();
					
					#endregion
				}
				catch(Exception e)
				{
					// The failure is logged with a class tag, the method name, the message and the
					// full exception text, then swallowed, so the partly filled object is still
					// returned.
					Common.Log("com.cyrafen.mobile.Business_CrimeInfo", "Parse", e.Message.ToString(), e.ToString());
				}
			}
			
			return obj;
		}
	}
}
