using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.Linq;

public static class Extension
{
    // Compare floats with tolerance
    // 1. http://floating-point-gui.de/errors/comparison/
    // 2. http://en.wikipedia.org/wiki/Unit_in_the_last_place
    public static bool AlmostEqual(this float f0, float f1,
        float absErr = 0.01f, int maxUlps = 10)
    {
        // Exact equality is checked first, so identical values, including equal infinities, always
        // match.
        if (f0 == f1) {
            return true;
        }
        if ((Math.Abs(f0 - f1) <= absErr)) {
            return true;
        }
        // Either limit is enough: beyond absErr the values still match when their bit patterns are
        // at most maxUlps steps apart. For example, 1.0f and the next float above it differ by 1.
        Int64 intDiff = Math.Abs((Int64)BitConverter.ToInt32(BitConverter.GetBytes(f0), 0) - (Int64)BitConverter.ToInt32(BitConverter.GetBytes(f1), 0));
        return intDiff <= maxUlps;
    }

    // Look for "specific" value in sorted list
    public static int BinarySearch<K, T>(this List<T> list, K key, Func<K, T, int> comparer)
    {
        int low = 0;
        int high = list.Count - 1;
        int middle;
        int cmp;
        while (low <= high) {
            middle = (low + high) / 2;
            // The comparer must return a negative value when the key sorts after the element and a
            // positive one when it sorts before.
            cmp = comparer(key, list[middle]);
            if (cmp == 0) {
                return middle;
            } else if (cmp < 0) {
                low = middle + 1;
            } else {
                high = middle - 1;
            }
        }
        // When the key is absent, this returns the complement of the insertion index, which is
        // always negative. For example, ~2 is -3, meaning insert at 2.
        return ~(low);
    }

    // Shuffle
    public static void Shuffle<T>(this List<T> list, int iterations = 3)
    {
        while (iterations-- > 0) {
            for (int n = 0; n < list.Count; n++) {
                int index = UnityEngine.Random.Range(0, list.Count);
                T t = list[index];
                list[index] = list[n];
                list[n] = t;
            }
        }
    }

    // Clone class
    // http://stackoverflow.com/questions/8941142/quick-way-to-copy-class-fields-in-c
    public static void CopyFrom<T>(this T dest, T source, params string[] excludes)
    {
        // The static type T decides the fields, so fields declared only on a subtype are not
        // copied. Only public fields are copied, not properties.
        Type type = typeof(T);
        foreach (var field in type.GetFields()) {
            if (excludes.Contains(field.Name)) continue;
            field.SetValue(dest, field.GetValue(source));
        }
    }

    public static bool IsVisible(this GameObject obj, Camera camera = null)
    {
        camera = camera ?? Camera.main;
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
        // A Renderer is required on this object itself. Only the view frustum is tested, not
        // occlusion.
        return GeometryUtility.TestPlanesAABB(planes, obj.renderer.bounds);
    }

    public static bool IsVisible(this Component comp, Camera camera = null)
    {
        return IsVisible(comp.gameObject, camera);
    }

    // http://answers.unity3d.com/questions/286737/how-do-i-determine-the-bounds-of-an-object-and-all.html
    public static Bounds GetRendererBounds(this GameObject go)
    {
        Bounds bounds = new Bounds();
        Renderer render = go.GetComponentInChildren<Renderer>();
        // Starting from a real renderer's bounds keeps the default zero box at the origin out of
        // the union. With no renderer, that zero box is returned.
        if (render != null) {
            bounds = render.bounds;
        }
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>()) {
            bounds.Encapsulate(r.bounds);
        }
        return bounds;
    }

    public static Bounds GetColliderBounds(this GameObject go)
    {
        Bounds bounds = new Bounds();
        Collider col = go.GetComponentInChildren<Collider>();
        if (col != null) {
            bounds = col.bounds;
        }
        foreach (var c in go.GetComponentsInChildren<Collider>()) {
            bounds.Encapsulate(c.bounds);
        }
        return bounds;
    }

    public static void SetVisible(this GameObject go, bool visible)
    {
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>()) {
            r.enabled = visible;
        }
    }

    public static void SetVisible(this Component comp, bool visible)
    {
        SetVisible(comp.gameObject, visible);
    }

    // Destroys immediately if in editor
    public static void Destroy(this UnityEngine.Object obj)
    {
        // Destroy cannot be used outside play mode in the editor, so DestroyImmediate is used
        // instead.
        if (Application.isPlaying) {
            UnityEngine.Object.Destroy(obj);
        } else {
            UnityEngine.Object.DestroyImmediate(obj);
        }
    }

    /// <summary>
    /// Determines if game object has a receiver for this message.
    /// </summary>
    public static bool HasReceiver(this GameObject go, string msgName)
    {
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        foreach (var comp in go.GetComponents<Component>()) {
            MethodInfo[] methods = comp.GetType().GetMethods(flags);
            foreach (var meth in methods) {
                // Methods match on name alone, whatever their parameters. Static methods are not
                // considered.
                if (meth.Name == msgName) {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool HasReceiver(this Component comp, string msgName)
    {
        return HasReceiver(comp.gameObject, msgName);
    }

    /// <summary>
    /// Gets component receiving specified message in this game object.
    /// WARNING - when using this method, two game objects that just happen to 
    /// have scripts with the same class path e.g. Com.MyCompany.LevelScript
    /// will behave as a single level, because this method would return the
    /// same component for both those game objects.
    /// </summary>
    public static Component GetReceiver(this GameObject go, string msgName)
    {
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        // The first matching component in GetComponents order is returned.
        foreach (var comp in go.GetComponents<Component>()) {
            MethodInfo[] methods = comp.GetType().GetMethods(flags);
            foreach (var meth in methods) {
                if (meth.Name == msgName) {
                    return comp;
                }
            }
        }
        return null;
    }

    public static Component GetReceiver(this Component comp, string msgName)
    {
        return GetReceiver(comp.gameObject, msgName);
    }
}
