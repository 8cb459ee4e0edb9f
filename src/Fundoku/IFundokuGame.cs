/*
 * Defines a read contract that exposes a game's settings, its cell array and whether it is solved.
 */
namespace Fundoku
{
    public interface IFundokuGame
    {
        FundokuSettings GetSettings();
        FundokuCell[] GetTable();
        bool IsSolved();
    }
}
