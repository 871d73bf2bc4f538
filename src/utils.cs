using System.IO;
using UnityEngine;

public static class utils
{
    /// <summary>
    /// Number text for the UI: thousands and millions shortened to K and M, rounded to one decimal
    /// place, or two when not rounded.
    /// </summary>
    public static string floatToStr(float f, bool shorten, bool round){
        string suffix = "";
        if(shorten && Mathf.Max(f, -f) >= 1000000){
            f /= 1000000;
            suffix = "M";
        }else if(shorten && Mathf.Max(f, -f) >= 1000){
            f /= 1000;
            suffix = "K";
        }
        return f.ToString(round ? "0.#" : "0.##", System.Globalization.CultureInfo.InvariantCulture) + suffix;
    }

    public static string ReadJsonData(string fileName){
        return File.ReadAllText(Application.streamingAssetsPath + "/" + fileName);
    }
}
