/*
 * Stores the cat-petted flag in PlayerPrefs as 1 or 0. A missing key reads as false, and each
 * change is saved immediately.
 */
using UnityEngine;

public static class GameFlags
{
    private const string CatPettedKey = "CatPetted";

    public static bool WasCatPetted()
    {
        return PlayerPrefs.GetInt(CatPettedKey, 0) == 1;
    }

    public static void SetCatPetted(bool value)
    {
        PlayerPrefs.SetInt(CatPettedKey, value ? 1 : 0);
        PlayerPrefs.Save();

        Debug.Log("GameFlags: CatPetted = " + value);
    }

    public static void ResetAll()
    {
        PlayerPrefs.DeleteKey(CatPettedKey);
        PlayerPrefs.Save();

        Debug.Log("GameFlags: all flags reset.");
    }
}
