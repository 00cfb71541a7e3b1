// Stand-in for OpenTK 4 (OpenTK.Mathematics): only the members that the code calls.
namespace OpenTK.Mathematics
{
    public struct Vector2i : System.IEquatable<Vector2i>
    {
        public int X;
        public int Y;

        public Vector2i(int x, int y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(Vector2i other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Vector2i other && Equals(other);
        public override int GetHashCode() => System.HashCode.Combine(X, Y);
        public static bool operator ==(Vector2i a, Vector2i b) => a.Equals(b);
        public static bool operator !=(Vector2i a, Vector2i b) => !a.Equals(b);
    }

    /// <summary>
    /// OpenTK's Vector4 and Matrix4 also carry arithmetic operators and constants such as
    /// Matrix4.Identity; these offer only their fields.
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    /// <summary>
    /// A 4x4 matrix of floats, stored row by row.
    /// </summary>
    public struct Matrix4
    {
        public Vector4 Row0;
        public Vector4 Row1;
        public Vector4 Row2;
        public Vector4 Row3;
    }
}
