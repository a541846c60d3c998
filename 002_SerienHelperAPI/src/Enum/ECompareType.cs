/*
 * Two compare modes: structure is 0 and full is 1.
 */
namespace SerienHelper.API.Enum;

public enum ECompareType
{
    structure,
    full
}
