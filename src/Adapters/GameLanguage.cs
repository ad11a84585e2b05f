using GameCore.HotUpdate;

namespace TrunkAnywhere.Adapters;

// The one place that asks the game which language its own menus use. It is read at the moment a
// text is shown, so a language switched later is followed from then on.
internal static class GameLanguage
{
    // Unread or failing counts as not Chinese.
    public static bool IsChinese()
    {
        try
        {
            return GameSingleton.Existing<SettingManager>()?.IsChinese() == true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
