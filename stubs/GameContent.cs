// Stands in for Vintage Story's VSSurvivalMod (Vintagestory.GameContent): only what the mod calls, with the game's signatures.
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace Vintagestory.GameContent
{
    public interface IHeatSource
    {
        float GetHeatStrength(IWorldAccessor world, BlockPos heatSourcePos, BlockPos heatReceiverPos);
    }

    public class InventoryDisplayed : InventoryGeneric
    {
        public InventoryDisplayed(BlockEntity be, int size, string invId, ICoreAPI capi, NewSlotDelegate onNewSlot = null) : base(size, invId, capi, onNewSlot)
        {
        }
    }

    public abstract class BlockEntityDisplay : BlockEntity
    {
        public abstract InventoryBase Inventory { get; }
        public abstract string InventoryClassName { get; }

        protected abstract float[][] genTransformationMatrices();

        // The game caches a mesh per slot here; the stand-in makes a new one at each tesselation.
        protected virtual void updateMesh(int index)
        {
        }

        /// <summary>
        /// Empty in this stub; the game rebuilds slot meshes and redraws on the client here.
        /// </summary>
        protected virtual void RedrawAfterReceivingTreeAttributes(IWorldAccessor worldForResolving)
        {
        }

        // Adds one mesh for each filled slot, placed by its transformation matrix.
        public override bool OnTesselation(ITerrainMeshPool mesher, ITesselatorAPI tessThreadTesselator)
        {
            float[][] tfMatrices = genTransformationMatrices();
            for (int i = 0; i < Inventory.Count; i++)
            {
                if (!Inventory[i].Empty) mesher.AddMeshData(new MeshData(true), tfMatrices[i]);
            }
            return false;
        }
    }
}
