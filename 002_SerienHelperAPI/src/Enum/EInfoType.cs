/*
 * Four choices: all is 0, then aniworld, bs and sto.
 */
namespace SerienHelper.API.Enum;

public enum EInfoType
{
    all,
    aniworld,
    bs,
    sto
}
