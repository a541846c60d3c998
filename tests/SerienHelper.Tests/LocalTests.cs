/*
 * Tests the jobs that work on local files only: an ignore list saved and loaded again, info files
 * read and narrowed by site, the handler picked from a URL or an info type, the early stops of
 * Compare, and the rewriting of all paths in a report to another root and separator.
 */
using SerienHelper.API;
using SerienHelper.API.DataModel;
using SerienHelper.API.Enum;
using SerienHelper.API.Handling;
using SerienHelper.ViewModel;

namespace SerienHelper.Tests;

/// <summary>
/// The jobs that need no site: ignore list, local show infos, handler choice, the report model.
/// </summary>
public class LocalTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test gets its own temporary
    /// folder, which Dispose deletes with everything in it.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory("serienhelper").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public void IgnoreListSavesLoadsAndMatchesFolderAndEpisodeEntries()
    {
        var path = Path.Combine(root, "ignore.json");
        // A path with no file yet gives an empty list, and Save later writes to that same path.
        var list = IgnoreList.Load(path);
        Assert.Empty(list);
        list.Add(new IgnoreListEntry("Show/02"));
        // The entry holds an absolute path under root, yet it is expected to match the relative
        // query "Show/01". With EpisodeNr 3 it matches only that episode: no episode or episode 4
        // gives false.
        list.Add(new IgnoreListEntry(root + "/Show/01") { EpisodeNr = 3 });
        list.Save();

        var loaded = IgnoreList.Load(path);
        Assert.Equal(2, loaded.Count);
        Assert.True(loaded.HasEntry(root, "Show/02"));
        Assert.False(loaded.HasEntry(root, "Show/01"));
        Assert.True(loaded.HasEntry(root, "Show/01", 3));
        Assert.False(loaded.HasEntry(root, "Show/01", 4));
        // A folder entry without an episode number is expected not to match a query for one of its
        // episodes.
        Assert.False(loaded.HasEntry(root, "Show/02", 3));
    }

    [Fact]
    public void LocalShowInfosAreNarrowedBySite()
    {
        foreach (var (show, file) in new[] { ("A", "info_aniworld.json"), ("A", "info_bs.json"), ("B", "info_sto.json") })
        {
            Directory.CreateDirectory(Path.Combine(root, show));
            // Each info file has its own file name as title, so the asserts can tell which file
            // was read.
            File.WriteAllText(Path.Combine(root, show, file), "{\"Title\":\"" + file + "\",\"Seasons\":[{\"Nr\":1,\"Episodes\":[{\"Nr\":1}]}]}");
        }
        var showA = Path.Combine(root, "A");

        Assert.Equal(2, Logic.GetLocalShowInfo(showA, EInfoType.all).Count);
        Assert.Equal("info_bs.json", Assert.Single(Logic.GetLocalShowInfo(showA, EInfoType.bs)).Title);
        // Two files from folder A and one from folder B give 3.
        Assert.Equal(3, Logic.GetAllLocalShowInfos(root, EInfoType.all).Count);
        Assert.Equal("info_sto.json", Assert.Single(Logic.GetAllLocalShowInfos(root, EInfoType.sto)).Title);
        var aniworld = Assert.Single(new AniworldHandler().GetLocalShowInfos(showA, EInfoType.aniworld));
        Assert.Equal(1, aniworld.Seasons[0].Episodes[0].Nr);
    }

    [Fact]
    public void HandlerIsChosenBySiteOfUrlOrInfoType()
    {
        Assert.IsType<BSHandler>(Logic.GetHandler("https://bs.to/serie/Show"));
        Assert.IsType<STOHandler>(Logic.GetHandler("https://s.to/serie/stream/show"));
        Assert.IsType<AniworldHandler>(Logic.GetHandler("https://aniworld.to/anime/stream/show"));
        // A host with no handler gives null.
        Assert.Null(Logic.GetHandler("https://example.org/show"));

        Assert.IsType<BSHandler>(Logic.GetHandler(EInfoType.bs));
        Assert.IsType<STOHandler>(Logic.GetHandler(EInfoType.sto));
        Assert.IsType<AniworldHandler>(Logic.GetHandler(EInfoType.aniworld));
        // EInfoType.all names no single site, so no handler is expected.
        Assert.Null(Logic.GetHandler(EInfoType.all));

        // Each URL is paired with its handler in input order, and an unknown URL stays in the list
        // with null.
        var handlers = Logic.GetHandlers(["https://bs.to/serie/Show", "https://example.org/show"]);
        Assert.IsType<BSHandler>(handlers[0].Item2);
        Assert.Equal("https://example.org/show", handlers[1].Item1);
        Assert.Null(handlers[1].Item2);
    }

    [Fact]
    public void CompareStopsAtMissingFolderAndAtFolderWithoutInfoFile()
    {
        var logic = new Logic(root);
        var missing = logic.Compare("Missing", ECompareType.full, EInfoType.all, new IgnoreList(), []);
        Assert.False(missing.IsFolderFound);
        // FolderPath is root joined with the name even when the folder does not exist.
        Assert.Equal(Path.Combine(root, "Missing"), missing.FolderPath);

        Directory.CreateDirectory(Path.Combine(root, "Empty"));
        // The folder exists but has no info file, so both lists of show infos are expected to stay
        // empty.
        var empty = logic.Compare("Empty", ECompareType.full, EInfoType.all, new IgnoreList(), []);
        Assert.True(empty.IsFolderFound);
        Assert.Empty(empty.LocalShowInfos);
        Assert.Empty(empty.ExternalShowInfos);
    }

    [Fact]
    public void ConvertPathsRewritesEveryPathOfReport()
    {
        var report = new OutputViewModel
        {
            CompareFolder = @"D:\TV",
            FoldersNotFoundPaths = [@"D:\TV\Gone"],
            ShowInfoNotFoundPaths = [@"D:\TV\NoInfo"],
            StructureIssues = [new StructureIssueViewModel { Path = @"D:\TV\Show", StructureIssues = [@"D:\TV\Show\info.txt"], SeasonStructureIssues = [@"D:\TV\Show\01"] }],
            EpisodesBlocks = [new EpisodesBlockViewModel { Path = @"D:\TV\Show", EpisodeBlocks = [new EpisodeBlockViewModel { Path = @"D:\TV/Show\02" }] }]
        };

        // Replaces the root D:\TV with /mnt/tv and turns the separators into "/" in every path of
        // the report.
        report.ConvertPaths(@"D:\TV", "/mnt/tv", "/");

        Assert.Equal("/mnt/tv", report.CompareFolder);
        Assert.Equal(["/mnt/tv/Gone"], report.FoldersNotFoundPaths);
        // The count follows the list it belongs to: one path gives 1.
        Assert.Equal(1, report.ShowInfoNotFoundCount);
        Assert.Equal(["/mnt/tv/NoInfo"], report.ShowInfoNotFoundPaths);
        var issue = report.StructureIssues[0];
        Assert.Equal(("/mnt/tv/Show", "/mnt/tv/Show/info.txt", "/mnt/tv/Show/01"), (issue.Path, issue.StructureIssues[0], issue.SeasonStructureIssues[0]));
        Assert.Equal("/mnt/tv/Show", report.EpisodesBlocks[0].Path);
        Assert.Equal("/mnt/tv/Show/02", report.EpisodesBlocks[0].EpisodeBlocks[0].Path);
    }
}
