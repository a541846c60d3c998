/*
 * Holds one block of episodes with its language pair, season, title and path, and lets a parent
 * rewrite that path through the shared OutputViewModel.ConvertPath rule, leaving the episodes
 * untouched.
 */
using SerienHelper.API.DataModel;
using SerienHelper.API.LanguageHandling;
using System.Collections.Generic;
using System.Runtime.InteropServices.JavaScript;

namespace SerienHelper.ViewModel
{
    public class EpisodeBlockViewModel
    {

        public void ConvertPaths( string toReplace, string replacment, string? delimeter = null)
        {
            this.Path = OutputViewModel.ConvertPath(this.Path, toReplace, replacment, delimeter);
        }

        public LanguagePair? LanguagePair { get; set; } = null;
        /// <summary>
        /// -1 marks a season number that was never set.
        /// </summary>
        public int SeasonNr { get; set; } = -1;
        public string Title { get; set; } = "";
        public string Path { get; set; } = "";
        public List<Episode> Episodes { get; set; } = new List<Episode>();
    }
}
