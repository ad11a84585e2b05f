/*
 * One test a job of the plugin, each played through the stand-in host: the chainloader loads the
 * plugin and the actions run frame by frame, as a player's would.
 */
using static TrunkAnywhere.Tests.Game;

namespace TrunkAnywhere.Tests;

/// <summary>
/// Plays each of the plugin's jobs end to end through Play. Play takes the config text or null,
/// whether the toolkit is present, and a script of action strings, and returns the console, config
/// and log file text of that run. Every test makes its own run, so no state carries from one test
/// to the next.
/// </summary>
public class JobTests
{
    /// <summary>
    /// A page message with the mod's exact prefix and the whole take-all verb, which is the only
    /// form the parse rules accept as take-all.
    /// </summary>
    private const string TakeAll = "page slmod|trunkanywhere|takeAllToTrunk";

    [Fact]
    public void Start_binds_the_key_and_logs_each_hook_to_the_console_and_the_file()
    {
        // With no config text and one frame played, the written config shows the key at its
        // default F6.
        var played = Play(null, toolkit: false, "frames 1");
        InOrder(played.Console, "[Info   :Trunk Anywhere] Exiled's Toolkit is not installed", "[Info   :Trunk Anywhere] ===== Trunk Anywhere 0.4.3 started");
        Assert.DoesNotContain("could not hook", played.Console);
        InOrder(played.Config, "[Controls]", "# Default value: F6\nTrunkKey = F6\n");
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} ===== Trunk Anywhere 0.4.3 started\n", played.LogFile);
        InOrder(played.LogFile, "unpaid items can't be dragged into the trunk", "the bag screen is watched", "the key stays off", "listening for the bag screen's", "trunk key F6", "page script sent to the web UI");
    }

    [Fact]
    public void The_key_over_the_own_backpack_closes_it_and_opens_the_trunk_view()
    {
        // Three frames let the sequence see the backpack close and then see the bag screen opened
        // with the trunk owner 7.
        var played = Play(null, toolkit: false, "backpack", "key F6", "frames 3");
        InOrder(played.Console, "press: CloseBackpackThenOpen", "[game] bag screen closed", "[game] bag screen open: your backpack and owner 7", "trunk view open");
    }

    [Fact]
    public void A_press_is_ignored_with_its_reason()
    {
        // Each press meets a different case in turn: typing in the web UI, a shop window open, the
        // own backpack, and a second press while the first open is still running.
        var played = Play(null, toolkit: true, "typing web", "key F6", "typing off", "window shop", "key F6", "close", "backpack", "key F6", "key F6");
        InOrder(played.LogFile, "press: Ignore { Reason = Typing }", "press: Ignore { Reason = OtherWindowOpen }, open: shop", "press: CloseBackpackThenOpen", "press: ignored, the trunk is still being opened");
    }

    [Fact]
    public void A_key_the_game_binds_is_warned_about_once_at_the_first_press_in_a_game()
    {
        // B is also one of the game's keys. The press outside a world is ignored without a
        // warning, the press in a game warns, and the third press does not warn again.
        var played = Play("[Controls]\nTrunkKey = B\n", toolkit: false, "world no", "key B", "world yes", "key B", "frames 3", "key B");
        InOrder(played.LogFile, "press: Ignore { Reason = NoGame }", "press: OpenTrunk", "B is also bound to one of the game's own actions");
        // Splitting on the warning leaves exactly one piece after it only when the warning was
        // written once.
        Assert.Single(played.LogFile.Split("B is also bound").Skip(1));
    }

    [Fact]
    public void An_unpaid_item_stays_out_of_the_trunk_and_a_paid_one_goes_in()
    {
        // Item 31 is added with the shop flag and counts as unpaid. Both items are dragged from
        // owner 8 to the trunk owner 7, and only 32 arrives.
        var played = Play(null, toolkit: false, "item 8 31 shop", "item 8 32", "drag 31 8 7", "drag 32 8 7", "bags");
        InOrder(played.Console, "kept 1 unpaid item(s) out of the trunk: 31", "[game] bag views repainted", "[game] pop text: Unpaid items can't go into the trunk",
            "[game] item 32 moved from 8 to 7", "[game] owner 7 holds: 32\n", "[game] owner 8 holds: 31 (unpaid)\n");
    }

    [Fact]
    public void Take_all_to_trunk_moves_what_the_other_side_holds_into_the_trunk()
    {
        // With storage 8 open opposite the trunk, the mod moves both items itself, so the message
        // never reaches the game's page.
        var played = Play(null, toolkit: false, "storage 8", "item 8 41", "item 8 42", TakeAll, "bags");
        InOrder(played.Console, "take all to trunk: Move { FromOwnerId = 8, ToOwnerId = 7 }", "[game] owner 7 holds: 41, 42\n");
        Assert.DoesNotContain("[game] the page posted", played.Console);
    }

    [Fact]
    public void Page_messages_of_the_mod_are_logged_and_the_games_own_pass_to_it()
    {
        var played = Play(null, toolkit: false, "page slmod|trunkanywhere|diag|hello", "page slmod|trunkanywhere|jump", "page slmod|game|hello");
        InOrder(played.Console, "page: hello", "does not know: slmod|trunkanywhere|jump", "[game] the page posted: slmod|game|hello");
    }

    [Fact]
    public void Settings_turn_the_key_off_and_apply_at_once_only_with_the_toolkit()
    {
        // None turns the key off, so even the default F6 logs no press.
        Assert.DoesNotContain("press:", Play("[Controls]\nTrunkKey = None\n", toolkit: false, "key F6").LogFile);
        // Without the toolkit, a key set during play gives no press. With it, F7 takes over at
        // once and F6 no longer presses.
        Assert.DoesNotContain("press:", Play(null, toolkit: false, "set TrunkKey F7", "key F7").LogFile);
        InOrder(Play(null, toolkit: true, "set TrunkKey F7", "key F6", "key F7").LogFile, "trunk key F7", "press: OpenTrunk");
    }

    [Fact]
    public void The_label_and_the_pop_text_follow_the_games_language()
    {
        // Item 43 is unpaid, so take-all is refused, and both the pop text and the page label come
        // out in the game's language.
        var played = Play(null, toolkit: false, "language zh", "storage 8", "item 8 43 shop", TakeAll, "frames 125");
        InOrder(played.Console, "take all to trunk: RefuseUnpaid", "[game] pop text: 未付款的商品不能放入后备箱", "window.__trunkanywhereLabel = '全部放入后备箱'");
    }
}
