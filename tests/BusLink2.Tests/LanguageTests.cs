/*
 * Runs LanguageManager against the shipped db.sqlite. It checks that only the language in Settings
 * is offered, that a known tag gives its English text, and that an unknown tag comes back wrapped
 * in '#'. It then adds a translation row that the program must find. The row is deleted and the
 * manager deinitialized in finally, so the database file in the output folder is back to its
 * shipped rows after the test.
 */
using BusLink2.Logic;
using BusLink2.Properties;
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace BusLink2.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void ShippedDatabaseGivesTheMainWindowItsEnglishTexts()
        {
            // The program reads db.sqlite from the current directory, which its start sets to the
            // program's folder; the build copies the file there.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            LanguageManager.initialize();
            try
            {
                // The shipped database offers exactly one language, the one named in Settings.
                Assert.Equal(new[] { Settings.Default.Language }, LanguageManager.getAvailableLanguages());
                LanguageManager.setLanguage(Settings.Default.Language);
                Assert.Equal("Not connected", LanguageManager.getText("NOT_CONNECTED_LABEL"));
                Assert.Equal("#NO_SUCH_TAG#", UILanguage.getTranslation("NO_SUCH_TAG"));
                // A language tag is found by its beginning.
                execute("INSERT INTO translationTable (tag, \"" + Settings.Default.Language + "\") VALUES (@tag, 'English')");
                Assert.Equal("English", LanguageManager.getText("LANGUAGE_ENGLISH"));
            }
            finally
            {
                execute("DELETE FROM translationTable WHERE tag = @tag");
                LanguageManager.deinitialize();
            }
        }

        private static void execute(string sql)
        {
            using var connection = new SQLiteConnection("Data Source=" + Path.Combine(AppContext.BaseDirectory, "db.sqlite"));
            connection.Open();
            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@tag", "LANGUAGE_ENGLISH");
            command.ExecuteNonQuery();
        }
    }
}
