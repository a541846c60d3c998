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
    public class BSHandler : BaseWebsiteHandler, IHandler
    {
        public override string BaseUrl { get; set; } = "https://bs.to";

        public override EInfoType? InfoType { get; set; } = EInfoType.bs;

        /// <summary>
        /// Any download failure yields null rather than an exception.
        /// </summary>
        public override ShowInfo? GetShowInfo(string url, bool getEpisodeDesc = true)
        {
            var html = Download(url);
            return html == null ? null : GetShowInfoFromHtml(html, url, getEpisodeDesc);
        }

        public override string GetShowInfoFilename()
        {
            return "info_bs.json";
        }

        /// <summary>
        /// Regex scraping of the show page; a pattern that does not match leaves its field as an
        /// empty string or empty list. bs.to marks no language per episode: each season is fetched
        /// once per code of the language select, and an episode gets the language of every page
        /// that lists it.
        /// </summary>
        public override ShowInfo GetShowInfoFromHtml(string html, string url, bool getEpisodeDesc = true)
        {
            var showTitleMatch = Regex.Match(html, "id=\"sp_left\".*?<h2>(.*?)(<small>|</h2>)", RegexOptions.Singleline);
            var coverMatch = Regex.Match(html, "id=\"sp_right\".*?<img.*?src=\"(.*?)\"", RegexOptions.Singleline);
            var yearsMatch = Regex.Match(GetInfo(html, "Produktionsjahre"), "(\\d\\d\\d\\d)(\\s*-\\s*(\\d\\d\\d\\d))?");

            var showInfo = new ShowInfo()
            {
                Title = showTitleMatch.Groups[1].Value.Trim(),
                Description = GetDescription(html),
                Url = url,
                ImageUrl = coverMatch.Success ? GetAbsoluteUrl(coverMatch.Groups[1].Value) : "",
                ProductionStart = yearsMatch.Groups[1].Value,
                ProductionEnd = yearsMatch.Groups[3].Value,
                Regie = GetInfoNames(html, "Regisseure"),
                Artists = GetInfoNames(html, "Hauptdarsteller"),
                Producer = GetInfoNames(html, "Produzenten"),
                Authors = GetInfoNames(html, "Autoren"),
                Genre = GetInfoNames(html, "Genres")
            };

            // "Specials" is season 0; a numeric link text gives a regular season with that number.
            // The language part of the link is dropped, since each language is fetched below.
            var seasonsHtml = Regex.Match(html, "id=\"seasons\"(.*?)</ul>", RegexOptions.Singleline);
            var seasonColl = Regex.Matches(seasonsHtml.Groups[1].Value, "href=\"/?([^\"]*/\\d+)(/[^/\"]*)?\".*?>(.*?)</a>");
            showInfo.Seasons = seasonColl.Select(x =>
                new Season
                {
                    Url = GetAbsoluteUrl(x.Groups[1].Value),
                    Title = x.Groups[3].Value,
                    Nr = int.TryParse(x.Groups[3].Value, out int seasonNr) ? seasonNr : 0,
                    SeasonType = int.TryParse(x.Groups[3].Value, out seasonNr) ? Season.ESeasonType.Season : Season.ESeasonType.Special,
                }
            ).ToList();

            var selectHtml = Regex.Match(html, "class=\"series-language\"(.*?)</select>", RegexOptions.Singleline);
            var languageCodes = Regex.Matches(selectHtml.Groups[1].Value, "value=\"(.*?)\"").Select(x => x.Groups[1].Value).ToList();

            foreach (var season in showInfo.Seasons)
            {
                foreach (var code in languageCodes)
                {
                    // Codes without a known language pair are skipped, and so is a page that fails.
                    var languagePair = GetLanguagePair(code);
                    var seasonHtml = languagePair == null ? null : Download(season.Url + "/" + code);
                    if (seasonHtml == null)
                    {
                        continue;
                    }
                    var episodeBlockHtml = Regex.Match(seasonHtml, "class=\"episodes\"(.*?)</table>", RegexOptions.Singleline);
                    var episodeMatchColl = Regex.Matches(episodeBlockHtml.Groups[1].Value, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline);
                    foreach (Match episodeMatch in episodeMatchColl)
                    {
                        var episodeNrMatch = Regex.Match(episodeMatch.Groups[1].Value, "<a href=\"([^\"]*)\"[^>]*>\\s*(\\d+)\\s*</a>");
                        if (!episodeNrMatch.Success)
                        {
                            continue;
                        }
                        int nr = int.Parse(episodeNrMatch.Groups[2].Value);
                        var episode = season.Episodes.FirstOrDefault(x => x.Nr == nr);
                        if (episode == null)
                        {
                            var episodeUrl = GetAbsoluteUrl(episodeNrMatch.Groups[1].Value);
                            // One extra request per episode; a failed request leaves the
                            // description empty.
                            var episodeHtml = getEpisodeDesc ? Download(episodeUrl) : null;
                            episode = new Episode()
                            {
                                Nr = nr,
                                Title = Regex.Match(episodeMatch.Groups[1].Value, "<strong>(.*?)</strong>").Groups[1].Value,
                                AlternateTitle = Regex.Match(episodeMatch.Groups[1].Value, "<i>(.*?)</i>").Groups[1].Value,
                                Url = episodeUrl,
                                Description = episodeHtml == null ? "" : GetDescription(episodeHtml),
                                Season = season
                            };
                            season.Episodes.Add(episode);
                        }
                        if (!episode.Languages.Contains(languagePair!.Value))
                        {
                            episode.Languages.Add(languagePair.Value);
                        }
                    }
                }
                season.Episodes = season.Episodes.OrderBy(x => x.Nr).ToList();
            }

            return showInfo;
        }

        /// <summary>
        /// de is German audio, en English audio, des English audio with German subtitles and jps
        /// Japanese audio with English subtitles; any other code gives null.
        /// </summary>
        private static LanguagePair? GetLanguagePair(string code)
        {
            return code switch
            {
                "de" => new LanguagePair(Language.German),
                "en" => new LanguagePair(Language.English),
                "des" => new LanguagePair(Language.English, Language.German),
                "jps" => new LanguagePair(Language.Japanese, Language.English),
                _ => null
            };
        }

        /// <summary>
        /// The first paragraph in the left column: the show's description on a show page, the
        /// episode's on an episode page.
        /// </summary>
        private static string GetDescription(string html)
        {
            return Regex.Match(html, "id=\"sp_left\".*?<p>(.*?)</p>", RegexOptions.Singleline).Groups[1].Value.Trim();
        }

        /// <summary>
        /// The inner html of an info block such as "Genres", or an empty string.
        /// </summary>
        private static string GetInfo(string html, string label)
        {
            return Regex.Match(html, "<span>" + label + "</span>\\s*<p>(.*?)</p>", RegexOptions.Singleline).Groups[1].Value;
        }

        private static List<string> GetInfoNames(string html, string label)
        {
            return Regex.Matches(GetInfo(html, label), "<span>(.*?)</span>").Select(x => x.Groups[1].Value.Trim()).ToList();
        }

        /// <summary>
        /// Links in bs.to pages are relative, with or without a leading slash.
        /// </summary>
        private string GetAbsoluteUrl(string link)
        {
            return BaseUrl + "/" + link.TrimStart('/');
        }

        private static string? Download(string url)
        {
            using WebClient client = new();
            client.Headers.Add("Accept-Language", "de-de,de;q=0.8,en-us;q=0.5,en;q=0.3");
            try
            {
                return client.DownloadString(url);
            }
            catch
            {
                Console.WriteLine("Couldn't get " + url);
                return null;
            }
        }
    }
}
