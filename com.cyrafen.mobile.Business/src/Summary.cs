/*
 * Turns a summary JSON object into a Summary. The constructor gives every field except
 * PropertyDetail a placeholder ("N/A", 0 or an empty list), and Parse overwrites only the fields
 * whose token passes Common.IsNullOrEmptyToken. Parse reads the nested sections Offenders,
 * Schools, Unemployment, Crime and Druglabs directly. It hands the Property array to GetPropertys
 * and the PropertyDetails token to PropertyDetail.Parse. Exceptions inside Parse are logged and
 * swallowed, so the caller gets back the object as filled so far.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.Util;
 
namespace com.cyrafen.mobile.Business
{
    public class Summary
    {
        public int OffenderCount { get; set; }
        public string SchoolCount { get; set; }
        /// <summary>
        /// Private, so it is set only by the constructor and Parse and read through GetSchoolGrade.
        /// </summary>
        string SchoolGrade { get; set; }
        public float UnemploymentPercentage { get; set; }
        public string Crime { get; set; }
        public string MedianProperty { get; set; }
        public string EarthquakeRisk { get; set; }
        public string TornadoRisk { get; set; }
        public int DrugLabCount { get; set; }
        /// <summary>
        /// Taken from the Offenders section; private and read through GetRadius.
        /// </summary>
        float Radius { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null unless the JSON carries a
        /// PropertyDetails token.
        /// </summary>
        public PropertyDetail PropertyDetail { get; set; }
        public List<Property> Propertys { get; set; }

        /// <summary>
        /// With these placeholders, a field absent from the JSON reads as "N/A" or 0 rather than
        /// null, and Propertys can be enumerated without a null check.
        /// </summary>
        public Summary()
        {
            OffenderCount = 0;
            SchoolCount = "N/A";
            SchoolGrade = "N/A";
            UnemploymentPercentage = 0F;
            Crime = "N/A";
            MedianProperty = "N/A";
            EarthquakeRisk = "N/A";
            TornadoRisk = "N/A";
            DrugLabCount = 0;
            Radius = 0.0F;
            Propertys = new List<Property>();
        }

        public float GetRadius()
        {
            return Radius;
        }

        public string GetSchoolGrade()
        {
            return SchoolGrade;
        }

        /// <summary>
        /// With null json the defaults come back untouched. Each field is selected twice, once for
        /// the emptiness check and once for the cast, and is assigned only when the check passes.
        /// </summary>
        public static Summary Parse(JObject json)
        {
            Summary entity = new Summary();

            if (json != null)
            {
                
                // The steps run in order inside one try. SelectToken yields null for a missing
                // key, so a missing parent section such as Offenders makes the chained SelectToken
                // call throw. A failed cast, or a Property token that is not an array, throws the
                // same way. In each case every later field keeps its default.
                try
                {
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Offenders").SelectToken("Count")))
                    {
                        entity.OffenderCount = (int)json.SelectToken("Offenders").SelectToken("Count");
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Offenders").SelectToken("Radius")))
                    {
                        entity.Radius = (float)json.SelectToken("Offenders").SelectToken("Radius");
                    }
                    
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Schools").SelectToken("Count")))
                    {
                        // Stored as text, so a numeric Count keeps its string form; for example,
                        // 12 becomes "12".
                        entity.SchoolCount = (string)json.SelectToken("Schools").SelectToken("Count");
                    }
                    
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Schools").SelectToken("Grade")))
                    {
                        entity.SchoolGrade = (string)json.SelectToken("Schools").SelectToken("Grade");
                    }
                    
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Unemployment").SelectToken("PERCENTAGE")))
                    {
                        entity.UnemploymentPercentage = (float)json.SelectToken("Unemployment").SelectToken("PERCENTAGE");
                    }
                    
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Crime").SelectToken("total_crime_grade")))
                    {
                        entity.Crime = (string)json.SelectToken("Crime").SelectToken("total_crime_grade");
                    }
                    // MedianPropertyValue, Earthquake, Tornado and Property sit at the top level,
                    // so a missing one skips only its own field.
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("MedianPropertyValue")))
                    {
                        entity.MedianProperty = Common.ParseValueToString((string)json.SelectToken("MedianPropertyValue"));
                    }
                    
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Earthquake")))
                    {
                        entity.EarthquakeRisk = (string)json.SelectToken("Earthquake");
                    }
                    
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Tornado")))
                    {
                        entity.TornadoRisk = (string)json.SelectToken("Tornado");
                    }
                    
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Property")))
                    {
                        // The JArray cast assumes an array; GetPropertys then builds one Property
                        // per element.
                        entity.Propertys = GetPropertys((JArray)json.SelectToken("Property"));
                    }
                    
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("Druglabs").SelectToken("Count")))
                    {
                        
                        entity.DrugLabCount = (int)json.SelectToken("Druglabs").SelectToken("Count");
                    }
                    
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("PropertyDetails")))
                    {
                        entity.PropertyDetail = PropertyDetail.Parse(json.SelectToken("PropertyDetails"));
                    }
                }
                catch (Exception ex)
                {
                    // Logs both the message and the full exception text; the partly filled entity
                    // is still returned below.
                    Common.Log("com.cyrafen.mobile.Business_Summary", "Parse", ex.Message.ToString(), ex.ToString());
                }
            }
            return entity;
        }

        /// <summary>
        /// Returns the name of the property with the largest numeric value. value starts at 0 and
        /// the test is strict, so only a value above 0 can win, and ties keep the first name. For
        /// example, {"a":0.2,"b":0.5,"c":0.5} gives "b", while an empty object, or one whose values
        /// are all 0 or below, gives an empty string. A non-numeric value throws, and nothing here
        /// catches it.
        /// </summary>
        static string GetAirQuality(JObject json)
        {
            string key = string.Empty;
            double value = 0d;
            foreach (var item in json.Properties())
            {
                if ((float)item.Value > value)
                {
                    value = (float)item.Value;
                    key = item.Name;
                }
            }
            return key;
        }

        /// <summary>
        /// Keeps array order and adds an entry for every element, even one with none of the
        /// expected keys. Property sets no defaults, so missing strings stay null and Distance
        /// stays 0.
        /// </summary>
        static List<Property> GetPropertys(JArray json)
        {
            List<Property> entities = new List<Property>();

            Property entity;
            foreach (var item in json)
            {
                // A fresh object for each element; reusing one would make every list entry the
                // same reference.
                entity = new Property();
               
                if (!Common.IsNullOrEmptyToken(item.SelectToken("PropertyParcelID")))
                {
                    entity.PropertyParcelID = (string)item.SelectToken("PropertyParcelID");
                }
                if (!Common.IsNullOrEmptyToken(item.SelectToken("FullAddress")))
                {
                    entity.FullAddress = (string)item.SelectToken("FullAddress");
                }
                if (!Common.IsNullOrEmptyToken(item.SelectToken("City")))
                {
                    entity.City = (string)item.SelectToken("City");
                }
                if (!Common.IsNullOrEmptyToken(item.SelectToken("State")))
                {
                    entity.State = (string)item.SelectToken("State");
                }
                if (!Common.IsNullOrEmptyToken(item.SelectToken("Zip")))
                {
                    entity.Zip = (string)item.SelectToken("Zip");
                }
                if (!Common.IsNullOrEmptyToken(item.SelectToken("Distance")))
                {
                    entity.Distance = (float)item.SelectToken("Distance");
                }
                entities.Add(entity);
            }


            return entities;
        }
    }
}
