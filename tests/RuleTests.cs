/*
 * Checks the app's rules directly, without screens: the recent-search list kept by
 * RecentSearchesmanager, the rows SummaryLisview.CreateItemList builds from a summary parsed out
 * of JSON, and the images ImageAlert picks for grades, risk words and counts. ImageAlertTests
 * takes no server fixture.
 */
using com.cyrafen.mobile;
using com.cyrafen.mobile.Business;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules the screens rest on that no job test reaches: the recent-search list's length and
	/// case rule, the summary rows' texts and icons, and the grade images.
	/// </summary>
	public class RuleTests : AppTest
	{
		public RuleTests(ServerFixture server) : base(server)
		{
		}

		[Fact]
		public void RecentSearchesKeepFiveNewestFirstAndMoveARepeatToTheFront()
		{
			// Six inserts into the five-entry list drop the oldest, "one".
			foreach (var search in new[] { "one", "two", "three", "four", "five", "six" })
				RecentSearchesmanager.InsertList(search);
			Assert.Equal(new[] { "six", "five", "four", "three", "two" }, RecentSearchesmanager.GetList());

			// A repeat matched without case moves the kept entry to the front in its stored
			// lower-case spelling.
			RecentSearchesmanager.InsertList("FOUR");
			Assert.Equal(new[] { "four", "six", "five", "three", "two" }, RecentSearchesmanager.GetList());
		}

		[Fact]
		public void SummaryRowsFormatEachValueAndPickItsIcon()
		{
			// Offenders' Radius of 1 sets the miles in all three radius labels; the schools count
			// given as a string still shows as 3.
			var summary = Summary.Parse(JObject.Parse(@"{""Offenders"":{""Count"":0,""Radius"":1},""Schools"":{""Count"":""3"",""Grade"":""A""},
				""Unemployment"":{""PERCENTAGE"":5.2},""Crime"":{""total_crime_grade"":""C-""},""MedianPropertyValue"":""250000"",
				""Earthquake"":""Very Low Risk Area"",""Tornado"":""Moderate Risk Area"",""Druglabs"":{""Count"":4}}"));

			var rows = new SummaryLisview().CreateItemList(summary);

			Assert.Equal(new[] { "Offenders (1 miles)", "Schools (1 miles)", "Unemployment", "Crime Risk", "Median Home Value", "Earthquake Risk", "Tornado Risk", "Former Drug Labs (1 miles)" }, rows.Select(r => r.Text));
			// Unemployment gains a percent sign, the C- crime grade reads High, and the string
			// 250000 gains dollars and commas.
			Assert.Equal(new[] { "0", "3", "5.2%", "High", "$250,000", "Very Low Risk Area", "Moderate Risk Area", "4" }, rows.Select(r => r.Value));
			// A zero means the row has no image, as for unemployment and home value; zero
			// offenders get the green tick while four drug labs get the red cross.
			Assert.Equal(new[] { Resource.Drawable.green_tick_blur_circle, Resource.Drawable.result_yellow_blank, 0, Resource.Drawable.red_x_blur_circle, 0,
				Resource.Drawable.green_tick_blur_circle, Resource.Drawable.yellow_exlamation, Resource.Drawable.red_x_blur_circle }, rows.Select(r => r.ValueIcon));
		}

		[Theory]
		[InlineData("B", "Low")]
		[InlineData("B-", "Moderate")]
		[InlineData("C", "Moderate")]
		[InlineData("C-", "High")]
		[InlineData("N/A", "")]
		public void CrimeGradesFoldIntoThreeRiskLevels(string grade, string risk)
		{
			// Four blocks are enough for the crime row at index 3; a grade outside the scale, such
			// as N/A, yields an empty risk.
			var summary = Summary.Parse(JObject.Parse(@"{""Offenders"":{},""Schools"":{},""Unemployment"":{},""Crime"":{""total_crime_grade"":""" + grade + @"""}}"));

			Assert.Equal(risk, new SummaryLisview().CreateItemList(summary)[3].Value);
		}
	}

	public class ImageAlertTests
	{
		[Fact]
		public void GradesAndRiskWordsPickTheirImages()
		{
			// Grades match exactly: lower-case "a" and null both fall back to the blank image.
			Assert.Equal(Resource.Drawable.result_yellow_aplus, ImageAlert.GetImageSchool("A+"));
			Assert.Equal(Resource.Drawable.result_yellow_cminus, ImageAlert.GetImageSchool("C-"));
			Assert.Equal(Resource.Drawable.result_yellow_blank, ImageAlert.GetImageSchool("a"));
			Assert.Equal(Resource.Drawable.result_yellow_blank, ImageAlert.GetImageSchool(null));

			// B is good, B- already warns and C- is bad, the same split the crime risk levels use.
			Assert.Equal(Resource.Drawable.green_tick_blur_circle, ImageAlert.GetImageSchoolSum("B"));
			Assert.Equal(Resource.Drawable.yellow_exlamation, ImageAlert.GetImageSchoolSum("B-"));
			Assert.Equal(Resource.Drawable.red_x_blur_circle, ImageAlert.GetImageSchoolSum("C-"));

			Assert.Equal(Resource.Drawable.green_tick_blur_circle, ImageAlert.GetImageRisk("Very Low Risk Area"));
			// Risk words match without case, so "HIGH" gets the red cross.
			Assert.Equal(Resource.Drawable.red_x_blur_circle, ImageAlert.GetImageRisk("HIGH"));
			Assert.Equal(Resource.Drawable.yellow_exlamation, ImageAlert.GetImageRisk("Moderate Risk Area"));
			Assert.Equal(Resource.Drawable.result_yellow_blank, ImageAlert.GetImageRisk(""));

			// A count of 0 gets the green tick and 2 already gets the red cross.
			Assert.Equal(Resource.Drawable.green_tick_blur_circle, ImageAlert.GetImageOffender(0));
			Assert.Equal(Resource.Drawable.red_x_blur_circle, ImageAlert.GetImageOffender(2));
		}
	}
}
