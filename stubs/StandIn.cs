// Stands in for the Vintage Story game itself: a plain server and client, world, player, asset reader and tesselator,
// just enough to load the mod, place its block and run it here. The game's renderer and networking are not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.StandIn
{
    public class CoreApi(EnumAppSide side) : ICoreAPI
    {
        public Dictionary<string, Type> BlockClasses = new Dictionary<string, Type>();
        public Dictionary<string, Type> BlockEntityClasses = new Dictionary<string, Type>();
        public EnumAppSide Side => side;
        public IWorldAccessor World { get; } = new World(side);
        public IAssetManager Assets { get; } = new AssetManager();

        public void RegisterBlockClass(string blockClassName, Type blockType) => BlockClasses[blockClassName] = blockType;
        public void RegisterBlockEntityClass(string className, Type blockentityType) => BlockEntityClasses[className] = blockentityType;

        // Reads a blocktype, creates its block and block entity from the registered classes, loads the saved state if any,
        // initializes the entity and places it at pos.
        public BlockEntity PlaceBlock(AssetLocation blockType, BlockPos pos, ITreeAttribute savedState = null)
        {
            JsonElement json = Assets.TryGet(blockType).ToObject<JsonElement>();
            Block block = (Block)Activator.CreateInstance(BlockClasses[json.GetProperty("class").GetString()]);
            block.Code = new AssetLocation(blockType.Domain + ":" + json.GetProperty("code").GetString());
            block.Shape = new CompositeShape { Base = new AssetLocation(json.GetProperty("shape").GetProperty("base").GetString()) };
            BlockEntity entity = (BlockEntity)Activator.CreateInstance(BlockEntityClasses[json.GetProperty("entityClass").GetString()]);
            entity.Pos = pos;
            entity.Block = block;
            if (savedState != null) entity.FromTreeAttributes(savedState, World);
            entity.Initialize(this);
            ((World)World).BlockEntities[pos] = entity;
            return entity;
        }
    }

    public class ServerApi() : CoreApi(EnumAppSide.Server)
    {
    }

    public class ClientApi() : CoreApi(EnumAppSide.Client), ICoreClientAPI
    {
        public ITesselatorAPI Tesselator { get; } = new Tesselator();
    }

    public class World(EnumAppSide side) : IWorldAccessor, IBlockAccessor
    {
        List<(Action<float> Handler, int Interval)> listeners = new List<(Action<float>, int)>();
        long elapsedMilliseconds;
        public Dictionary<BlockPos, BlockEntity> BlockEntities = new Dictionary<BlockPos, BlockEntity>();
        public int ParticlesSpawned;

        public ILogger Logger { get; } = new Logger(side);
        public IBlockAccessor BlockAccessor => this;

        /// <summary>
        /// The initial delay is ignored here, unlike the game, which holds back the first call.
        /// Each handler also gets its nominal interval rather than the time that really passed.
        /// </summary>
        public long RegisterGameTickListener(Action<float> onGameTick, int millisecondInterval, int initialDelayOffsetMs = 0)
        {
            listeners.Add((onGameTick, millisecondInterval));
            return listeners.Count;
        }

        // Advances game time by the given seconds, running each tick listener at its interval.
        public void Advance(float seconds)
        {
            for (long end = elapsedMilliseconds + (long)(seconds * 1000); elapsedMilliseconds < end;)
            {
                elapsedMilliseconds++;
                foreach (var listener in listeners.ToList())
                {
                    if (elapsedMilliseconds % listener.Interval == 0) listener.Handler(listener.Interval / 1000f);
                }
            }
        }

        /// <summary>
        /// Nothing is spawned here, unlike the game. The call only adds to ParticlesSpawned so
        /// tests can count it.
        /// </summary>
        public void SpawnParticles(IParticlePropertiesProvider particlePropertiesProvider, IPlayer dualCallByPlayer = null) => ParticlesSpawned++;
        public void PlaySoundAt(AssetLocation location, double posx, double posy, double posz, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32) => Console.WriteLine("Sound: " + location);
        public void PlaySoundAt(AssetLocation location, BlockPos pos, double yOffset, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32) => Console.WriteLine("Sound: " + location);
        public void PlaySoundAt(AssetLocation location, Entity atEntity, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32) => Console.WriteLine("Sound: " + location);

        /// <summary>
        /// The stack is printed and a bare Entity is returned. Unlike the game, nothing is added to
        /// the world.
        /// </summary>
        public Entity SpawnItemEntity(ItemStack itemstack, BlockPos pos, Vec3d velocity = null)
        {
            Console.WriteLine("Dropped: " + itemstack.StackSize + "x " + itemstack.Collectible.Code + " at " + pos);
            return new Entity();
        }

        public BlockEntity GetBlockEntity(BlockPos position) => BlockEntities.GetValueOrDefault(position);

        /// <summary>
        /// Empty here. In the game this marks the block so it is redrawn and sent to clients again.
        /// </summary>
        public void MarkBlockDirty(BlockPos pos, IPlayer skipPlayer = null)
        {
        }
    }

    public class Logger(EnumAppSide side) : ILogger
    {
        public void Debug(string format, params object[] args) => Log("Debug", format, args);
        public void Error(string format, params object[] args) => Log("Error", format, args);
        public void Audit(string format, params object[] args) => Log("Audit", format, args);

        void Log(string level, string format, object[] args) => Console.WriteLine($"[{side} {level}] " + (args.Length > 0 ? string.Format(format, args) : format));
    }

    public class Player : IPlayer, IPlayerInventoryManager
    {
        public ItemSlot[] Hotbar = Enumerable.Range(0, 10).Select(i => new ItemSlot(null)).ToArray();
        public int ActiveSlot;
        public string PlayerName => "Player";
        public EntityPlayer Entity { get; } = new EntityPlayer();
        public IPlayerInventoryManager InventoryManager => this;
        public BlockSelection CurrentBlockSelection { get; set; }
        public ItemSlot ActiveHotbarSlot => Hotbar[ActiveSlot];

        // Puts the stack into the first slot holding the same item, else the first free one, lowering its StackSize.
        public bool TryGiveItemstack(ItemStack itemstack, bool slotNotifyEffect = false)
        {
            ItemSlot source = new ItemSlot(null) { Itemstack = itemstack };
            return Hotbar.OrderBy(slot => slot.Empty).Any(slot => source.TryPutInto(null, slot, itemstack.StackSize) > 0);
        }
    }

    // Reads assets/<domain>/<path> beside the running program.
    public class AssetManager : IAssetManager
    {
        public IAsset TryGet(AssetLocation Location)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "assets", Location.Domain, Location.Path);
            return File.Exists(file) ? new Asset(File.ReadAllText(file)) : null;
        }
    }

    public record Asset(string Text) : IAsset
    {
        public T ToObject<T>() => JsonSerializer.Deserialize<T>(Text, new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
    }

    public class Tesselator : ITesselatorAPI
    {
        /// <summary>
        /// Both methods give an empty mesh and ignore the item and shape, unlike the game, which
        /// builds the mesh from them.
        /// </summary>
        public void TesselateItem(Item item, out MeshData modeldata) => modeldata = new MeshData(true);
        public void TesselateShape(CollectibleObject collObj, Shape shape, out MeshData modeldata, Vec3f meshRotationDeg = null) => modeldata = new MeshData(true);
    }

    public class MeshPool : ITerrainMeshPool
    {
        public List<(MeshData Mesh, float[] Matrix)> Meshes = new List<(MeshData, float[])>();

        public void AddMeshData(MeshData data, int lodlevel = 1) => Meshes.Add((data, null));
        public void AddMeshData(MeshData data, float[] tfMatrix, int lodLevel = 1) => Meshes.Add((data, tfMatrix));
    }
}
