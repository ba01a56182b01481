// Stand-in for the analytics service that the game reports to: there is none here, so each
// event is printed on one line.
using System;
using System.Linq;
using GameEventSystem;
using UnityEngine;

public class AnalyticsService : MonoBehaviour
{
    void Awake() => EventManager.Connect<OnAnalyticsEvent>(Print);

    void Print(OnAnalyticsEvent analyticsEvent)
        => Console.WriteLine($"analytics: {analyticsEvent.type} " + string.Join(" ", analyticsEvent.data.Select(d => $"{d.Key}={d.Value}")));
}
