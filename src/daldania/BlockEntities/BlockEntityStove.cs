/*
 * Runs a wood-fired stove block that holds up to ten logs in its firebox and four items on its
 * top, and moves those items' temperatures toward the stove's own. Player clicks arrive through
 * OnInteract, which routes by selection box: box 5 toggles the door, box 0 adds firewood or lights
 * the fire while the door is open, and boxes 1 to 4 put or take items in inventory slots 0 to 3.
 * Two tick listeners drive the simulation: the 100 ms burn tick counts down fuel, spawns particles
 * and updates temperatures, while the 500 ms tick marks the entity dirty. State is saved and
 * loaded through tree attributes, and OnTesselation picks the door and fire meshes from
 * isDoorOpen, isBurning and firewoodCount.
 */
using System;
using System.Text;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.GameContent;

namespace daldania
{
    /// <summary>
    /// Acts as a display block for four items and, through IHeatSource, reports heat to neighbours
    /// only while the fire burns.
    /// </summary>
    public class BlockEntityStove : BlockEntityDisplay, IHeatSource
    {
        private InventoryGeneric? inventory;
        public override string InventoryClassName
        {
            get { return "stove"; }
        }
        public override InventoryBase Inventory
        {
            get { return inventory; }
        }

        /// <summary>
        /// Per-slot item meshes filled by UpdateItemMeshes and read by OnTesselation; a slot's mesh
        /// is drawn only when its hasItemMesh flag is set and the mesh is not null.
        /// </summary>
        private MeshData[] itemMeshes = new MeshData[4];
        private bool[] hasItemMesh = new bool[4];

        private bool isDoorOpen;
        private MeshData doorOpenMesh, doorClosedMesh, fireMeshEmpty, fireMeshWithLogs, fireMeshLit;
        private bool meshesGenerated = false;
        /// <summary>
        /// Current stove temperature, which drifts toward maxTemperature while burning and toward
        /// 20 otherwise; maxTemperature becomes 700 once a fire is lit.
        /// </summary>
        private float stoveTemperature = 20;
        private float maxTemperature = 20;
        private float fuelBurnTime = 0f;
        private float maxFuelBurnTime = 0f;
        private bool isBurning = false;
        /// <summary>
        /// Larger values slow the distance-proportional part of each temperature step in
        /// changeTemperature.
        /// </summary>
        const float HeatChangeDivisor = 28;
        /// <summary>
        /// Logs in the firebox, kept between 0 and maxFirewood; the burn time is computed from this
        /// count only when the fire is lit.
        /// </summary>
        private int firewoodCount = 0;
        private const int maxFirewood = 10;
        public bool IsDoorOpen()
        {
            return isDoorOpen;
        }
        public BlockEntityStove()
        {
            // Four slots, one per top position, addressed by selection boxes 1 to 4.
            inventory = new InventoryDisplayed(this, 4, "stove-0", null, null);
        }

        SimpleParticleProperties fireParticles, smokeParticles;

        public override void Initialize(ICoreAPI api)
        {
            base.Initialize(api);
            // Gives the inventory an id built from the block coordinates, so a stove at 100,5,-20
            // gets "stove-100/5/-20".
            string invId = "stove-" + Pos.X + "/" + Pos.Y + "/" + Pos.Z;
            Inventory.LateInitialize(invId, api);

            // The burn tick uses dt in seconds, so fuelBurnTime and the temperature steps are
            // measured in seconds rather than tick counts.
            RegisterGameTickListener(OnBurnTick, 100);
            RegisterGameTickListener(On500msTick, 500);
            EnsureMeshesGenerated();

            // Fire and smoke particle templates; their positions are set again on every burn tick
            // before spawning.
            fireParticles = new SimpleParticleProperties(
                1, 3,
                ColorUtil.ToRgba(200, 255, 180, 80),
                new Vec3d(0.1, 0.2, 0.1),
                new Vec3d(0.7, 1, 0.7),
                new Vec3f(-0.05f, 0.05f, -0.05f),
                new Vec3f(0.05f, 0.16f, 0.05f),
                1f,
                1f,
                1f,
                1f,
                EnumParticleModel.Cube
            )
            {
                LifeLength = 0.9f,
                MinSize = 0.2f,
                MaxSize = 0.5f,
                MinPos = new Vec3d(Pos.X + 0.5, Pos.Y + 0.2, Pos.Z + 0.5),
                AddPos = new Vec3d(0.05, 0.02, 0.05),
                GravityEffect = -0.002f,
                WindAffectednes = 0f,
                SizeEvolve = new EvolvingNatFloat(EnumTransformFunction.LINEAR, 0.3f)
            };

            smokeParticles = new SimpleParticleProperties(
                1, 2,
                ColorUtil.ToRgba(100, 80, 80, 80),
                new Vec3d(0.1, 0.15, 0.1),
                new Vec3d(0.7, 1, 0.7),
                new Vec3f(-0.1f, 0.05f, -0.1f),
                new Vec3f(0.1f, 0.18f, 0.1f),
                1f,
                1f,
                1f,
                1f,
                EnumParticleModel.Cube
            )
            {
                LifeLength = 0.9f,
                MinSize = 0.2f,
                MaxSize = 0.5f,
                MinPos = new Vec3d(Pos.X + 0.5, Pos.Y + 0.15, Pos.Z + 0.5),
                AddPos = new Vec3d(0.05, 0.02, 0.05),
                GravityEffect = -0.004f,
                WindAffectednes = 0f,
                SizeEvolve = new EvolvingNatFloat(EnumTransformFunction.LINEAR, 0.3f)
            };
        }

        void On500msTick(float dt)
        {
            // Sends current state to clients twice a second without forcing a redraw.
            MarkDirty();
        }

        /// <summary>
        /// Each call first spends fuel, then spawns particles and steps the stove temperature, then
        /// steps every slot's item temperature toward the stove's.
        /// </summary>
        void OnBurnTick(float dt)
        {
            if (fuelBurnTime > 0)
            {
                // With the 100 ms listener dt is about 0.1, so a 72 second fire lasts roughly 720
                // ticks.
                fuelBurnTime -= dt;

                if (fuelBurnTime <= 0)
                {
                    fuelBurnTime = 0;
                    isBurning = false;
                    // Burning out consumes all logs at once, and the redraw switches the fire mesh
                    // back to the empty firepit.
                    firewoodCount = 0;
                    MarkDirty(true);
                    Api.World.Logger.Debug("[Stove] Fire has burned out.");
                }
            }

            if (isBurning)
            {
                // Particles start at the block's horizontal centre, with a spread of 0.125 on each
                // side.
                fireParticles.MinPos.Set(Pos.X + 0.5, Pos.Y + 0.2, Pos.Z + 0.5);
                fireParticles.AddPos.Set(0.125, 0.25, 0.125);
                Api.World.SpawnParticles(fireParticles);

                smokeParticles.MinPos.Set(Pos.X + 0.5, Pos.Y + 0.15, Pos.Z + 0.5);
                smokeParticles.AddPos.Set(0.125, 0.15, 0.125);
                Api.World.SpawnParticles(smokeParticles);

                // While burning, the temperature climbs toward maxTemperature, which LightFire
                // sets to 700.
                stoveTemperature = changeTemperature(stoveTemperature, maxTemperature, dt);
            }
            else
            {
                // Unlit, the stove cools or warms back toward 20 degrees; maxTemperature itself is
                // left at its last value.
                stoveTemperature = changeTemperature(stoveTemperature, 20, dt);
            }

            // Items heat and cool every tick, whether or not the fire is lit.
            for (int slotIndex = 0; slotIndex < 4; slotIndex++) heatBurner(slotIndex, dt);
        }

        /// <summary>
        /// Constant strength of 10 while lit; the positions passed in do not affect the result.
        /// </summary>
        public float GetHeatStrength(IWorldAccessor world, BlockPos heatSourcePos, BlockPos heatReceiverPos)
        {

            if (!isBurning) return 0f;
            return 10;
        }
        /// <summary>
        /// Moves fromTemp toward toTemp by a step that grows with the gap and snaps to the target
        /// once the step would overshoot.
        /// </summary>
        float changeTemperature(float fromTemp, float toTemp, float dt)
        {
            float diff = Math.Abs(fromTemp - toTemp);

            // Example: from 20 to 700 with dt 0.1 the gap is 680, so the step is 0.1 + 0.1 × 680 /
            // 28 ≈ 2.53 and the result is about 22.53.
            float speedMul = dt + dt * (diff / HeatChangeDivisor);


            // Example: a gap of 0.05 with dt 0.1 gives a step of about 0.1, larger than the gap,
            // so the target is returned exactly.
            if (diff < speedMul)
            {
                return toTemp;
            }

            // Cooling uses the same step size with the sign flipped.
            if (fromTemp > toTemp)
            {
                speedMul *= -1;
            }

            return fromTemp + speedMul;
        }
        /// <summary>
        /// Reads the item's stored temperature, moves it one step toward the stove temperature and
        /// writes it back onto the stack.
        /// </summary>
        private void heatBurner(int slotIndex, float dt)
        {
            ItemSlot slot = Inventory[slotIndex];
            if (slot?.Itemstack != null)
            {
                float itemTemp = slot.Itemstack.Collectible.GetTemperature(Api.World, slot.Itemstack);
                float newTemp = changeTemperature(itemTemp, stoveTemperature, dt);
                slot.Itemstack.Collectible.SetTemperature(Api.World, slot.Itemstack, newTemp); // Bake items
            }

            // Runs for empty slots too, so every burn tick marks the block dirty with a redraw
            // four times.
            MarkDirty(true);
        }
        public override void FromTreeAttributes(ITreeAttribute tree, IWorldAccessor worldForResolving)
        {
            base.FromTreeAttributes(tree, worldForResolving);

            if (tree.HasAttribute("inventory"))
            {
                Inventory.FromTreeAttributes(tree.GetTreeAttribute("inventory"));
            }

            stoveTemperature = tree.GetFloat("stoveTemperature");
            // Missing keys fall back to the given defaults, so older saved data loads as an unlit
            // stove with the door closed and no logs.
            maxTemperature = tree.GetFloat("maxTemperature", 20);
            fuelBurnTime = tree.GetFloat("fuelBurnTime");
            maxFuelBurnTime = tree.GetFloat("maxFuelBurnTime");
            isDoorOpen = tree.GetBool("isDoorOpen", false);
            firewoodCount = tree.GetInt("firewoodCount", 0);
            isBurning = tree.GetBool("isBurning", false);

            // Lets the base display class refresh its rendering from the newly loaded state.
            RedrawAfterReceivingTreeAttributes(worldForResolving);
        }

        /// <summary>
        /// Writes the same keys FromTreeAttributes reads; the two methods must stay in step when
        /// fields are added.
        /// </summary>
        public override void ToTreeAttributes(ITreeAttribute tree)
        {
            base.ToTreeAttributes(tree);

            ITreeAttribute invTree = new TreeAttribute();
            Inventory.ToTreeAttributes(invTree);
            tree["inventory"] = invTree;

            tree.SetFloat("stoveTemperature", stoveTemperature);
            tree.SetFloat("maxTemperature", maxTemperature);
            tree.SetFloat("fuelBurnTime", fuelBurnTime);
            tree.SetFloat("maxFuelBurnTime", maxFuelBurnTime);
            tree.SetBool("isDoorOpen", isDoorOpen);
            tree.SetInt("firewoodCount", firewoodCount);
            tree.SetBool("isBurning", isBurning);
        }

        /// <summary>
        /// Flips the door state; both the dirty mark and the block-dirty call make the door mesh
        /// chosen in OnTesselation change right away.
        /// </summary>
        public void ToggleDoor(IPlayer byPlayer, BlockSelection blockSel)
        {
            BlockPos pos = blockSel.Position;
            AssetLocation sound = new AssetLocation("sounds/block/cokeovendoor-close");

            // The sound plays at the clicked position rather than at the block entity's Pos.
            Api.World.PlaySoundAt(sound, pos, 0, byPlayer, true, 32);

            isDoorOpen = !isDoorOpen;
            MarkDirty(true); // Ensure rendering updates
            Api.World.BlockAccessor.MarkBlockDirty(Pos);

            Api.World.Logger.Debug("[Stove] Door toggled: " + (isDoorOpen ? "OPEN" : "CLOSED"));
        }
        /// <summary>
        /// Returns true when the click was used; selection box 0 is the firebox, boxes 1 to 4 map
        /// to inventory slots 0 to 3, and box 5 is the door.
        /// </summary>
        public bool OnInteract(IPlayer byPlayer, BlockSelection blockSel)
        {
            // Check if player is holding Ctrl
            bool ctrlPressed = byPlayer.Entity.Controls.CtrlKey;

            // Get the target slot index
            int targetIndex = blockSel.SelectionBoxIndex ;

            // Toggle the door if Ctrl is pressed and the door (index 5) is targeted
            if (ctrlPressed && targetIndex == 5)
            {
                ToggleDoor(byPlayer, blockSel);
                MarkDirty(true);
                return true;
            }

            // Otherwise handle a normal interaction
            ItemSlot slot = byPlayer.InventoryManager.ActiveHotbarSlot;

            // Firebox actions need an open door; with the door closed, a click on box 0 falls to
            // TryPut, which rejects index 0.
            if (targetIndex == 0 && isDoorOpen)
            {
                if (slot?.Itemstack == null) 
                    return false;
                
                // Check if the player is holding a fire starter
                if ((slot.Itemstack.Collectible.Code.Path == "torch-basic-lit-up" || slot.Itemstack.Collectible.Code.Path == "firestarter") && firewoodCount > 0 && !isBurning)
                {
                    // Lighting needs at least one log and an unlit fire, and the held item is not
                    // used up.
                    LightFire();
                    return true;
                }

                // Place firewood if the door is open
                if (slot.Itemstack.Collectible.Code.Path == "firewood")
                {
                    // Firewood is accepted only on the firebox; any other held item there returns
                    // false below.
                    return TryPutFuel(slot);
                }
            }
            else
            {
                // An empty hand on boxes 1 to 4 takes an item; anything else, including box 5
                // without Ctrl, goes to TryPut.
                if (targetIndex != 0 && targetIndex != 5 && slot.Empty)
                {
                    Api.World.Logger.Debug($"[Stove] Player is trying to take an item. slot {targetIndex}");
                    if (TryTake(byPlayer, blockSel))
                    {
                        return true;
                    }
                    return false;
                }

                AssetLocation sound = new AssetLocation("sounds/player/build");
                Api.World.Logger.Debug("[Stove] Player is trying to put an item.slot {slotIndex}");
                // The build sound plays only when an item was actually moved.
                if (TryPut(slot, blockSel, byPlayer))
                {
                    Api.World.PlaySoundAt(sound, byPlayer.Entity, byPlayer);

                    return true;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// Moves one log from the player's slot into the firebox counter, refusing at ten logs;
        /// logs added during a burn do not extend fuelBurnTime.
        /// </summary>
        private bool TryPutFuel(ItemSlot playerSlot)
        {

            Api.World.Logger.Debug("try put fuel triggered");

            if (firewoodCount >= maxFirewood)
            {
                return false; // Fire already at max capacity
            }
            // The log is removed from the player's slot and exists afterwards only as the
            // firewoodCount value.
            playerSlot.TakeOut(1);
            firewoodCount++;
            MarkDirty(true); // Ensure mesh updates

            Api.World.Logger.Debug("[Stove] Firewood added! Total logs: " + firewoodCount);
            return true;
        }
        private bool TryPut(ItemSlot slot, BlockSelection blockSel, IPlayer player)
        {
            if (slot?.Itemstack == null)
                return false;

            int targetIndex = blockSel.SelectionBoxIndex; // Get the correct slot
            // Only boxes 1 to 4 hold items, since box 0 is the firebox and box 5 the door.
            if (targetIndex < 1 || targetIndex >= 5)
                return false;

            // Each slot holds at most one item placed this way; an occupied slot rejects the put.
            if (Inventory[targetIndex-1].Empty)
            {
                // Example: selection box 3 targets inventory slot 2, and one item moves from the
                // hotbar.
                int moved = slot.TryPutInto(Api.World, inventory[targetIndex-1], 1);
                if (moved > 0)
                {
                    MarkDirty(false);
                }
                return moved > 0;
            }
            return false;
        }

        /// <summary>
        /// Removes one item from the targeted slot and gives it to the player, dropping whatever
        /// the player could not take.
        /// </summary>
        private bool TryTake(IPlayer byPlayer, BlockSelection blockSel)
        {
            int targetIndex = blockSel.SelectionBoxIndex;
            if (targetIndex < 0 || targetIndex >= 5)
                return false;

            if (!Inventory[targetIndex-1].Empty)
            {
                // Box-to-slot mapping matches TryPut: box n uses slot n − 1.
                ItemStack stack = inventory[targetIndex-1].TakeOut(1);
                if (byPlayer.InventoryManager.TryGiveItemstack(stack, false))
                {
                    AssetLocation sound = stack.Block?.Sounds?.Place;
                    Api.World.PlaySoundAt(sound != null ? sound : new AssetLocation("sounds/player/build"), byPlayer.Entity, byPlayer);
                    Api.World.Logger.Audit("{0} Took 1x{1} from DisplayCase slotid {2} at {3}.",
                        byPlayer.PlayerName,
                        stack.Collectible.Code,
                        targetIndex - 1,
                        Pos);
                }

                // Any part of the stack the player's inventory did not accept is dropped as an
                // item entity at the stove.
                if (stack.StackSize > 0)
                {
                    Api.World.SpawnItemEntity(stack, Pos, null);
                }
                // Refreshes the emptied slot's display before the redraw is requested.
                updateMesh(targetIndex - 1);
                MarkDirty(true);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Adds the name of the item under the player's cursor to the block info text.
        /// </summary>
        public override void GetBlockInfo(IPlayer forPlayer, StringBuilder sb)
        {
            base.GetBlockInfo(forPlayer, sb);
            sb.AppendLine();

            if (forPlayer?.CurrentBlockSelection == null)
                return;

            // Same box-to-slot offset as TryPut: box 1 shows slot 0; box 0 gives −1 and box 5
            // gives 4, and both return below.
            int targetIndex = forPlayer.CurrentBlockSelection.SelectionBoxIndex - 1; // Offset -1

            if (targetIndex < 0 || targetIndex >= Inventory.Count)
                return;
            if (!Inventory[targetIndex].Empty)
            {
                sb.AppendLine(Inventory[targetIndex].Itemstack.GetName());
            }
        }

        /// <summary>
        /// Starts the burn using all logs in the firebox; the early return keeps a running fire's
        /// timer from being reset.
        /// </summary>
        private void LightFire()
        {
            if (isBurning) return; // Don't restart if already burning

            isBurning = true;
            // Example: three logs give 72 seconds, and a full firebox of ten gives 240.
            fuelBurnTime = firewoodCount * 24; // Each log burns for 24 seconds
            maxFuelBurnTime = fuelBurnTime; // Store max burn time
            maxTemperature = 700;

            MarkDirty(true); // Ensures fire appears without clicking the stove

            // Play fire lighting sound
            Api.World.PlaySoundAt(new AssetLocation("sounds/torch-ignite"), Pos.X, Pos.Y, Pos.Z, null, true, 32);

            Api.World.Logger.Debug("[Stove] Fire has been lit! Burning for " + fuelBurnTime + " seconds.");
        }
        /// <summary>
        /// Builds the door and fire meshes once; on the server GenMesh returns empty meshes, and
        /// the flag still stops later retries.
        /// </summary>
        void EnsureMeshesGenerated()
        {
            if (meshesGenerated) return;

            doorOpenMesh = GenMesh(new AssetLocation("daldania:shapes/block/stovedooropen.json"));
            doorClosedMesh = GenMesh(new AssetLocation("daldania:shapes/block/stovedoorclosed.json"));

            // Turns both door meshes around the block's centre by the block shape's Y rotation in
            // radians, so the door faces the same way as the block.
            doorOpenMesh.Rotate(new Vec3f(0.5f, 0, 0.5f), 0, Block.Shape.rotateY * GameMath.DEG2RAD, 0);
            doorClosedMesh.Rotate(new Vec3f(0.5f, 0, 0.5f), 0, Block.Shape.rotateY * GameMath.DEG2RAD, 0);

            // Fire meshes
            fireMeshEmpty = GenMesh(new AssetLocation("game:shapes/block/wood/firepit/extinct-normal.json"));
            fireMeshWithLogs = GenMesh(new AssetLocation("game:shapes/block/wood/firepit/construct5-normal.json"));
            fireMeshLit = GenMesh(new AssetLocation("game:shapes/block/wood/firepit/lit-normal.json"));

            // Lift the fire meshes by one voxel
            fireMeshEmpty.Translate(0f, 0.0625f, 0f);
            fireMeshWithLogs.Translate(0f, 0.0625f, 0f);
            fireMeshLit.Translate(0f, 0.0625f, 0f);

            // Set last, so a call that throws partway through will run again on the next
            // tesselation.
            meshesGenerated = true;
        }


        /// <summary>
        /// Client-only rebuild of the per-slot item meshes; a slot without an item clears both its
        /// mesh and its flag.
        /// </summary>
        private void UpdateItemMeshes()
        {
            if (!(Api is ICoreClientAPI capi)) return; // Ensure this runs only on the client

            if (Inventory == null)
            {
                Api.World.Logger.Error("[Stove] Inventory is NULL!");
                return;
            }

            Api.World.Logger.Debug("[Stove] Inventory slot count: " + Inventory.Count);

            // Walks slots 0 to 3 and stops early if the inventory has fewer slots.
            for (int slotIndex = 0; slotIndex < 4; slotIndex++)
            {
                if (slotIndex >= Inventory.Count)
                {
                    Api.World.Logger.Error("[Stove] Attempted to access invalid slot index: " + slotIndex);
                    return;
                }

                ItemSlot slot = Inventory[slotIndex];
                if (slot?.Itemstack != null)
                {
                    itemMeshes[slotIndex] = GenItemMesh(slot.Itemstack);
                    hasItemMesh[slotIndex] = true;
                    Api.World.Logger.Debug($"[Stove] Mesh generated for slot {slotIndex}, item: {slot.Itemstack.Collectible.Code}");
                }
                else
                {
                    itemMeshes[slotIndex] = null;
                    hasItemMesh[slotIndex] = false;
                    Api.World.Logger.Debug($"[Stove] No item in slot {slotIndex}, clearing mesh.");
                }
            }
        }


        /// <summary>
        /// Builds a mesh for an item or block stack; it returns null on the server or on failure,
        /// and an empty mesh for any other class.
        /// </summary>
        private MeshData GenItemMesh(ItemStack itemStack)
        {
            if (!(Api is ICoreClientAPI capi)) return null;    
            Api.World.Logger.Debug($"[Stove] Generating mesh for item: {itemStack.Collectible.Code}");

            MeshData meshData = new MeshData(true);

            // Items go through the item tesselator, while blocks need a shape loaded from assets.
            if (itemStack.Class == EnumItemClass.Item)
            {
                if (capi.Tesselator == null)
                {
                    Api.World.Logger.Error("[Stove] Tesselator is NULL! Cannot generate item mesh.");
                    return null;
                }

                capi.Tesselator.TesselateItem(itemStack.Collectible as Item, out meshData);
                Api.World.Logger.Debug($"[Stove] Successfully generated mesh for item {itemStack.Collectible.Code}");
            }
            else if (itemStack.Class == EnumItemClass.Block)
            {
                Block block = itemStack.Collectible as Block;

                // Without a base shape, the path is built from the block code, so a block with
                // code path "stone" is looked up at game:shapes/block/stone.json.
                AssetLocation shapeLocation = block.Shape?.Base ?? new AssetLocation("game:shapes/block/" + block.Code.Path + ".json");
                Shape shape = capi.Assets.TryGet(shapeLocation)?.ToObject<Shape>();

                if (shape == null)
                {
                    Api.World.Logger.Error($"[Stove] Shape missing for block {block.Code}! Tried path: {shapeLocation}");
                    return null;
                }

                capi.Tesselator.TesselateShape(block, shape, out meshData, new Vec3f(0, 0, 0));
                Api.World.Logger.Debug($"[Stove] Successfully generated mesh for block {block.Code}");
            }

            return meshData;
        }

        /// <summary>
        /// Maps slot indices 0 to 3 to the four quarter-block centres on top of the stove; any
        /// other index gets the block centre.
        /// </summary>
        private Vec3f GetItemPosition(int index)
        {
            switch (index)
            {
                case 0: return new Vec3f(0.25f, 1f, 0.25f); // Top left
                case 1: return new Vec3f(0.75f, 1f, 0.25f); // Top right
                case 2: return new Vec3f(0.25f, 1f, 0.75f); // Bottom left
                case 3: return new Vec3f(0.75f, 1f, 0.75f); // Bottom right
                default: return new Vec3f(0.5f, 1f, 0.5f); // Default center
            }
        }

        /// <summary>
        /// Builds one transform per slot, each lifting items by one block and moving them a quarter
        /// block along x and z.
        /// </summary>
        protected override float[][] genTransformationMatrices()
        {
            float[][] tfMatrices = new float[4][];

            for (int index = 0; index < 4; index++)
            {
                float x, y, z;

                switch (index)
                {
                    // Each slot gets its own x/z offset sign pair, so the four items sit in
                    // different quarters of the top.
                    case 0: x = 0.25f; z = 0.25f; break;
                    case 1: x = -0.25f; z = 0.25f; break;
                    case 2: x = 0.25f; z = -0.25f; break;
                    case 3: x = -0.25f; z = -0.25f; break;
                    default: x = -0.5f; z = 0.5f; break;
                }

                y = 1f; // Keep items at the same height

                // A scale of 1 leaves item size unchanged, so only the translation has any effect.
                tfMatrices[index] = new Matrixf()
                    .Translate(x, y, z)
                    .Scale(1f, 1f, 1f)
                    .Values;
            }

            return tfMatrices;
        }


        /// <summary>
        /// Adds the door mesh, one fire mesh and any item meshes to the block's chunk mesh before
        /// the base display rendering.
        /// </summary>
        public override bool OnTesselation(ITerrainMeshPool mesher, ITesselatorAPI tessThreadTesselator)
        {
            EnsureMeshesGenerated();
            // Open or closed door
            if (isDoorOpen)
            {
                mesher.AddMeshData(doorOpenMesh, 1);
            }
            else
            {
                mesher.AddMeshData(doorClosedMesh, 1);
            }
            // Fire mesh priority: lit fire first, then logs if any are present, otherwise the
            // empty firepit.
            if (isBurning)
            {
                mesher.AddMeshData(fireMeshLit, 1);  
            }
            else if(firewoodCount >= 1)
            {
                mesher.AddMeshData(fireMeshWithLogs, 1);
            }
            else
            {
                mesher.AddMeshData(fireMeshEmpty, 1);
            }

            // Add item meshes only if they exist
            for (int slotIndex = 0; slotIndex < 4; slotIndex++)
            {
                // Both the flag and a non-null mesh are required, because GenItemMesh can return
                // null.
                if (hasItemMesh[slotIndex] && itemMeshes[slotIndex] != null)
                {
                    mesher.AddMeshData(itemMeshes[slotIndex], 1);
                }
                else
                {
                    Api.World.Logger.Debug($"[Stove] No mesh data for slot {slotIndex}, skipping render.");
                }
            }

            // The base class adds its own rendering, and its return value is passed through.
            return base.OnTesselation(mesher, tessThreadTesselator); // Continue default rendering
        }

        
        /// <summary>
        /// Loads a shape asset and tesselates it with this block; every failure path returns an
        /// empty mesh rather than null, so callers can Rotate and Translate the result without
        /// checks.
        /// </summary>
        private MeshData GenMesh(AssetLocation assetLocation)
        {
            if (Api is null)
            {
                Api?.World.Logger.Error("[Stove] API is null when trying to generate mesh for: " + assetLocation);
                return new MeshData(true);
            }

            // The server has no tesselator, so only clients produce real geometry.
            if (Api.Side != EnumAppSide.Client)
            {
                Api.World.Logger.Debug("[Stove] Skipping mesh generation on server for: " + assetLocation);
                return new MeshData(true);
            }

            if (!(Api is ICoreClientAPI capi))
            {
                Api.World.Logger.Error("[Stove] ICoreClientAPI is null - Cannot generate mesh.");
                return new MeshData(true);
            }

            if (capi.Tesselator == null)
            {
                Api.World.Logger.Error("[Stove] Tesselator is null!");
                return new MeshData(true);
            }

            // A missing asset or a failed conversion both leave shape null and return an empty
            // mesh.
            Shape shape = capi.Assets.TryGet(assetLocation)?.ToObject<Shape>();
            if (shape == null)
            {
                Api.World.Logger.Error("[Stove] Failed to load shape: " + assetLocation);
                return new MeshData(true);
            }

            capi.Tesselator.TesselateShape(Block, shape, out MeshData meshData, new Vec3f(0, 0, 0));
            return meshData;
        }
    }


}
