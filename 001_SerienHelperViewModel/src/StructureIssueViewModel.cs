/*
 * Records structure problems found under one path as two string lists, one general and one
 * season-level; ConvertPaths runs the shared OutputViewModel.ConvertPath over the path and every
 * entry of both lists, swapping in new lists.
 */
namespace SerienHelper.ViewModel
{
    public class StructureIssueViewModel
    {
        public void ConvertPaths(string toReplace, string replacment, string? delimeter = null)
        {
            Path = OutputViewModel.ConvertPath(Path, toReplace, replacment, delimeter);
            StructureIssues = StructureIssues.Select(x => OutputViewModel.ConvertPath(x, toReplace, replacment, delimeter)).ToList();
            SeasonStructureIssues = SeasonStructureIssues.Select(x => OutputViewModel.ConvertPath(x, toReplace, replacment, delimeter)).ToList();
        }

        public string Path {  get; set; } = "";
        public List<string> StructureIssues {  get; set; } = new List<string>();
        public List<string> SeasonStructureIssues {  get; set; } = new List<string>();

    }
}
