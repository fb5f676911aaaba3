// Does the game's part on the stand-in in stubs/: starts the mod on a server and a client, places a stove,
// and turns typed player actions into the calls the game makes. See README.md for the commands.
using System;
using System.Text;
using daldania;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.StandIn;

// Both sides place this same stove type at the same position, so the server stove and the client
// stove are two copies of one block.
AssetLocation stoveType = new AssetLocation("daldania:blocktypes/stove.json");
BlockPos pos = new BlockPos(0, 1, 0);
// The mod's Start runs on each API before any stove is placed, so the block and block entity
// classes it registers exist when PlaceBlock looks them up.
ServerApi server = Start(new ServerApi());
ClientApi client = Start(new ClientApi());
BlockEntityStove stove = (BlockEntityStove)server.PlaceBlock(stoveType, pos);
BlockEntityStove clientStove = (BlockEntityStove)client.PlaceBlock(stoveType, pos);
Player player = new Player();

string line;
// Reading stops at end of input, where ReadLine returns null.
while ((line = Console.ReadLine()) != null)
{
    // Repeated spaces give no empty words, and a blank line is skipped without output.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    Console.WriteLine("> " + line);
    try
    {
        switch (words[0])
        {
            case "hold":
                // With no code the hand is emptied, and without a count one item is held; a code
                // without a colon gets the domain game, and a count that is not a number throws
                // FormatException, which the catch below reports.
                player.ActiveHotbarSlot.Itemstack = words.Length > 1 ? new ItemStack(new Item { Code = new AssetLocation(words[1]) }, words.Length > 2 ? int.Parse(words[2]) : 1) : null;
                break;
            case "click":
            case "ctrlclick":
                // Set on every click so that a ctrlclick does not carry over to the next plain
                // click.
                player.Entity.Controls.CtrlKey = words[0] == "ctrlclick";
                Console.WriteLine("Handled: " + stove.Block.OnBlockInteractStart(server.World, player, Select(words[1])));
                break;
            case "look":
                // The client stove describes what the player looks at, so the selection is set on
                // the player first.
                player.CurrentBlockSelection = Select(words[1]);
                StringBuilder info = new StringBuilder();
                clientStove.GetBlockInfo(player, info);
                Console.WriteLine("Block info: " + info.ToString().Trim());
                break;
            case "wait":
                ((World)server.World).Advance(float.Parse(words[1]));
                break;
            case "heat":
                Console.WriteLine("Heat strength: " + stove.GetHeatStrength(server.World, pos, new BlockPos(1, 1, 0)));
                break;
            // Saves the server stove, then starts a fresh server and places the stove from that
            // tree, which tests that the save and load keep its state; the client is not
            // restarted.
            case "reload":
                TreeAttribute saved = new TreeAttribute();
                stove.ToTreeAttributes(saved);
                server = Start(new ServerApi());
                stove = (BlockEntityStove)server.PlaceBlock(stoveType, pos, saved);
                break;
            default:
                Console.WriteLine("Unknown command: " + line);
                // Continue skips the state printout below, as the catch does for malformed
                // commands.
                continue;
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("Malformed command: " + line);
        continue;
    }

    // Reads the stove through its saved tree, so a key it does not write prints as 0 or false.
    TreeAttribute state = new TreeAttribute();
    stove.ToTreeAttributes(state);
    Console.WriteLine($"Stove: door {(state.GetBool("isDoorOpen") ? "open" : "closed")}, logs {state.GetInt("firewoodCount")}, burning {state.GetBool("isBurning")}, fuel left {state.GetFloat("fuelBurnTime"):0.#} s, temperature {state.GetFloat("stoveTemperature"):0.#} °C");
    for (int i = 0; i < 4; i++)
    {
        Console.WriteLine($"  spot {i + 1}: {Describe(stove.Inventory[i].Itemstack)}");
    }
    Console.WriteLine("Hand: " + Describe(player.ActiveHotbarSlot.Itemstack));
    // Copies the server state into the client stove after each command, standing in for the game's
    // sync after MarkDirty.
    clientStove.FromTreeAttributes(state, client.World);
    MeshPool meshes = new MeshPool();
    clientStove.OnTesselation(meshes, client.Tesselator);
    Console.WriteLine("Client draws " + meshes.Meshes.Count + " meshes");
}

// Returns the same API so Start can be called inline where the server or client is created.
static T Start<T>(T api) where T : CoreApi
{
    new DaldaniaModSystem().Start(api);
    return api;
}

BlockSelection Select(string box) => new BlockSelection { Position = pos, SelectionBoxIndex = int.Parse(box) };

// The temperature comes from the stack's attributes, so an item that was never heated shows 20 °C.
string Describe(ItemStack stack) => stack == null ? "empty" : $"{stack.StackSize}x {stack.Collectible.Code} at {stack.Collectible.GetTemperature(server.World, stack):0.#} °C";
