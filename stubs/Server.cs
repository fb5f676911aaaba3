// Stands in for Vintage Story's API (Vintagestory.API.Server).
using Vintagestory.API.Common;

namespace Vintagestory.API.Server
{
    public interface ICoreServerAPI : ICoreAPI
    {
    }
}
