using BusLink2.Logic;
using BusLink2.Properties;
using System;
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
                Assert.Equal(new[] { Settings.Default.Language }, LanguageManager.getAvailableLanguages());
                LanguageManager.setLanguage(Settings.Default.Language);
                Assert.Equal("Not connected", LanguageManager.getText("NOT_CONNECTED_LABEL"));
                Assert.Equal("#NO_SUCH_TAG#", UILanguage.getTranslation("NO_SUCH_TAG"));
            }
            finally
            {
                LanguageManager.deinitialize();
            }
        }
    }
}
