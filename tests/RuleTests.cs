/*
 * The rules the jobs rest on, related cases grouped: each decision with its checks in order, the
 * open sequence's frame limits and the log's error lines and file.
 */
using BepInEx.Logging;
using TrunkAnywhere.Adapters;
using TrunkAnywhere.Core;

namespace TrunkAnywhere.Tests;

/// <summary>
/// Checks the decision rules directly, without playing the game. Press and take-all decisions are
/// tables in which each row adds one more reason, and the open sequence is stepped frame by frame
/// up to its close and open limits. Bag views, page messages, item moves and hook-failure lines are
/// checked case by case. Ready is the baseline state that every press row changes with a
/// with-expression. The last test captures Console.Out around two TrunkLog writes to a folder that
/// exists only before the second write.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// A game before the disaster, with a vehicle, no typing, input on, no other window and the bag
    /// screen closed, so a press here opens the trunk.
    /// </summary>
    private static readonly GameState Ready = new(WorldStage.BeforeDisaster, HasVehicle: true, IsTyping: false, IsGameInputOff: false, IsOtherWindowOpen: false, new BagView.Closed());

    // Each reason is read with every later reason true as well, so a check out of order fails.
    public static TheoryData<PressRead, PressDecision> Presses => new()
    {
        { new PressRead.NoGame(), new PressDecision.Ignore(IgnoreReason.NoGame) },
        { InGame(Ready with { Stage = WorldStage.AfterDisaster, IsTyping = true, IsGameInputOff = true, HasVehicle = false, IsOtherWindowOpen = true, Bag = new BagView.Trunk() }), new PressDecision.Ignore(IgnoreReason.AfterDisaster) },
        { InGame(Ready with { IsTyping = true, IsGameInputOff = true, HasVehicle = false, IsOtherWindowOpen = true, Bag = new BagView.Trunk() }), new PressDecision.Ignore(IgnoreReason.Typing) },
        { InGame(Ready with { IsGameInputOff = true, HasVehicle = false, IsOtherWindowOpen = true, Bag = new BagView.Trunk() }), new PressDecision.Ignore(IgnoreReason.GameInputOff) },
        { InGame(Ready with { HasVehicle = false, IsOtherWindowOpen = true, Bag = new BagView.Trunk() }), new PressDecision.Ignore(IgnoreReason.NoVehicle) },
        { InGame(Ready with { IsOtherWindowOpen = true, Bag = new BagView.Trunk() }), new PressDecision.Ignore(IgnoreReason.OtherWindowOpen) },
        { InGame(Ready with { Bag = new BagView.OtherInventory(8) }), new PressDecision.Ignore(IgnoreReason.OtherInventoryOpen) },
        { InGame(Ready with { Bag = new BagView.Trunk() }), new PressDecision.Ignore(IgnoreReason.TrunkAlreadyOpen) },
        { InGame(Ready with { Bag = new BagView.Unknown() }), new PressDecision.Ignore(IgnoreReason.BagScreenUnknown) },
        { InGame(Ready with { Bag = new BagView.OwnBackpack() }), new PressDecision.CloseBackpackThenOpen() },
        { InGame(Ready), new PressDecision.OpenTrunk() },
    };

    /// <summary>
    /// The rows show the order of checks: no game, after disaster, typing, input off, no vehicle
    /// and other window. The bag view is looked at only after all of them.
    /// </summary>
    [Theory]
    [MemberData(nameof(Presses))]
    public void A_press_is_decided_by_the_first_reason_then_by_the_bag(PressRead read, PressDecision expected) =>
        Assert.Equal(expected, TrunkPress.Decide(read));

    [Fact]
    public void A_backpack_that_closes_on_its_last_frame_moves_on_and_one_that_never_closes_is_reported()
    {
        var step = OpenSequence.Start(new PressDecision.CloseBackpackThenOpen()).Next;
        // The loop runs CloseFrameLimit minus one frames with the backpack still open, so the next
        // Advance falls on the last frame allowed.
        for (var frame = 1; frame < OpenSequence.CloseFrameLimit; frame++)
            step = Expect(OpenSequence.Advance(step, new BagView.OwnBackpack()), OpenCommand.None);
        // Both outcomes start from the same last-frame step. A closed bag asks for the trunk,
        // while a backpack still open goes to Idle with ReportBackpackStuck.
        Assert.Equal(OpenCommand.AskForTrunk, OpenSequence.Advance(step, new BagView.Closed()).Command);
        Assert.Equal(new OpenTick(new OpenStep.Idle(), OpenCommand.ReportBackpackStuck), OpenSequence.Advance(step, new BagView.OwnBackpack()));
    }

    [Fact]
    public void The_trunk_is_asked_for_once_more_after_30_frames_then_reported_missing()
    {
        var step = OpenSequence.Start(new PressDecision.OpenTrunk()).Next;
        // After OpenFrameLimit minus one silent frames, the next closed frame asks for the trunk
        // again instead of giving up.
        for (var frame = 1; frame < OpenSequence.OpenFrameLimit; frame++)
            step = Expect(OpenSequence.Advance(step, new BagView.Closed()), OpenCommand.None);
        step = Expect(OpenSequence.Advance(step, new BagView.Closed()), OpenCommand.AskForTrunkAgain);
        // Only the command is checked here, so the loop below goes on from the asked-again step as
        // if the trunk never showed.
        Assert.Equal(OpenCommand.ReportOpened, OpenSequence.Advance(step, new BagView.Trunk()).Command);
        // A second wait of the same length after the second ask ends in Idle with
        // ReportTrunkMissing, so there is no third ask.
        for (var frame = 1; frame < OpenSequence.OpenFrameLimit; frame++)
            step = Expect(OpenSequence.Advance(step, new BagView.Closed()), OpenCommand.None);
        Assert.Equal(new OpenTick(new OpenStep.Idle(), OpenCommand.ReportTrunkMissing), OpenSequence.Advance(step, new BagView.Closed()));
    }

    [Fact]
    public void The_bag_view_is_classified_from_the_screen_and_what_it_was_opened_with()
    {
        // Classify takes whether the screen is open, what it was last seen opened with, and the
        // trunk owner 7. A closed screen wins whatever was seen, and open with nothing seen is
        // Unknown. A false first field means the own backpack, while true means the trunk for 7
        // and another inventory for any other id.
        Assert.Equal(new BagView.Closed(), BagView.Classify(false, new SeenScreen(true, 7), 7));
        Assert.Equal(new BagView.Unknown(), BagView.Classify(true, null, 7));
        Assert.Equal(new BagView.OwnBackpack(), BagView.Classify(true, new SeenScreen(false, 0), 7));
        Assert.Equal(new BagView.OtherInventory(8), BagView.Classify(true, new SeenScreen(true, 8), 7));
        Assert.Equal(new BagView.Trunk(), BagView.Classify(true, new SeenScreen(true, 7), 7));
    }

    // As with presses, each reason is read with every later reason true as well.
    public static TheoryData<TakeAllRead, TakeAllDecision> TakeAlls => new()
    {
        { new TakeAllRead.Closed(), new TakeAllDecision.Ignore(TakeAllIgnoreReason.ScreenClosed) },
        { new TakeAllRead.Open(false, 7, 7, [1], 0, true), new TakeAllDecision.Ignore(TakeAllIgnoreReason.NotDualBag) },
        { new TakeAllRead.Open(true, 7, 7, [1], 0, true), new TakeAllDecision.Ignore(TakeAllIgnoreReason.OtherIsTrunk) },
        { new TakeAllRead.Open(true, 7, 8, [1], 0, true), new TakeAllDecision.Ignore(TakeAllIgnoreReason.NoTrunkTab) },
        { new TakeAllRead.Open(true, 7, 8, [1, 7], 0, true), new TakeAllDecision.Ignore(TakeAllIgnoreReason.TrunkTabShown) },
        { new TakeAllRead.Open(true, 1, 8, [1, 7], 0, true), new TakeAllDecision.Ignore(TakeAllIgnoreReason.NothingToTake) },
        { new TakeAllRead.Open(true, 1, 8, [1, 7], 2, true), new TakeAllDecision.RefuseUnpaid() },
        { new TakeAllRead.Open(true, 1, 8, [1, 7], 2, false), new TakeAllDecision.Move(8, 7) },
    };

    /// <summary>
    /// In the Open rows, the screen must be two-sided, the other side must not be 7, and 7 must be
    /// among the listed tabs but not the second field. A count of 0 means nothing to take, and with
    /// 2 items the last flag refuses instead of moving from 8 to 7.
    /// </summary>
    [Theory]
    [MemberData(nameof(TakeAlls))]
    public void Take_all_is_decided_by_the_first_reason_then_by_what_the_other_side_holds(TakeAllRead read, TakeAllDecision expected) =>
        Assert.Equal(expected, TakeAllToTrunk.Decide(read, trunkOwnerId: 7));

    [Fact]
    public void Only_a_whole_verb_after_the_exact_prefix_is_a_page_command()
    {
        // The prefix is case-sensitive and take-all must end the string. Diag needs a separator
        // and keeps all text after it, bars included. Null parses to Unknown holding null.
        Assert.Equal(new PageMessage.TakeAllToTrunk(), PageMessage.Parse("slmod|trunkanywhere|takeAllToTrunk"));
        Assert.Equal(new PageMessage.Diag("a|b"), PageMessage.Parse("slmod|trunkanywhere|diag|a|b"));
        Assert.Equal(new PageMessage.Unknown("slmod|trunkanywhere|takeAllToTrunk|x"), PageMessage.Parse("slmod|trunkanywhere|takeAllToTrunk|x"));
        Assert.Equal(new PageMessage.Unknown("slmod|trunkanywhere|diag"), PageMessage.Parse("slmod|trunkanywhere|diag"));
        Assert.Equal(new PageMessage.Unknown("SLMOD|trunkanywhere|takeAllToTrunk"), PageMessage.Parse("SLMOD|trunkanywhere|takeAllToTrunk"));
        Assert.Equal(new PageMessage.Unknown(null!), PageMessage.Parse(null!));
    }

    [Fact]
    public void Only_an_unpaid_move_into_the_trunk_from_elsewhere_is_blocked()
    {
        // Only an unpaid move from another owner into 7 is blocked. Moves within the trunk or out
        // of it pass even when unpaid.
        Assert.Equal(MoveVerdict.Block, MoveGuard.Decide(new ItemMove(8, 7, IsUnpaid: true), 7));
        Assert.Equal(MoveVerdict.Allow, MoveGuard.Decide(new ItemMove(8, 7, IsUnpaid: false), 7));
        Assert.Equal(MoveVerdict.Allow, MoveGuard.Decide(new ItemMove(7, 7, IsUnpaid: true), 7));
        Assert.Equal(MoveVerdict.Allow, MoveGuard.Decide(new ItemMove(7, 8, IsUnpaid: true), 7));
    }

    [Fact]
    public void Could_not_hook_lines_are_errors_and_the_file_log_opens_again_after_a_failure()
    {
        // Only the lowercase phrase at the start of the line counts, as in the write below, so the
        // capitalised and the trailing forms are not errors.
        Assert.False(HookFailure.Is("Could not hook X"));
        Assert.False(HookFailure.Is("x could not hook"));
        // The folder under the temporary one is not created yet, so the first write cannot reach
        // the log file.
        var dir = Path.Combine(Directory.CreateTempSubdirectory("trunk-log-").FullName, "later");
        var log = new TrunkLog(new ManualLogSource("Trunk Anywhere"), Path.Combine(dir, "trunk-anywhere.log"));
        var console = new StringWriter();
        var before = Console.Out;
        Console.SetOut(console);
        try
        {
            // This line reaches the console as an error even though the file cannot be opened.
            // Creating the folder lets the next write open the file again.
            log.Write("could not hook Reducer_Data_Item.RA_ChangePos");
            Directory.CreateDirectory(dir);
            log.Write("listening");
        }
        finally
        {
            // Restoring Console.Out in finally keeps a failed write from leaving later tests
            // writing into this buffer.
            Console.SetOut(before);
        }
        Assert.Equal("[Error  :Trunk Anywhere] could not hook Reducer_Data_Item.RA_ChangePos\n[Info   :Trunk Anywhere] listening\n", console.ToString());
        Assert.EndsWith(" listening\n", File.ReadAllText(Path.Combine(dir, "trunk-anywhere.log")));
    }

    private static PressRead InGame(GameState state) => new PressRead.InGame(state);

    /// <summary>
    /// Checks a tick's command and returns its next step, so loops can chain Advance calls frame by
    /// frame.
    /// </summary>
    private static OpenStep Expect(OpenTick tick, OpenCommand command)
    {
        Assert.Equal(command, tick.Command);
        return tick.Next;
    }
}
