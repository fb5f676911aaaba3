/*
 * Passes a right-click on the stove to the BlockEntityStove at the clicked position, and falls
 * back to the base Block handling when there is none.
 */
using Vintagestory.API.Common;

namespace daldania
{
    public class BlockStove : Block
    {
        public override bool OnBlockInteractStart(IWorldAccessor world, IPlayer byPlayer, BlockSelection blockSel)
        {
            if (world.BlockAccessor.GetBlockEntity(blockSel.Position) is BlockEntityStove stove)
            {
                return stove.OnInteract(byPlayer, blockSel);
            }
            return base.OnBlockInteractStart(world, byPlayer, blockSel);
        }
    }
}
