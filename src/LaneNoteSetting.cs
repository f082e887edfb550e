/*
 * Holds two string-keyed color tables for lanes, notes and cursors: one for normal play and one
 * for fever mode. The constructor fills both tables with the same set of keys, so a key found in
 * one table is also found in the other. Create builds an instance from JSON text and returns null
 * if parsing fails.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レーンノートの色の設定
/// </summary>
public class LaneNoteSetting : BeatModel
{
    /// <summary>
    /// Keys name a note part, and each part with a separate inactive look has a matching key ending
    /// in "_Disable". SortedList keeps the keys in sorted order, not in insertion order.
    /// </summary>
    public SortedList<string, Color32> normalColors = new SortedList<string, Color32>();
    /// <summary>
    /// Has the same keys as normalColors so a lookup works whichever mode is active.
    /// </summary>
    public SortedList<string, Color32> feverColors = new SortedList<string, Color32>();

    /// <summary>
    /// Each float Color below is turned into a byte Color32 when it is assigned, with each channel
    /// scaled by 255, so 1.0f becomes 255.
    /// </summary>
    public LaneNoteSetting()
    {
        // ライト　緑
        normalColors["Note_Basic"]               = new Color(0.02f, 0.85f, 0.65f, 1.0f);
        // Indexer assignment adds a new key or replaces an existing one, so repeating a key never
        // throws.
        normalColors["Note_Slide_Start"]         = new Color(0.02f, 0.85f, 0.65f, 1.0f);
        normalColors["Note_SlideBar"]            = new Color(0.67f, 1f,    0.925f,   1f);
        normalColors["Note_SlideBar_Disable"]    = Color.white;
        normalColors["Note_Connecter"]           = new Color(0.02f, 0.85f, 0.65f, 1.0f);
        normalColors["Note_Connecter_Disable"]   = Color.white;
        normalColors["Note_Slide_End"]           = new Color(0.02f, 0.85f, 0.65f, 1.0f);
        normalColors["Note_Slide_End_Disable"]   = Color.white;
        normalColors["Note_Wave_Start"]          = new Color(0.02f, 0.85f, 0.65f, 1.0f);
        normalColors["Note_Wave_Start_Disable"]  = Color.white;
        normalColors["Note_SlideWave"]           = new Color(0.67f, 1f,    0.925f,   1f);
        normalColors["Note_SlideWave_Disable"]   = Color.white;
        normalColors["Note_WaveEnd"]             = new Color(0.02f, 0.85f, 0.65f, 1.0f);
        normalColors["Note_WaveEnd_Disable"]     = Color.white;
        normalColors["Note_Flick"]               = new Color(0.02f, 0.85f, 0.65f, 1.0f);
        normalColors["Cursor_Flick"]             = new Color(0.67f, 1f,    0.925f,   1f);
        normalColors["Cursor_Flick_Disable"]     = Color.white;
        // This value is written directly in bytes rather than as floats.
        normalColors["Lane"]                     = new Color32(94, 204, 167, 255);
        normalColors["TouchArea"]                = Color.white;

        // フィーバーモード
        feverColors["Note_Basic"]                = new Color(1.0f, 0.8f, 0.11f, 1.0f);
        // The fever table uses the same keys with yellow tones, and the lane turns red.
        feverColors["Note_Slide_Start"]          = new Color(1.0f, 0.8f, 0.11f, 1.0f);
        feverColors["Note_SlideBar"]             = new Color(1.0f, 0.90f, 0.39f, 1.0f);
        feverColors["Note_SlideBar_Disable"]     = Color.white;
        feverColors["Note_Connecter"]            = new Color(1.0f, 0.8f, 0.11f, 1.0f);
        feverColors["Note_Connecter_Disable"]    = Color.white;
        feverColors["Note_Slide_End"]            = new Color(1.0f, 0.8f, 0.11f, 1.0f);
        feverColors["Note_Slide_End_Disable"]    = Color.white;
        feverColors["Note_Wave_Start"]           = new Color(1.0f, 0.8f, 0.11f, 1.0f);
        feverColors["Note_Wave_Start_Disable"]   = Color.white;
        feverColors["Note_SlideWave"]            = new Color(1.0f, 0.9f, 0.39f, 1.0f);
        feverColors["Note_SlideWave_Disable"]    = Color.white;
        feverColors["Note_WaveEnd"]              = new Color(1.0f, 0.8f, 0.11f, 1.0f);
        feverColors["Note_WaveEnd_Disable"]      = Color.white;
        feverColors["Note_Flick"]                = new Color(1.0f, 0.8f, 0.11f, 1.0f);
        feverColors["Cursor_Flick"]              = new Color(1.0f, 0.9f, 0.39f, 1.0f);
        feverColors["Cursor_Flick_Disable"]      = Color.white;
        feverColors["Lane"]                      = new Color32(255, 0, 0, 255);
        feverColors["TouchArea"]                 = Color.white;
    }

    /// <summary>
    /// Any exception thrown while mapping the JSON is caught here, so callers must check the result
    /// for null instead of catching.
    /// </summary>
    public static LaneNoteSetting Create(string jsonText)
    {
        LaneNoteSetting setting = null;
        try
        {
            // LitJson creates the object through its parameterless constructor, so the defaults
            // above stay wherever the JSON does not overwrite them.
            setting = LitJson.JsonMapper.ToObject< LaneNoteSetting >(jsonText);
        }
        catch (System.Exception e)
        {
            // Logs the raw input together with the error message so a bad settings file can be
            // traced.
            Debug.LogError(jsonText);
            Debug.LogError(e.Message);
        }
        // This is null if parsing failed.
        return setting;
    }
}
