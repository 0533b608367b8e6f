/*
 * Acts as the app's static gateway to a remote property-data HTTP API. Each Get method fills a URL
 * template with the search text, coordinates and radius plus the fixed TOKEN, IS_APP and RESPONSE
 * constants. It fetches the body through GetServiceData and turns the JSON into model objects with
 * Newtonsoft.Json. Exceptions are caught and sent to Log, so callers receive null, an empty list,
 * or a default or partly filled object instead of an exception. GetServiceData blanks zero
 * coordinates and returns an empty string on any failure, and every caller treats an empty or
 * "null" body as no data. The class holds no mutable state, only constants.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Globalization;

namespace com.cyrafen.mobile.Business
{
	/// <summary>
	/// Every member is static, so the methods can be called in any order without setup. Each call
	/// makes its own HTTP request.
	/// </summary>
	public class Common
	{
		/// <summary>
		/// Passed as the second field of every Log line. It identifies the source of the message.
		/// </summary>
		private const string TAG = "com.cyrafen.mobile.Business";
		private const string HOST = "http://propertyapi.example/api/";
		/// <summary>
		/// Inserted into every template except GET_RQSERVICE. GetServiceData masks this exact text
		/// as "***" before printing the URL.
		/// </summary>
		private const string TOKEN = "YOUR_API_TOKEN";
		/// <summary>
		/// Sent as the isApp query value. It is a string because it is only ever inserted through
		/// string.Format.
		/// </summary>
		private const string IS_APP = "1";
		private const string RESPONSE = "JSON";
		/// <summary>
		/// Placeholders {0}..{6} are address, latitude, longitude, token, isApp, response and
		/// radius. NearbyPropertiesCount is fixed at 5 in the template itself.
		/// </summary>
		private const string GET_SUMMARY = "http://propertyapi.example/api/HfAppGetSummary/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&isApp={4}&Response={5}&Radius={6}&NearbyPropertiesCount=5";
		/// <summary>
		/// Address and coordinates are left blank, so the request relies on Propertyparcelid, which
		/// is the last placeholder ({4}). Callers must pass the parcel id after the radius.
		/// </summary>
		private const string GET_SUMMARY_PROPERTY = "http://propertyapi.example/api/HfAppGetSummary/?fulladdress=&Latitude=&Longitude=&Token={0}&isApp={1}&Response={2}&Radius={3}&Propertyparcelid={4}";
		private const string GET_OFFENDERS_LIST = "http://propertyapi.example/api/GetOffendersList/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&isApp={4}&Response={5}&Radius={6}";
		private const string GET_SCHOOL_LIST = "http://propertyapi.example/api/GetSchoolList/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&isApp={4}&Response={5}&Radius={6}";
		/// <summary>
		/// Here Response comes before isApp ({4} and {5}), unlike GET_OFFENDERS_LIST. Every caller
		/// must pass its arguments in the order of its own template, or the two values trade places
		/// in the query.
		/// </summary>
		private const string GET_UNEMPLOYMENT = "http://propertyapi.example/api/GetUnemploymentDetails/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&Response={4}&isApp={5}&Radius={6}";
		private const string GET_CRIMEINFO = "http://propertyapi.example/api/GetCrimeInfo/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&Response={4}&isApp={5}&Radius={6}";
		private const string GET_POPULATION = "http://propertyapi.example/api/GetDemographicsInfo/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&isApp={4}&Response={5}&Radius={6}";
		private const string GET_DRUG_LAB_LIST = "http://propertyapi.example/api/GetDruglabList/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&isApp={4}&Response={5}&Radius={6}";
		private const string GET_OFFENDER_DETAIL = "http://propertyapi.example/api/GetOffenderDetails/?Offenderid={0}&Token={1}&isApp={2}&Response={3}";
		private const string GET_SCHOOL_DETAIL = "http://propertyapi.example/api/GetSchoolDetails/?School_Identifier={0}&Token={1}&isApp={2}&Response={3}";
		private const string GET_TORNADO = "http://propertyapi.example/api/GetTornadoInfo/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&Response={4}&isApp={5}&Radius={6}";
		private const string GET_GEOLOCATION = "http://propertyapi.example/api/GetGeoLocation/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&Response={4}&isApp={5}";
		private const string GET_EARTHQUAKE = "http://propertyapi.example/api/GetEarthquakeInfo/?fulladdress={0}&Latitude={1}&Longitude={2}&Token={3}&isApp={4}&Response={5}&Radius={6}";
		/// <summary>
		/// Carries no token or coordinates. requestService only checks whether this request returns
		/// a non-empty body.
		/// </summary>
		private const string GET_RQSERVICE = "http://propertyapi.example/api/GetOffendersList/?YourResponse=JSON";
		private const string GET_LOCATIONBYGEO = "http://propertyapi.example/api/GetLocationByGeo/?&Latitude={0}&Longitude={1}&Token={2}&Response={3}&isApp={4}";

		#region methods

		/// <summary>
		/// Returns null when the request fails, the body is empty or "null", or parsing throws.
		/// Otherwise it returns whatever Summary.Parse builds from the root object.
		/// </summary>
		public static Summary GetSummary(string searchText, Double latitude, Double longitude, float Radius)
		{
			Summary oSummary = null;
			
			try
			{
				// The search text is URL-encoded, and the coordinates are formatted with the
				// invariant culture so the decimal separator is always '.', whatever the device
				// locale. For example, 12.5 stays "12.5" instead of "12,5".
				string strUrl = string.Format (GET_SUMMARY, WebUtility.UrlEncode (searchText), latitude.ToString (CultureInfo.InvariantCulture), longitude.ToString (CultureInfo.InvariantCulture), TOKEN, IS_APP, RESPONSE, Radius);
				string strResult = GetServiceData(strUrl);

				// GetServiceData returns "" on failure, and the service can answer with the
				// literal text null. Both cases skip parsing and leave the result null.
				if (!String.IsNullOrEmpty (strResult) && strResult != "null") {
					JObject jsonObj = JObject.Parse (strResult);
					oSummary = Summary.Parse (jsonObj);
					jsonObj = null;
					strResult = String.Empty;
				}
			}
			catch(Exception ex)
			{
				Log(TAG, "GetSummary", ex.Message.ToString(), ex.ToString());			
			}
			return oSummary;
		}

		/// <summary>
		/// Looks up a summary by parcel id instead of by address or position. The null-on-failure
		/// behaviour is the same as GetSummary.
		/// </summary>
		public static Summary GetSummaryProperty(string PropertyParcelid, float Radius)
		{
			Summary oSummary = null;

			try
			{
				string strUrl = string.Format (GET_SUMMARY_PROPERTY, TOKEN, IS_APP, RESPONSE, Radius, PropertyParcelid);
				string strResult = GetServiceData(strUrl);

				if (!String.IsNullOrEmpty (strResult) && strResult != "null") {
					JObject jsonObj = JObject.Parse (strResult);
					oSummary = Summary.Parse (jsonObj);
					jsonObj = null;
					strResult = String.Empty;
				}
			}
			catch(Exception ex)
			{
				Log(TAG, "GetSummary", ex.Message.ToString(), ex.ToString());			
			}
			return oSummary;
		}

		/// <summary>
		/// Returns a list that is never null: it is empty on failure, or holds the offenders parsed
		/// before an exception. SeeMore keeps its incoming value unless the response is parsed far
		/// enough to read url_to_city.
		/// </summary>
		public static List<Offender> GetOffendersList(string searchText, Double latitude, Double longitude, float radius, ref string SeeMore)
		{
			List<Offender> lstOffenders = new List<Offender>();

			try
			{
				string strUrl;
				// If either coordinate is exactly 0, both are sent blank, so only the address text
				// identifies the location. For example, (0, -80.1) sends "Latitude=&Longitude=".
				if (latitude == 0 || longitude == 0) {
					strUrl = string.Format (GET_OFFENDERS_LIST, WebUtility.UrlEncode (searchText), "", "", TOKEN, IS_APP, RESPONSE, radius.ToString ());
				} else {
					strUrl = string.Format(GET_OFFENDERS_LIST, WebUtility.UrlEncode(searchText), latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, IS_APP, RESPONSE, radius.ToString());
				}
				string strResult = GetServiceData(strUrl);

				if (!String.IsNullOrEmpty(strResult) && strResult != "null")
				{
					JObject jsonObj = JObject.Parse(strResult);

					//-- Get See More
					SeeMore = (jsonObj.SelectToken("url_to_city").Value<string>());

					JArray jArray = jsonObj.SelectToken("offenders").Value<JArray>();
					if (jArray != null)
					{
						foreach (JToken jToken in jArray)
						{
							// Each entry is added as soon as it is parsed. A throw part-way
							// through keeps the earlier offenders in the returned list.
							Offender oOffender = Offender.Parse(jToken);
							lstOffenders.Add(oOffender);
						}
					}
					jsonObj = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetOffendersList", ex.Message.ToString(), ex.ToString());			
			}
			return lstOffenders;
		}

		/// <summary>
		/// Starts from a new Offender, so the caller never gets null. If the request fails, it gets
		/// a default object; if an exception occurs after Offender.Parse, it gets a partly filled
		/// one.
		/// </summary>
		public static Offender GetOffenderDetail(string offenderId)
		{
			Offender oOffender = new Offender();
			
			try
			{
				string strUrl = string.Format(GET_OFFENDER_DETAIL, offenderId, TOKEN, IS_APP, RESPONSE);
				string strResult = GetServiceData(strUrl);
				
				if (!String.IsNullOrEmpty(strResult) && strResult != "null")
				{
					JToken jsonObj = JToken.Parse(strResult);
					oOffender = Offender.Parse(jsonObj);

					//-- Get Aliases
					if (jsonObj.SelectToken("aliases") != null) {
						// The array is re-parsed from its JSON text, which yields a separate
						// JArray to iterate. Aliases is reset first, so this list replaces any
						// value Offender.Parse set.
						JArray aliases = JArray.Parse(jsonObj.SelectToken("aliases").ToString());
						oOffender.Aliases = string.Empty;
						foreach (JToken alias in aliases) {
							string strAlias = (alias).ToString ();
							// Empty aliases are skipped. Each kept alias is followed by ';' and
							// the final separator is trimmed below. For example, ["A","","B"]
							// becomes "A;B;" and then "A;B".
							if (!String.IsNullOrEmpty (strAlias)) {
								oOffender.Aliases += (alias.Value<string> ()) + ";";
							}
						}
						if (oOffender.Aliases.Length > 0) {
							oOffender.Aliases = oOffender.Aliases.Substring (0, oOffender.Aliases.Length - 1);
						}
					}

					//-- Get Offense
					if (jsonObj.SelectToken("offenses") != null)
					{
						JArray offenses = JArray.Parse(jsonObj.SelectToken("offenses").ToString());
						foreach (JToken offense in offenses) {	
							Offense oOffense = new Offense();
							// Each field is set only when present and non-empty, so a missing
							// convicteddate leaves Convicted at its default value.
							// Value<DateTime>() throws on an unparsable date, and that throw ends
							// the whole loop through the outer catch.
							if (!IsNullOrEmptyToken(offense.SelectToken("offense"))) {
								oOffense.Statute = offense.SelectToken("offense").Value<string>();
							}
							if (!IsNullOrEmptyToken(offense.SelectToken("convicteddate"))) {
								oOffense.Convicted = offense.SelectToken("convicteddate").Value<DateTime>();
							}

							oOffender.Offenses.Add (oOffense);
						}
					}
					
					jsonObj = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetOffenderDetail", ex.Message.ToString(), ex.ToString());			
			}
			return oOffender;
		}

		/// <summary>
		/// Follows the same pattern as GetOffendersList, reading the "schools" array and
		/// url_to_city. It returns a list that is never null and may be partial.
		/// </summary>
		public static List<School> GetSchoolList(string searchText, Double latitude, Double longitude, float radius, ref string SeeMore)
		{
			List<School> lstSchools = new List<School>();

			try
			{
				string strUrl;
				if (latitude == 0 || longitude == 0) {
					strUrl = string.Format(GET_SCHOOL_LIST, WebUtility.UrlEncode (searchText), "", "", TOKEN, IS_APP, RESPONSE, radius.ToString());
				} else {
					strUrl = string.Format(GET_SCHOOL_LIST, WebUtility.UrlEncode (searchText), latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, IS_APP, RESPONSE, radius.ToString());
				}
				string strResult = GetServiceData(strUrl);

				if (!String.IsNullOrEmpty(strResult) && strResult != "null")
				{
					JObject jsonObj = JObject.Parse(strResult);

					//-- Get See More
					SeeMore = (jsonObj.SelectToken("url_to_city").Value<string>());

					JArray jArray = jsonObj.SelectToken("schools").Value<JArray>();
					if (jArray != null)
					{
						foreach (JToken jToken in jArray)
						{
							School oSchool = School.Parse(jToken);
							lstSchools.Add(oSchool);
						}
					}
					jsonObj = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetSchoolList", ex.Message.ToString(), ex.ToString());			
			}
			return lstSchools;
		}

		/// <summary>
		/// Makes no request and returns null for every schoolId.
		/// </summary>
		public static SchoolGrade GetSchoolGrade(int schoolId)
		{
			SchoolGrade oSchoolGrade = null;
			return oSchoolGrade;
		}

		/// <summary>
		/// Returns a new SchoolDetail on failure, so the caller never gets null.
		/// </summary>
		public static SchoolDetail GetSchoolDetail(string schoolId)
		{
			SchoolDetail oSchoolDetail = new SchoolDetail();

			try
			{
				string strUrl = string.Format(GET_SCHOOL_DETAIL, schoolId, TOKEN, IS_APP, RESPONSE);
				string strResult = GetServiceData(strUrl);
				
				if (!String.IsNullOrEmpty(strResult) && strResult != "null")
				{
					JToken jsonObj = JToken.Parse(strResult);
					oSchoolDetail = SchoolDetail.Parse(jsonObj);
					jsonObj = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetSchoolDetail", ex.Message.ToString(), ex.ToString());			
			}
			return oSchoolDetail;
		}

		/// <summary>
		/// Walks the root object's properties in JSON order. The "grade" and "Latest" keys fill
		/// scalar fields, and every other key is taken as one year's entry.
		/// </summary>
		public static Unemployment GetUnemployment(string searchText, Double latitude, Double longitude, float radius = 0)
		{
			Unemployment oUnemployment = new Unemployment();

			try
			{
				string strUrl;
				// If either coordinate is zero, both are sent blank, as in the other list lookups.
				// This branch passes the radius as a float, not as text.
				if (latitude == 0 || longitude == 0) {
					strUrl = string.Format(GET_UNEMPLOYMENT, WebUtility.UrlEncode(searchText), "", "", TOKEN, RESPONSE, IS_APP, radius);
				} else {
					strUrl = string.Format(GET_UNEMPLOYMENT, WebUtility.UrlEncode(searchText), latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, RESPONSE, IS_APP, radius.ToString());
				}
				string strResult = GetServiceData (strUrl);
				
				if (!String.IsNullOrEmpty (strResult) && strResult != "null") {
					JObject joUnemployment = JObject.Parse (strResult);
					if (joUnemployment != null) 
					{
						foreach (KeyValuePair<string, JToken> json in joUnemployment)
						{
							switch (json.Key)
							{
							case "grade":
								if (json.Value != null)
								{
									oUnemployment.grade = json.Value.ToString();
								}
								break;
							
							case "Latest":
								// Each of CITY, STATE and NATIONAL is read only when present and
								// non-empty. A missing one keeps its default, while a non-numeric
								// one throws inside Value<float>() and ends parsing.
								if (!IsNullOrEmptyToken(json.Value.SelectToken("CITY")))
								{
									oUnemployment.LatestCity = json.Value.SelectToken("CITY").Value<float>();
								}
								if (!IsNullOrEmptyToken(json.Value.SelectToken("STATE")))
								{
									oUnemployment.LatestState = json.Value.SelectToken("STATE").Value<float>();
								}
								if (!IsNullOrEmptyToken(json.Value.SelectToken("NATIONAL")))
								{
									oUnemployment.LatestNational = json.Value.SelectToken("NATIONAL").Value<float>();
								}
								break;
								
							default:
								// Any unrecognised key becomes a year entry. For example, the
								// property "2014": {...} adds an item with Year "2014" and its
								// value parsed by ItemUnemployment.Parse.
								OBUnemployment oObUnemployment = new OBUnemployment();
								oObUnemployment.Year = json.Key.ToString();
								oObUnemployment.ItemUnemployment = ItemUnemployment.Parse(json.Value);
								oUnemployment.liObUnemployment.Add(oObUnemployment);
								break;
							}
						}
					}
					joUnemployment = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetUnemployment", ex.Message.ToString(), ex.ToString());			
			}
			return oUnemployment;
		}

		/// <summary>
		/// Returns null unless a non-empty body parses and CrimeInfo.Parse completes.
		/// </summary>
		public static CrimeInfo GetCrimeInfo(string searchText, Double latitude, Double longitude, float radius = 0)
		{
			CrimeInfo oCrimeInfo = null;

			try
			{
				string strUrl;
				if (latitude == 0 || longitude == 0) {
					strUrl = string.Format(GET_CRIMEINFO, WebUtility.UrlEncode (searchText), "", "", TOKEN, RESPONSE, IS_APP, radius);
				} else {
					strUrl = string.Format(GET_CRIMEINFO, WebUtility.UrlEncode (searchText), latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, RESPONSE, IS_APP, radius.ToString());
				}
				string strResult = GetServiceData(strUrl);
				
				if (!String.IsNullOrEmpty(strResult) && strResult != "null")
				{
					JObject jsonObj = JObject.Parse(strResult);
					oCrimeInfo = CrimeInfo.Parse(jsonObj);

					jsonObj = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetCrimeInfo", ex.Message.ToString(), ex.ToString());			
			}
			return oCrimeInfo;
		}

		/// <summary>
		/// Always returns a Population object. Each of the five demographic rows is added even if
		/// its values cannot be read; in that case only Demographic is set, or only City if the
		/// National path throws.
		/// </summary>
		public static Population GetPopulation(string searchText, Double latitude, Double longitude, float radius = 0)
		{
			Population oPopulation = new Population();

			try
			{
				string strUrl;
				if (latitude == 0 || longitude == 0) {
					strUrl = string.Format (GET_POPULATION, WebUtility.UrlEncode(searchText), "", "", TOKEN, IS_APP, RESPONSE, radius);
				} else {
					strUrl = string.Format(GET_POPULATION, WebUtility.UrlEncode(searchText), latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, IS_APP, RESPONSE, radius.ToString());
				}
				string strResult = GetServiceData (strUrl);
				
				if (!String.IsNullOrEmpty (strResult) && strResult != "null") {

					// All parentheses are removed from the body before parsing, including any
					// inside string values, so only the remaining text is handed to JObject.Parse.
					strResult = strResult.Replace("(", "");
					strResult = strResult.Replace(")", "");

					JObject jsonObj = JObject.Parse (strResult);

					//-- CityPopulation
					try
					{
						// ParseValueToString adds group separators to integer totals. For example,
						// "8405837" becomes "8,405,837" under a culture that uses ','.
						oPopulation.CityPopulation = ParseValueToString((jsonObj.SelectToken("City").SelectToken("Population")["Total Population"].SelectToken("Total").SelectToken("number")).Value<string>());
					}
					catch (Exception ex)
					{
						Log(TAG, "GetPopulation_CityPopulation", ex.Message.ToString(), ex.ToString());			
					}

					PopulationItem oPopulationItem = new PopulationItem ();
					//-- Bachelors Degree or Higher
					oPopulationItem.Demographic = "Bachelors Degree or Higher";
					try
					{
						// Percent values are used as the service sends them, with "%" appended. If
						// City succeeds and the National path throws, the row keeps only the City
						// value.
						oPopulationItem.City = (jsonObj.SelectToken("City")["Educational Attainment"]["Population 25 years and over"]["Bachelor's Degree"].SelectToken("percent")).Value<string>() + "%";
						oPopulationItem.National = (jsonObj.SelectToken("National")["Educational Attainment"]["Population 25 years and over"]["Bachelor's Degree"].SelectToken("percent")).Value<string>() + "%";	
					}
					catch (Exception ex)
					{
						Log(TAG, "GetPopulation_Bachelors Degree or Higher", ex.Message.ToString(), ex.ToString());			
					}
					oPopulation.liPopulationItem.Add (oPopulationItem);
					
					//-- Median Household Income
					oPopulationItem = new PopulationItem ();
					oPopulationItem.Demographic = "Median Household Income";
					try
					{
						// Values in dollars get a "$" prefix after formatting. For example,
						// "52250" becomes "$52,250".
						oPopulationItem.City = "$" + ParseValueToString((jsonObj.SelectToken("City").SelectToken("Income")["Income and benefits"]["Median household income"].SelectToken("number")).Value<string>());
						oPopulationItem.National = "$" + ParseValueToString((jsonObj.SelectToken("National").SelectToken("Income")["Income and benefits"]["Median household income"].SelectToken("number")).Value<string>());
					}
					catch (Exception ex)
					{
						Log(TAG, "GetPopulation_Median Household Income", ex.Message.ToString(), ex.ToString());			
					}
					oPopulation.liPopulationItem.Add (oPopulationItem);
					
					//-- Vacant Housing Units
					oPopulationItem = new PopulationItem ();
					oPopulationItem.Demographic = "Vacant Housing Units";
					try
					{
						oPopulationItem.City = ((jsonObj.SelectToken("City").SelectToken("Housing")["Housing Occupancy"]["Vacant Housing Units"].SelectToken("percent")).Value<string>()) + "%";
						oPopulationItem.National = ((jsonObj.SelectToken("National").SelectToken("Housing")["Housing Occupancy"]["Vacant Housing Units"].SelectToken("percent")).Value<string>()) + "%";
					}
					catch (Exception ex)
					{
						Log(TAG, "GetPopulation_Vacant Housing Units", ex.Message.ToString(), ex.ToString());			
					}
					oPopulation.liPopulationItem.Add (oPopulationItem);
					
					//-- Median Property Value
					oPopulationItem = new PopulationItem ();
					oPopulationItem.Demographic = "Median Property Value";
					try
					{
						oPopulationItem.City = "$" + ParseValueToString(((jsonObj.SelectToken("City").SelectToken("Housing").SelectToken("Value")["Median Dollars"].SelectToken("number")).Value<string>()));
						oPopulationItem.National = "$" + ParseValueToString(((jsonObj.SelectToken("National").SelectToken("Housing").SelectToken("Value")["Median Dollars"].SelectToken("number")).Value<string>()));
					}
					catch (Exception ex)
					{
						Log(TAG, "GetPopulation_Median Property Value", ex.Message.ToString(), ex.ToString());			
					}
					oPopulation.liPopulationItem.Add (oPopulationItem);

					//-- Median Monthly Rent
					oPopulationItem = new PopulationItem();
					oPopulationItem.Demographic = "Median Monthly Rent";
					try
					{
						oPopulationItem.City = "$" + ParseValueToString(((jsonObj.SelectToken("City").SelectToken("Housing")["Gross Rent"]["Median Dollars"].SelectToken("number")).Value<string>()));
						oPopulationItem.National = "$" + ParseValueToString(((jsonObj.SelectToken("National").SelectToken("Housing")["Gross Rent"]["Median Dollars"].SelectToken("number")).Value<string>()));

					}
					catch (Exception ex)
					{
						// Shares its log label with the property value section above, so log lines
						// alone do not tell these two sections apart.
						Log(TAG, "GetPopulation_Median Property Value", ex.Message.ToString(), ex.ToString());			
					}
					oPopulation.liPopulationItem.Add(oPopulationItem);
					
					jsonObj = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetPopulation", ex.Message.ToString(), ex.ToString());			
			}
			
			return oPopulation;
		}

		/// <summary>
		/// Always sends the coordinates as given. GetServiceData then blanks a value that starts
		/// with 0. The response root must be a JSON array, or parsing throws and the empty list is
		/// returned.
		/// </summary>
		public static List<DrugLab> GetDrugLabList(string searchText, Double latitude, Double longitude, float radius = 0)
		{
			List<DrugLab> lstDrugLab = new List<DrugLab>();
			
			try
			{
				string strUrl = string.Format(GET_DRUG_LAB_LIST, WebUtility.UrlEncode (searchText), latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, IS_APP, RESPONSE, radius);
				string strResult = GetServiceData(strUrl);
				
				if (!String.IsNullOrEmpty(strResult) && strResult != "null")
				{
                    JArray jsonObj = JArray.Parse(strResult);
                    if (jsonObj != null)
                    {
                        DrugLab oDrugLab;

                        foreach (JToken jToken in jsonObj)
                        {
                            oDrugLab = DrugLab.Parse(jToken);
                            lstDrugLab.Add(oDrugLab);
                        }
                        jsonObj = null;
                        strResult = String.Empty;
                    }
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetDrugLabList", ex.Message.ToString(), ex.ToString());			
			}
			return lstDrugLab;
		}

		/// <summary>
		/// Walks the root properties in JSON order. "Probability" replaces oEarthquake with a newly
		/// parsed object, so lists and items filled from keys that came earlier in the response are
		/// not kept in the result.
		/// </summary>
		public static Earthquake GetEarthquake(string searchText, Double latitude, Double longitude, float radius = 0)
		{
			Earthquake oEarthquake = new Earthquake();
			
			try
			{
				string strUrl = string.Format(GET_EARTHQUAKE, WebUtility.UrlEncode(searchText), latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, IS_APP, RESPONSE, radius);
				string strResult = GetServiceData(strUrl);

				if (!String.IsNullOrEmpty(strResult) && strResult != "null")
				{
					JObject joAllItem = JObject.Parse(strResult);
					if (joAllItem != null)
					{
						foreach (KeyValuePair<string, JToken> json in joAllItem)
						{
							switch (json.Key)
							{
							case "Probability":
								// The casts to JObject and JArray in these cases throw if the
								// service sends another token type. The catch then returns the
								// object as built so far.
								oEarthquake = Earthquake.Parse((JObject)json.Value);
								break;
								
							case "Occurrence":
								JObject joOccurrence = (JObject)json.Value;
								// Each property of "Occurrence" becomes one EarthquakeOcc, added
								// in the order the properties appear.
								foreach (JProperty jProperty in joOccurrence.Properties())
								{
									EarthquakeOcc oEarthquakeOcc = EarthquakeOcc.Parse(jProperty);
									oEarthquake.liOccurrence.Add(oEarthquakeOcc);
								}
								joOccurrence = null;
								break;
								
							case "Largest":
								oEarthquake.Largest = EarthquakeItem.Parse(json.Value);
								break;
								
							case "Closest":
								oEarthquake.Closest = EarthquakeItem.Parse(json.Value);
								break;
								
							case "Recent":
								oEarthquake.Recent = EarthquakeItem.Parse(json.Value);
								break;
								
							case "RiskLevel":
								if (json.Value != null)
								{
									oEarthquake.RiskLevel = json.Value.ToString();
								}
								break;
								
							case "History":
								if (json.Value != null)
								{
									JArray jArray = (JArray)json.Value;
									foreach (JToken jToken in jArray)
									{
										PointEarthquake oPointEarthquake = PointEarthquake.Parse(jToken);
										oEarthquake.liPoints.Add(oPointEarthquake);
									}
								}
								break;
							}
						}
						joAllItem = null;
						strResult = String.Empty;
					}
				}
			}
			catch (Exception ex)
			{
				// Errors here are logged under the label "GetDrugLabList", not the name of this
				// method.
				Log(TAG, "GetDrugLabList", ex.Message.ToString(), ex.ToString());			
			}
			return oEarthquake;
		}

		/// <summary>
		/// Works like GetEarthquake but has no case that replaces the result object. All keys fill
		/// the single Tornado created at the start, and unknown keys are ignored.
		/// </summary>
		public static Tornado GetTornado(string searchText, Double latitude, Double longitude, float radius = 0)
		{
			Tornado oTornado = new Tornado();
			
			try
			{
				string strUrl = string.Format(GET_TORNADO, WebUtility.UrlEncode(searchText), latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, RESPONSE, IS_APP, radius);
				string strResult = GetServiceData(strUrl);

				if (!String.IsNullOrEmpty(strResult) && strResult != "null")
				{
					JObject joAllItem = JObject.Parse(strResult);
					if (joAllItem != null)
					{
						foreach (KeyValuePair<string, JToken> json in joAllItem)
						{
							switch (json.Key)
							{
							case "Largest":
								oTornado.Largest = TornadoItem.Parse(json.Value);
								break;

							case "Closest":
								oTornado.Closest = TornadoItem.Parse(json.Value);
								break;

							case "Recent":
								oTornado.Recent = TornadoItem.Parse(json.Value);
								break;

							case "RiskLevel":
								if (json.Value != null)
								{
									oTornado.RiskLevel = json.Value.ToString();
								}
								break;

							case "Points":
								if (json.Value != null)
								{
									JArray jArray = (JArray)json.Value;
									foreach (JToken jToken in jArray)
									{
										PointTornado oPointTornado = PointTornado.Parse(jToken);
										oTornado.liPoints.Add(oPointTornado);
									}
								}
								break;

							case "History":
								if (json.Value != null)
								{
									// Tornado history properties are parsed with
									// EarthquakeOcc.Parse, the same per-property parser used for
									// earthquake occurrences.
									JObject joHistory = (JObject)json.Value;
									foreach (JProperty jProperty in joHistory.Properties())
									{
										EarthquakeOcc oEarthquakeOcc = EarthquakeOcc.Parse(jProperty);
										oTornado.liHistory.Add(oEarthquakeOcc);
									}
								}
								break;
							}
						}
					}
					joAllItem = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetTornado", ex.Message.ToString(), ex.ToString());			
			}

			return oTornado;
		}

		/// <summary>
		/// Returns null unless the response has a "GeoInfo" property. isAddressSearch is changed
		/// only when a "code" property is present, and it is then true only for the exact value
		/// "address".
		/// </summary>
		public static GeoLocation GetGeoLocation(string searchText, Double latitude, Double longitude, ref bool isAddressSearch)
		{
			GeoLocation oGeolocation = null;

			try
			{
				string strUrl = string.Format(GET_GEOLOCATION, WebUtility.UrlEncode(searchText), latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, RESPONSE, IS_APP);
				string strResult = GetServiceData (strUrl);

				if (!String.IsNullOrEmpty(strResult) && strResult != "null")
				{
					JObject joAllItem = JObject.Parse(strResult);
					if (joAllItem != null)
					{
						foreach (KeyValuePair<string, JToken> json in joAllItem)
						{
							if (json.Key == "GeoInfo") {
								oGeolocation = GeoLocation.Parse (json.Value);
							}
							if (json.Key == "code") {
								isAddressSearch = false;
								if ((json.Value).ToString () == "address") {
									isAddressSearch = true;
								}
							}
						}
					}
					joAllItem = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetGeoLocation", ex.Message.ToString(), ex.ToString());			
			}
			return oGeolocation;
		}

		/// <summary>
		/// Returns null if the request or parsing fails. If the response parses but has none of
		/// CITY, STATE or COUNTY_NAME, it returns a GeoLocation with those fields unset.
		/// </summary>
		public static GeoLocation GetLocationByGeo(Double latitude, Double longitude)
		{
			GeoLocation oGeolocation = null;
			
			try
			{
				string strUrl = string.Format(GET_LOCATIONBYGEO, latitude.ToString(CultureInfo.InvariantCulture), longitude.ToString(CultureInfo.InvariantCulture), TOKEN, RESPONSE, IS_APP);
				string strResult = GetServiceData(strUrl);
				
				if (!String.IsNullOrEmpty(strResult) && strResult != "null") {
					JObject jsonObj = JObject.Parse(strResult);
					if (jsonObj != null)
					{
						oGeolocation = new GeoLocation();
						foreach (KeyValuePair<string, JToken> json in jsonObj)
						{
							switch (json.Key)
							{
							case "CITY":
								oGeolocation.City = json.Value.ToString();
								break;
							
							case "STATE":
								oGeolocation.State = json.Value.ToString();
								break;
								
							case "COUNTY_NAME":
								oGeolocation.County = json.Value.ToString();
								break;
							}
						}
					}
					jsonObj = null;
					strResult = String.Empty;
				}
			}
			catch (Exception ex)
			{
				Log(TAG, "GetLocationByGeo", ex.Message.ToString(), ex.ToString());			
			}
			return oGeolocation;
		}

		/// <summary>
		/// Returns true exactly when the request yields a non-empty body other than "null". Network
		/// errors are swallowed in GetServiceData and come back as "", which gives false here.
		/// </summary>
		public static bool requestService()
		{
			bool flag = false;
			try
			{
				string strUrl = GET_RQSERVICE;
				string strResult = GetServiceData(strUrl);

				if (!String.IsNullOrEmpty(strResult) && strResult != "null") {
					return true;
				}else {
					return false;
				}
			}
			catch(Exception ex)
			{
				Log(TAG, "requestService", ex.Message.ToString(), ex.ToString());			
			}
			return flag;
		}

		/// <summary>
		/// Every API call goes through this method. It returns the raw body, or "" after logging
		/// any failure, and never throws for request errors.
		/// </summary>
		public static string GetServiceData(string url)
		{
			// A zero coordinate becomes an empty parameter, matching the blank values callers send
			// when a coordinate is 0. For example, "Latitude=0&" becomes "Latitude=&". The
			// replacement applies to any value that starts with 0 after the '='.
			url = url.Replace ("Latitude=0", "Latitude=");
			url = url.Replace ("Longitude=0", "Longitude=");	
			string strReturn = "";
			try
			{
				// A new WebClient is created and disposed for each call, so no client or
				// connection object is kept between requests.
				using (WebClient wc = new WebClient())
				{
					lock (wc)
					{
						wc.Headers [HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
						strReturn = wc.DownloadString (url);
						// The URL is printed with the token text replaced by "***".
						Console.WriteLine("GetServiceData ----successfully -----" + url.Replace(TOKEN, "***"));
					}
				}
			}
			catch(Exception ex)
			{
				Log(TAG, "GetServiceData", ex.Message.ToString(), ex.ToString());			
			}
			return strReturn;
		}

		/// <summary>
		/// Writes one line made of the long date, tag, method, message and full exception text,
		/// separated by "---". The same text is handed to setTimer.
		/// </summary>
		public static void Log (String Tag, String Method, String Description, String Error)
		{
			string strLog = "{0}---{1}---{2}---{3}---{4}";
			Console.WriteLine (string.Format(strLog, DateTime.Now.ToLongDateString(), Tag, Method, Description, Error));
			setTimer (string.Format (strLog, DateTime.Now.ToLongDateString (), Tag, Method, Description, Error));
		}

		/// <summary>
		/// Treats a missing token and a token whose text is empty (for example an empty JSON
		/// string) as empty. Callers use this to leave fields at their defaults instead of
		/// converting blank values.
		/// </summary>
		public static bool IsNullOrEmptyToken(JToken token)
		{
			if (token != null && !String.IsNullOrEmpty(token.ToString()))
			{
				return false;
			}
			
			return true;
		}

		private static void PublishTestFlight (string textbl)
		{
			new System.Threading.Thread (new System.Threading.ThreadStart (() =>
			{
			})).Start ();
		}

		/// <summary>
		/// Each call creates a new one-shot timer. After 1000 ms the handler stops the timer first,
		/// so it fires only once, and then passes the message to PublishTestFlight.
		/// </summary>
		private static void setTimer (string myTag)
		{
			System.Timers.Timer _timer = new System.Timers.Timer ();
			_timer.Interval = 1000;
			_timer.Elapsed += (sender, e) =>
			{
				_timer.Stop();
				PublishTestFlight (myTag);
			};
			_timer.Enabled = true;
		}

		/// <summary>
		/// Formats whole numbers with thousands grouping using the current culture. For example,
		/// "1234567" becomes "1,234,567". Text that int.Parse rejects, such as "12.5" or a value
		/// beyond the int range, is returned unchanged, and so are null and "".
		/// </summary>
		public static string ParseValueToString(string value)
		{
			try
			{
				if (value != null && value != "")
				{
					try
					{
						int valueInt = int.Parse(value);
						return valueInt.ToString("#,##0");
					}
					catch
					{
						return value;
					}
				}
			}
			catch(Exception ex)
			{
				Log(TAG, "ParseValueToString", ex.Message.ToString(), ex.ToString());			
			}
			return value;
		}


		#endregion
	}
}
