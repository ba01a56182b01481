using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads scene 0 and runs about 60 frames a second. Standard input gives
/// one line a frame: an empty line taps the screen, a word clicks the button named so or showing
/// it. The program ends when its input ends.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        Directory.CreateDirectory(Application.persistentDataPath);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line.Trim());
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Scenes.Register();
        Host.LoadScene(0);
        var clock = Stopwatch.StartNew();
        var last = 0.0;
        while (!lines.IsCompleted)
        {
            if (lines.TryTake(out var line))
            {
                if (line.Length == 0)
                    Host.Tap();
                else
                    Click(line);
            }
            Thread.Sleep(Math.Max(0, (int)(1000.0 / 60 - (clock.Elapsed.TotalMilliseconds - last * 1000))));
            var now = clock.Elapsed.TotalSeconds;
            Host.Frame((float)(now - last));
            last = now;
        }
    }

    static void Click(string word)
    {
        var button = UnityEngine.Object.FindObjectsOfType<Button>()
            .FirstOrDefault(b => b.name == word || b.GetComponentsInChildren<TMP_Text>().Any(t => t.text == word));
        if (button == null)
            Console.WriteLine($"no button {word}");
        else
            button.onClick.Invoke();
    }
}
