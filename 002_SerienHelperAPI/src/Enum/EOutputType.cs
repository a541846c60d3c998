/*
 * Three output formats: text is 0, then html and json.
 */
namespace SerienHelper.API.Enum;

public enum EOutputType
{
    text,
    html,
    json
}
