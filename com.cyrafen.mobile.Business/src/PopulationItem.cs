/*
 * One demographic row with city and national values kept as text; every field starts as "N/A"
 * until set.
 */
namespace com.cyrafen.mobile.Business
{
    public class PopulationItem
    {
        public string Demographic { get; set; }

        public string City { get; set; }

        public string National { get; set; }

        public PopulationItem()
        {
            Demographic = "N/A";
            City = "N/A";
            National = "N/A";
        }
    }
}
