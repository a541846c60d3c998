/*
 * Tests lookups in the language table by name and by each code kind, a JSON round trip of a show
 * info that holds language pairs, and the season folder names and episode identifiers that follow
 * from a season's type and languages.
 */
using SerienHelper.API;
using SerienHelper.API.DataModel;
using SerienHelper.API.LanguageHandling;
using System.Text.Json;
using static SerienHelper.API.LanguageHandling.Language;

namespace SerienHelper.Tests;

/// <summary>
/// The language table and what rests on it: info files and season folder names.
/// </summary>
public class LanguageTests
{
    [Fact]
    public void GetLanguageFindsByNameAndEveryCodeKindInAnyCase()
    {
        Assert.Same(German, GetLanguage("GERMAN"));
        Assert.Same(German, GetLanguage("De"));
        Assert.Same(German, GetLanguage("deu", ELanguageCodeType.ThreeLetterCode2T));
        Assert.Same(German, GetLanguage("GER", ELanguageCodeType.ThreeLetterCode2B));
        // German has the 2T code "deu" and the 2B code "ger", so "ger" looked up as a 2T code is
        // expected to find nothing.
        Assert.Null(GetLanguage("ger", ELanguageCodeType.ThreeLetterCode2T));
        Assert.Same(Japanese, GetLanguage("jpn", ELanguageCodeType.ThreeLetterCode3));
        Assert.Same(Church_Slavonic, GetLanguage("church slavonic"));
        // A blank or unknown input is expected to give null rather than throw.
        Assert.Null(GetLanguage(" "));
        Assert.Null(GetLanguage("xx"));

        // Each public field of type Language must be in GetLanguages, and the equal counts mean
        // the list holds nothing beyond them.
        var declared = typeof(Language).GetFields().Where(x => x.FieldType == typeof(Language)).ToList();
        Assert.Equal(declared.Count, GetLanguages().Count);
        Assert.All(declared, x => Assert.Contains((Language)x.GetValue(null)!, GetLanguages()));
        Assert.Equal(("en", "eng", EScope.Individual), (English.TwoLetterCode, English.ThreeLetterCode2B, English.Scope));
        Assert.Equal((EScope.Macrolanguage, EType.Ancient), (Arabic.Scope, Latin.Type));
    }

    [Fact]
    public void SavedShowInfoLoadsBackWithSameLanguages()
    {
        var season = new Season { Nr = 1, SeasonType = Season.ESeasonType.Season };
        season.Episodes.Add(new Episode { Nr = 1, Languages = [new(German), new(Japanese, German)] });
        var path = Path.GetTempFileName();
        File.WriteAllText(path, JsonSerializer.Serialize(new ShowInfo { Title = "Show", Seasons = [season] }, Logic.SerializerOptions));

        // The pair is expected to be written with its audio language as the two-letter code.
        Assert.Contains("\"AudioLanguage\": \"ja\"", File.ReadAllText(path));
        var loaded = ShowInfo.Load(path, Logic.SerializerOptions);
        File.Delete(path);
        Assert.Equal(season.Episodes[0].Languages, loaded.Seasons[0].Episodes[0].Languages);
        // Assert.Same checks that loading gives back the table's own Japanese instance, not a new
        // Language with equal values.
        Assert.Same(Japanese, loaded.Seasons[0].Episodes[0].Languages[1].AudioLanguage);
    }

    [Fact]
    public void SeasonFolderNamesFollowTypeAndLanguage()
    {
        var german = new LanguagePair(German);
        var japaneseGerman = new LanguagePair(Japanese, German);
        var season = new Season { Nr = 1, SeasonType = Season.ESeasonType.Season };
        season.Episodes.Add(new Episode { Nr = 2, Languages = [german, japaneseGerman] });
        season.Episodes.Add(new Episode { Nr = 3, Languages = [german] });

        // Episode 2 and episode 3 both have German, yet the list is expected to hold it once, in
        // the order the pairs first appear.
        Assert.Equal([german, japaneseGerman], season.GetLanguages());
        // German audio with English subtitles is expected to give just the two-digit season
        // number, while the Japanese-German pair below is expected to give the suffix "ja-de".
        Assert.Equal(Path.Combine("Show", "01"), season.GetSeasonPath("Show", new LanguagePair(German, English)));
        Assert.Equal([Path.Combine("Show", "01 ja-de")], season.GetPossiblePaths("Show", [japaneseGerman]).Keys);
        // Without a filter there is one possible path for each of the season's two language pairs.
        Assert.Equal(2, season.GetPossiblePaths("Show").Count);
        Assert.Equal("S01E02", season.Episodes[0].GetEpisodeFileIdentifier(season));

        var special = new Season { SeasonType = Season.ESeasonType.Special };
        Assert.Equal(Path.Combine("Show", "special en"), special.GetSeasonPath("Show", new LanguagePair(English)));
        // The same episode gives S01E02 in season 1 but only E02 in a special.
        Assert.Equal("E02", season.Episodes[0].GetEpisodeFileIdentifier(special));
        // Seasons of type None or Movie have no folder path.
        Assert.Null(new Season { SeasonType = Season.ESeasonType.None }.GetSeasonPath("Show", german));
        Assert.Null(new Season { SeasonType = Season.ESeasonType.Movie }.GetSeasonPath("Show", german));
    }
}
