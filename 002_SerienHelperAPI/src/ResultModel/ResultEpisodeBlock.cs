using SerienHelper.API.DataModel;
using SerienHelper.API.LanguageHandling;

namespace SerienHelper.API.ResultModel;

/// <summary>
/// The missing episodes of one season folder in one language.
/// </summary>
public class ResultEpisodeBlock
{
    public int SeasonNr { get; set; }
    public LanguagePair LanguagePair { get; set; }
    public string Path { get; set; } = "";
    public string Title { get; set; } = "";
    public List<Episode> Episodes { get; set; } = [];
}
