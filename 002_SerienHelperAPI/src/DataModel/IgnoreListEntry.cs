/*
 * One ignored path, optionally narrowed to one episode number inside it.
 */
namespace SerienHelper.API.DataModel;

public class IgnoreListEntry
{
    public IgnoreListEntry(string path)
    {
        Path = path;
    }

    public string Path { get; set; }
    public int? EpisodeNr { get; set; }

    /// <summary>
    /// An entry without a number stands for the whole folder.
    /// </summary>
    public bool IsEpisode { get => EpisodeNr != null; }
    public override string ToString()
    {
        if (EpisodeNr != null)
        {
            return $"Path:{Path} Nr:{EpisodeNr}";
        }
        return $"Path:{Path}";
    }
}
