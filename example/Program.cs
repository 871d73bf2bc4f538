/*
 * Reads console commands until input ends or "quit" is typed, and runs each one against the scene
 * that is built once at the start. Each line splits into a command word and the rest, and run
 * routes it. Any exception is printed, so one bad command does not end the loop. send calls a
 * public method by name on a named object, power attaches a power to the selected runic, and show
 * prints every active object's visible state. click and send advance one frame afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part and no more. It builds the scene, runs the frame loop, and reads
/// a player's typed commands.
/// </summary>
public static class Program
{
    public static void Main()
    {
        scene.build();
        Console.WriteLine("commands: click NAME[#k] | wait SECONDS | show | send NAME METHOD [ARGS] | power TYPE STACKS | quit");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // The count of 2 keeps the rest intact, so "send gamemanager setDifficulty 2" splits
            // into "send" and "gamemanager setDifficulty 2".
            string[] w = line.Trim().Split(' ', 2);
            try
            {
                run(w[0], w.Length > 1 ? w[1] : "");
            }
            catch (Exception e)
            {
                // A method called through MethodInfo.Invoke wraps its exception in
                // TargetInvocationException, so the inner message is the one that names the real
                // error.
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
        }
    }

    static void run(string command, string arg)
    {
        switch (command)
        {
            case "click": scene.click(arg); break;
            // The invariant culture makes "0.5" parse the same under any system locale.
            case "wait": scene.wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "show": show(); break;
            case "send": send(arg.Split(' ')); break;
            case "power": power(arg.Split(' ')); break;
            // A blank line does nothing rather than counting as an unknown command.
            case "": break;
            default: Console.WriteLine("unknown command: " + command); break;
        }
    }

    /// <summary>Calls a script's public method, as a scene's event with a fixed argument does.</summary>
    static void send(string[] a)
    {
        foreach (MonoBehaviour m in scene.find(a[0]).GetComponents<MonoBehaviour>())
        {
            // Convert.ChangeType can only turn the typed text into primitives or strings, so only
            // methods taking those qualify. The first method matching the name and argument count
            // wins.
            MethodInfo method = m.GetType().GetMethods().FirstOrDefault(x => x.Name == a[1] && x.GetParameters().Length == a.Length - 2
                && x.GetParameters().All(p => p.ParameterType.IsPrimitive || p.ParameterType == typeof(string)));
            if (method == null) continue;
            // For "send gamemanager setDifficulty 2", a holds three words and there is one
            // parameter, so a[2] = "2" becomes the int 2.
            object[] args = method.GetParameters().Select((p, i) => Convert.ChangeType(a[i + 2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object result = method.Invoke(m, args);
            if (method.ReturnType != typeof(void)) Console.WriteLine(result);
            // Runs one frame so that the call's effects are in place before the next command.
            scene.wait(scene.frame);
            return;
        }
        Console.WriteLine("no method " + a[1] + " on " + a[0]);
    }

    /// <summary>Puts a power on the selected runic, as one set up in Unity's inspector.</summary>
    static void power(string[] a)
    {
        runic r = GameObject.Find("gamemanager").GetComponent<uiManager>().selectedRunic;
        if (r == null) throw new Exception("select a runic first");
        // The first word is a class name, so "power regen 3" makes a regen with 3 stacks.
        power p = (power)ScriptableObject.CreateInstance(a[0]);
        p.stacks = int.Parse(a[1]);
        p.source = r;
        r.addPower(p);
    }

    static void show()
    {
        foreach (GameObject g in Engine.objects.Where(o => o.activeInHierarchy))
        {
            string text = g.GetComponent<Text>()?.text ?? g.GetComponent<TextMeshProUGUI>()?.text;
            Button button = g.GetComponent<Button>();
            Toggle toggle = g.GetComponent<Toggle>();
            Image image = g.GetComponent<Image>();
            runic r = g.GetComponent<runic>();
            Enemy e = g.GetComponent<Enemy>();
            if (!string.IsNullOrEmpty(text)) Console.WriteLine(g.name + ": " + text);
            if (button != null) Console.WriteLine("[" + g.name + "]" + (button.interactable ? "" : " locked"));
            if (toggle != null) Console.WriteLine(g.name + ": " + (toggle.isOn ? "on" : "off"));
            if (image != null) Console.WriteLine(g.name + ": " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + " " + image.color);
            // Shows a runic's ID, star and shop tier or grid, current and maximum health, then
            // each power's id and stacks.
            if (r != null) Console.WriteLine(r.runicID + " *" + r.star + (r.inShopOrLibrary ? " in shop $" + r.tier : " at " + r.placedgrid?.name)
                + " HP " + r.health + "/" + r.getMaxHealth() + string.Concat(r.powers.Select(p => " " + p.id + " " + p.stacks)));
            if (e != null) Console.WriteLine(g.name + " HP " + e.health);
        }
    }
}
