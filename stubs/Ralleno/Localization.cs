// Stand-in for the Ralleno framework's Language, LanguageExtensions, ILocalization and LocalizationManager (older name: Kittehface); the library is not available here.
using System;
using System.Globalization;

namespace Ralleno.Framework20
{
	public enum Language { English, EnglishUK, EnglishUS, French, FrenchCanada, German, Italian, Spanish, SpanishLatinAmerica }

	public static class LanguageExtensions
	{
		static readonly string[] s_asCultures = { "en", "en-GB", "en-US", "fr-FR", "fr-CA", "de-DE", "it-IT", "es-ES", "es-419" };

		public static CultureInfo CultureFromLanguage(this Language l) => CultureInfo.GetCultureInfo(s_asCultures[(int)l]);

		internal static Language LanguageFromCulture(CultureInfo c)
		{
			int i = Array.IndexOf(s_asCultures, c.Name);
			if (i >= 0) return (Language)i;
			switch (c.TwoLetterISOLanguageName)
			{
				case "fr": return Language.French;
				case "de": return Language.German;
				case "it": return Language.Italian;
				case "es": return c.Name == "es" ? Language.Spanish : Language.SpanishLatinAmerica;
				default: return Language.English;
			}
		}
	}
}

namespace Ralleno
{
	public interface ILocalization
	{
	}

	// The framework holds the game's localization implementation; the game supplies it.
	public static class LocalizationManager
	{
		public delegate TimeSpan TimeFromNumber(double number);

		public static void SetImpl(ILocalization impl)
		{
		}
	}
}
