using SerienHelper.API.DataModel;

namespace SerienHelper.API.ResultModel;

/// <summary>
/// The outcome of comparing one show folder with the live listing of its sites.
/// </summary>
public class SingleCompareResult
{
    public string FolderPath { get; set; } = "";
    public bool IsFolderFound { get; set; }
    public List<ShowInfo> LocalShowInfos { get; set; } = [];
    public List<ShowInfo> ExternalShowInfos { get; set; } = [];
    public List<string> SeasonStructureIssues { get; set; } = [];
    public List<string> StructureIssues { get; set; } = [];
    public List<ResultEpisodeBlock> EpisodeBlocks { get; set; } = [];
    public string ShowTitle { get; set; } = "";
}
