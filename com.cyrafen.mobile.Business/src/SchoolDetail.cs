/*
 * Holds a school's detailed profile: student counts per grade, gender and ethnicity figures,
 * subject grades, district and contact text, and location. The constructor zeros every number and
 * puts "N/A" in every string, so nothing is null after construction. Parse fills a subset of these
 * from upper-case JSON keys, in a fixed order inside one try block. On any exception it logs
 * through Common.Log and returns the object as filled so far.
 */
using System;
using Newtonsoft.Json.Linq;
namespace com.cyrafen.mobile.Business
{
    public class SchoolDetail
    {
        /// <summary>
        /// These defaults are the final values for any field Parse does not read. That includes all
        /// the per-grade counts, Male, Female and the ethnicity figures.
        /// </summary>
        public SchoolDetail()
        {
            TotalStudents = 0;
            PreKinderGarten= 0;
            KinderGarten= 0;
            FirstGrade= 0;
            SecondGrade= 0;
            ThirdGrade= 0;
            FourGrade= 0;
            FiveGrade= 0;
            SixGrade = 0;
            SevenGrade= 0;
            EightGrade= 0;
            NineGrade= 0;
            TenGrade= 0;
            EleventhGrade= 0;
            TwelfthGrade= 0;
            Male= 0;
            Female= 0;
            AmericanIndian = 0;
            AfricanAmerican = 0;
            AsianPacific = 0;
            Hispanic = 0;
            White = 0;
            MathGradeSchool = "N/A";
            LaGradeSchool = "N/A";
            ScienceGradeSchool = "N/A";
            TotalGradeSchool = "N/A";
            DistrictName = "N/A";
            DisplayName = "N/A";
            SchoolContact = "N/A";
            Address = "N/A";
            City = "N/A";
            State = "N/A";
            Zip = "N/A";
            Latitude = 0;
            Longitude = 0;
            TotalGrade = "N/A";
            Enrollment = "N/A";
            SchoolGrades = "N/A";
        }

        /// <summary>
        /// Parsed from "TOTALSTUDENTS" as an int; it is not computed from the per-grade counts
        /// below, so the two can disagree.
        /// </summary>
        public int TotalStudents { get; set; }

        public int PreKinderGarten { get; set; }

        public int KinderGarten { get; set; }

        public int FirstGrade { get; set; }

        public int SecondGrade { get; set; }

        public int ThirdGrade { get; set; }

        public int FourGrade { get; set; }

        public int FiveGrade { get; set; }

        public int SixGrade { get; set; }

        public int SevenGrade { get; set; }

        public int EightGrade { get; set; }
        
        public int NineGrade { get; set; }

        public int TenGrade { get; set; }

        public int EleventhGrade { get; set; }

        public int TwelfthGrade { get; set; }

        /// <summary>
        /// Gender and ethnicity values are floats, unlike the int grade counts, so fractional
        /// figures fit; Parse never assigns them.
        /// </summary>
        public float Male { get; set; }

        public float Female { get; set; }

        public float AmericanIndian { get; set; }

        public float AfricanAmerican { get; set; }

        public float AsianPacific { get; set; }

        public float Hispanic { get; set; }

        public float White { get; set; }

        /// <summary>
        /// Per-subject grades are kept as text, defaulting to "N/A", and are copied without any
        /// check of their format.
        /// </summary>
        public string MathGradeSchool { get; set; }

        public string LaGradeSchool { get; set; }

        public string ScienceGradeSchool { get; set; }

        public string TotalGradeSchool { get; set; }

        public string DistrictName { get; set; }

        public string DisplayName { get; set; }

        public string SchoolContact { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// TotalGrade, Enrollment and SchoolGrades come from "TOTAL_GRADE", "ENROLLMENT" and
        /// "SCHOOL_GRADES"; Enrollment is text here, separate from the int TotalStudents.
        /// </summary>
        public string TotalGrade { get; set; }

        public string Enrollment { get; set; }

        public string SchoolGrades { get; set; }

        /// <summary>
        /// Keys are upper case, mostly with underscores ("SCHOOL_GRADES", "DISPLAY_NAME") but some
        /// without ("MATHGRADESCHOOL"), and each must match the feed as spelled. "TOTALSTUDENTS" is
        /// read first. If it holds text Value&lt;int&gt; cannot convert, the exception is raised
        /// before any other field is set, and the result is the all-default object. A null token
        /// also returns that default object.
        /// </summary>
        public static SchoolDetail Parse(JToken json)
        {
            SchoolDetail pSD = new SchoolDetail();

            if (json != null)
            {
                try
                {
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("TOTALSTUDENTS")))
                    {
                        pSD.TotalStudents = json.SelectToken("TOTALSTUDENTS").Value<int>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("SCHOOL_GRADES")))
                    {
                        pSD.SchoolGrades = json.SelectToken("SCHOOL_GRADES").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("SCHOOL_CONTACT")))
                    {
                        pSD.SchoolContact = json.SelectToken("SCHOOL_CONTACT").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("ADDRESS")))
                    {
                        pSD.Address = json.SelectToken("ADDRESS").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("CITY")))
                    {
                        pSD.City = json.SelectToken("CITY").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("STATE")))
                    {
                        pSD.State = json.SelectToken("STATE").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("ZIP")))
                    {
                        pSD.Zip = json.SelectToken("ZIP").Value<string>();
                    }

                    // Latitude and Longitude are the only doubles parsed. A failed conversion here
                    // keeps the address fields already read but drops the subject grades, names,
                    // TotalGrade and Enrollment that follow.
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("LATITUDE")))
                    {
                        pSD.Latitude = json.SelectToken("LATITUDE").Value<double>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("LONGITUDE")))
                    {
                        pSD.Longitude = json.SelectToken("LONGITUDE").Value<double>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("MATHGRADESCHOOL")))
                    {
                        pSD.MathGradeSchool = json.SelectToken("MATHGRADESCHOOL").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("LAGRADESCHOOL")))
                    {
                        pSD.LaGradeSchool = json.SelectToken("LAGRADESCHOOL").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("SCIENCEGRADESCHOOL")))
                    {
                        pSD.ScienceGradeSchool = json.SelectToken("SCIENCEGRADESCHOOL").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("TOTALGRADESCHOOL")))
                    {
                        pSD.TotalGradeSchool = json.SelectToken("TOTALGRADESCHOOL").Value<string>();
                    }

                    // DisplayName and the fields after it are read after the coordinates, so they
                    // are only set if those conversions succeed.
                    if (!Common.IsNullOrEmptyToken(json.SelectToken("DISPLAY_NAME")))
                    {
                        pSD.DisplayName = json.SelectToken("DISPLAY_NAME").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("TOTAL_GRADE")))
                    {
                        pSD.TotalGrade = json.SelectToken("TOTAL_GRADE").Value<string>();
                    }

                    if (!Common.IsNullOrEmptyToken(json.SelectToken("ENROLLMENT")))
                    {
                        pSD.Enrollment = json.SelectToken("ENROLLMENT").Value<string>();
                    }


                    
                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed, so a caller gets a partly filled
                    // object with no signal beyond fields still holding "N/A" or 0.
                    Common.Log("com.cyrafen.mobile.Business_SchoolDetail", "Parse",
                        e.Message.ToString(),e.ToString());
                }
            }
            return pSD;
        }
    }
}
