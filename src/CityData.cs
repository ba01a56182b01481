/*
 * Defines per-city settings loaded from a CityList asset named "Cities" in Resources, and a lazily
 * built singleton that numbers the cities, reads their saved high scores from disk and tracks
 * which city is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
public class CityData {
    /// <summary>
    /// index and highScore are not serialized; CityManager fills them in at load time.
    /// </summary>
    [NonSerialized]
    public int index;
    public string name;
    public int houses;
    public int citizens;
    public Sprite bg;
    [NonSerialized]
    public int highScore;
    public float sweepDuration;
    public Color buildingColor;
    public float minHouseWidth;
    public float maxHouseWidth;
    public Sprite ground;
    public Sprite bush;

}

public class CityList : ScriptableObject
{
    public List<CityData> cities;
}

public class CityManager {
    public static CityManager Instance { get; } = new CityManager();

    public readonly List<CityData> cities;
    public CityData CurrentCity { get; private set; }
    public void SetActiveCity(CityData city) => CurrentCity = city;

    private CityManager() {
        // City indices start at 1 in list order, and SetActiveCity(int) looks them up by this
        // number.
        int i = 1;
        cities = Resources.Load<CityList>("Cities").cities.Select(x =>
        {
            x.index = i++;
            // A missing score file gives 0. The file text must parse as an integer, or int.Parse
            // throws while the singleton is being built.
            x.highScore = System.IO.File.Exists(BitCityManager.HighScorePath(x.name)) ? int.Parse(System.IO.File.ReadAllText(BitCityManager.HighScorePath(x.name))) : 0;
            return x;
        }).ToList();
        CurrentCity = cities.First();
    }

    public CityData SetFirstCity()
    {
        SetActiveCity(cities.First());
        return CurrentCity;
    }

    /// <summary>
    /// Advancing past the last city wraps to the first.
    /// </summary>
    public void SetNextCity() => SetActiveCity(cities[(cities.IndexOf(CurrentCity) + 1) % cities.Count]);
    /// <summary>
    /// First throws if no city carries the given 1-based index.
    /// </summary>
    public void SetActiveCity(int city) => SetActiveCity(cities.First(x => x.index == city));
}
