/*
 * Compares local show folders with the current listings on the streaming sites. Compare reads the
 * info JSON files saved in a show folder and fetches each show again through the handler its URL
 * selects. It then reports missing season folders, missing info.txt or folder.jpg, and, for a full
 * compare, episodes with no matching local video file. File paths are resolved against BasePath.
 * The static members supply the shared JSON options, local info loading and URL- or type-based
 * handler lookup.
 */
using HtmlAgilityPack;
using SerienHelper.API.DataModel;
using SerienHelper.API.Enum;
using SerienHelper.API.Handling;
using SerienHelper.API.Interfaces;
using SerienHelper.API.LanguageHandling;
using SerienHelper.API.ResultModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SerienHelper.API
{
    public class Logic(string basePath)
    {
        public string BasePath { get; set; } = basePath;
        /// <summary>
        /// Matched against the end of each file name without regard to case, so "EP.MKV" is counted
        /// as a video file too.
        /// </summary>
        public static List<string> VideoFileTypes { get; set; } = [
            "mp4",
            "m4v",
            "mkv",
            "webm",
            "avi",
            "mov",
            "flv",
            "f4v",
            "wmv",
            "asf",
            "mts",
            "mpg",
            "mpeg",
            "3gp",
            "3g2",
            "ogv",
            "vob",
            "divx",
            "amv"
        ];
        /// <summary>
        /// Shared by all handlers and by local loading, so saved and loaded JSON use the same
        /// Language-as-code format.
        /// </summary>
        public static JsonSerializerOptions SerializerOptions = new JsonSerializerOptions()
        {
            Converters = { new LanguageKeyConverter() },
            WriteIndented = true
        };

        public static List<ShowInfo> GetLocalShowInfo(string folderPath, Enum.EInfoType infoType)
        {
            List<ShowInfo> localInfoList = [];
            var infoFiles = Directory.GetFiles(folderPath, "info*.json").ToList();

            if (infoType != Enum.EInfoType.all)
            {
                infoFiles.RemoveAll(x => !Path.GetFileName(x).Contains(infoType.ToString()));
            }

            foreach (var file in infoFiles)
            {
                localInfoList.Add(ShowInfo.Load(file, SerializerOptions));
            }

            return localInfoList;
        }

        /// <summary>
        /// Scans only the direct subfolders of folderPath, one show per folder. Info files lying
        /// directly in folderPath are not read.
        /// </summary>
        public static List<ShowInfo> GetAllLocalShowInfos(string folderPath, EInfoType infoType)
        {
            List<ShowInfo> allLocalInfoList = [];
            var serieFolders = Directory.GetDirectories(folderPath);

            foreach (var serieFolderPath in serieFolders)
            {
                var localInfoList = GetLocalShowInfo(serieFolderPath, infoType);
                allLocalInfoList.AddRange(localInfoList);
            }
            return allLocalInfoList;
        }

        public SerienHelper.API.ResultModel.SingleCompareResult Compare(string folderPath, ECompareType compareType, EInfoType infoType, IgnoreList ignoreList, List<LanguagePair> languageFilter)
        {
            SingleCompareResult result = new();
            // A folderPath equal to BasePath is used as it is. Otherwise it is combined with
            // BasePath, and Path.Combine returns folderPath unchanged when it is rooted.
            var realFolderPath = BasePath == folderPath ? folderPath : Path.Combine(BasePath, folderPath);
            result.FolderPath = realFolderPath;
            if (!Directory.Exists(realFolderPath))
            {
                // The result returned here has IsFolderFound still false. The next early return
                // has it true but no show infos.
                return result;
            }
            result.IsFolderFound = true;
            var localShowInfoList = GetLocalShowInfo(realFolderPath, infoType);
            if (localShowInfoList.Count == 0)
            {
                return result;
            }
            result.LocalShowInfos = localShowInfoList;

            foreach (var localShowInfo in localShowInfoList)
            {
                var url = localShowInfo.Url;
                var handler = GetHandler(url);
                // Every local info triggers a fresh online fetch that includes episode
                // descriptions. An unknown host or a failed fetch skips that info.
                var showInfo = handler?.GetShowInfo(url, true);
                if (showInfo == null)
                {
                    Console.WriteLine("Couldn't get ShowInfo for " + url);
                    continue;
                }
                result.ExternalShowInfos.Add(showInfo);
                var structureIssues = CompareSeasonFolderStructure(showInfo, realFolderPath, languageFilter);
                foreach (var item in structureIssues)
                {
                    // Several info files can point to shows sharing folders, so season folder
                    // issues are added only once. File issues are added without this check.
                    if(!result.SeasonStructureIssues.Contains(item))
                    {
                        result.SeasonStructureIssues.Add(item);
                    }
                }
                result.StructureIssues.AddRange(CompareStructure(showInfo, realFolderPath));

                if (compareType == ECompareType.full)
                {
                    foreach (var season in showInfo.Seasons)
                    {
                        // Episode blocks are added only for ECompareType.full. Other compare types
                        // report structure issues alone.
                        var seasonResults = CompareSeason(season, folderPath, ignoreList, languageFilter);
                        if (seasonResults.Count > 0)
                        {
                            result.EpisodeBlocks.AddRange(seasonResults);
                        }
                    }
                }
            }
            // The title comes from the first fetched show with a non-blank title, or "" when none
            // has one.
            var titleStr = result.ExternalShowInfos.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Title))?.Title;
            result.ShowTitle = !string.IsNullOrWhiteSpace(titleStr) ? titleStr : "";
            return result;
        }

        private List<ResultEpisodeBlock> CompareSeason(Season season, string serieFolderPath, IgnoreList ignoreList, List<LanguagePair> languageFilter)
        {
            List<ResultEpisodeBlock> result = [];
            // Files of regular seasons must start with "S", while movie folders accept any name.
            // Both lists are then narrowed to video extensions.
            string filter = season.SeasonType == Season.ESeasonType.Season ? "S*.*" : "*.*";
            var languages = season.GetLanguages(null);
            foreach (var languagePair in languages)
            {
                // A null or empty filter means all languages. Otherwise only the listed pairs are
                // checked.
                if(languageFilter != null && languageFilter.Count > 0 && !languageFilter.Contains(languagePair))
                {
                    continue;
                }

                var seasonPath = season.GetSeasonPath(serieFolderPath, languagePair);
                if(string.IsNullOrWhiteSpace(seasonPath))
                {
                    continue;
                }
                // Path.Combine returns seasonPath unchanged when it is already rooted.
                var fullSeasonPath = Path.Combine(BasePath, seasonPath);
                if (!Directory.Exists(fullSeasonPath))
                {
                    continue;
                }
                var seasonBlock = new ResultEpisodeBlock() { SeasonNr = season.Nr, LanguagePair = languagePair, Path = fullSeasonPath, Title = season.Title };

                var localEpisodeFiles = Directory.GetFiles(fullSeasonPath, filter)
                    .Where(x => VideoFileTypes.Any(y => x.EndsWith(y, StringComparison.OrdinalIgnoreCase)));
                var externalEpisodeFiles = season.Episodes.Where(x => x.Languages.Contains(languagePair));
                foreach (var episode in externalEpisodeFiles)
                {
                    var identifier = episode.GetEpisodeFileIdentifier(season);
                    // An episode counts as missing when no local video file name starts with its
                    // identifier and it is not on the ignore list for this season path.
                    if(
                        !localEpisodeFiles.Any(x => Path.GetFileName(x).StartsWith(identifier)) &&
                        !ignoreList.HasEntry(BasePath, seasonPath, episode.Nr)
                        )
                    {
                        seasonBlock.Episodes.Add(episode);
                    }
                }
                // Seasons with nothing missing produce no block, so an empty result means
                // everything is present.
                if(seasonBlock.Episodes.Count > 0)
                {
                    result.Add(seasonBlock);
                }
            }
            return result;
        }

        private List<string> CompareSeasonFolderStructure(ShowInfo showInfo, string folderPath, List<LanguagePair> languageFilter)
        {
            var result = new List<string>();
            foreach (var season in showInfo.Seasons)
            {
                // Lists each expected season folder that does not exist, using the same
                // GetPossiblePaths keys as CreateFolderStructure.
                var paths = season.GetPossiblePaths(folderPath, languageFilter);
                foreach (var path in paths)
                {
                    if (!Directory.Exists(path.Key))
                    {
                        result.Add(path.Key);
                    }
                }
            }

            return result;
        }

        private List<string> CompareStructure(ShowInfo showInfo, string folderPath)
        {
            var result = new List<string>();
            // Expects the files CreateFolderFromUrl writes: info.txt when there is a description
            // and folder.jpg when there is an image URL.
            if (!string.IsNullOrWhiteSpace(showInfo.Description))
            {
                var infoFile = Path.Combine(folderPath, "info.txt");
                if(!System.IO.File.Exists(infoFile))
                {
                    result.Add(infoFile);
                }
            }
            if (!string.IsNullOrWhiteSpace(showInfo.ImageUrl))
            {
                var folderImage = Path.Combine(folderPath, "folder.jpg");
                if (!System.IO.File.Exists(folderImage))
                {
                    result.Add(folderImage);
                }
            }
            return result;
        }

        public static BaseWebsiteHandler? GetHandler(string url)
        {
            // "bs.to" is tested before "s.to" because every bs.to URL also contains "s.to" and
            // would otherwise get an STOHandler. Unmatched URLs give null.
            if(url.Contains("bs.to"))
            {
                return new BSHandler();
            }
            else if (url.Contains("aniworld.to"))
            {
                return new AniworldHandler();
            }
            else if (url.Contains("s.to"))
            {
                return new STOHandler();
            }
            return null;
        }

        public static BaseWebsiteHandler? GetHandler(Enum.EInfoType infoType)
        {
            // Each call returns a new handler instance. Values other than bs, aniworld and sto,
            // such as all, give null.
            if (infoType == Enum.EInfoType.bs)
            {
                return new BSHandler();
            }
            else if (infoType == Enum.EInfoType.aniworld)
            {
                return new AniworldHandler();
            }
            else if (infoType == Enum.EInfoType.sto)
            {
                return new STOHandler();
            }
            return null;
        }

        public static List<Tuple<string, BaseWebsiteHandler?>> GetHandlers(List<string> urls)
        {
            // Keeps the input order and pairs unrecognised URLs with null instead of dropping
            // them.
            List<Tuple<string, BaseWebsiteHandler?>> handlerTupleList = [];
            foreach (var url in urls)
            {
                var handler = GetHandler(url);
                handlerTupleList.Add(new Tuple<string, BaseWebsiteHandler?>(url, handler));
            }
            return handlerTupleList;
        }
    }
}
