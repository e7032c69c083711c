/// <summary>
/// An analytics key of the shared services' module.
/// </summary>
public class RennoviaAnalyticsKey : AnalyticsKey
{
    public RennoviaAnalyticsKey(string topic, string action) : base("rnv", topic, action)
    {
    }
}
