/*
 * Static helpers and extension methods: fluent apply helpers, 2D rotation, clearing lists of Unity
 * objects, random ordering and picking, integer and centred grids, value matching, and membership
 * tests. It also has copy-with-one-component helpers for Vector3, Color and Color32. Apart from
 * the list-clearing helpers and caller-supplied actions, they return new values and leave their
 * inputs unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// This shared System.Random is used only by RandomOrder; the other random helpers draw from
    /// UnityEngine.Random.
    /// </summary>
    private static readonly System.Random random = new System.Random();

    /// <summary>
    /// True for draws at or above 0.5, which is roughly half the time.
    /// </summary>
    public static bool Coin => UnityEngine.Random.Range(0f, 1f) >= 0.5f;

    /// <summary>
    /// Returns the same object and applies an operation.
    /// Designed to allow defining an object and modifying it in a single line of code.
    /// </summary>
    public static T ApplyAction<T>(this T target, Action<T> operation) where T : class
    {
        // The operation acts on the object itself, so its changes are visible through the returned
        // reference.
        operation(target);
        return target;
    }  
    
    /// <summary>
    /// Returns a different object by applying a function to the calling object.
    /// Designed to allow defining an object and modifying it in a single line of code.
    /// </summary>
    public static T ApplyFunc<T>(this T target, Func<T, T> operation) => operation(target);


    /// <summary>
    /// Rotates counter-clockwise using the standard 2D rotation matrix. For example, (1,0) rotated
    /// by 90 degrees gives approximately (0,1), with floating-point error.
    /// </summary>
    public static Vector2 Rotate(this Vector2 v, float degrees)
    {
        float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
        float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);

        float tx = v.x;
        float ty = v.y;
        v.x = (cos * tx) - (sin * ty);
        v.y = (sin * tx) + (cos * ty);
        return v;
    }

    /// <summary>
    /// The list is cleared and returned at once, even though Unity's Destroy only removes the
    /// objects at the end of the frame.
    /// </summary>
    public static List<T> ClearUnityObjectList<T>(this List<T> list) where T : UnityEngine.Object
    {
        foreach(T o in list)
        {
            UnityEngine.Object.Destroy(o);
        }
        list.Clear();
        return list;
    }

    /// <summary>
    /// Destroys each component's whole GameObject, not just the component itself.
    /// </summary>
    public static void ClearGameobjects<T>(this List<T> list) where T : Component
    {
        foreach(T o in list)
        {
            UnityEngine.Object.Destroy(o.gameObject);
        }
        list.Clear();
    }

    /// <summary>
    /// Runs the action eagerly over every item and then returns the same sequence. A lazy source
    /// will therefore be enumerated again by any later consumer.
    /// </summary>
    public static IEnumerable<T> IEnumForEach<T>(this IEnumerable<T> enumerable, Action<T> action) {
        foreach(T t in enumerable)
            action(t);
        return enumerable;
    }

    /// <summary>
    /// Shuffles by sorting on a random key per element. The result is lazy, so each enumeration
    /// draws new keys and can give a different order.
    /// </summary>
    public static IEnumerable<T> RandomOrder<T>(this IEnumerable<T> enumerable)
    {
        return enumerable
            .Select(x => (x, random.Next()))
            .OrderBy(x => x.Item2)
            .Select(x => x.x);
    }

    /// <summary>
    /// Yields every cell column by column. For example, x=2 and y=2 gives (0,0),(0,1),(1,0),(1,1).
    /// A zero or negative size yields nothing.
    /// </summary>
    public static IEnumerable<Vector2Int> Grid(int x, int y)
    {
        for (int ix = 0; ix < x; ix++)
            for (int iy = 0; iy < y; iy++)
                yield return new Vector2Int(ix, iy);
    }

    /// <summary>
    /// Centres the grid on the origin, with even sizes falling on half steps. For example, x=4
    /// gives -1.5, -0.5, 0.5, 1.5, and x=3 gives -1, 0, 1.
    /// </summary>
    public static IEnumerable<Vector2> OffsettedGrid(int x, int y)
        => Utils.Grid(x, y).Select(v => new Vector2(v.x - (x / 2) + (x % 2 == 0 ? 0.5f : 0), v.y - (y / 2) + (y % 2 == 0 ? 0.5f : 0)));
    
    /// <summary>
    /// Uses the same centring, then divides by half the span, so the outer cells land on -1 and 1.
    /// For example, x=4 gives -1, -1/3, 1/3, 1.
    /// </summary>
    public static IEnumerable<Vector2> OffsettedNormalGrid(int x, int y)
        => Utils.Grid(x, y).Select(v => new Vector2((v.x - (x / 2) + (x % 2 == 0 ? 0.5f : 0)) / ((x - 1f) / 2f), (v.y - (y / 2) + (y % 2 == 0 ? 0.5f : 0)) / ((y - 1f) / 2f)));

    // matches the first expression that evaluates to true 
    public static R Match<T, R>(this T value, params (T, R)[] options) => 
        options.FirstOrDefault(x => x.Item1.Equals(value)).Item2;
    /// <summary>
    /// Returns the value paired with the first predicate that holds. If none holds, FirstOrDefault
    /// yields a default tuple, so the result is default(R).
    /// </summary>
    public static R Match<T, R>(this T value, params (Predicate<T>, R)[] options) => 
        options.FirstOrDefault(x => x.Item1(value)).Item2;

    // returns true if value is any of the candidates 
    public static bool In<T>(this T value, params T[] candidates) =>
        candidates.Any(x => x.Equals(value));

    // returns true if value falls in any of the supplied ranges (end exclusive)
    public static bool In<T>(this T value, params (T, T)[] ranges) where T : IComparable =>
        ranges.Any(x => value.CompareTo(x.Item1) >= 0 && value.CompareTo(x.Item2) < 0);

    // Extension for Lists
    public static T getRandomElement<T>(this IList<T> source) => source[UnityEngine.Random.Range(0, source.Count)]; 

    // PickOne
    public static T pickOne<T>(params T[] items) => items.getRandomElement();

    // Vector3 Extensions
    public static Vector3 X(this Vector3 src, float value) => new Vector3(value, src.y, src.z);
    /// <summary>
    /// Each of these X/Y/Z helpers returns a new vector with one component replaced, transformed or
    /// offset. The source is a struct passed by value, so the caller's vector is never changed.
    /// </summary>
    public static Vector3 Y(this Vector3 src, float value) => new Vector3(src.x, value, src.z);
    public static Vector3 Z(this Vector3 src, float value) => new Vector3(src.x, src.y, value);
    public static Vector3 X(this Vector3 src, Func<float, float> operation) => new Vector3(operation(src.x), src.y, src.z);
    public static Vector3 Y(this Vector3 src, Func<float, float> operation) => new Vector3(src.x, operation(src.y), src.z);
    public static Vector3 Z(this Vector3 src, Func<float, float> operation) => new Vector3(src.x, src.y, operation(src.z));
    public static Vector3 AddX(this Vector3 src, float value) => new Vector3(src.x + value, src.y, src.z);
    public static Vector3 AddY(this Vector3 src, float value) => new Vector3(src.x, src.y + value, src.z);
    public static Vector3 AddZ(this Vector3 src, float value) => new Vector3(src.x, src.y, src.z + value);
    
    // Color Extensions
    public static Color R(this Color src, float value) => new Color(value, src.g, src.b, src.a);
    /// <summary>
    /// The Color and Color32 helpers likewise return a copy with one channel replaced. Color takes
    /// float channels, and Color32 takes byte channels from 0 to 255.
    /// </summary>
    public static Color G(this Color src, float value) => new Color(src.r, value, src.b, src.a);
    public static Color B(this Color src, float value) => new Color(src.r, src.g, value, src.a);
    public static Color A(this Color src, float value) => new Color(src.r, src.g, src.b, value);
    public static Color32 R(this Color32 src, byte value) => new Color32(value, src.g, src.b, src.a);
    public static Color32 G(this Color32 src, byte value) => new Color32(src.r, value, src.b, src.a);
    public static Color32 B(this Color32 src, byte value) => new Color32(src.r, src.g, value, src.a);
    public static Color32 A(this Color32 src, byte value) => new Color32(src.r, src.g, src.b, value);
}
