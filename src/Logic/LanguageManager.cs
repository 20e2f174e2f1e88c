using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;

namespace BusLink2.Logic
{
    /// <summary>
    /// Provides access to GUI translations
    /// </summary>
    public class LanguageManager
    {
        #region Private fields

        /// <summary>
        /// Path to the database file
        /// </summary>
        private readonly static string DB_FILE = Path.Combine(Directory.GetCurrentDirectory(), "db.sqlite");

        /// <summary>
        /// Name of the table containing info about the languages
        /// </summary>
        private static string g_languageTableName = "languageTable";

        /// <summary>
        /// Name of the table containing the translations
        /// </summary>
        private static string g_translationTableName = "translationTable";

        /// <summary>
        /// The currently selected language
        /// </summary>
        private static string g_language = null;

        /// <summary>
        /// The DB connection
        /// </summary>
        private static SQLiteConnection g_dbConnection = null;
        #endregion

        #region Public methods
        /// <summary>
        /// Initializes the translation manager
        /// </summary>
        /// <exception cref="ArgumentException">Throws if file does not exist</exception>
        public static void initialize()
        {
            // Only one connection is allowed at a time, so deinitialize must run before
            // initializing again.
            if (g_dbConnection != null)
                throw new InvalidOperationException("Already connected to a database file");

            if (!File.Exists(DB_FILE))
                throw new FileNotFoundException("Database file does not exist", DB_FILE);

            // DB_FILE was fixed from the working directory when the type was initialized, not at
            // this call.
            g_dbConnection = new SQLiteConnection("Data Source=" + DB_FILE);
            // On failure the field is reset to null so initialize can be retried. The language is
            // cleared so text stays as raw tags until setLanguage.
            try
            {
                g_dbConnection.Open();
                g_language = null;
            }
            catch (SQLiteException) { g_dbConnection = null; throw new InvalidOperationException("Could not open database file"); }
        }

        /// <summary>
        /// Deinitializes the translation manager
        /// </summary>
        public static void deinitialize()
        {
            if (g_dbConnection == null)
                throw new InvalidOperationException("Not connected to DB");

            g_dbConnection.Close();
            g_dbConnection = null;
            g_language = null;
        }

        /// <summary>
        /// Returns if the translation manager has an established connection to a database file
        /// </summary>
        /// <returns>True if a connection is established</returns>
        public static bool isConnected()
        {
            return (g_dbConnection != null);
        }

        /// <summary>
        /// Sets the language to use when getting translations
        /// </summary>
        /// <param name="langCode">The language code</param>
        public static void setLanguage(string langCode)
        {
            // These values switch translation off, so getText returns the tag itself. They work
            // even without a database connection.
            if (langCode == "tag" || langCode == "TAG" || langCode == null)
            {
                g_language = null;
                return;
            }

            if (g_dbConnection == null)
                throw new InvalidOperationException("Not connected to DB");

            // The language is quoted as an SQL identifier, with embedded quotes doubled so the
            // name cannot end the identifier early.
            SQLiteCommand command = new SQLiteCommand("SELECT \"" + langCode.Replace("\"", "\"\"") + "\" FROM " + g_translationTableName + " WHERE id = 0", g_dbConnection);

            String oldLanguage = g_language; // Save the old language in case something goes wrong

            try
            {
                // The result is discarded, since only whether the query raises matters. g_language
                // changes only after it runs without error, and a SQLiteException is reported as
                // ArgumentException with the old language kept.
                command.ExecuteNonQuery();
                g_language = langCode;
            }
            catch (SQLiteException) { throw new ArgumentException("Language does not exist in database"); }
            catch (InvalidOperationException) { g_language = oldLanguage; throw; }
        }

        /// <summary>
        /// Returns the current language
        /// </summary>
        /// <returns>The current language</returns>
        public static string getLanguage()
        {
            return g_language;
        }

        /// <summary>
        /// Updates all children of the control using global tags
        /// </summary>
        /// <param name="control"></param>
        public static void updateLanguage(System.Windows.Forms.Control control)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            // Grids take column headers from "<tag>_COLUMN_<index>", e.g. tag "GRID" gives
            // "GRID_COLUMN_0", "GRID_COLUMN_1". The grid's own Text is not set.
            if (control is System.Windows.Forms.DataGridView)
            {
                System.Windows.Forms.DataGridView dataGridView = (System.Windows.Forms.DataGridView)control;
                // Tags must be strings or null, because any other Tag object makes this cast
                // throw.
                string tagValue = (string)control.Tag;
                if (tagValue != null)
                {
                    for (int i = 0; i < dataGridView.Columns.Count; i++)
                    {
                        dataGridView.Columns[i].HeaderText = getText(tagValue + "_COLUMN_" + i);
                    }
                }
            }
            else
            {
                string tagValue = (string)control.Tag;
                if (tagValue != null)
                {
                    control.Text = getText(tagValue);
                }
            }

            // This recurses into every child, so one call on a form relabels the whole control
            // tree.
            foreach (object child in control.Controls)
            {
                updateLanguage((System.Windows.Forms.Control)child);
            }
        }

        public static void updateLanguage(System.Windows.DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            // This walks the visual tree, so elements whose templates are not yet applied report
            // no children and are not reached.
            int childCount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childCount; i++)
            {
                if (obj is System.Windows.Controls.ContentControl)
                {
                    // HeaderedContentControl derives from ContentControl, so it must be tested
                    // first, or its Content would be replaced instead of its Header.
                    if (obj is System.Windows.Controls.HeaderedContentControl)
                    {
                        HeaderedContentControl control = (HeaderedContentControl)obj;
                        string tagValue = (string)control.Tag;
                        // Empty tags are skipped here, unlike the Forms overload, which translates
                        // any non-null tag.
                        if (tagValue != null && tagValue.Length > 0)
                        {
                            control.Header = getText(tagValue);
                        }
                    }
                    else
                    {
                        System.Windows.Controls.ContentControl control = (System.Windows.Controls.ContentControl)obj;
                        string tagValue = (string)control.Tag;
                        if (tagValue != null && tagValue.Length > 0)
                        {
                            control.Content = getText(tagValue);
                        }
                    }
                }

                updateLanguage(VisualTreeHelper.GetChild(obj, i));
            }
        }

        /// <summary>
        /// Returns a translated version of the supplied tag
        /// Should *NOT* be called while BusLink has an active connection
        /// </summary>
        /// <param name="tag">The tag to translate</param>
        /// <returns>The translated version of the tag</returns>
        public static string getText(string tag)
        {
            // With no language set, the tag is returned unchanged without touching the database.
            if (g_language == null)
                return tag;

            if (g_dbConnection == null)
                throw new InvalidOperationException("Not connected to DB");

            // The language name goes in as a quoted identifier, and the tag as a bound parameter.
            // A language tag is matched with LIKE, so the % wildcard appended below takes effect.
            string dbCommand = "SELECT \"" + g_language.Replace("\"", "\"\"") + "\" FROM " + g_translationTableName + " WHERE tag" + (tag.StartsWith("LANGUAGE_") ? " LIKE " : "=") + "@tag;";
            string tagValue = tag;
            if (tag.StartsWith("LANGUAGE_"))
            {
                // If the tag is a language tag, append the % wildcard sign
                tagValue = tagValue + "%";
            }

            using SQLiteCommand command = new SQLiteCommand(dbCommand, g_dbConnection);
            command.Parameters.AddWithValue("@tag", tagValue);

            try
            {
                using DbDataReader reader = command.ExecuteReader();

                // A missing row and a NULL cell both raise ArgumentException, while a database
                // error becomes InvalidOperationException.
                if (!reader.Read())
                    throw new ArgumentException("No such tag: " + tag, "tag");

                if (reader.IsDBNull(0))
                    throw new ArgumentException("Selected language does not have an entry for tag: " + tag, "tag");

                return reader.GetString(0);
            }
            catch (SQLiteException) { throw new InvalidOperationException("Language does not exist in database"); }
        }

        /// <summary>
        /// Returns a string-array with all languages available in the database
        /// </summary>
        /// <returns>String-array containing all available languages</returns>
        public static string[] getAvailableLanguages()
        {
            if (g_dbConnection == null)
                throw new InvalidOperationException("Not connected to DB");

            SQLiteCommand command = new SQLiteCommand("SELECT language FROM " + g_languageTableName, g_dbConnection);

            List<string> result = new List<string>();
            try
            {
                // Any failure ends the read silently and returns the languages read so far,
                // possibly none.
                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    String language = reader.GetString(0);
                    result.Add(language);
                }
            }
            catch { }

            return result.ToArray();
        }

        /// <summary>
        /// Sets all messageboxes to show applicable text in the current language
        /// </summary>
        public static void setMessageBoxLanguage()
        {
            try
            {
                // If a tag is missing, the ArgumentException skips register, so register is not
                // called again after this unregister.
                MessageBoxManager.unregister();

                // Without a language set, these receive the raw tags, e.g. "OK_BUTTON".
                MessageBoxManager.OK = LanguageManager.getText("OK_BUTTON");
                MessageBoxManager.Yes = LanguageManager.getText("YES_BUTTON");
                MessageBoxManager.No = LanguageManager.getText("NO_BUTTON");
                MessageBoxManager.Abort = LanguageManager.getText("ABORT_BUTTON");
                MessageBoxManager.Cancel = LanguageManager.getText("CANCEL_BUTTON");
                MessageBoxManager.Ignore = LanguageManager.getText("IGNORE_BUTTON");
                MessageBoxManager.Retry = LanguageManager.getText("RETRY_BUTTON");

                MessageBoxManager.register();
            }
            catch (ArgumentException) { throw new InvalidOperationException("Language does not contain messagebox entries"); }
        }

        #endregion
    }
}
