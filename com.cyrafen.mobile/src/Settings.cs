using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Preferences;
using Newtonsoft.Json;

namespace com.cyrafen.mobile
{
    /// <summary>
    /// Keeps the search radius and the recent searches in the app's shared preferences, so both
    /// survive a restart of the app.
    /// </summary>
    public static class Settings
    {
        const string SEARCH_RADIUS = "SearchRadius";
        const string RECENT_SEARCH = "RecentSearch";

        static ISharedPreferences Preferences
        {
            get { return PreferenceManager.GetDefaultSharedPreferences(Application.Context); }
        }

        /// <summary>
        /// 0 when no radius has been saved.
        /// </summary>
        public static int GetSearchRadius()
        {
            return Preferences.GetInt(SEARCH_RADIUS, 0);
        }

        public static void SetSearchRadius(int radius)
        {
            ISharedPreferencesEditor editor = Preferences.Edit();
            editor.PutInt(SEARCH_RADIUS, radius);
            editor.Commit();
        }

        /// <summary>
        /// A new list on each read, in the order it was saved.
        /// </summary>
        public static List<string> GetRecentSearchList()
        {
            string json = Preferences.GetString(RECENT_SEARCH, null);
            return string.IsNullOrEmpty(json) ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(json);
        }

        public static void SetRecentSearchList(List<string> list)
        {
            ISharedPreferencesEditor editor = Preferences.Edit();
            editor.PutString(RECENT_SEARCH, JsonConvert.SerializeObject(list));
            editor.Commit();
        }
    }
}
