/*
 * Root of a show's data: text metadata, people and genre lists, and the Seasons that hold the
 * Episodes. Every member starts non-null, so JSON that omits a field still leaves an empty string
 * or list.
 */
using SerienHelper.API.LanguageHandling;
using System.Text;
using System.Text.Json;

namespace SerienHelper.API.DataModel;

public class ShowInfo
{
    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public string ImageUrl { get; set; } = string.Empty;
    public string ProductionStart { get; set; } = string.Empty;
    public string ProductionEnd { get; set; } = string.Empty;
    public string Author { get; set; } = string.Empty;
    public List<string> Authors { get; set; } = new List<string>();
    public List<string> Regie { get; set; } = new List<string>();
    public string MainArtist { get; set; } = string.Empty;
    public List<string> Artists { get; set; } = new List<string>();
    public List<string> Producer { get; set; } = new List<string>();
    public List<string> Genre { get; set; } = new List<string>();
    public List<Season> Seasons { get; set; } = new List<Season>();
    
    /// <summary>
    /// Reads the whole file as UTF-8 and deserializes it in one call. A missing file or malformed
    /// JSON throws, and a file holding JSON null returns null.
    /// </summary>
    public static ShowInfo Load(string path, JsonSerializerOptions serializerOptions)
    {
        return JsonSerializer.Deserialize<ShowInfo>(File.ReadAllText(path, Encoding.UTF8), Logic.SerializerOptions);
    }
}
