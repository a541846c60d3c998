/*
 * Implementers build a ShowInfo from a URL, or from HTML plus its URL, and name its file.
 */
using SerienHelper.API.DataModel;

namespace SerienHelper.API.Interfaces;

public interface IHandler
{
    public ShowInfo GetShowInfo(string url, bool getEpisodeDesc = true);

    public ShowInfo GetShowInfoFromHtml(string html, string url, bool getEpisodeDesc = true);

    public string GetShowInfoFilename();
}
