/*
 * Groups episode blocks under one title and path; ConvertPaths rewrites its own path, then each
 * child block's path with the same arguments, so the whole subtree is converted in one call.
 */
namespace SerienHelper.ViewModel
{
    public class EpisodesBlockViewModel
    {

        public int Count { get; set; }

        public void ConvertPaths(string toReplace, string replacment, string? delimeter = null)
        {
            Path = OutputViewModel.ConvertPath(Path, toReplace, replacment, delimeter);
            EpisodeBlocks.ForEach(x => x.ConvertPaths(toReplace,replacment, delimeter));

        }

        public string Path {  get; set; } = "";
        public string Title { get; set; } = "";
        public List<EpisodeBlockViewModel> EpisodeBlocks { get; set; } = new List<EpisodeBlockViewModel>();
    }
}
