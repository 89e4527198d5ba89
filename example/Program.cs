// Starts the game on the stand-in engine, then reads a person's commands from standard input, one
// a line (see README.md), and after each prints what a person would see change.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.NorvoNix;
using UnityEngine;
using UnityEngine.UI;

Scene scene = Scene.Build();
Engine.Frame();
Dictionary<string, string> seen = Show(scene, new Dictionary<string, string>());
string line;
while (!Application.quitting && (line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
    try
    {
        scene.Do(line);
    }
    catch (Exception e)
    {
        Console.WriteLine("  " + e.Message);
    }
    seen = Show(scene, seen);
}
// As Unity does on quit.
PlayerPrefs.Save();

// Prints the objects shown or hidden since the last look, and the visible texts, buttons, sounds
// and positions that changed.
static Dictionary<string, string> Show(Scene scene, Dictionary<string, string> before)
{
    Dictionary<string, string> now = scene.Objects.Values.Where(o => o.activeInHierarchy).ToDictionary(o => o.name, Describe);
    foreach (GameObject o in scene.Objects.Values)
    {
        string parent = o.transform.parent?.gameObject.name;
        bool isShown = now.TryGetValue(o.name, out string state), wasShown = before.TryGetValue(o.name, out string old);
        if (isShown && !wasShown && (parent == null || before.ContainsKey(parent))) Console.WriteLine("  " + o.name + " shown");
        if (!isShown && wasShown && (parent == null || now.ContainsKey(parent))) Console.WriteLine("  " + o.name + " hidden");
        if (isShown && state != "" && state != old) Console.WriteLine("  " + o.name + ": " + state);
    }
    return now;
}

static string Describe(GameObject o)
{
    List<string> parts = new List<string>();
    // A button's label is told with the button.
    if (o.transform.parent?.GetComponent<Button>() != null) return "";
    if ((o.GetComponent<Button>() != null ? o.GetComponentInChildren<Text>() : o.GetComponent<Text>()) is Text text) parts.Add("\"" + text.text + "\"");
    if (o.GetComponent<Image>()?.sprite is Sprite sprite) parts.Add("sprite " + sprite.name);
    if (o.GetComponent<Button>() is Button button) parts.Add(button.interactable ? "button" : "button (can't be pressed)");
    if (o.GetComponent<AudioSource>() is AudioSource audio) parts.Add((audio.isPlaying ? "playing" : "stopped") + (audio.mute ? ", muted" : ""));
    if (o.GetComponent<Camera>() is Camera || o.GetComponent<PlayerS>() is PlayerS) parts.Add("x " + o.transform.position.x);
    return string.Join(" ", parts);
}
