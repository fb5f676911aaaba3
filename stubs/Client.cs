// Stands in for Vintage Story's API (Vintagestory.API.Client): the renderer is not rebuilt, so a mesh holds nothing.
using Vintagestory.API.Common;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Client
{
    public interface ICoreClientAPI : ICoreAPI
    {
        ITesselatorAPI Tesselator { get; }
    }

    public interface ITesselatorAPI
    {
        void TesselateItem(Item item, out MeshData modeldata);
        void TesselateShape(CollectibleObject collObj, Shape shape, out MeshData modeldata, Vec3f meshRotationDeg = null);
    }

    public interface ITerrainMeshPool
    {
        void AddMeshData(MeshData data, int lodlevel = 1);
        void AddMeshData(MeshData data, float[] tfMatrix, int lodLevel = 1);
    }

    public class MeshData
    {
        public MeshData(bool initialiseArrays = true)
        {
        }

        /// <summary>
        /// Rotate and Translate return the mesh unchanged, where the game's MeshData moves its
        /// vertices.
        /// </summary>
        public MeshData Rotate(Vec3f origin, float radX, float radY, float radZ) => this;
        public MeshData Translate(float x, float y, float z) => this;
    }
}
