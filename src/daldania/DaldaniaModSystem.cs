/*
 * Registers the stove's block and block entity classes under the class names that blocktype JSON
 * uses to create them.
 */
using Vintagestory.API.Common;

namespace daldania
{
    public class DaldaniaModSystem : ModSystem
    {
        public override void Start(ICoreAPI api)
        {
            base.Start(api);
            api.RegisterBlockClass("BlockStove", typeof(BlockStove));
            api.RegisterBlockEntityClass("BlockEntityStove", typeof(BlockEntityStove));
        }
    }
}
