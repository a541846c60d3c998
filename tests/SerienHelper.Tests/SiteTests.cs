/*
 * Checks the site handlers and Logic against fixed show pages: parsed show info, season folders,
 * written info files, the comparison of a local folder with site data, and genre listings. xUnit
 * builds a new instance for each test, so each test gets its own temporary root from the field
 * initializer, and Dispose deletes that root with everything in it. Listing turns a season into
 * one string, so episode numbers, titles, alternate titles and languages can be checked in a
 * single assertion.
 */
using SerienHelper.API;
using SerienHelper.API.DataModel;
using SerienHelper.API.Enum;
using SerienHelper.API.Handling;
using SerienHelper.API.LanguageHandling;
using static SerienHelper.API.LanguageHandling.Language;

namespace SerienHelper.Tests;

/// <summary>
/// The jobs that fetch from the sites; they run under stubs/SiteStandIn, which serves the shows of
/// its catalog.json on the sites' real URLs.
/// </summary>
public class SiteTests : IDisposable
{
    private const string AniworldUrl = "https://aniworld.to/anime/stream/sternenfeuer-akademie";
    private const string BsUrl = "https://bs.to/serie/Grenzfall";
    /// <summary>
    /// Created when the instance is constructed, so folders and info files written by one test are
    /// not seen by another.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory("serienhelper").FullName;

    public void Dispose() => Directory.Delete(root, true);

    /// <summary>
    /// Gives "Nr Title/AlternateTitle [languages]" per episode, joined by " | ". The languages
    /// render as their string forms, for example "de" or "Japanese-German".
    /// </summary>
    private static string Listing(Season season) => string.Join(" | ", season.Episodes.Select(x => $"{x.Nr} {x.Title}/{x.AlternateTitle} [{string.Join(",", x.Languages)}]"));

    [Fact]
    public void AniworldShowInfoHasMetadataSeasonsEpisodesAndLanguages()
    {
        var info = new AniworldHandler().GetShowInfo(AniworldUrl)!;

        Assert.Equal(("Sternenfeuer Akademie", "2019", "2022"), (info.Title, info.ProductionStart, info.ProductionEnd));
        Assert.Equal("Drei Kadetten lernen an einer Akademie zwischen den Sternen.", info.Description);
        Assert.Equal("https://aniworld.to/public/img/cover/sternenfeuer-akademie.jpg", info.ImageUrl);
        // All four lists are compared as one sequence in this order, so a name's position pins
        // which list it comes from.
        Assert.Equal(["Hana Mori", "Ren Aoki", "Yui Sato", "Studio Kumo", "Action", "Fantasy"], info.Regie.Concat(info.Artists).Concat(info.Producer).Concat(info.Genre));
        // The movie has number 0 but is expected after the two regular seasons.
        Assert.Equal([(1, Season.ESeasonType.Season), (2, Season.ESeasonType.Season), (0, Season.ESeasonType.Movie)], info.Seasons.Select(x => (x.Nr, x.SeasonType)));
        Assert.Equal("1 Der erste Tag/The First Day [de,Japanese-German,Japanese-English] | 2 Feuerprobe/Trial by Fire [de,Japanese-German] | 3 Sternenstaub/Stardust [Japanese-German]", Listing(info.Seasons[0]));
        var episode = info.Seasons[0].Episodes[0];
        Assert.Equal(("https://aniworld.to/anime/stream/sternenfeuer-akademie/staffel-1/episode-1", "Die Kadetten kommen an."), (episode.Url, episode.Description));
        // Index 1 is the Japanese-German entry, and Assert.Same requires the shared static
        // Japanese instance rather than just an equal one.
        Assert.Same(Japanese, episode.Languages[1].AudioLanguage);
        Assert.Equal("Der Film", info.Seasons[2].Episodes[0].Title);
        // With false as the second argument, episode descriptions come back as empty strings, not
        // null.
        Assert.Equal("", new AniworldHandler().GetShowInfo(AniworldUrl, false)!.Seasons[0].Episodes[0].Description);
    }

    [Fact]
    public void StoShowInfoIsReadFromSameMarkup()
    {
        // The handler is picked from the URL by Logic.GetHandler.
        var info = Logic.GetHandler("https://s.to/serie/stream/kuestenwache-nord")!.GetShowInfo("https://s.to/serie/stream/kuestenwache-nord")!;

        Assert.Equal(("Küstenwache Nord", "https://s.to/public/img/cover/kuestenwache-nord.jpg"), (info.Title, info.ImageUrl));
        // Assert.Single both requires exactly one season and returns it to Listing.
        Assert.Equal("1 Sturmflut/Storm Surge [de] | 2 Treibgut/Flotsam [de,en]", Listing(Assert.Single(info.Seasons)));
        Assert.Equal("https://s.to/serie/stream/kuestenwache-nord/staffel-1/episode-2", info.Seasons[0].Episodes[1].Url);
    }

    [Fact]
    public void BsShowInfoJoinsLanguagePagesOfEachSeason()
    {
        var info = new BSHandler().GetShowInfo(BsUrl)!;

        Assert.Equal(("Grenzfall", "Zwei Ermittler an der Grenze.", "2008", "2013"), (info.Title, info.Description, info.ProductionStart, info.ProductionEnd));
        Assert.Equal("https://bs.to/public/images/cover/Grenzfall.jpg", info.ImageUrl);
        Assert.Equal(["Drama", "Krimi", "Tom Falk", "Mia Roth", "Eva Lind", "Nordfilm", "Kai Brandt"], info.Genre.Concat(info.Artists).Concat(info.Regie).Concat(info.Producer).Concat(info.Authors));
        // Here the special, numbered 0, comes before season 1.
        Assert.Equal([(0, Season.ESeasonType.Special), (1, Season.ESeasonType.Season)], info.Seasons.Select(x => (x.Nr, x.SeasonType)));
        Assert.Equal("1 Hinter den Kulissen/Behind the Scenes [de]", Listing(info.Seasons[0]));
        Assert.Equal("1 Der Fund/The Find [de,Japanese-English] | 2 Die Spur/The Trail [Japanese-English]", Listing(info.Seasons[1]));
        var episode = info.Seasons[1].Episodes[1];
        Assert.Equal(("https://bs.to/serie/Grenzfall/1/2-Die-Spur/jps", "Eine Spur fuehrt weiter."), (episode.Url, episode.Description));
        // A show the site doesn't know yields null rather than an exception.
        Assert.Null(new BSHandler().GetShowInfo("https://bs.to/serie/Unbekannt"));
    }

    [Fact]
    public void CreateFolderFromUrlMakesSeasonFoldersInfoFilesAndCover()
    {
        var folder = new AniworldHandler().CreateFolderFromUrl(AniworldUrl, root);

        Assert.Equal(Path.Combine(root, "Sternenfeuer Akademie"), folder);
        // Ordinal ordering makes the check independent of the file system's order. Each season
        // gets a two-digit folder, plus one per further language pair, for example "01 ja-de". The
        // movie gets no folder.
        Assert.Equal(["01", "01 ja-de", "01 ja-en", "02", "02 ja-de"], Directory.GetDirectories(folder!).Select(Path.GetFileName).Order(StringComparer.Ordinal));
        Assert.Equal(["folder.jpg", "info.txt", "info_aniworld.json"], Directory.GetFiles(folder!).Select(Path.GetFileName).Order(StringComparer.Ordinal));
        Assert.Equal("Sternenfeuer Akademie", Assert.Single(Logic.GetLocalShowInfo(folder!, EInfoType.aniworld)).Title);

        // Only Japanese audio with English subtitles is kept, so the special, which is only "de",
        // and the other pairs produce no folders.
        var filtered = new BSHandler().CreateFolderFromUrl(BsUrl, Path.Combine(root, "filtered"), [new LanguagePair(Japanese, English)]);
        Assert.Equal(["01 ja-en"], Directory.GetDirectories(filtered!).Select(Path.GetFileName));
        // An unknown show creates no folder and returns null.
        Assert.Null(new AniworldHandler().CreateFolderFromUrl("https://aniworld.to/anime/stream/unbekannt", root));
    }

    [Fact]
    public void CreateShowInfoWritesSitesInfoFile()
    {
        new BSHandler().CreateShowInfo(BsUrl, root);

        // The handler writes info_bs.json directly into the target directory.
        var info = ShowInfo.Load(Path.Combine(root, "info_bs.json"), Logic.SerializerOptions);
        Assert.Equal((BsUrl, 2), (info.Url, info.Seasons[1].Episodes.Count));
    }

    [Fact]
    public void CompareReportsMissingFoldersFilesAndEpisodes()
    {
        var folder = new AniworldHandler().CreateFolderFromUrl(AniworldUrl, root)!;
        Directory.Delete(Path.Combine(folder, "02"));
        File.Delete(Path.Combine(folder, "info.txt"));
        // The upper-case extension checks that an existing episode file is still matched.
        File.WriteAllText(Path.Combine(folder, "01", "S01E01 Der erste Tag.MKV"), "");
        var ignoreList = new IgnoreList { new IgnoreListEntry(root + "/Sternenfeuer Akademie/01") { EpisodeNr = 2 } };
        var logic = new Logic(Path.Combine(root, "elsewhere"));
        // BasePath is set after construction, so Compare searches root and not the constructor's
        // path.
        logic.BasePath = root;

        var result = logic.Compare("Sternenfeuer Akademie", ECompareType.full, EInfoType.all, ignoreList, []);
        Assert.Equal(("Sternenfeuer Akademie", true), (result.ShowTitle, result.IsFolderFound));
        // The deleted "02" folder is reported as a season issue, and the deleted info.txt as a
        // structure issue.
        Assert.Equal([Path.Combine(folder, "02")], result.SeasonStructureIssues);
        Assert.Equal([Path.Combine(folder, "info.txt")], result.StructureIssues);
        // In "01", episode 1 has a file and episode 2 is ignored, so no "de" block appears. The
        // ja-de folders are empty, so every one of their episodes is listed.
        Assert.Equal(["1 Japanese-German: 1,2,3", "1 Japanese-English: 1", "2 Japanese-German: 1,2"],
            result.EpisodeBlocks.Select(x => $"{x.SeasonNr} {x.LanguagePair}: {string.Join(",", x.Episodes.Select(y => y.Nr))}"));
        Assert.Equal(Path.Combine(folder, "01 ja-de"), result.EpisodeBlocks[0].Path);

        var filtered = logic.Compare("Sternenfeuer Akademie", ECompareType.full, EInfoType.aniworld, ignoreList, [new LanguagePair(Japanese, English)]);
        // The removed "02" folder is not a ja-en folder, so the filter leaves no season issue.
        Assert.Empty(filtered.SeasonStructureIssues);
        Assert.Equal((1, English), (Assert.Single(filtered.EpisodeBlocks).SeasonNr, filtered.EpisodeBlocks[0].LanguagePair.SubtitleLanguage));
        // A structure-only comparison lists no missing episodes.
        Assert.Empty(logic.Compare("Sternenfeuer Akademie", ECompareType.structure, EInfoType.all, ignoreList, []).EpisodeBlocks);
    }

    [Fact]
    public void GetSeriesByGenreWalksAllGenrePages()
    {
        var shows = new AniworldHandler().GetSeriesByGenre("Action");

        // The three shows are spread over several genre pages.
        Assert.Equal(3, shows.Count);
        Assert.Equal("Kleiner Drache", shows["https://aniworld.to/anime/stream/kleiner-drache"]);
        // An unknown genre gives an empty result, not null.
        Assert.Empty(new AniworldHandler().GetSeriesByGenre("Western"));
    }
}
