/*
 * Holds one episode's number, titles, links and available language pairs, plus a back reference to
 * its Season that JSON skips. It also builds the SxxEyy-style tag used for the episode's file.
 */
using SerienHelper.API.LanguageHandling;
using System.Text.Json.Serialization;

namespace SerienHelper.API.DataModel;

public class Episode
{
    public int Nr { get; set; }
    public string Title { get; set; } = string.Empty;
    public string AlternateTitle { get; set; } = string.Empty;
    /// <summary>
    /// Falls back to AlternateTitle when Title is null, empty or whitespace; the result can still
    /// be empty.
    /// </summary>
    public string DisplayTitle
    {
        get
        {
            if (string.IsNullOrWhiteSpace(Title))
            {
                return AlternateTitle;
            }
            return Title;
        }

    }
    public string Description { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public string ImageUrl { get; set; } = string.Empty;

    public List<LanguagePair> Languages { get; set; } = new List<LanguagePair>();

    /// <summary>
    /// Season.Episodes already contains this episode, so serializing this back reference would
    /// loop; JsonIgnore keeps it out.
    /// </summary>
    [JsonIgnore]
    public Season Season { get; set; }

    /// <summary>
    /// Season 2, episode 5 gives S02E05; any other season type gives just E05. D2 pads to two
    /// digits, and 123 stays 123.
    /// </summary>
    public string GetEpisodeFileIdentifier(Season season)
    {
        return (season.SeasonType == DataModel.Season.ESeasonType.Season ? "S" + season.Nr.ToString("D2") : "") + "E" + this.Nr.ToString("D2");
    }
    
    public override string ToString()
    {
        return $"Nr: {Nr} Title: {Title}";
    }
}
