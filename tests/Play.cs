using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameEventSystem;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start joins it: a fresh data folder, a scene from the example's builder,
/// and frames of a fixed step; what the game prints is kept in Output.
/// </summary>
public abstract class Play : IDisposable
{
    public const float Step = 1f / 60f;
    protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "city-tests", Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    static Play() => Scenes.Register();

    protected Play()
    {
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        Time.timeScale = 1f;
        foreach (var field in typeof(EventManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            ((System.Collections.IDictionary)field.GetValue(null)).Clear();
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(dataFolder, true);
    }

    protected string Output => output.ToString();

    protected int Lines(string line) => Output.Split('\n').Count(l => l == line);

    protected void Save(string json) => File.WriteAllText(Path.Combine(dataFolder, "save.json"), json);

    protected static void Seconds(float seconds)
    {
        for (float t = 0f; t < seconds; t += Step)
            Host.Frame(Step);
    }

    /// <summary>Runs the frames, reading the value after each.</summary>
    protected static List<float> Sample(int frames, Func<float> read)
        => Enumerable.Range(0, frames).Select(_ =>
        {
            Host.Frame(Step);
            return read();
        }).ToList();

    protected static void Until(Func<bool> condition, float maxSeconds = 60f)
    {
        for (float t = 0f; !condition(); t += Step)
        {
            Assert.True(t < maxSeconds, "timed out");
            Host.Frame(Step);
        }
    }

    protected static T Get<T>(object target, string name)
        => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    protected static List<Transform> Named(Transform root, string name)
        => root.Cast<Transform>().SelectMany(child => Named(child, name).Prepend(child)).Where(t => t.name == name).ToList();

    protected static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
}

/// <summary>
/// The game scene, started on a data folder whose save file holds the given values.
/// </summary>
public abstract class GamePlay : Play
{
    protected GamePlay(string save = null)
    {
        CityManager.Instance.cities.ForEach(c => c.highScore = 0);
        if (save != null)
            Save(save);
        Host.LoadScene(1);
    }

    protected static BitCityManager City => Find<BitCityManager>("City");

    /// <summary>
    /// Waits for the crane's sweep over the current house and taps in the frame whose arm angle,
    /// extrapolated from the last two frames, gives the named rating.
    /// </summary>
    protected static void Build(string rating)
    {
        var city = City;
        var arm = GameObject.Find("ArmL").transform;
        var wedge = Find<MeshRenderer>("Wedge");
        float last = arm.eulerAngles.z;
        Until(() =>
        {
            float angle = arm.eulerAngles.z, next = 2f * angle - last;
            last = angle;
            var house = Get<List<BuildableHouse>>(city, "houses")[Get<int>(city, "currentHouse")];
            if (!wedge.enabled || city.GetRoofQuality(house.GetScore(Mathf.Sin(next * Mathf.Deg2Rad) * 2f)).name != rating)
                return false;
            Host.Tap();
            Host.Frame(Step);
            last = arm.eulerAngles.z;
            return !wedge.enabled;
        });
    }
}
