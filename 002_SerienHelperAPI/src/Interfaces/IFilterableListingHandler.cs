/*
 * Implementers return a string-to-string dictionary for a given genre string.
 */
namespace SerienHelper.API.Interfaces;

public interface IFilterableListingHandler
{
    public Dictionary<string, string> GetSeriesByGenre(string genre);
}
