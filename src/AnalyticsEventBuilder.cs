/*
 * Gathers an event type and data, and build returns an OnAnalyticsEvent holding a copy of that
 * data, which later addData calls leave unchanged.
 */
using System.Collections.Generic;

public class OnAnalyticsEvent
{
    public string type;
    public Dictionary<string, object> data;
}

public class AnalyticsEventBuilder
{
    string type;
    readonly Dictionary<string, object> data = new Dictionary<string, object>();

    public void setTypeString(string type) => this.type = type;

    /// <summary>
    /// A repeated key replaces its earlier value.
    /// </summary>
    public void addData(string key, object value) => data[key] = value;

    public OnAnalyticsEvent build() => new OnAnalyticsEvent { type = type, data = new Dictionary<string, object>(data) };
}
