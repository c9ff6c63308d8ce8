using System;
using UnityEngine.UI;
using UnityEngine;

public static class Extensions {
    /// <summary>
    /// Returns the next Value of the enum
    /// </summary>
    /// <param name="src"></param>
    /// <returns>Then next Value, or first if it is last</returns>
    public static T Next<T>(this T src) where T : struct {
        // The struct constraint allows non-enum types, so this is checked at runtime.
        if (!typeof (T).IsEnum) throw new ArgumentException(String.Format("Argumnent {0} is not an Enum", typeof (T).FullName));

        T[] Arr = (T[]) Enum.GetValues(src.GetType());
        // The order follows Enum.GetValues, which is sorted by underlying value. The last value
        // wraps to the first.
        int j = Array.IndexOf<T>(Arr, src) + 1;
        return (Arr.Length == j) ? Arr[0] : Arr[j];
    }

    /// <summary>
    /// Returns true if there is a next Value in the enum
    /// </summary>
    /// <param name="src"></param>
    /// <returns></returns>
    public static bool HasNext<T>(this T src) where T : struct {
        if (!typeof (T).IsEnum) throw new ArgumentException(String.Format("Argumnent {0} is not an Enum", typeof (T).FullName));

        T[] Arr = (T[]) Enum.GetValues(src.GetType());
        int j = Array.IndexOf<T>(Arr, src) + 1;
        return (Arr.Length != j);
    }

    /// <summary>
    /// Any parse failure, including a null or unknown name, returns defValue instead of throwing.
    /// </summary>
    public static T ToEnum<T>(this string value, bool ignoreCase = true, T defValue = default(T)) {
        try {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        } catch (Exception) {
            return defValue;
        }
    }
}
