/*
 * Side of a market row; the buy and sell rows are kept opposite.
 */
namespace WelteZa.UI.Kit.HotKeys
{
    internal enum MarketSide
    {
        Ask = 0,
        Bid = 1
    }
}
