/*
 * Serves lexicon entries to the Android search framework as a read-only content provider. Queries
 * are answered with an in-memory cursor whose columns are the suggestion columns the framework
 * reads. The cursor is filled either from one entry picked by numeric id or from every entry the
 * shared lexicon data source keeps after filtering by the search text. A suggestion's intent data
 * is the entry's Src, which LexPageActivity takes from the intent's data string.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Java.Lang;
using Uri = Android.Net.Uri;

namespace ValviVio.UI
{
    public class LexContentProvider : ContentProvider
    {
        /// <summary>
        /// Built from the application context's package name when the type is first used, so the
        /// authority becomes "&lt;package&gt;.search".
        /// </summary>
        public static readonly string ProviderName = Android.App.Application.Context.PackageName + ".search";
        public static readonly Uri ContentUri = Android.Net.Uri.Parse("content://" + ProviderName + "/" + "lex");

        static readonly UriMatcher matcher;

        static LexContentProvider()
        {
            // Code 1 matches the bare "lex" path and code 2 matches "lex" followed by a numeric
            // segment; anything else yields NoMatch.
            matcher = new UriMatcher(UriMatcher.NoMatch);
            matcher.AddURI(ProviderName, "lex", 1);
            matcher.AddURI(ProviderName, "lex/#", 2);

            System.Console.WriteLine(ProviderName);
        }

        public override bool OnCreate()
        {
            return true;
        }

        /// <summary>
        /// Inserts, updates and deletes are all refused, which keeps the provider read-only.
        /// </summary>
        public override int Delete(Uri uri, string selection, string[] selectionArgs)
        {
            throw new System.NotSupportedException();
        }

        public override Uri Insert(Uri uri, ContentValues values)
        {
            throw new System.NotSupportedException();
        }

        public override int Update(Uri uri, ContentValues values, string selection, string[] selectionArgs)
        {
            throw new System.NotSupportedException();
        }

        public override string GetType(Uri uri)
        {
            switch (matcher.Match(uri))
            {
                case 1:
                    return "vnd.android.cursor.dir/lex/" + ProviderName;
                case 2:
                    return "vnd.android.cursor.item/lex/" + ProviderName;
            }
            throw new ArgumentException("unsupported uri " + uri, "uri");
        }

        public override ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            int id = -1;
            string searchQuery = null;
            switch (matcher.Match(uri))
            {
               case 2:
                    // For "lex/12", the second path segment "12" becomes id 12, an index into
                    // DataModel.DataSource.Items.
                    id = Convert.ToInt32(uri.PathSegments.ElementAt(1));
                    break;
                case 1:
                    // The bare "lex" path sets neither an id nor a query, so the cursor comes back
                    // with no rows.
                    break;
                default: // constants.SUGGEST_URI_PATH_QUERY                        
                    // Every unmatched path is taken as a suggestion query whose last segment is
                    // the search text, lowercased, so "Herz" is searched as "herz".
                    searchQuery = uri.LastPathSegment.ToLower();
                    break;
            }

            var cursor = this.CreateCursor();
            if (id >= 0)
            {
                // Search by id
                var entry = DataModel.DataSource.Items[id];
                cursor.NewRow()
                    .Add(id)
                    .Add(entry.Title)
                    .Add(entry.Intro)
                    .Add(entry.Src);
            }
            else if(searchQuery != null)
            {
                // Search by words
                DataModel.DataSource.Filter(searchQuery);

                // Filter changes state on the shared data source, and FilteredItems is read
                // straight after. Row ids count the matches from 0; they are not the entries'
                // positions in Items.
                int i = 0;
                foreach (LexEntry entry in DataModel.DataSource.FilteredItems)
                {
                    cursor.NewRow()
                        .Add(i++)
                        .Add(entry.Title)
                        .Add(entry.Intro)
                        .Add(entry.Src);
                }
            }
            return cursor;
        }

        /// <summary>
        /// The columns follow the suggestion cursor layout: an _ID, two display lines, and the data
        /// handed to the launched intent.
        /// </summary>
        private MatrixCursor CreateCursor()
        {
            var columns = new string[]{
                "_ID",
                "suggest_text_1", // Line 1 text
                "suggest_text_2", // Line 2 text
                "suggest_intent_data"
            };
            return new MatrixCursor(columns);
        }
    }
}
