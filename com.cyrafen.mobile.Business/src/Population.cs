/*
 * Holds a city's population figure as text, defaulting to "0", plus an empty, non-null list of
 * PopulationItem rows.
 */
using System.Collections.Generic;

namespace com.cyrafen.mobile.Business
{
    public class Population
    {
        public string CityPopulation { get; set; }

        public List<PopulationItem> liPopulationItem { get; set; }

        public Population()
        {
            CityPopulation = "0";
            liPopulationItem = new List<PopulationItem>();
        }
    }
}
