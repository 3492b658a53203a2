/*
 * Integer 3D coordinate with value equality, serializable by Unity and convertible to and from
 * Vector3.
 */
using System;

using UnityEngine;
using LitJson;

[Serializable]
public struct Coord3
{    
    public Int32 x;
    
    public Int32 y;

    public Int32 z;
    
    public Coord3 (Int32 x, Int32 y, Int32 z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
    
    public override String ToString()
    {
        return String.Format ("[Coord3] x:{0}, y:{1}, z:{2}", x, y, z);
    }
    
    public override Int32 GetHashCode ()
    {
        // Equal coordinates always hash the same, but different ones can collide: (1,2,3) and
        // (0,0,0) both hash to 0.
        return (x ^ y ^ z);
    }
    
    public override Boolean Equals (System.Object obj)
    {
        if (obj is Coord3)
        {
            var c = (Coord3)obj;
            return x == c.x && y == c.y && z == c.z;
        }
        
        return false;
    }
    
    public static Boolean operator ==(Coord3 c0, Coord3 c1)
    {
        return c0.x == c1.x && c0.y == c1.y && c0.z == c1.z;
    }
    
    public static Boolean operator !=(Coord3 c0, Coord3 c1)
    {
        return c0.x != c1.x || c0.y != c1.y || c0.z != c1.z;
    }
    
    public static implicit operator Vector3(Coord3 coord)
    {
        return new Vector3 (coord.x, coord.y, coord.z);
    }
    
    public static explicit operator Coord3(Vector3 vec)
    {
        // The cast truncates each component toward zero, so (2.9, -1.7, 0.5) becomes (2, -1, 0).
        return new Coord3 ((Int32)vec.x, (Int32)vec.y, (Int32)vec.z);
    }
}
