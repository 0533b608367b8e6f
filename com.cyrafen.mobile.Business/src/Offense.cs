/*
 * Holds one offense: Statute starts null and Convicted at the default DateTime.
 */
using System;

namespace com.cyrafen.mobile.Business
{
	public class Offense
	{
		public string Statute { get; set; }
		public DateTime Convicted { get; set; }
		
		public Offense() {
		}
	}
}
