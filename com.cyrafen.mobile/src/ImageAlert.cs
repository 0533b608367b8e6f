/*
 * Maps rating text from school, risk, air-quality and offender data to drawable resource ids for
 * the screens that show them. School letter grades are matched exactly. They map either to a
 * yellow badge for each grade or to one of three icons: a tick, an exclamation or a cross. Risk
 * and air labels are lowercased and matched by substring. Offender counts pick a tick for zero and
 * a cross otherwise. Each method logs any exception under the shared tag and returns whatever id
 * it had reached, starting from 0.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.App;

namespace com.cyrafen.mobile
{
    /// <summary>
    /// Stateless holder of static lookup methods; the constants below are the only values those
    /// methods compare against.
    /// </summary>
    public class ImageAlert
    {
        #region SchoolRatings

        /// <summary>
        /// Exact grade strings for the two school switches. Matching is case-sensitive, so "a+" or
        /// " A" falls to the default blank image.
        /// </summary>
        private const string AP = "A+";
        private const string A = "A";
        private const string AM = "A-";
        private const string BP = "B+";
        private const string B = "B";
        private const string BM = "B-";
        private const string CP = "C+";
        private const string C = "C";
        private const string CM = "C-";
        private const string DP = "D+";
        private const string D = "D";
        private const string DM = "D-";
        private const string F = "F";
        private const string NA = "NA";

        /// <summary>
        /// Compared with Contains against an input that has already been lowercased, so "Very Low
        /// Risk" matches.
        /// </summary>
        private const string LOW = "low";
        private const string VERYLOW = "very low";
        private const string HIGH = "high";
        private const string VERYHIGH = "very high";
        private const string MODERATE = "moderate";

        /// <summary>
        /// Air-quality words, checked in this order: good, then moderate, then the unhealthy and
        /// hazardous group.
        /// </summary>
        private const string GOOD = "good";
        private const string UNHEALTHY = "unhealthy";
        private const string VERYUNHEALTHY = "very unhealthy";
        private const string HAZARDOUS = "hazardous";

        /// <summary>
        /// Passed as the first argument to Business.Common.Log in every catch below.
        /// </summary>
        private const string TAG = "com.cyrafen.mobile_ImageGet";
        #endregion

        #region Getimage
        /// <summary>
        /// Returns a badge drawable for the letter grade, e.g. "B-" gives result_yellow_bminus.
        /// "NA", null and any unlisted text all give result_yellow_blank, because a null string in
        /// a C# switch matches no case and goes to default.
        /// </summary>
        public static int GetImageSchool(string Grade)
        {
            // Stays 0 only if the try block throws before a case assigns it.
            int imageResource = 0;
            try
            {
                switch (Grade)
                {
                    case AP:
                        imageResource = Resource.Drawable.result_yellow_aplus;
                        break;
                    case A:
                        imageResource = Resource.Drawable.result_yellow_a;
                        break;
                    case AM:
                        imageResource = Resource.Drawable.result_yellow_aminus;
                        break;
                    case BP:
                        imageResource = Resource.Drawable.result_yellow_bplus;
                        break;
                    case B:
                        imageResource = Resource.Drawable.result_yellow_b;
                        break;
                    case BM:
                        imageResource = Resource.Drawable.result_yellow_bminus;
                        break;
                    case CP:
                        imageResource = Resource.Drawable.result_yellow_cplus;
                        break;
                    case C:
                        imageResource = Resource.Drawable.result_yellow_c;
                        break;
                    case CM:
                        imageResource = Resource.Drawable.result_yellow_cminus;
                        break;
                    case DP:
                        imageResource = Resource.Drawable.result_yellow_dplus;
                        break;
                    case D:
                        imageResource = Resource.Drawable.result_yellow_d;
                        break;
                    case DM:
                        imageResource = Resource.Drawable.result_yellow_dminus;
                        break;
                    case F:
                        imageResource = Resource.Drawable.result_yellow_f;
                        break;
                    case NA:
                        imageResource = Resource.Drawable.result_yellow_blank;
                        break;
                    default:
                        imageResource = Resource.Drawable.result_yellow_blank;
                        break;
                }
            }
            catch (Exception ex)
            {
                Business.Common.Log(TAG, "GetImageSchool", ex.Message.ToString(), ex.ToString());
            }
            return imageResource;
        }

        /// <summary>
        /// Collapses the grade into three tiers. A+ through B give the green tick, B- through C
        /// give the yellow exclamation, and C- through F give the red cross. "NA", null or unknown
        /// text give the blank badge. Example: "C+" lands in the middle tier and returns
        /// yellow_exlamation.
        /// </summary>
        public static int GetImageSchoolSum(string Grade)
        {
            int imageResource = 0;
            try
            {
                switch (Grade)
                {
                    case AP:
                        imageResource = Resource.Drawable.green_tick_blur_circle;
                        break;
                    case A:
                        imageResource = Resource.Drawable.green_tick_blur_circle;
                        break;
                    case AM:
                        imageResource = Resource.Drawable.green_tick_blur_circle;
                        break;
                    case BP:
                        imageResource = Resource.Drawable.green_tick_blur_circle;
                        break;
                    case B:
                        imageResource = Resource.Drawable.green_tick_blur_circle;
                        break;
                    case BM:
                        imageResource = Resource.Drawable.yellow_exlamation;
                        break;
                    case CP:
                        imageResource = Resource.Drawable.yellow_exlamation;
                        break;
                    case C:
                        imageResource = Resource.Drawable.yellow_exlamation;
                        break;
                    case CM:
                        imageResource = Resource.Drawable.red_x_blur_circle;
                        break;
                    case DP:
                        imageResource = Resource.Drawable.red_x_blur_circle;
                        break;
                    case D:
                        imageResource = Resource.Drawable.red_x_blur_circle;
                        break;
                    case DM:
                        imageResource = Resource.Drawable.red_x_blur_circle;
                        break;
                    case F:
                        imageResource = Resource.Drawable.red_x_blur_circle;
                        break;
                    case NA:
                        imageResource = Resource.Drawable.result_yellow_blank;
                        break;
                    default:
                        imageResource = Resource.Drawable.result_yellow_blank;
                        break;
                }
            }
            catch (Exception ex)
            {
                Business.Common.Log(TAG, "GetImageSchoolSum", ex.Message.ToString(), ex.ToString());
            }
            return imageResource;
        }

        /// <summary>
        /// Returns a tick, cross or exclamation for a risk label. A null or empty label, or one
        /// containing none of the words, gives the blank badge.
        /// </summary>
        public static int GetImageRisk(string Grade)
        {

            int imageResource = 0;
            try
            {
                // Setting the blank badge first means an unmatched label still returns a drawable
                // rather than 0.
                imageResource = Resource.Drawable.result_yellow_blank;
                if (!string.IsNullOrEmpty(Grade))
                {
                    Grade = Grade.ToLower();
                    // Low is tested first, so a label containing both "low" and "high" gets the
                    // tick. "very low" already contains "low", so the first test alone decides it;
                    // "very high" and "high" work the same way in the next branch.
                    if (Grade.Contains(LOW) || Grade.Contains(VERYLOW))
                    {
                        imageResource = Resource.Drawable.green_tick_blur_circle;

                    }
                    else if (Grade.Contains(HIGH) || Grade.Contains(VERYHIGH))
                    {
                        imageResource = Resource.Drawable.red_x_blur_circle;

                    }
                    else if (Grade.Contains(MODERATE))
                    {
                        // Reached only when neither "low" nor "high" appears, e.g. "Moderate"
                        // lowercases to "moderate" and gives the exclamation.
                        imageResource = Resource.Drawable.yellow_exlamation;
                    }
                }
            }
            catch (Exception ex)
            {
                Business.Common.Log(TAG, "GetImageRisk", ex.Message.ToString(), ex.ToString());
            }
            return imageResource;
        }

        /// <summary>
        /// Returns an icon for an air-quality label, e.g. "Unhealthy for Sensitive Groups"
        /// lowercases, contains "unhealthy" and gives the red cross.
        /// </summary>
        public static int GetImageAir(string Grade)
        {
            int imageResource = 0;
            try
            {
                // Uses the same blank fallback as GetImageRisk for null, empty or unmatched
                // labels.
                imageResource = Resource.Drawable.result_yellow_blank;
                if (!string.IsNullOrEmpty(Grade))
                {
                    Grade = Grade.ToLower();
                    // "good" is tested before the other words, so the order decides labels that
                    // contain more than one of them.
                    if (Grade.Contains(GOOD))
                    {
                        imageResource = Resource.Drawable.green_tick_blur_circle;

                    }
                    else if (Grade.Contains(MODERATE))
                    {
                        imageResource = Resource.Drawable.yellow_exlamation;

                    }
                    else if (Grade.Contains(UNHEALTHY) || Grade.Contains(VERYUNHEALTHY) || Grade.Contains(HAZARDOUS))
                    {
                        // "very unhealthy" also contains "unhealthy", so the first Contains
                        // already settles it.
                        imageResource = Resource.Drawable.red_x_blur_circle;
                    }
                }
            }
            catch (Exception ex)
            {
                Business.Common.Log(TAG, "GetImageAir", ex.Message.ToString(), ex.ToString());
            }
            return imageResource;
        }

        /// <summary>
        /// Treats the count as zero or non-zero: 0 gives the green tick, and any other value,
        /// negatives included, gives the red cross.
        /// </summary>
        public static int GetImageOffender(int Grade)
        {
            int imageResource = 0;
            try
            {
                switch (Grade)
                {
                    case 0:
                        imageResource = Resource.Drawable.green_tick_blur_circle;
                        break;
                    default:
                        imageResource = Resource.Drawable.red_x_blur_circle;
                        break;
                }
            }
            catch (Exception ex)
            {
                Business.Common.Log(TAG, "GetImageOffender", ex.Message.ToString(), ex.ToString());
            }
            return imageResource;
        }
        #endregion
    }
}
