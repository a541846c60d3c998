/*
 * Collects a report: paths of folders and show info that were not found, structure issues and
 * episode blocks, stamped with creation time and the running assembly's major.minor version.
 * ConvertPaths walks this whole tree and applies the static ConvertPath to every stored path
 * string, nested view models included.
 */
namespace SerienHelper.ViewModel
{
    public class OutputViewModel
    {

        /// <summary>
        /// The count is read from the list each time, so it always matches the list's current
        /// contents.
        /// </summary>
        public int FoldersNotFoundCount { get { return FoldersNotFoundPaths.Count; } }
        public List<string> FoldersNotFoundPaths { get; set; } = new List<string>();

        public int ShowInfoNotFoundCount { get { return ShowInfoNotFoundPaths.Count; } } 
        public List<string> ShowInfoNotFoundPaths { get; set; } = new List<string>();

        public List<StructureIssueViewModel> StructureIssues { get; set; } = new List<StructureIssueViewModel>();
        public List<EpisodesBlockViewModel> EpisodesBlocks { get; set; } = new List<EpisodesBlockViewModel>();

        public DateTime Date { get; set; }
        public string Version { get; set; } = "";
        public string CompareFolder { get; set; } = "";

        public OutputViewModel() 
        {
            Date = DateTime.Now;
            var versionTmp = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // With no assembly version, both parts interpolate as empty, giving just ".".
            Version = $"{versionTmp?.Major}.{versionTmp?.Minor}";
        }

        public void ConvertPaths(string toReplace, string replacment, string? delimeter = null)
        {
            CompareFolder = ConvertPath(CompareFolder, toReplace, replacment, delimeter);
            // The path lists are replaced with new converted lists, not edited in place.
            FoldersNotFoundPaths = FoldersNotFoundPaths.Select(x => ConvertPath(x, toReplace, replacment, delimeter)).ToList();
            ShowInfoNotFoundPaths = ShowInfoNotFoundPaths.Select(x => ConvertPath(x, toReplace, replacment, delimeter)).ToList();

            StructureIssues.ForEach(x => x.ConvertPaths(toReplace,replacment, delimeter));
            EpisodesBlocks.ForEach(x => x.ConvertPaths(toReplace, replacment, delimeter));

        }

        public static string ConvertPath(string path, string toReplace, string replacment, string? delimeter = null)
        {
            // The substring is replaced first, matching the original separators; e.g.
            // "C:\Media\Show" with toReplace "C:\Media", replacment "/mnt" and delimeter "/"
            // becomes "/mnt\Show", then "/mnt/Show". An empty toReplace makes string.Replace
            // throw.
            path = path.Replace(toReplace, replacment);

            // A null, empty or whitespace delimeter skips normalisation, leaving both slash kinds
            // as they are.
            if (!string.IsNullOrWhiteSpace(delimeter)) {

                path = path.Replace("/", delimeter).Replace("\\", delimeter);
            }

            return path;
        }

    }
}
