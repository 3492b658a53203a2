/*
 * Integer 2D coordinate with value equality, serializable by Unity and convertible to and from
 * Vector2.
 */
using System;

using UnityEngine;
using LitJson;

[Serializable]
public struct Coord2
{    
    public Int32 x;

    public Int32 y;
    
    public Coord2 (Int32 x, Int32 y)
    {
        this.x = x;
        this.y = y;
    }
    
    public override String ToString()
    {
        return String.Format ("[Coord2] x:{0}, y:{1}", x, y);
    }
    
    public override Int32 GetHashCode ()
    {
        // Equal coordinates always hash the same, but different ones can too: (1,2) and (2,1) both
        // give 3.
        return (x ^ y);
    }
    
    public override Boolean Equals (System.Object obj)
    {
        if (obj is Coord2)
        {
            var c = (Coord2)obj;
            return x == c.x && y == c.y;
        }
        
        return false;
    }
    
    public static Boolean operator ==(Coord2 c0, Coord2 c1)
    {
        return c0.x == c1.x && c0.y == c1.y;
    }
    
    public static Boolean operator !=(Coord2 c0, Coord2 c1)
    {
        return c0.x != c1.x || c0.y != c1.y;
    }
    
    public static implicit operator Vector2(Coord2 coord)
    {
        return new Vector2 (coord.x, coord.y);
    }
    
    /// <summary>
    /// The cast truncates toward zero, so (2.9, -1.7) becomes (2, -1) and the fractions are lost.
    /// </summary>
    public static explicit operator Coord2(Vector2 vec)
    {
        return new Coord2 ((Int32)vec.x, (Int32)vec.y);
    }
}
