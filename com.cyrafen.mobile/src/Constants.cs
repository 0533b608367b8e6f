/*
 * Gathers app-wide values and helpers: a search radius backed by Settings, fixed page strings,
 * script and stylesheet tags injected into WebView pages, and builders for Street View image URLs
 * and distance labels. The html/ paths in the script tags are relative, so they resolve only when
 * a page is loaded with a base URL pointing at the app's assets, as TornadoRiskDetail does.
 */
using System;
using Android.Text;
using com.cyrafen.mobile.Business;

namespace com.cyrafen.mobile
{
    public class Constants
    {
		/// <summary>
		/// A stored radius of 0 is treated as unset and reads as 2; the setter writes straight
		/// through to Settings, so setting 0 makes the getter return 2 again.
		/// </summary>
		public static int RADIUS{get{ 

				if (Settings.GetSearchRadius () == 0) {
					return 2;
				}	
				return Settings.GetSearchRadius (); 
			} 
			set{ 
				Settings.SetSearchRadius (value); 
			} 
		}
		/// <summary>
		/// Twice the radius, e.g. radius 5 gives 10.
		/// </summary>
		public static int CoordinateSpan{ get { return RADIUS * 2; } }
        public const string BIRDEYE_LAT_AND_LON = "http://www.propertydata.example/birdseyeimage/propertyimage.ashx?propid=0&z=30&v=N&mimg=false&latitude={0}&longitude={1}&displayAerialView=false";
        public const string NA_IMAGE = "http://www.propertydata.example/images/image_na.gif";
        public static string YOURLOCATION = "Your Current Location";
        public static string CityLOCATION = "City, State Current";
        public static string NA = "N/A";
		public static string HOMEPAGE = "http://www.homedata.example";
		public static string TERMPAGE ="http://www.homedata.example/termsofuse.html";
		public static string POLICYPAGE = "http://www.homedata.example/privacypolicy.html";

		/// <summary>
		/// Removes the substrings Risk and Area anywhere in the text, case-sensitively, then trims,
		/// e.g. High Risk Area becomes High  Area, then High, then High after trimming; null or
		/// empty input comes back unchanged.
		/// </summary>
		public static string RemoveRisk(string value){
			
			if (!string.IsNullOrEmpty (value)) {
				value = value.Replace("Risk",string.Empty);
				value = value.Replace("Area",string.Empty);
				value = value.Trim();
			}
			return value;
		}


		public static string DistanceMile (float distance)
		{
            // Formats to two decimals, e.g. 1.456 gives 1.46 Miles Away.
            return string.Format("{0:0.00}", distance) + " Miles Away";
		}

		public static string ScriptmorrisChart(){

			var javascript =" <script src=\"html/jquery1.7.1.min.js\"></script>\n  <script src=\"html/raphael-min.js\"></script>\n  <script src=\"html/morris.js\"></script>\n  <script src=\"html/prettify.js\"></script>\n  <script src=\"html/example.js\"></script>\n  <link rel=\"stylesheet\" href=\"html/example.css\">\n  <link rel=\"stylesheet\" href=\"html/prettify.css\">\n  <link rel=\"stylesheet\" href=\"html/morris.css\">";
			
			return javascript;
		}

		public static string ScriptZingChart(){
			
			var javascript ="<script src=\"html/zingchart-phantomjs-min.js\"></script><script src=\"html/zingchart-html5-min.js\"></script><script src=\"html/license.js\"></script>";
			
			return javascript;
		}


		public static string NearbyView(){
			
			var javascript =" <script src=\"html/jquery1.7.1.min.js\"></script>\n " +
				"<script src=\"https://maps.googleapis.com/maps/api/js\"></script>\n  <script src=\"html/NearbyView.js\"></script>";
			
			return javascript;
		}
		
		public static string ScriptBarChart(){
			
			var css ="<link rel=\"stylesheet\" href=\"html/barchart.css\">";
			
			return css;
		}

		/// <summary>
		/// size scales a fixed 160 by 103 base, e.g. size 2 requests 320x206; address, city and
		/// state are joined as Address City, State before escaping.
		/// </summary>
		public static string GetUrlImage(string Address,string City,string State,int size){

			int widthMax = 160;
			int heightMax = 103;

			string imageSize = string.Format ("{0}x{1}", widthMax * size, heightMax * size);

			String location = Uri.EscapeDataString (string.Format ("{0} {1}, {2}", Address, City, State));
			// The location is URL encoded, so a # or & in the address stays in it.
			String urlImageView = string.Format ("https://maps.googleapis.com/maps/api/streetview?size={0}&location={1}&sensor=false&fov=50",imageSize,location);

			return urlImageView;
		}

		/// <summary>
		/// Builds the same Street View URL as the other overload, but takes the pixel width and
		/// height directly.
		/// </summary>
		public static string GetUrlImage(string Address,string City,string State,int width,int Height){
			
			string imageSize = string.Format ("{0}x{1}", width, Height);
			
			String location = Uri.EscapeDataString (string.Format ("{0} {1}, {2}", Address, City, State));
			String urlImageView = string.Format ("https://maps.googleapis.com/maps/api/streetview?size={0}&location={1}&sensor=false&fov=50",imageSize,location);
			
			return urlImageView;
		}
    }
}
