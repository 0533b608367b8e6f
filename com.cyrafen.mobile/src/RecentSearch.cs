namespace com.cyrafen.mobile
{
	/// <summary>
	/// Not an Android activity. It fills the recent search panel inside MainActivity when it is
	/// constructed.
	/// </summary>
	public class RecentSearch
	{
		public RecentSearch (MainActivity view)
		{
			Helper.UpdateRecentSearchView (view, true);
		}
	}
}
