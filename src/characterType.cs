/*
 * Kinds of typed input: a printable character or an editing key.
 */
namespace GameDemo
{
    public enum characterType
    {
        Char,
        Enter,
        Tab,
        BackSpace
    }
}
