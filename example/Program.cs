// Example: creates the folders of the shows given by URL in a library folder, then compares every
// show folder of the library with its sites and prints the report as JSON.
using SerienHelper.API;
using SerienHelper.API.DataModel;
using SerienHelper.API.Enum;
using SerienHelper.ViewModel;
using System.Text.Json;

// With no arguments the program prints its usage and ends with exit code 1. The first argument is
// the library folder and any further ones are show URLs.
if (args.Length == 0)
{
    Console.WriteLine("usage: example LIBRARY-FOLDER [SHOW-URL...]");
    return 1;
}
var folder = args[0];
// An existing folder is left as it is, so shows can be added to a library that is already there.
Directory.CreateDirectory(folder);
foreach (var url in args.Skip(1))
{
    var handler = Logic.GetHandler(url);
    // A URL of a site that has no handler gives null. It is reported and skipped, and the other
    // URLs still run.
    if (handler == null)
    {
        Console.WriteLine("No known site for " + url);
        continue;
    }
    handler.CreateFolderFromUrl(url, folder);
}

var logic = new Logic(folder);
// A missing ignore file gives an empty list.
var ignoreList = IgnoreList.Load(Path.Combine(folder, "ignore.json"));
var report = new OutputViewModel { CompareFolder = folder };
foreach (var showFolder in Directory.GetDirectories(folder))
{
    // Each show is looked up by its folder name under the library folder given to Logic.
    var result = logic.Compare(Path.GetFileName(showFolder), ECompareType.full, EInfoType.all, ignoreList, []);
    if (!result.IsFolderFound)
    {
        report.FoldersNotFoundPaths.Add(result.FolderPath);
        continue;
    }
    if (result.LocalShowInfos.Count == 0)
    {
        report.ShowInfoNotFoundPaths.Add(result.FolderPath);
        continue;
    }
    if (result.StructureIssues.Count > 0 || result.SeasonStructureIssues.Count > 0)
    {
        report.StructureIssues.Add(new StructureIssueViewModel { Path = result.FolderPath, StructureIssues = result.StructureIssues, SeasonStructureIssues = result.SeasonStructureIssues });
    }
    if (result.EpisodeBlocks.Count > 0)
    {
        report.EpisodesBlocks.Add(new EpisodesBlockViewModel
        {
            Path = result.FolderPath,
            Title = result.ShowTitle,
            Count = result.EpisodeBlocks.Sum(x => x.Episodes.Count),
            EpisodeBlocks = result.EpisodeBlocks.Select(x => new EpisodeBlockViewModel { SeasonNr = x.SeasonNr, LanguagePair = x.LanguagePair, Title = x.Title, Path = x.Path, Episodes = x.Episodes }).ToList()
        });
    }
}
Console.WriteLine(JsonSerializer.Serialize(report, Logic.SerializerOptions));
return 0;
