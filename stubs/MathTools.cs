// Stands in for Vintage Story's API (Vintagestory.API.MathTools): only what the mod calls, with the game's signatures.
namespace Vintagestory.API.MathTools
{
    public enum EnumTransformFunction { LINEAR }

    public record BlockPos(int X, int Y, int Z)
    {
        public override string ToString() => X + ", " + Y + ", " + Z;
    }

    public class Vec3d
    {
        public double X, Y, Z;

        public Vec3d(double x, double y, double z) => Set(x, y, z);

        public Vec3d Set(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
            return this;
        }
    }

    public class Vec3f(float x, float y, float z)
    {
        public float X = x, Y = y, Z = z;
    }

    public class ColorUtil
    {
        public static int ToRgba(int a, int r, int g, int b) => a << 24 | r << 16 | g << 8 | b;
    }

    public class GameMath
    {
        public const float DEG2RAD = (float)System.Math.PI / 180;
    }

    // A 4x4 matrix, column-major as the game keeps it; starts as the identity.
    public class Matrixf
    {
        public float[] Values = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public Matrixf Translate(float x, float y, float z)
        {
            for (int i = 0; i < 4; i++) Values[12 + i] += Values[i] * x + Values[4 + i] * y + Values[8 + i] * z;
            return this;
        }

        public Matrixf Scale(float x, float y, float z)
        {
            for (int i = 0; i < 4; i++)
            {
                Values[i] *= x;
                Values[4 + i] *= y;
                Values[8 + i] *= z;
            }
            return this;
        }
    }

    // Particles are drawn by the game's renderer, which is not rebuilt here: nothing reads this.
    public class EvolvingNatFloat
    {
        public EvolvingNatFloat(EnumTransformFunction transform, float factor)
        {
        }
    }
}
