/*
 * Opens the Windows common Open and Save file dialogs through P/Invoke into Comdlg32, with static
 * wrappers that forward the call unchanged.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class DllTest
{
    [DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

    [DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
    public static extern bool GetSaveFileName([In, Out] OpenFileName sfn);

    public static bool GetOpenFileName1([In, Out] OpenFileName ofn)
    {
        return GetOpenFileName(ofn);
    }

    public static bool GetSaveFileName1([In, Out] OpenFileName sfn)
    {
        return GetSaveFileName(sfn);
    }
}
