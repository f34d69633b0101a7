/*
 * Lists the kinds of command-line switch, numbered in order from zero.
 */
namespace SevenZip.CommandLineParser
{
    public enum SwitchType
    {
        Simple = 0,
        PostMinus,
        LimitedPostString,
        UnLimitedPostString,
        PostChar
    }
}
