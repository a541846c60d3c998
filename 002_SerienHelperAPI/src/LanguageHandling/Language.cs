/*
 * Describes one language by its ISO name, two-letter and three-letter codes, endonyms, scope and
 * type, and exposes known languages as shared static readonly instances. GetLanguages collects
 * those fields by reflection into a cached list. GetLanguage instead searches the separate
 * AllLanguages property for any enabled kind of code, so AllLanguages has to be filled before
 * lookups can succeed. Season and LanguagePair hold references to these shared instances, and
 * Season.GetSeasonPath treats German specially when naming folders.
 */
using System.Diagnostics.CodeAnalysis;

namespace SerienHelper.API.LanguageHandling;

public partial class Language
{
    /// <summary>
    /// Setters are internal, so only code in this assembly can fill a language in. GetLanguage
    /// lower-cases both sides, so the casing stored here does not affect lookups.
    /// </summary>
    public string ISOName { get; internal set; } = "";
    public string TwoLetterCode { get; internal set; } = "";
    public string ThreeLetterCode2T { get; internal set; } = "";
    public string ThreeLetterCode2B { get; internal set; } = "";
    public string ThreeLetterCode3 { get; internal set; } = "";
    public List<string> Endonyms { get; internal set; } = new();
    /// <summary>
    /// Defaults to Individual, the 0 value of EScope, until set.
    /// </summary>
    public EScope Scope { get; internal set; }
    /// <summary>
    /// Defaults to Living, the first and therefore 0 value of EType, until set.
    /// </summary>
    public EType Type { get; internal set; }

    /// <summary>
    /// Prints the ISO name, then the two-letter code, then the 2B code before the 2T code, the
    /// reverse of their declaration order, then ThreeLetterCode3, all in parentheses.
    /// </summary>
    public override string ToString()
    {
        return $"{ISOName} ({TwoLetterCode}, {ThreeLetterCode2B}, {ThreeLetterCode2T}, {ThreeLetterCode3})";
    }

    #region Statics

    /// <summary>
    /// Null until GetLanguages first runs, then reused, so reflection runs once and every caller
    /// gets the same List instance; a change made by one caller is seen by all.
    /// </summary>
    private static List<Language> languageCache;

    /// <summary>
    /// Each field is static readonly, so it can only be assigned during type initialization.
    /// GetLanguages picks up every public static Language field that holds a non-null value, so a
    /// new field added here with a value joins that list with no other change.
    /// </summary>
    public static readonly Language Abkhazian;
    public static readonly Language Afar;
    public static readonly Language Afrikaans;
    public static readonly Language Akan;
    public static readonly Language Albanian;
    public static readonly Language Amharic;
    public static readonly Language Arabic;
    public static readonly Language Aragonese;
    public static readonly Language Armenian;
    public static readonly Language Assamese;
    public static readonly Language Avaric;
    public static readonly Language Avestan;
    public static readonly Language Aymara;
    public static readonly Language Azerbaijani;
    public static readonly Language Bambara;
    public static readonly Language Bashkir;
    public static readonly Language Basque;
    public static readonly Language Belarusian;
    public static readonly Language Bengali;
    public static readonly Language Bislama;
    public static readonly Language Bosnian;
    public static readonly Language Breton;
    public static readonly Language Bulgarian;
    public static readonly Language Burmese;
    public static readonly Language Catalan;
    public static readonly Language Chamorro;
    public static readonly Language Chechen;
    public static readonly Language Chichewa;
    public static readonly Language Chinese;
    public static readonly Language Church_Slavonic;
    public static readonly Language Chuvash;
    public static readonly Language Cornish;
    public static readonly Language Corsican;
    public static readonly Language Cree;
    public static readonly Language Croatian;
    public static readonly Language Czech;
    public static readonly Language Danish;
    public static readonly Language Divehi;
    public static readonly Language Dutch;
    public static readonly Language Dzongkha;
    public static readonly Language English;
    public static readonly Language Esperanto;
    public static readonly Language Estonian;
    public static readonly Language Ewe;
    public static readonly Language Faroese;
    public static readonly Language Fijian;
    public static readonly Language Finnish;
    public static readonly Language French;
    public static readonly Language Western_Frisian;
    public static readonly Language Fulah;
    public static readonly Language Gaelic;
    public static readonly Language Galician;
    public static readonly Language Ganda;
    public static readonly Language Georgian;
    /// <summary>
    /// Season.GetSeasonPath compares the audio language to this instance with Equals and drops the
    /// language suffix when they match. Season 3 with this audio becomes folder 03, while other
    /// audio adds a space, the two-letter code and any subtitle code after a hyphen.
    /// </summary>
    public static readonly Language German;
    public static readonly Language Greek_Modern;
    public static readonly Language Kalaallisut;
    public static readonly Language Guarani;
    public static readonly Language Gujarati;
    public static readonly Language Haitian_Creole;
    public static readonly Language Hausa;
    public static readonly Language Hebrew;
    public static readonly Language Herero;
    public static readonly Language Hindi;
    public static readonly Language Hiri_Motu;
    public static readonly Language Hungarian;
    public static readonly Language Icelandic;
    public static readonly Language Ido;
    public static readonly Language Igbo;
    public static readonly Language Indonesian;
    public static readonly Language Interlingua;
    public static readonly Language Interlingue;
    public static readonly Language Inuktitut;
    public static readonly Language Inupiaq;
    public static readonly Language Irish;
    public static readonly Language Italian;
    public static readonly Language Japanese;
    public static readonly Language Javanese;
    public static readonly Language Kannada;
    public static readonly Language Kanuri;
    public static readonly Language Kashmiri;
    public static readonly Language Kazakh;
    public static readonly Language Central_Khmer;
    public static readonly Language Kikuyu;
    public static readonly Language Kinyarwanda;
    public static readonly Language Kyrgyz;
    public static readonly Language Komi;
    public static readonly Language Kongo;
    public static readonly Language Korean;
    public static readonly Language Kuanyama;
    public static readonly Language Kurdish;
    public static readonly Language Lao;
    public static readonly Language Latin;
    public static readonly Language Latvian;
    public static readonly Language Limburgan;
    public static readonly Language Lingala;
    public static readonly Language Lithuanian;
    public static readonly Language Luba_Katanga;
    public static readonly Language Luxembourgish;
    public static readonly Language Macedonian;
    public static readonly Language Malagasy;
    public static readonly Language Malay;
    public static readonly Language Malayalam;
    public static readonly Language Maltese;
    public static readonly Language Manx;
    public static readonly Language Maori;
    public static readonly Language Marathi;
    public static readonly Language Marshallese;
    public static readonly Language Mongolian;
    public static readonly Language Nauru;
    public static readonly Language Navajo;
    public static readonly Language North_Ndebele;
    public static readonly Language South_Ndebele;
    public static readonly Language Ndonga;
    public static readonly Language Nepali;
    public static readonly Language Norwegian;
    public static readonly Language Norwegian_Bokmål;
    public static readonly Language Norwegian_Nynorsk;
    public static readonly Language Occitan;
    public static readonly Language Ojibwa;
    public static readonly Language Oriya;
    public static readonly Language Oromo;
    public static readonly Language Ossetian;
    public static readonly Language Pali;
    public static readonly Language Pashto;
    public static readonly Language Persian;
    public static readonly Language Polish;
    public static readonly Language Portuguese;
    public static readonly Language Punjabi;
    public static readonly Language Quechua;
    public static readonly Language Romanian;
    public static readonly Language Romansh;
    public static readonly Language Rundi;
    public static readonly Language Russian;
    public static readonly Language Northern_Sami;
    public static readonly Language Samoan;
    public static readonly Language Sango;
    public static readonly Language Sanskrit;
    public static readonly Language Sardinian;
    public static readonly Language Serbian;
    public static readonly Language Shona;
    public static readonly Language Sindhi;
    public static readonly Language Sinhala;
    public static readonly Language Slovak;
    public static readonly Language Slovenian;
    public static readonly Language Somali;
    public static readonly Language Southern_Sotho;
    public static readonly Language Spanish;
    public static readonly Language Sundanese;
    public static readonly Language Swahili;
    public static readonly Language Swati;
    public static readonly Language Swedish;
    public static readonly Language Tagalog;
    public static readonly Language Tahitian;
    public static readonly Language Tajik;
    public static readonly Language Tamil;
    public static readonly Language Tatar;
    public static readonly Language Telugu;
    public static readonly Language Thai;
    public static readonly Language Tibetan;
    public static readonly Language Tigrinya;
    public static readonly Language Tonga;
    public static readonly Language Tsonga;
    public static readonly Language Tswana;
    public static readonly Language Turkish;
    public static readonly Language Turkmen;
    public static readonly Language Twi;
    public static readonly Language Uighur;
    public static readonly Language Ukrainian;
    public static readonly Language Urdu;
    public static readonly Language Uzbek;
    public static readonly Language Venda;
    public static readonly Language Vietnamese;
    public static readonly Language Volapük;
    public static readonly Language Walloon;
    public static readonly Language Welsh;
    public static readonly Language Wolof;
    public static readonly Language Xhosa;
    public static readonly Language Sichuan_Yi;
    public static readonly Language Yiddish;
    public static readonly Language Yoruba;
    public static readonly Language Zhuang;
    public static readonly Language Zulu;

    /// <summary>
    /// Returns a language retrieved by one of its codes
    /// </summary>
    /// <param name="code">the code of the language</param>
    /// <param name="languageCodeType">supported code types</param>
    /// <returns>The requested language or null in case no one could be found</returns>
    public static Language GetLanguage(string code, ELanguageCodeType languageCodeType = ELanguageCodeType.All)
    {
        // Null, empty or whitespace input returns null before any scan.
        if (string.IsNullOrWhiteSpace(code))
        {
            return null;
        }

        // The input is lowered once, and each candidate code is lowered at comparison time, so DE
        // and de find the same language; ToLower uses the current culture.
        code = code.ToLower();

        // Returns the first language in AllLanguages that matches under any enabled flag, so when
        // two languages share a code the earlier one wins. Within one language the tests run in
        // order: ISO name, two-letter code, 2T, 2B, then ThreeLetterCode3. AllLanguages must be
        // assigned first, because a foreach over a null list throws NullReferenceException.
        foreach (var language in AllLanguages)
        {
            // HasFlag tests one bit per code kind. For example, TwoLetterCode | ThreeLetterCode2B
            // is 2 | 8 = 10, so only the two-letter and 2B tests run, and an ISO name is matched
            // only if it also equals one of those codes.
            if (languageCodeType.HasFlag(ELanguageCodeType.ISOName) && language.ISOName.ToLower() == code)
            {
                return language;
            }

            if (languageCodeType.HasFlag(ELanguageCodeType.TwoLetterCode) && language.TwoLetterCode.ToLower() == code)
            {
                return language;
            }

            if (languageCodeType.HasFlag(ELanguageCodeType.ThreeLetterCode2T) &&
                language.ThreeLetterCode2T.ToLower() == code)
            {
                return language;
            }

            if (languageCodeType.HasFlag(ELanguageCodeType.ThreeLetterCode2B) &&
                language.ThreeLetterCode2B.ToLower() == code)
            {
                return language;
            }

            if (languageCodeType.HasFlag(ELanguageCodeType.ThreeLetterCode3) &&
                language.ThreeLetterCode3.ToLower() == code)
            {
                return language;
            }
        }

        // Reached when nothing matches, including when AllLanguages is empty or the flags enable
        // none of the five code tests, as with Endonym alone (32).
        return null;
    }
    /// <summary>
    /// Builds its list from the static fields rather than from AllLanguages, so the two lists can
    /// differ unless AllLanguages is assigned from this one.
    /// </summary>
    public static List<Language> GetLanguages()
    {
        if (languageCache != null)
        {
            return languageCache;
        }
        // Keeps public static fields whose declared type is exactly Language, which leaves out the
        // private cache and the AllLanguages property. Each field is read with GetValue(null) and
        // nulls are dropped. The order is whatever GetFields returns, and .NET does not promise
        // declaration order.
        languageCache = typeof(Language).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).Where(x => x.FieldType == typeof(Language)).Select(x => (Language)x.GetValue(null)).Where(x => x != null).ToList();
        return languageCache;
    }

    /// <summary>
    /// This is the list GetLanguage searches, separate from the cache, and it starts null. Whoever
    /// assigns it decides which languages can be found and in what order matches are tried.
    /// </summary>
    public static List<Language> AllLanguages { get; set; }
    
    /// <summary>
    /// One bit per kind of identifier, so a single lookup can enable several kinds combined with |.
    /// </summary>
    [Flags]
    public enum ELanguageCodeType
    {
        ISOName = 1,
        TwoLetterCode = 2,
        ThreeLetterCode2T = 4,
        ThreeLetterCode2B = 8,
        ThreeLetterCode3 = 16,
        Endonym = 32,
        /// <summary>
        /// All is 1 | 2 | 4 | 8 | 16 = 31, the five code kinds GetLanguage tests; Endonym (32) lies
        /// outside it.
        /// </summary>
        All = ISOName | TwoLetterCode | ThreeLetterCode2T | ThreeLetterCode2B | ThreeLetterCode3
    }

    /// <summary>
    /// Members carry explicit numbers 0 and 1, which stay fixed if the members are reordered.
    /// </summary>
    public enum EScope
    {
        /// Individual. It means that there is an individual language like "Standard Moroccan Tamazight" (zgh)
        Individual = 0,

        /// Macrolanguage: there is a distinction between an individual language and its "macrolanguage"
        Macrolanguage = 1
    }

    /// <summary>
    /// Members get implicit numbers 0 to 2 in declaration order, so inserting one before
    /// Constructed renumbers the ones after it.
    /// </summary>
    public enum EType
    {
        /// Living. A living language has native speakers today.
        Living,
        /// Ancient. An ancient language no longer has any native speakers.
        Ancient,
        /// Constructed. A constructed language is one that has been created by one or more individuals.
        Constructed
    }

    #endregion
}
