/*
 * Pairs a year label with its unemployment rates; ItemUnemployment starts null.
 */
namespace com.cyrafen.mobile.Business
{
	public class OBUnemployment
	{
		public string Year { get; set; }
		public ItemUnemployment ItemUnemployment { get; set; }
		
		public OBUnemployment() {
			Year = "N/A";
		}
	}
}
