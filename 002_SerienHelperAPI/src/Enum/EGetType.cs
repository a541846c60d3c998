/*
 * Three choices: both is 0, then url and folder.
 */
namespace SerienHelper.API.Enum;

public enum EGetType
{
    both,
    url,
    folder
}
