// Stand-in for the UnityEngine value types and random numbers; System.Numerics does the maths.
using System;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3( float x, float y, float z )
    {
        (this.x, this.y, this.z) = (x, y, z);
    }

    public static Vector3 zero => new Vector3( 0, 0, 0 );
    public static Vector3 up => new Vector3( 0, 1, 0 );
    public static Vector3 right => new Vector3( 1, 0, 0 );
    public float magnitude => (float) Math.Sqrt( x * x + y * y + z * z );
    internal N.Vector3 numerics => new N.Vector3( x, y, z );
    internal static Vector3 From( N.Vector3 v ) => new Vector3( v.X, v.Y, v.Z );

    public static Vector3 ClampMagnitude( Vector3 vector, float maxLength )
    {
        float length = vector.magnitude;
        return length > maxLength ? vector * ( maxLength / length ) : vector;
    }

    public static Vector3 operator +( Vector3 a, Vector3 b ) => From( a.numerics + b.numerics );
    public static Vector3 operator -( Vector3 a, Vector3 b ) => From( a.numerics - b.numerics );
    public static Vector3 operator *( Vector3 a, float d ) => From( a.numerics * d );
}

public struct Quaternion
{
    internal N.Quaternion value;

    Quaternion( N.Quaternion value )
    {
        this.value = value;
    }

    public static Quaternion identity => new Quaternion( N.Quaternion.Identity );
    internal static float Radians( float degrees ) => degrees * (float) Math.PI / 180;

    // Turns about z, then x, then y, as the engine does.
    public static Quaternion Euler( Vector3 euler ) => new Quaternion( N.Quaternion.CreateFromYawPitchRoll( Radians( euler.y ), Radians( euler.x ), Radians( euler.z ) ) );
    internal static Quaternion AngleAxisRadians( Vector3 axis, float radians ) => new Quaternion( N.Quaternion.CreateFromAxisAngle( N.Vector3.Normalize( axis.numerics ), radians ) );
    internal static Quaternion Inverse( Quaternion q ) => new Quaternion( N.Quaternion.Inverse( q.value ) );
    public static Quaternion operator *( Quaternion a, Quaternion b ) => new Quaternion( a.value * b.value );
    public static Vector3 operator *( Quaternion q, Vector3 v ) => Vector3.From( N.Vector3.Transform( v.numerics, q.value ) );
}

public static class Random
{
    static System.Random _random = new System.Random();

    public static int Range( int min, int max ) => _random.Next( min, max );
    /// <summary>
    /// Never returns max, since NextDouble stays below 1; Unity's float Random.Range can return
    /// both ends.
    /// </summary>
    public static float Range( float min, float max ) => min + (float) _random.NextDouble() * ( max - min );
}

public struct Rect
{
    public float x, y, width, height;

    public Rect( float x, float y, float width, float height )
    {
        (this.x, this.y, this.width, this.height) = (x, y, width, height);
    }
}

public struct Color
{
    public float r, g, b, a;

    public Color( float r, float g, float b, float a )
    {
        (this.r, this.g, this.b, this.a) = (r, g, b, a);
    }

    public static Color white => new Color( 1, 1, 1, 1 );
}
