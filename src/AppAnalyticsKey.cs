/// <summary>
/// An analytics key of the app's own module.
/// </summary>
public class AppAnalyticsKey : AnalyticsKey
{
    public AppAnalyticsKey(string topic, string action) : base("app", topic, action)
    {
    }
}
