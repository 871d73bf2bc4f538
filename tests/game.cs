/*
 * Builds the game scene for each test over a private copy of the StreamingAssets files, optionally
 * seeded with a save. It also offers helpers that read UI text, filter owned runics and shop
 * offers, and click through the scene. Call restart after any change that should be reloaded,
 * because it rebuilds the scene from the folder and fetches the managers again.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene as the start builds it, over a StreamingAssets folder of the test's own.
/// </summary>
public abstract class game : System.IDisposable
{
    /// <summary>
    /// Each instance gets its own random temp folder, which Dispose deletes again.
    /// </summary>
    protected string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    protected playerManager pm;
    protected gameManager gm;
    protected uiManager ui;
    protected waveManager wm;

    protected game(string save = null)
    {
        Directory.CreateDirectory(folder);
        foreach (string f in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets")))
            File.Copy(f, Path.Combine(folder, Path.GetFileName(f)));
        // The save overwrites any copied playerData.json, so the test starts from exactly that
        // data.
        if (save != null) File.WriteAllText(Path.Combine(folder, "playerData.json"), save);
        restart();
    }

    protected void restart()
    {
        // The path is set before the build so that the scene loads from this folder.
        Application.streamingAssetsPath = folder;
        scene.build();
        pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
        gm = GameObject.Find("gamemanager").GetComponent<gameManager>();
        ui = gm.GetComponent<uiManager>();
        wm = gm.GetComponent<waveManager>();
    }

    public void Dispose() => Directory.Delete(folder, true);

    protected static string text(string name)
    {
        GameObject g = scene.find(name);
        // A legacy Text is read when present; otherwise the TextMeshPro text is read.
        return g.GetComponent<Text>()?.text ?? g.GetComponent<TextMeshProUGUI>().text;
    }

    /// <summary>
    /// A null id or a star of 0 leaves that field unfiltered.
    /// </summary>
    protected runic[] owned(string id = null, int star = 0) =>
        pm.ownedRunics.Cast<runic>().Where(r => (id == null || r.runicID == id) && (star == 0 || r.star == star)).ToArray();

    protected runic[] offers() =>
        Engine.objects.Select(g => g.GetComponent<runic>()).Where(r => r != null && r.inShopOrLibrary).ToArray();

    protected void move(runic r, string grid)
    {
        Engine.click(r.gameObject);
        scene.click(grid);
    }

    /// <summary>Uses the backpack's item of that name.</summary>
    protected void useItem(string name) => scene.click("item " + name);
}
