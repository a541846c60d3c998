using SerienHelper.API.Enum;

namespace SerienHelper.API.Handling
{
    /// <summary>
    /// s.to has the same markup as aniworld.to, so only the site and the info file name differ.
    /// </summary>
    public class STOHandler : AniworldHandler
    {
        public override string BaseUrl { get; set; } = "https://s.to";

        public override EInfoType? InfoType { get; set; } = EInfoType.sto;

        public override string GetShowInfoFilename()
        {
            return "info_sto.json";
        }
    }
}
