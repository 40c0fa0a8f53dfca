/*
 * Drives the game from console lines. Main repoints the server links, builds the scene and runs
 * one frame before reading any command. Execute splits each line into a verb, an object name and
 * the rest, and Part finds the named object's component. Execute then acts on that component and
 * calls Host.Frame. Show walks the active hierarchy and prints one line per object, and
 * PlayerPrefs are written once, when input ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the scene and takes the player's typed commands, one a line; game time runs one frame
/// after each command and during "wait".
/// </summary>
public static class Program
{
    static GameObject scene;

    public static void Main()
    {
        // Runs before Build, so the Modules links are already rewritten when activating the scene
        // starts any script.
        Scene.PointLinks();
        scene = Scene.Build();
        // Lets the scene's scripts start before the first command is read.
        Host.Frame();
        Console.WriteLine("Commands: wait SECONDS | click NAME | type NAME TEXT | send NAME METHOD [ARG] | pick [PATH] | show [NAME] | quit");
        // Stops at end of input or on a line that is exactly "quit" after trimming; "quit now"
        // goes to Execute and is reported as an unknown command.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";) Execute(line);
        PlayerPrefs.Save();
    }

    public static void Execute(string line)
    {
        // At most three parts, so the third keeps its inner spaces: "type InputName Ann Lee" gives
        // "type", "InputName" and "Ann Lee".
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and lets no time pass.
        if (words.Length == 0) return;
        string name = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : null;
        try
        {
            switch (words[0])
            {
                case "wait":
                    // The return skips the frame below. A failed parse, such as "wait" with no
                    // number, lands in the catch and so still runs one frame.
                    Host.Run(float.Parse(name, CultureInfo.InvariantCulture));
                    return;
                case "click":
                    // A missing object or button was already reported by Part; nothing is invoked,
                    // yet the frame still runs.
                    Part<Button>(name)?.onClick.Invoke();
                    break;
                case "type":
                    InputField input = Part<InputField>(name);
                    if (input != null) input.text = rest ?? "";
                    break;
                case "send":
                    // "send Wheel SetSpeed 200" calls SetSpeed with the string "200"; with no rest
                    // the method name is empty.
                    string[] call = (rest ?? "").Split(' ', 2);
                    object result = Part<Transform>(name)?.gameObject.SendMessage(call[0], call.Length > 1 ? call[1] : null);
                    if (result != null) Console.WriteLine(result);
                    break;
                case "pick":
                    // The path is cut from the trimmed line, not the split words, so "pick /tmp/my
                    // photo.png" keeps its space.
                    if (name == null) PickerEventListener.Cancel();
                    else PickerEventListener.Pick(line.Trim().Substring("pick ".Length).Trim());
                    break;
                case "show":
                    Transform shown = name == null ? scene.transform : Part<Transform>(name);
                    if (shown != null) Show(shown, "");
                    break;
                default:
                    // Returns before the frame, so no time passes.
                    Console.WriteLine("Unknown command: " + words[0]);
                    return;
            }
        }
        catch (Exception e)
        {
            // Prints the inner exception's message when there is one; the frame below still runs.
            Console.WriteLine((e.InnerException ?? e).Message);
        }
        Host.Frame();
    }

    static T Part<T>(string name) where T : Component
    {
        // GameObject.Find only finds active objects, so a hidden panel's buttons cannot be named
        // until something shows it.
        GameObject found = name == null ? null : GameObject.Find(name);
        T part = found == null ? null : found.GetComponent<T>();
        // A null name also lands here, printing "No object named  is shown".
        if (found == null) Console.WriteLine("No object named " + name + " is shown");
        else if (part == null) Console.WriteLine(name + " has no " + typeof(T).Name);
        return part;
    }

    // One line an active object: its text, picture (sprite name or size, fill), animation state,
    // playing sound, hidden sprite, and local position, z rotation and motor speed when not zero.
    static void Show(Transform shown, string indent)
    {
        // An inactive object hides its whole subtree.
        if (!shown.gameObject.activeInHierarchy) return;
        var parts = new List<string>();
        Text text = shown.GetComponent<Text>();
        if (text != null) parts.Add("\"" + text.text + "\"");
        InputField input = shown.GetComponent<InputField>();
        if (input != null) parts.Add("input \"" + input.text + "\"");
        Image image = shown.GetComponent<Image>();
        // A sprite with an empty name is shown by its rect size, as "image 64x64"; fill is added
        // only below 1, as "fill 0.25".
        if (image != null)
            parts.Add("image " + (image.sprite == null ? "none" : image.sprite.name != "" ? image.sprite.name : image.sprite.rect.width + "x" + image.sprite.rect.height)
                + (image.fillAmount < 1 ? " fill " + Round(image.fillAmount) : ""));
        Animator animator = shown.GetComponent<Animator>();
        if (animator != null && animator.state != "") parts.Add("state " + animator.state);
        AudioSource audio = shown.GetComponent<AudioSource>();
        if (audio != null && audio.isPlaying) parts.Add("playing " + audio.clip?.name);
        SpriteRenderer sprite = shown.GetComponent<SpriteRenderer>();
        if (sprite != null && !sprite.enabled) parts.Add("sprite hidden");
        Vector3 at = shown.localPosition;
        if (at.x != 0 || at.y != 0 || at.z != 0) parts.Add("at (" + Round(at.x) + ", " + Round(at.y) + ", " + Round(at.z) + ")");
        if (shown.localEulerAngles.z != 0) parts.Add("turned " + Round(shown.localEulerAngles.z));
        HingeJoint2D hinge = shown.GetComponent<HingeJoint2D>();
        if (hinge != null && hinge.motor.motorSpeed != 0) parts.Add("motor " + Round(hinge.motor.motorSpeed));
        // Prints the indented name, then a colon and the parts only when there are any, e.g. '
        // NoticeText: "Welcome back!"'.
        Console.WriteLine(indent + shown.name + (parts.Count > 0 ? ": " + string.Join(", ", parts) : ""));
        foreach (Transform child in shown) Show(child, indent + "  ");
    }

    /// <summary>
    /// Invariant culture and two decimals, so 0.5 prints as "0.50" in every locale.
    /// </summary>
    static string Round(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);
}
