/*
 * Shared base for the site handlers, turning a show URL into a local folder. CreateFolderFromUrl
 * fetches the ShowInfo through the overridable GetShowInfo and builds the show and season folders.
 * It then saves the info JSON and writes the description and cover image next to them. The virtual
 * scraping members return null or "" here, so a handler that does not override them produces
 * nothing. GetLocalShowInfos reads saved info JSON files back.
 */
using SerienHelper.API.DataModel;
using SerienHelper.API.Interfaces;
using SerienHelper.API.LanguageHandling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using static SerienHelper.API.DataModel.Season;

namespace SerienHelper.API.Handling
{
    public abstract class BaseWebsiteHandler : IHandler
    {
        public virtual string BaseUrl { get; set; } = "";

        public virtual Enum.EInfoType? InfoType { get; set; }

        /// <summary>
        /// Returns the created show folder path, or null when the show cannot be fetched or has a
        /// blank title. The steps run in order: folders, info JSON, info.txt, then folder.jpg. The
        /// folder must exist before the files are written into it.
        /// </summary>
        public string? CreateFolderFromUrl(string url, string to = "", List<LanguagePair>? languageFilter = null)
        {
            var showInfo = GetShowInfo(url);
            if (showInfo == null)
            {
                Console.WriteLine("Couldn't get ShowInfo for " + url);
                return null;
            }

            var folderPath = CreateFolderStructure(showInfo, to, languageFilter);
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                return null;
            }

            //Save ShowInfo
            SaveShowInfo(showInfo, folderPath!);

            //Serie Description
            if (!string.IsNullOrWhiteSpace(showInfo.Description))
            {
                // Logic.CompareStructure later looks for this info.txt whenever the show has a
                // description.
                System.IO.File.WriteAllText(Path.Combine(folderPath, "info.txt"), showInfo.Description);
            }

            //Series Image
            if (!string.IsNullOrWhiteSpace(showInfo.ImageUrl))
            {
                DownloadImage(showInfo, folderPath);
            }
            return folderPath;
        }

        private void SaveShowInfo(ShowInfo showInfo, string to)
        {
            // Logic.SerializerOptions holds the LanguageKeyConverter, so Language values are
            // stored as two-letter codes.
            string showInfoJson = System.Text.Json.JsonSerializer.Serialize(showInfo, Logic.SerializerOptions);

            string showInfoFileName = GetShowInfoFilename();
            // The base GetShowInfoFilename returns "", so a handler that does not override it
            // saves no JSON.
            if (string.IsNullOrWhiteSpace(showInfoFileName))
            {
                Console.WriteLine("No Showinfo filename!");
                return;
            }

            File.WriteAllText(Path.Combine(to, showInfoFileName), showInfoJson);
        }

        public void CreateShowInfo(string url, string to = "")
        {
            if (string.IsNullOrWhiteSpace(to))
            {
                // A blank target becomes "", so Path.Combine yields just the file name, relative
                // to the current directory.
                to = "";
            }
            var showInfo = GetShowInfo(url);
            if (showInfo == null)
            {
                Console.WriteLine("Couldn't create ShowInfo for " + url + " at " + to);
                return;
            }
            SaveShowInfo(showInfo, to);

            Console.WriteLine("ShowInfo " + url + " created at " + to);
        }

        /// <summary>
        /// The folder name is the title with ':' and every invalid path or file-name character
        /// removed. For example "A: B/C" becomes "A BC".
        /// </summary>
        private string? CreateFolderStructure(ShowInfo showInfo, string to = "", List<LanguagePair>? languageFilter = null)
        {
            if(to == null) { to = ""; }
            if (string.IsNullOrWhiteSpace(showInfo.Title))
            {
                return null;
            }
            var fileName = showInfo.Title?.Replace(":", "");
            var invalidChars = Path.GetInvalidPathChars().ToList();
            invalidChars.AddRange(Path.GetInvalidFileNameChars());
            foreach (var item in invalidChars)
            {
                fileName = fileName!.Replace(item.ToString(), "");
            }

            var folderPath = Path.Combine(to, fileName!);
            foreach (var item in Path.GetInvalidPathChars())
            {
                folderPath = folderPath.Replace(item.ToString(), "");
            }
            Directory.CreateDirectory(folderPath);

            foreach (var season in showInfo.Seasons)
            {
                // The keys of GetPossiblePaths are the season folder paths. The languageFilter
                // limits which language variants are created.
                var paths = season.GetPossiblePaths(folderPath, languageFilter);
                foreach (var path in paths)
                {
                    if (!Directory.Exists(path.Key))
                    {
                        Directory.CreateDirectory(path.Key);
                    }
                }
            }
            return folderPath;
        }

        private void DownloadImage(ShowInfo showInfo, string folderpath)
        {
            using WebClient webClient = new();
            // Always saved as folder.jpg, whatever the image format. Logic.CompareStructure checks
            // for that name.
            webClient.DownloadFile(showInfo.ImageUrl, System.IO.Path.Combine(folderpath, "folder.jpg"));
        }

        public List<ShowInfo> GetLocalShowInfos(string folderPath, Enum.EInfoType infoType)
        {
            List<ShowInfo> localInfoList = [];
            var infoFiles = Directory.GetFiles(folderPath, "info*.json").ToList();

            // Keeps only files whose name contains the enum name. For example aniworld keeps
            // "info_aniworld.json", while "all" keeps every info*.json file.
            if (infoType != Enum.EInfoType.all)
            {
                infoFiles.RemoveAll(x => !Path.GetFileName(x).Contains(infoType.ToString()));
            }

            foreach (var file in infoFiles)
            {
                localInfoList.Add(ShowInfo.Load(file, Logic.SerializerOptions));
            }

            return localInfoList;
        }


        /// <summary>
        /// Default for handlers that do not scrape. Returning null makes CreateFolderFromUrl and
        /// CreateShowInfo log and stop.
        /// </summary>
        public virtual ShowInfo? GetShowInfo(string url, bool getEpisodeDesc = true)
        {
            return null;
        }

        public virtual ShowInfo? GetShowInfoFromHtml(string html, string url, bool getEpisodeDesc = true)
        {
            return null;
        }

        public virtual string GetShowInfoFilename()
        {
            return "";
        }
    }
}
