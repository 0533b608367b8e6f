/*
 * Keeps a most-recent-first list of at most five search texts, read from and saved to Settings on
 * every call. A new text goes to the front and pushes out the sixth entry. A text already present,
 * compared without case, is moved to the front instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Graphics;
using Android.Database;
using Android.Net;
using Android.Preferences;

namespace com.cyrafen.mobile
{
    public static class RecentSearchesmanager
    {
        const string Tag = "com.cyrafen.mobile_RecentSearchesmanager";
        /// <summary>
        /// Moves the entry at indexSelect to the front, saves the list and returns that entry. An
        /// out-of-range index throws in ElementAt; the catch logs it and returns null without
        /// saving.
        /// </summary>
        public static string changeArrayonClick(int indexSelect)
        {
            try
            {
                List<string> mylist = Settings.GetRecentSearchList();
                string oneItem = mylist.ElementAt(indexSelect);
                mylist.RemoveAt(indexSelect);
                mylist.Insert(0, oneItem);
                Settings.SetRecentSearchList(mylist);
                return oneItem;
            }
            catch (Exception ex)
            {
                Business.Common.Log(Tag, "changeArrayonClick", ex.Message.ToString(), ex.ToString());
            }
            return null;
        }
        public static void InsertList(string textSearch)
        {
            try
            {
                List<string> mylist = Settings.GetRecentSearchList();
                int resultchecking = checkingInList(mylist, textSearch);

                // -1 means there was no case-insensitive match.
                if (resultchecking == -1)
                {
                    mylist.Insert(0, textSearch);

                    // Inserting at 0 shifts every entry down, so a full list of five grows to six
                    // and the oldest entry, now at index 5, is dropped.
                    if (mylist.Count > 5)
                    {
                        mylist.RemoveAt(5);
                    }

                    Settings.SetRecentSearchList(mylist);
                }
                else
                {
                    // The stored spelling is kept: searching "dallas" while "Dallas" is listed
                    // moves "Dallas" to the front.
                    changeArrayonClick(resultchecking);
                }
            }
            catch (Exception ex)
            {
                Business.Common.Log(Tag, "InsertList", ex.Message.ToString(), ex.ToString());
            }
        }
        public static List<string> GetList()
        {
            return Settings.GetRecentSearchList();
        }
        /// <summary>
        /// Returns the index of the first entry equal to title, ignoring case, or -1 if there is
        /// none.
        /// </summary>
        static int checkingInList(List<string> mylist, String title)
        {
            try
            {
                for (int i = 0; i < mylist.Count; i++)
                {
                    if (title.ToString().ToLower() == mylist[i].ToString().ToLower())
                    {
                        return i;
                    }
                }
            }
            catch (Exception ex)
            {
                Business.Common.Log(Tag, "checkingInList", ex.Message.ToString(), ex.ToString());
            }
            return -1;
        }
    }
}
