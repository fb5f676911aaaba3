// Stands in for Vintage Story's API (Vintagestory.API.Common): only what the mod calls, with the game's signatures.
using System;
using System.Text;
using Vintagestory.API.Client;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public enum EnumAppSide { Server, Client }
    public enum EnumItemClass { Block, Item }
    public enum EnumParticleModel { Quad, Cube }

    public record AssetLocation
    {
        public string Domain, Path;

        public AssetLocation(string domainAndPath)
        {
            int colon = domainAndPath.IndexOf(':');
            Domain = colon < 0 ? "game" : domainAndPath[..colon];
            Path = domainAndPath[(colon + 1)..];
        }

        public override string ToString() => Domain + ":" + Path;
    }

    public interface ICoreAPI
    {
        EnumAppSide Side { get; }
        IWorldAccessor World { get; }
        IAssetManager Assets { get; }
        void RegisterBlockClass(string blockClassName, Type blockType);
        void RegisterBlockEntityClass(string className, Type blockentityType);
    }

    public interface IWorldAccessor
    {
        ILogger Logger { get; }
        IBlockAccessor BlockAccessor { get; }
        long RegisterGameTickListener(Action<float> onGameTick, int millisecondInterval, int initialDelayOffsetMs = 0);
        void SpawnParticles(IParticlePropertiesProvider particlePropertiesProvider, IPlayer dualCallByPlayer = null);
        void PlaySoundAt(AssetLocation location, double posx, double posy, double posz, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32);
        void PlaySoundAt(AssetLocation location, BlockPos pos, double yOffset, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32);
        void PlaySoundAt(AssetLocation location, Entity atEntity, IPlayer dualCallByPlayer = null, bool randomizePitch = true, float range = 32);
        Entity SpawnItemEntity(ItemStack itemstack, BlockPos pos, Vec3d velocity = null);
    }

    public interface ILogger
    {
        void Debug(string format, params object[] args);
        void Error(string format, params object[] args);
        void Audit(string format, params object[] args);
    }

    public interface IBlockAccessor
    {
        BlockEntity GetBlockEntity(BlockPos position);
        void MarkBlockDirty(BlockPos pos, IPlayer skipPlayer = null);
    }

    public interface IAssetManager
    {
        IAsset TryGet(AssetLocation Location);
    }

    public interface IAsset
    {
        T ToObject<T>();
    }

    public interface IPlayer
    {
        string PlayerName { get; }
        EntityPlayer Entity { get; }
        IPlayerInventoryManager InventoryManager { get; }
        BlockSelection CurrentBlockSelection { get; }
    }

    public interface IPlayerInventoryManager
    {
        ItemSlot ActiveHotbarSlot { get; }
        bool TryGiveItemstack(ItemStack itemstack, bool slotNotifyEffect = false);
    }

    public class EntityPlayer : Entity
    {
        public EntityControls Controls { get; } = new EntityControls();
    }

    public class EntityControls
    {
        public bool CtrlKey { get; set; }
    }

    public class BlockSelection
    {
        public BlockPos Position;
        public int SelectionBoxIndex;
    }

    public class ItemStack(CollectibleObject collectible, int stacksize = 1)
    {
        public CollectibleObject Collectible = collectible;
        public int StackSize = stacksize;
        public ITreeAttribute Attributes = new TreeAttribute();

        public EnumItemClass Class => Collectible is Block ? EnumItemClass.Block : EnumItemClass.Item;
        public Block Block => Collectible as Block;
        /// <summary>
        /// Gives the asset code as text, where the game's ItemStack gives the translated display
        /// name.
        /// </summary>
        public string GetName() => Collectible.Code.ToString();
        public ItemStack Clone() => new ItemStack(Collectible, StackSize) { Attributes = Attributes.Clone() };
    }

    public class ItemSlot(InventoryBase inventory)
    {
        public ItemStack Itemstack;
        public InventoryBase Inventory = inventory;

        public bool Empty => Itemstack == null;

        public ItemStack TakeOut(int quantity)
        {
            ItemStack taken = Itemstack.Clone();
            taken.StackSize = Math.Min(quantity, Itemstack.StackSize);
            Itemstack.StackSize -= taken.StackSize;
            if (Itemstack.StackSize <= 0) Itemstack = null;
            return taken;
        }

        // Moves up to quantity items into an empty slot or onto a stack of the same item; returns how many moved.
        public int TryPutInto(IWorldAccessor world, ItemSlot sinkSlot, int quantity = 1)
        {
            // No maximum stack size or slot rule is checked, so a sink takes any count, where the
            // game caps a move at the item's maximum stack size.
            if (Empty || !sinkSlot.Empty && sinkSlot.Itemstack.Collectible.Code != Itemstack.Collectible.Code) return 0;
            ItemStack moved = TakeOut(quantity);
            if (sinkSlot.Empty) sinkSlot.Itemstack = moved;
            else sinkSlot.Itemstack.StackSize += moved.StackSize;
            return moved.StackSize;
        }
    }

    public abstract class InventoryBase
    {
        public string InventoryID;
        public ICoreAPI Api;

        public abstract int Count { get; }
        public abstract ItemSlot this[int slotId] { get; set; }
        public abstract void FromTreeAttributes(ITreeAttribute tree);
        public abstract void ToTreeAttributes(ITreeAttribute tree);

        public virtual void LateInitialize(string inventoryID, ICoreAPI api)
        {
            InventoryID = inventoryID;
            Api = api;
        }
    }

    public delegate ItemSlot NewSlotDelegate(int slotId, InventoryGeneric self);

    public class InventoryGeneric : InventoryBase
    {
        ItemSlot[] slots;

        public InventoryGeneric(int quantitySlots, string invId, ICoreAPI api, NewSlotDelegate onNewSlot = null)
        {
            slots = new ItemSlot[quantitySlots];
            for (int i = 0; i < quantitySlots; i++) slots[i] = onNewSlot?.Invoke(i, this) ?? new ItemSlot(this);
            LateInitialize(invId, api);
        }

        public override int Count => slots.Length;
        public override ItemSlot this[int slotId] { get => slots[slotId]; set => slots[slotId] = value; }

        public override void FromTreeAttributes(ITreeAttribute tree)
        {
            for (int i = 0; i < slots.Length; i++) slots[i].Itemstack = tree.GetItemstack("" + i);
        }

        public override void ToTreeAttributes(ITreeAttribute tree)
        {
            for (int i = 0; i < slots.Length; i++) tree.SetItemstack("" + i, slots[i].Itemstack?.Clone());
        }
    }

    public class CollectibleObject
    {
        public AssetLocation Code;

        // The temperature is kept on the stack, 20 °C when never set.
        public float GetTemperature(IWorldAccessor world, ItemStack itemstack) => itemstack.Attributes.GetFloat("temperature", 20);
        /// <summary>
        /// Only stores the value and ignores delayCooldown; since GetTemperature just reads it
        /// back, a stack here never cools as time passes, as it does in the game.
        /// </summary>
        public void SetTemperature(IWorldAccessor world, ItemStack itemstack, float temperature, bool delayCooldown = true) => itemstack.Attributes.SetFloat("temperature", temperature);
    }

    public class Item : CollectibleObject
    {
    }

    public class Block : CollectibleObject
    {
        public CompositeShape Shape;
        public BlockSounds Sounds;

        public virtual bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel) => false;
    }

    public class CompositeShape
    {
        public AssetLocation Base;
        public float rotateY;
    }

    public class BlockSounds
    {
        public AssetLocation Place;
    }

    // Blank: the stand-in tesselator makes no vertices from a shape.
    public class Shape
    {
    }

    public abstract class ModSystem
    {
        public virtual void Start(ICoreAPI api)
        {
        }
    }

    public abstract class BlockEntity
    {
        public ICoreAPI Api;
        public BlockPos Pos;
        public Block Block { get; set; }

        public virtual void Initialize(ICoreAPI api)
        {
            Api = api;
        }

        public long RegisterGameTickListener(Action<float> onGameTick, int millisecondInterval, int initialDelayOffsetMs = 0) => Api.World.RegisterGameTickListener(onGameTick, millisecondInterval, initialDelayOffsetMs);

        // In the game this sends the block entity to the clients; here the host syncs them itself.
        public virtual void MarkDirty(bool redrawOnClient = false)
        {
        }

        public virtual void FromTreeAttributes(ITreeAttribute tree, IWorldAccessor worldAccessForResolve)
        {
        }

        /// <summary>
        /// Empty here, where the game's BlockEntity writes its position and block code into the
        /// tree and reads the position back in FromTreeAttributes.
        /// </summary>
        public virtual void ToTreeAttributes(ITreeAttribute tree)
        {
        }

        public virtual void GetBlockInfo(IPlayer forPlayer, StringBuilder dsc)
        {
        }

        public virtual bool OnTesselation(ITerrainMeshPool mesher, ITesselatorAPI tessThreadTesselator) => false;
    }

    public interface IParticlePropertiesProvider
    {
    }

    // The stand-in world only counts the particles it is asked to spawn, so nothing here is read.
    public class SimpleParticleProperties : IParticlePropertiesProvider
    {
        public float LifeLength, MinSize, MaxSize, GravityEffect, WindAffectednes;
        public Vec3d MinPos, AddPos;
        public EvolvingNatFloat SizeEvolve;

        public SimpleParticleProperties(float minQuantity, float maxQuantity, int color, Vec3d minPos, Vec3d maxPos, Vec3f minVelocity, Vec3f maxVelocity, float lifeLength = 1, float gravityEffect = 1, float minSize = 1, float maxSize = 1, EnumParticleModel model = EnumParticleModel.Cube)
        {
            MinPos = minPos;
            AddPos = maxPos;
        }
    }
}

namespace Vintagestory.API.Common.Entities
{
    public class Entity
    {
    }
}
