/*
 * Keeps a JSON-backed list of ignored folders and episodes. The list remembers the file it came
 * from so that Save can write it back. HasEntry tests a folder, or one episode in it, against the
 * stored entries.
 */
using System.IO;
using System.Text.Json;

namespace SerienHelper.API.DataModel;

public class IgnoreList : List<IgnoreListEntry>
{
    public string Path { get; set; } = "";

    public IgnoreList()
    {
    }

    public IgnoreList(string path)
    {
        this.Path = path;
    }

    /// <summary>
    /// A missing file, or a file holding JSON null, yields an empty list bound to path. Either way
    /// Path is set after loading.
    /// </summary>
    public static IgnoreList Load(string path)
    {
        if (File.Exists(path))
        {
            // System.Text.Json reads and writes a List subclass as a plain JSON array, so Path is
            // never stored in the file.
            var tmp = JsonSerializer.Deserialize<IgnoreList>(File.ReadAllText(path));
            if (tmp != null)
            {
                tmp.Path = path;
                return tmp;
            }
        }
        return new IgnoreList(path);
    }

    /// <summary>
    /// With no argument, it writes back to the path the list was loaded from.
    /// </summary>
    public void Save(string path = null)
    {
        if (path == null)
        {
            path = this.Path;
        }
        File.WriteAllText(path, JsonSerializer.Serialize(this));
    }

    /// <summary>
    /// Joins basePath and searchPath and turns backslashes into slashes. With episodeNr it matches
    /// only episode entries with that number, otherwise only folder entries. A stored Path matches
    /// when it contains the joined path or starts with searchPath as passed.
    /// </summary>
    public bool HasEntry(string basePath, string searchPath, int? episodeNr = null)
    {
        string absolutePath = System.IO.Path.Combine(basePath, searchPath);
        absolutePath = absolutePath.Replace("\\", "/");

        if (episodeNr != null)
        {
            return this.Any(x => x.IsEpisode && x.EpisodeNr == episodeNr && (x.Path.Contains(absolutePath) || x.Path.StartsWith(searchPath)));
        }

        return this.Any(x => x.IsEpisode == false && (x.Path.Contains(absolutePath) || x.Path.StartsWith(searchPath)));

    }
}
