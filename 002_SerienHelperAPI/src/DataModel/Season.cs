using SerienHelper.API.LanguageHandling;

namespace SerienHelper.API.DataModel;

/// <summary>
/// One season of a show. SeasonType decides how its folder is named, and None gets no folder at
/// all.
/// </summary>
public class Season
{
    public enum ESeasonType
    {
        None,
        Season,
        Special,
        Movie
    }

    public int Nr { get; set; }
    public ESeasonType SeasonType { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Url { get; set; } = "";
    public string ImageUrl { get; set; } = "";
    public string ProductionStart { get; set; } = string.Empty;
    public string ProductionEnd { get; set; } = string.Empty;
    public List<Episode> Episodes { get; set; } = new List<Episode>();

    /// <summary>
    /// Distinct compares Language references; SubtitleLanguages can include null when some pairs
    /// have no subtitles.
    /// </summary>
    public List<Language> AudioLanguages => this.Episodes.SelectMany(x => x.Languages).Select(x => x.AudioLanguage).Distinct().ToList();
    public List<Language> SubtitleLanguages => this.Episodes.SelectMany(x => x.Languages).Select(x => x.SubtitleLanguage).Distinct().ToList();

    /// <summary>
    /// Method to get all languages of the season independant of the episodes
    /// This should filter the language only if a language does not apper in any episode
    /// </summary>
    /// <param name="languageFilter"> Filter of the languages to return</param>
    /// <returns>List of availabale languages for the season</returns>
    public List<LanguagePair> GetLanguages(List<LanguagePair> languageFilter = null)
    {
        var tmpList = new List<LanguagePair>();

        foreach (var episode in this.Episodes)
        {
            foreach (var language in episode.Languages)
            {
                if (languageFilter == null || languageFilter.Count == 0 || languageFilter.Contains(language))
                {
                    // Checked by value through LanguagePair.Equals, because the struct hash cannot
                    // be trusted for set-based deduplication.
                    if(tmpList.Where(x=>x.Equals(language)).Any()==false)
                    {
                        tmpList.Add(language);
                    }
                }
            }
        }
        return tmpList;
    }

    /// <summary>
    /// Returns all possible folder for current season from the given language filter
    /// </summary>
    /// <param name="baseFolderPath">the base folder path where the season would be put into</param>
    /// <param name="languageFilter">Filter of the languages to return folder for</param>
    /// <returns>dictionary of possible path and their language.</returns>
    public Dictionary<string, LanguagePair> GetPossiblePaths(string baseFolderPath, List<LanguagePair> languageFilter = null)
    {
        Dictionary<string, LanguagePair> retVal = new Dictionary<string, LanguagePair>();
        var languages = this.GetLanguages(languageFilter);
        foreach (var language in languages)
        {
            var path = GetSeasonPath(baseFolderPath, language);

            if (!string.IsNullOrWhiteSpace(path))
            {
                retVal[path] = language;
            }
        }
        
        return retVal;
    }
    
    /// <summary>
    /// German audio takes no suffix, and so does any subtitle with it. Other audio adds "
    /// &lt;audio&gt;" plus "-&lt;subtitle&gt;", giving for example "02 en-de" or "special ja".
    /// </summary>
    public string GetSeasonPath(string baseFolderPath, LanguagePair languagePair)
    {
        string subTitle = languagePair.SubtitleLanguage != null ? "-" + languagePair.SubtitleLanguage.TwoLetterCode : "";
        string audioTitle = languagePair.AudioLanguage.Equals(Language.German) ? "" : " " + languagePair.AudioLanguage.TwoLetterCode + subTitle;

        if (this.SeasonType == ESeasonType.Season)
        {
            return Path.Combine(baseFolderPath, this.Nr.ToString("D2") + audioTitle);
        }
        if (this.SeasonType == ESeasonType.Special)
        {
            return Path.Combine(baseFolderPath, "special" + audioTitle);
        }
        // A None or Movie season has no folder.
        return null;
    }
}
