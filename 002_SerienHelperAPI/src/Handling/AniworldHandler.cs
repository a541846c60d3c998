/*
 * Scrapes a show from the aniworld.to website into a ShowInfo and lists the shows of a genre.
 * GetShowInfo downloads the show page and hands it to GetShowInfoFromHtml. That method reads the
 * show fields with regular expressions and builds one Season per season link. It then downloads
 * each season page to build its episodes, and optionally each episode page for its description.
 * GetSeriesByGenre walks the numbered genre pages with HtmlAgilityPack and collects show links
 * until a page fails.
 */
using SerienHelper.API.DataModel;
using SerienHelper.API.Enum;
using SerienHelper.API.Interfaces;
using SerienHelper.API.LanguageHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace SerienHelper.API.Handling
{
    public class AniworldHandler : BaseWebsiteHandler, IHandler, IFilterableListingHandler
    {
        /// <summary>
        /// Season, episode and cover URLs scraped below are root-relative, so this value is
        /// prepended to each of them.
        /// </summary>
        public override string BaseUrl { get; set; } = "https://aniworld.to";

        /// <summary>
        /// The handler's own EInfoType value, which callers can use to tell which site a ShowInfo
        /// came from.
        /// </summary>
        public override EInfoType? InfoType { get; set; } = EInfoType.aniworld;

        public override ShowInfo? GetShowInfo(string url, bool getEpisodeDesc = true)
        {
            using WebClient client = new();
            client.Headers.Add("Accept-Language", "de-de,de;q=0.8,en-us;q=0.5,en;q=0.3");
            string html;
            try
            {
                // Any download failure, such as a bad URL or an HTTP error, ends the call with
                // null rather than an exception.
                html = client.DownloadString(url);
            }
            catch
            {
                return null;
            }
            return GetShowInfoFromHtml(html, url, getEpisodeDesc);
        }

        public override string GetShowInfoFilename()
        {
            // BaseWebsiteHandler.SaveShowInfo writes the JSON under this name, and
            // GetLocalShowInfo later selects the file because its name contains "aniworld".
            return "info_aniworld.json";
        }

        /// <summary>
        /// Regex scraping of the show page; a pattern that does not match leaves its field as an
        /// empty string or empty list. ImageUrl is prefixed with BaseUrl, and empty when the page
        /// has no cover.
        /// </summary>
        public override ShowInfo GetShowInfoFromHtml(string html, string url, bool getEpisodeDesc = true)
        {
            // Without RegexOptions.Singleline the '.' in these single-value patterns does not
            // cross line breaks, so each needs its markers on one line of the HTML. An unmatched
            // Match yields "" from Groups[1].Value.
            var showTitleMatch = Regex.Match(html, "class=\"series-title\".*?<span>(.*?)</span>", RegexOptions.Multiline);
            var descMatch = Regex.Match(html, "data-full-description=\"(.*?)\">");
            var coverMatch = Regex.Match(html, "class=\"seriesCoverBox\".*?<img.*?data-src=\"(.*?)\"");
            var startDateMatch = Regex.Match(html, "itemprop=\"startDate\">.*?<a.*?>.*?(\\d\\d\\d\\d).*?</a>");
            var endDateMatch = Regex.Match(html, "itemprop=\"endDate\">.*?<a.*?>.*?(\\d\\d\\d\\d).*?</a>");
            var regieMatchColl = Regex.Matches(html, "itemprop=\"director\".*?itemprop=\"name\">(.*?)</span>");
            var artistsMatchColl = Regex.Matches(html, "itemprop=\"actor\".*?itemprop=\"name\">(.*?)</span>");
            var producerColl = Regex.Matches(html, "itemprop=\"creator\".*?itemprop=\"name\">(.*?)</span>");
            var genreColl = Regex.Matches(html, "itemprop=\"genre\">(.*?)</a>");

            var showInfo = new ShowInfo()
            {
                Title = showTitleMatch.Groups[1].Value,
                Description = descMatch.Groups[1].Value,
                Url = url,
                ImageUrl = coverMatch.Success ? BaseUrl + coverMatch.Groups[1].Value : "",
                ProductionStart = startDateMatch.Groups[1].Value,
                ProductionEnd = endDateMatch.Groups[1].Value,
                Regie = regieMatchColl.Select(x => x.Groups[1].Value).ToList(),
                Artists = artistsMatchColl.Select(x => x.Groups[1].Value).ToList(),
                Producer = producerColl.Select(x => x.Groups[1].Value).ToList(),
                Genre = genreColl.Select(x => x.Groups[1].Value).ToList()
            };

            // Singleline lets the season list span many lines. If the "Staffeln:" block is
            // missing, the inner match runs on "" and the show gets no seasons.
            var staffelHtml = Regex.Match(html, "Staffeln:(.*?)</ul>", RegexOptions.Singleline);
            var seasonColl = Regex.Matches(staffelHtml.Groups[1].Value, "href=\"(.*?)\".*?title=\"(.*?)\".*?>(.*?)</a>");

            showInfo.Seasons = seasonColl.Select(x =>
                new Season
                {
                    Url = BaseUrl + x.Groups[1].Value,
                    Title = x.Groups[2].Value,
                    Nr = int.TryParse(x.Groups[3].Value, out int seasonNr) ? seasonNr : 0,
                    SeasonType = int.TryParse(x.Groups[3].Value, out seasonNr) ? Season.ESeasonType.Season : Season.ESeasonType.Movie,
                }
            ).ToList();


            // Each season page is fetched with a fresh client, and that client is reused for the
            // season's episode pages.
            foreach (var season in showInfo.Seasons)
            {
                using WebClient seasonWebClient = new();
                string? seasonHtml = null;
                try
                {
                    seasonHtml = seasonWebClient.DownloadString(season.Url);
                }
                catch
                {
                    Console.WriteLine("Could'nt get season html " + season.Url);
                    // A season whose page cannot be downloaded stays in the result with no
                    // episodes added here.
                    continue;
                }
                var episodeBlockHtml = Regex.Match(seasonHtml, "class=\"seasonEpisodesList\"(.*?)</table>", RegexOptions.Singleline);
                var episodeMatchColl = Regex.Matches(episodeBlockHtml.Groups[1].Value, "itemprop=\"episode\"(.*?)</tr>", RegexOptions.Singleline);
                for (int i = 0; i < episodeMatchColl.Count; i++)
                {
                    var episode = episodeMatchColl[i];
                    var episodeTitleMatch = Regex.Match(episode.Groups[1].Value, "\"seasonEpisodeTitle\".*?<strong>(.*?)</strong>.*?<span>(.*?)</span>", RegexOptions.Singleline);
                    var episodeLanguageMatchColl = Regex.Matches(episode.Groups[1].Value, "class=\"flag\".*?src=\".*?/img/(.*?)\\.svg", RegexOptions.Singleline);
                    var episodeUrlMatch = Regex.Match(episode.Groups[1].Value, "<a.*?href=\"(.*?)\".*?>", RegexOptions.Singleline);
                    // The explicit episodeNumber meta value is preferred. When it is absent, the
                    // row position is used below.
                    var episodeNrMatch = Regex.Match(episode.Groups[1].Value, "<meta\\s+itemprop=\"episodeNumber\"\\s+content=\"([0-9]+)\"", RegexOptions.Singleline);

                    List<LanguagePair> languages = [];

                    foreach (Match langmatch in episodeLanguageMatchColl)
                    {
                        // The flag image name is split on '-', with the audio key first and the
                        // subtitle key second. For example "ab-cd" gives audio "ab" and subtitles
                        // "cd", while "ab" alone passes an empty subtitle key.
                        string[] langKeys = langmatch.Groups[1].Value.ToLower().Split('-');
                        string audioLangKey = langKeys[0];
                        Language subLang = LanguageHandling.Language.GetLanguage(langKeys.Length >= 2 ? langKeys[1] : "", LanguageHandling.Language.ELanguageCodeType.All)!;
                        Language? audioLang = LanguageHandling.Language.GetLanguage(audioLangKey, LanguageHandling.Language.ELanguageCodeType.All);
                        // A flag whose audio key resolves to no Language is dropped.
                        if (audioLang != null)
                        {
                            LanguagePair lp = new(audioLang, subLang);
                            // Repeated flags in one row are kept once, according to LanguagePair's
                            // equality.
                            if (!languages.Contains(lp))
                            {
                                languages.Add(lp);
                            }
                        }
                    }

                    string description = "";
                    // Each requested description costs one extra download per episode. A failed
                    // fetch is logged and leaves the description empty.
                    if(getEpisodeDesc)
                    {
                        var episodeUrl = BaseUrl + episodeUrlMatch.Groups[1].Value;
                        try
                        {
                            string episodeHtml = seasonWebClient.DownloadString(episodeUrl);
                            var episodeDescriptionMatch = Regex.Match(episodeHtml, "itemprop=\"description\".*?>(.*?)</p>");
                            description = episodeDescriptionMatch.Groups[1].Value;
                        }
                        catch
                        {
                            Console.WriteLine("Couldn't get Episode description " + episodeUrl);
                        }
                    }

                    season.Episodes.Add(
                        new Episode()
                        {
                            Nr = int.TryParse(episodeNrMatch.Groups[1].Value, out int nr) ? nr : i + 1,
                            Title = episodeTitleMatch.Groups[1].Value,
                            AlternateTitle = episodeTitleMatch.Groups[2].Value,
                            Url = BaseUrl + episodeUrlMatch.Groups[1].Value,
                            Languages = languages,
                            Description = description,
                            Season = season
                        }
                    );
                }
            }

            return showInfo;

        }

        /// <summary>
        /// Pages are requested as BaseUrl/genre/{genre}/1, /2 and so on, up to page 999. The result
        /// maps absolute show URL to the h3 title text.
        /// </summary>
        public Dictionary<string, string> GetSeriesByGenre(string genre)
        {
            Dictionary<string, string> foundResults = [];
            WebClient client = new();
            client.Headers.Add("Accept-Language", "de-de,de;q=0.8,en-us;q=0.5,en;q=0.3");
            var url = BaseUrl + "/genre/" + genre;

            for (int i = 1; i < 1000; i++)
            {
                try
                {
                    var html = client.DownloadString(url + "/" + i.ToString());
                    HtmlAgilityPack.HtmlDocument htmldoc = new HtmlAgilityPack.HtmlDocument();
                    htmldoc.LoadHtml(html);
                    var listContainer = htmldoc.DocumentNode.Descendants().FirstOrDefault(x => x.HasClass("seriesListContainer"));
                    // A page without the list container adds nothing, and the loop goes on to the
                    // next page.
                    if (listContainer != null)
                    {
                        if (listContainer.HasChildNodes)
                        {
                            foreach (var childNode in listContainer.ChildNodes)
                            {
                                // Only children holding an <a> that in turn holds an <h3> count as
                                // show entries. Other nodes, such as whitespace text, are skipped.
                                var aNode = childNode.ChildNodes.FirstOrDefault(x => x.Name == "a");
                                if (aNode != null)
                                {
                                    var h3Node = aNode.ChildNodes.FirstOrDefault(x => x.Name == "h3");
                                    if (h3Node != null)
                                    {
                                        string showUrl = aNode.GetAttributeValue("href", "");
                                        // Relative hrefs such as "/anime/x" are made absolute with
                                        // BaseUrl, while absolute ones are kept as they are.
                                        if (!Uri.IsWellFormedUriString(showUrl, UriKind.Absolute))
                                        {
                                            showUrl = BaseUrl + showUrl;
                                        }
                                        // A show listed twice, on one page or across pages, is
                                        // kept once.
                                        foundResults.TryAdd(showUrl, h3Node.InnerText);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // The first page that fails to download or parse ends the walk. This is how
                    // the loop stops once it runs past the last genre page.
                    break;
                }
            }

            return foundResults;
        }
    }
}
