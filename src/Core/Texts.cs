/*
 * The texts the player sees, in English and Chinese, picked by the game's language when shown.
 * The label goes between single quotes in the page script, so it holds no single quote.
 */
namespace TrunkAnywhere.Core.Texts;

public static class TakeAllLabel
{
    public static string Pick(bool isChinese) => isChinese ? "全部放入后备箱" : "Take All to Trunk";
}

public static class Blocked
{
    public static string Pick(bool isChinese) => isChinese ? "未付款的商品不能放入后备箱" : "Unpaid items can't go into the trunk";
}
