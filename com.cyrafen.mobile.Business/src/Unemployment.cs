/*
 * Holds unemployment figures: a grade, the latest city, state and national rates, and an
 * OBUnemployment list that the constructor starts empty, while grade stays null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace com.cyrafen.mobile.Business
{
    public class Unemployment
    {
        public string grade { get; set; }
        public float LatestCity { get; set; }
        public float LatestState { get; set; }
        public float LatestNational { get; set; }
        public List<OBUnemployment> liObUnemployment { get; set; }

        public Unemployment()
        {
            liObUnemployment = new List<OBUnemployment>();
        }
    }


}
