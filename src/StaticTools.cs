using System.IO;
using UnityEngine;
using SimpleJSON;

namespace FENTELIX
{
}

/// <summary>
/// Small helpers shared by the menu, the viewer and the loaders.
/// </summary>
public static class StaticTools
{
    // Face order of one eye, as vrView's withAlpha tooltip numbers them (1=EAST ... 6=SOUTH).
    static readonly string[] cubeFaces = { "EAST", "WEST", "ZENITH", "NADIR", "NORTH", "SOUTH" };

    public static void resetTween(UITweener tween)
    {
        tween.ResetToBeginning();
        tween.enabled = false;
    }

    public static void resetTweenGo(GameObject go)
    {
        foreach (UITweener tween in go.GetComponents<UITweener>())
        {
            resetTween(tween);
        }
    }

    /// <summary>
    /// Null when the text is not JSON; the reason is logged.
    /// </summary>
    public static JSONNode tryParseJson(string input)
    {
        try
        {
            return JSONNode.Parse(input);
        }
        catch (System.Exception e)
        {
            Debug.LogError("no valid json: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// The 12 face URLs of a cube: 1-6 for the right eye, 7-12 for the left, e.g.
    /// path + "0001_EAST_R.jpg".
    /// </summary>
    public static JSONNode createBlenderCubeArray(string path, string frame, bool useLowerCase)
    {
        JSONNode paths = new JSONArray();
        foreach (string eye in new string[] { "R", "L" })
        {
            foreach (string face in cubeFaces)
            {
                string name = face + "_" + eye;
                paths[-1] = path + frame + "_" + (useLowerCase ? name.ToLower() : name) + ".jpg";
            }
        }
        return paths;
    }

    public static void DeleteFolderContent(string folder)
    {
        if (!Directory.Exists(folder)) return;
        DirectoryInfo dir = new DirectoryInfo(folder);
        foreach (FileInfo file in dir.GetFiles())
        {
            file.Delete();
        }
        foreach (DirectoryInfo sub in dir.GetDirectories())
        {
            sub.Delete(true);
        }
    }

    /// <summary>
    /// Folds an angle into -180..180, e.g. 270 becomes -90.
    /// </summary>
    public static float clampAngle(float angle)
    {
        angle %= 360;
        if (angle > 180) angle -= 360;
        else if (angle < -180) angle += 360;
        return angle;
    }
}
