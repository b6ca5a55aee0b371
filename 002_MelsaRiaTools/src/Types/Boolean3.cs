/*
 * Three-state boolean: False 0, True 1, plus Empty at -1.
 */
namespace MelsaRia.Tools.Types
{
    public enum Boolean3
    {
        Empty = -1,
        False = 0,
        True = 1
    }
}
