/*
 * LitJson extension methods write Unity vectors, quaternions and colors as JSON objects of named
 * float components and read them back from JsonData. The Write overloads on JsonWriter only
 * forward to ToJson. Each To method reads exactly the keys its matching ToJson writes.
 */
using UnityEngine;
using LitJson;

public static class UnityJsonMapper {
    public static void ToJson( this Vector2 vec2, JsonWriter writer ) {
        writer.WriteObjectStart();
        writer.WritePropertyName( "x" );
        writer.Write( vec2.x );
        writer.WritePropertyName( "y" );
        writer.Write( vec2.y );
        writer.WriteObjectEnd();
    }

    public static void ToJson( this Vector3 vec3, JsonWriter writer ) {
        writer.WriteObjectStart();
        writer.WritePropertyName( "x" );
        writer.Write( vec3.x );
        writer.WritePropertyName( "y" );
        writer.Write( vec3.y );
        writer.WritePropertyName( "z" );
        writer.Write( vec3.z );
        writer.WriteObjectEnd();
    }

    public static void ToJson( this Vector4 vec4, JsonWriter writer ) {
        writer.WriteObjectStart();
        writer.WritePropertyName( "x" );
        writer.Write( vec4.x );
        writer.WritePropertyName( "y" );
        writer.Write( vec4.y );
        writer.WritePropertyName( "z" );
        writer.Write( vec4.z );
        writer.WritePropertyName( "w" );
        writer.Write( vec4.w );
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// Stores the raw x, y, z, w components rather than Euler angles, under the same keys as
    /// Vector4, so either reader accepts the other's output.
    /// </summary>
    public static void ToJson( this Quaternion quat, JsonWriter writer ) {
        writer.WriteObjectStart();
        writer.WritePropertyName( "x" );
        writer.Write( quat.x );
        writer.WritePropertyName( "y" );
        writer.Write( quat.y );
        writer.WritePropertyName( "z" );
        writer.Write( quat.z );
        writer.WritePropertyName( "w" );
        writer.Write( quat.w );
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// Colors use r, g, b, a keys, so ToColor cannot read a vector object and the vector readers
    /// cannot read a color.
    /// </summary>
    public static void ToJson( this Color color, JsonWriter writer ) {
        writer.WriteObjectStart();
        writer.WritePropertyName( "r" );
        writer.Write( color.r );
        writer.WritePropertyName( "g" );
        writer.Write( color.g );
        writer.WritePropertyName( "b" );
        writer.Write( color.b );
        writer.WritePropertyName( "a" );
        writer.Write( color.a );
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// Only the named components are read; any extra keys in the object are ignored.
    /// </summary>
    public static Vector2 ToVector2( this JsonData data ) {
        return new Vector2( (float)data["x"], (float)data["y"] );
    }

    public static Vector3 ToVector3( this JsonData data ) {
        return new Vector3( (float)data["x"], (float)data["y"], (float)data["z"] );
    }

    public static Vector4 ToVector4( this JsonData data ) {
        return new Vector4( (float)data["x"], (float)data["y"], (float)data["z"], (float)data["w"] );
    }

    /// <summary>
    /// The components are used as stored, without normalizing the quaternion.
    /// </summary>
    public static Quaternion ToQuaternion( this JsonData data ) {
        return new Quaternion( (float)data["x"], (float)data["y"], (float)data["z"], (float)data["w"] );
    }

    public static Color ToColor( this JsonData data ) {
        return new Color( (float)data["r"], (float)data["g"], (float)data["b"], (float)data["a"] );
    }

    /// <summary>
    /// These let a vector or color be passed to writer.Write like a number, for example right after
    /// WritePropertyName, where the nested object is then written.
    /// </summary>
    public static void Write( this JsonWriter writer, Vector2 vec2 ) {
        vec2.ToJson( writer );
    }

    public static void Write( this JsonWriter writer, Vector3 vec3 ) {
        vec3.ToJson( writer );
    }

    public static void Write( this JsonWriter writer, Vector4 vec4 ) {
        vec4.ToJson( writer );
    }

    public static void Write( this JsonWriter writer, Quaternion quat ) {
        quat.ToJson( writer );
    }

    public static void Write( this JsonWriter writer, Color color ) {
        color.ToJson( writer );
    }
}
