using System;
using System.IO;
using System.Text;
using System.Text.Json;
using daldania;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.StandIn;
using Xunit;

// Each test runs the mod as the stand-in game does: DaldaniaModSystem registers the classes, stove.json places
// the stove, and right-clicks go through BlockStove.
public class StoveTests
{
    static readonly AssetLocation StoveType = new AssetLocation("daldania:blocktypes/stove.json");
    static readonly BlockPos Pos = new BlockPos(0, 1, 0);
    /// <summary>
    /// Field initializers run before the constructor body, so the classes are already registered
    /// when the constructor places the stove.
    /// </summary>
    ServerApi server = Started(new ServerApi());
    Player player = new Player();
    BlockEntityStove stove;

    public StoveTests()
    {
        stove = (BlockEntityStove)server.PlaceBlock(StoveType, Pos);
    }

    static T Started<T>(T api) where T : CoreApi
    {
        new DaldaniaModSystem().Start(api);
        return api;
    }

    /// <summary>
    /// Judging by these tests, box 0 is the firebox, boxes 1 to 4 are the top spots for inventory
    /// slots 0 to 3, and box 5 is the door. The Ctrl flag stays set on the player until the next
    /// Click.
    /// </summary>
    bool Click(int box, bool ctrl = false)
    {
        player.Entity.Controls.CtrlKey = ctrl;
        return stove.Block.OnBlockInteractStart(server.World, player, new BlockSelection { Position = Pos, SelectionBoxIndex = box });
    }

    /// <summary>
    /// Replaces whatever is in the hand with a new stack of count items, and a null code empties
    /// the hand.
    /// </summary>
    void Hold(string code, int count = 1) => player.ActiveHotbarSlot.Itemstack = code == null ? null : new ItemStack(new Item { Code = new AssetLocation(code) }, count);

    ItemStack Hand => player.ActiveHotbarSlot.Itemstack;

    /// <summary>
    /// Tests check state through these saved keys, which are the same ones
    /// SavedStateLoadsIntoANewStove feeds into a new stove.
    /// </summary>
    TreeAttribute Saved(BlockEntityStove entity = null)
    {
        TreeAttribute tree = new TreeAttribute();
        (entity ?? stove).ToTreeAttributes(tree);
        return tree;
    }

    /// <summary>
    /// Opens the door only if it is shut and leaves it open afterwards. Logs go in one click at a
    /// time because each click takes a single log.
    /// </summary>
    void Light(int logs)
    {
        if (!stove.IsDoorOpen()) Click(5, true);
        Hold("firewood", logs);
        for (int i = 0; i < logs; i++) Click(0);
        Hold("firestarter");
        Click(0);
    }

    [Fact]
    public void StartRegistersTheClassesThatModinfoAndStoveJsonName()
    {
        string modinfo = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "modinfo.json"));
        Assert.Equal("daldania", JsonDocument.Parse(modinfo).RootElement.GetProperty("modid").GetString());
        Assert.IsType<BlockStove>(stove.Block);
        Assert.Same(stove, server.World.BlockAccessor.GetBlockEntity(Pos));
        // Getting true from a Ctrl-click on the door shows that the click reached the stove
        // through the registered BlockStove class.
        Assert.True(Click(5, true));
    }

    [Fact]
    public void CtrlClickOnTheDoorOpensAndClosesIt()
    {
        // A plain click on the door is refused and leaves it shut, so only a Ctrl-click toggles
        // it.
        Assert.False(Click(5));
        Assert.False(stove.IsDoorOpen());
        Click(5, true);
        Assert.True(stove.IsDoorOpen());
        Click(5, true);
        Assert.False(stove.IsDoorOpen());
    }

    [Fact]
    public void FireboxTakesUpToTenLogsOnlyWhileTheDoorIsOpen()
    {
        Hold("firewood", 12);
        // With the door shut, the firebox refuses logs.
        Assert.False(Click(0));
        Click(5, true);
        for (int i = 0; i < 10; i++) Assert.True(Click(0));
        // The eleventh log is refused, so 12 held minus the 10 taken leaves 2 in the hand.
        Assert.False(Click(0));
        Assert.Equal(10, Saved().GetInt("firewoodCount"));
        Assert.Equal(2, Hand.StackSize);
    }

    [Fact]
    public void LitTorchLightsTheLogsOnlyWhenThereAreLogsAndNoFire()
    {
        Click(5, true);
        Hold("torch-basic-lit-up");
        // A lit torch is refused while the firebox is empty.
        Assert.False(Click(0));
        Hold("firewood", 2);
        Click(0);
        Click(0);
        Hold("torch-basic-lit-up");
        Assert.True(Click(0));
        Assert.True(Saved().GetBool("isBurning"));
        // Two logs give 48 seconds of fuel, which is 24 seconds for each log.
        Assert.Equal(48, Saved().GetFloat("fuelBurnTime"));
        Hold("torch-basic-lit-up");
        Assert.False(Click(0));
    }

    [Fact]
    public void FireBurnsDownWithParticlesAndTheStoveCoolsAfter()
    {
        World world = (World)server.World;
        Light(1);
        world.Advance(10);
        // One log gives 24 seconds, so 10 seconds later about 14 remain. The 200 particles counted
        // mean 20 for each second of burning.
        Assert.Equal(14, Saved().GetFloat("fuelBurnTime"), 1);
        Assert.Equal(200, world.ParticlesSpawned);
        Assert.InRange(Saved().GetFloat("stoveTemperature"), 21, 700);
        // By 25 seconds in total the single log's 24 seconds are spent, so the fire is out and the
        // firebox is empty.
        world.Advance(15);
        TreeAttribute burnedOut = Saved();
        Assert.False(burnedOut.GetBool("isBurning"));
        Assert.Equal(0, burnedOut.GetInt("firewoodCount"));
        world.Advance(10);
        // Over 10 more seconds the stove cools by at least one degree but never drops below 20.
        Assert.InRange(Saved().GetFloat("stoveTemperature"), 20, burnedOut.GetFloat("stoveTemperature") - 1);
    }

    [Fact]
    public void ItemOnTopWarmsTowardTheStoveTemperature()
    {
        Hold("game:bread");
        // Box 1 puts the bread into inventory slot 0, which is read back below.
        Click(1);
        Light(1);
        ((World)server.World).Advance(5);
        ItemStack bread = stove.Inventory[0].Itemstack;
        Assert.InRange(bread.Collectible.GetTemperature(server.World, bread), 21, Saved().GetFloat("stoveTemperature"));
    }

    [Fact]
    public void OnlyABurningStoveWarmsPlayers()
    {
        // An unlit stove gives no heat to the next block. Once lit, it gives 10 at the same spot.
        Assert.Equal(0, stove.GetHeatStrength(server.World, Pos, new BlockPos(1, 1, 0)));
        Light(1);
        Assert.Equal(10, stove.GetHeatStrength(server.World, Pos, new BlockPos(1, 1, 0)));
    }

    [Fact]
    public void TopSpotTakesOneItemOnlyWhenFree()
    {
        Hold("game:bread", 3);
        Assert.True(Click(2));
        Assert.Equal(1, stove.Inventory[1].Itemstack.StackSize);
        // A second click on a taken spot is refused, so 3 held minus 1 placed leaves 2 in the
        // hand.
        Assert.False(Click(2));
        Assert.Equal(2, Hand.StackSize);
    }

    [Fact]
    public void EmptyHandTakesTheItemBack()
    {
        Hold("game:bread");
        Click(3);
        // Placing the single bread emptied the hand, so this second click takes the bread back.
        Assert.True(Click(3));
        Assert.True(stove.Inventory[2].Empty);
        Assert.Equal("bread", Hand.Collectible.Code.Path);
    }

    [Fact]
    public void LookingAtASpotNamesItsOwnItem()
    {
        Hold("game:bread");
        Click(1);
        Hold("game:egg");
        Click(2);
        string Look(int box)
        {
            // GetBlockInfo reads the player's current selection, so the box being looked at has to
            // be set first.
            player.CurrentBlockSelection = new BlockSelection { Position = Pos, SelectionBoxIndex = box };
            StringBuilder info = new StringBuilder();
            stove.GetBlockInfo(player, info);
            return info.ToString().Trim();
        }
        Assert.Equal("game:bread", Look(1));
        Assert.Equal("game:egg", Look(2));
        // The firebox box names no item.
        Assert.Equal("", Look(0));
    }

    [Fact]
    public void SavedStateLoadsIntoANewStove()
    {
        Hold("game:bread");
        Click(4);
        Light(2);
        ((World)server.World).Advance(5);
        // Uses a new server with its own world. Its PlaceBlock loads the saved tree before
        // Initialize.
        ServerApi restarted = Started(new ServerApi());
        BlockEntityStove loaded = (BlockEntityStove)restarted.PlaceBlock(StoveType, Pos, Saved());
        TreeAttribute before = Saved(), after = Saved(loaded);
        foreach (string key in new[] { "stoveTemperature", "fuelBurnTime", "maxFuelBurnTime" }) Assert.Equal(before.GetFloat(key), after.GetFloat(key));
        // The door is still open because Light opened it. Both logs are still counted 5 seconds
        // into their 48 seconds of fuel.
        Assert.True(loaded.IsDoorOpen() && after.GetBool("isBurning") && after.GetInt("firewoodCount") == 2);
        Assert.Equal("bread", loaded.Inventory[3].Itemstack.Collectible.Code.Path);
        ((World)restarted.World).Advance(5);
        Assert.True(Saved(loaded).GetFloat("stoveTemperature") > before.GetFloat("stoveTemperature"));
    }

    [Fact]
    public void ClientDrawsDoorFireAndItemsWhereTheMatricesPlaceThem()
    {
        ClientApi client = Started(new ClientApi());
        BlockEntityStove drawn = (BlockEntityStove)client.PlaceBlock(StoveType, Pos);
        // Each call loads the server stove's current saved state into the client stove, then draws
        // it into a new pool.
        MeshPool Draw()
        {
            drawn.FromTreeAttributes(Saved(), client.World);
            MeshPool pool = new MeshPool();
            drawn.OnTesselation(pool, client.Tesselator);
            return pool;
        }
        MeshPool closedNoLogs = Draw();
        Hold("game:bread");
        Click(1);
        Click(5, true);
        Hold("firewood");
        Click(0);
        MeshPool openWithLogs = Draw();
        Hold("firestarter");
        Click(0);
        MeshPool lit = Draw();
        // Drawn before any item or log was added, the stove already gives two meshes. Adding the
        // bread and a log raises the count to three.
        Assert.Equal(2, closedNoLogs.Meshes.Count);
        Assert.NotSame(closedNoLogs.Meshes[0].Mesh, openWithLogs.Meshes[0].Mesh);
        Assert.Equal(3, openWithLogs.Meshes.Count);
        // Indices 12 to 14 of the column-major matrix hold the translation, so the bread sits at
        // 0.25, 1, 0.25 from the block origin.
        Assert.Equal(new[] { 0.25f, 1f, 0.25f }, openWithLogs.Meshes[2].Matrix[12..15]);
        // The second mesh differs in each of the three states: shut with no logs, open with a log,
        // and lit.
        Assert.Distinct(new[] { closedNoLogs.Meshes[1].Mesh, openWithLogs.Meshes[1].Mesh, lit.Meshes[1].Mesh });
    }
}
