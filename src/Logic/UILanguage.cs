/*
 * Static layer over LanguageManager that returns either translated text or the raw language tag.
 * TextTypeEvaluator makes this choice for every lookup, and the list and current-language queries
 * pass their tags through it.
 */
using System;

namespace BusLink2.Logic
{
    public class UILanguage
    {
        public static void initialize()
        {
            LanguageManager.initialize();
        }

        /// <summary>
        /// TextType.Text translates the tag through getTranslation, TextType.Tag returns it
        /// unchanged, and any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public static string TextTypeEvaluator(TextType textType, string tag)
        {
            string translation = null;
            switch (textType)
            {
                case TextType.Text:
                    translation = getTranslation(tag);
                    break;
                case TextType.Tag:
                    translation = tag;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(textType));
            }
            return translation;
        }

        public static string[] getAvailableLanguages(TextType textType = TextType.Tag)
        {
            string[] tags = LanguageManager.getAvailableLanguages();
            // The result is index-aligned with the tags, so position i holds the tag or
            // translation of tags[i].
            string[] languages = new string[tags.Length];
            for (int index = 0; index < tags.Length; index++)
            {
              languages[index] = TextTypeEvaluator(textType, tags[index]);
            }
            return languages;
        }

        public static string getLanguage(TextType textType = TextType.Tag)
        {
          return TextTypeEvaluator(textType, LanguageManager.getLanguage());
        }

        public static string getTranslation(string tag)
        {
            try
            {
                return LanguageManager.getText(tag);
            }
            catch (ArgumentException)
            { // will happen only if there will be an error in development, so not important
                // A missing entry shows as the tag wrapped in hashes, for example "#Save#", so
                // untranslated text stands out in the UI instead of throwing.
                return "#" + tag + "#";
            }
        }

        public static bool doesLanguageExist(string language)
        {
            // This compares against raw tags with exact, case-sensitive equality, so "en" does not
            // match "EN".
            foreach(string tag in getAvailableLanguages(TextType.Tag))
            {
                if (tag == language)
                {
                    return true;
                }
            }
            return false;
        }

        public static void deinitialize()
        {
            LanguageManager.deinitialize();
        }
    
    }

}
