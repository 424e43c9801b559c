namespace Metrics
{
    /// <summary>
    /// Usage metric of an application: records the buttons the user clicks while enabled.
    /// </summary>
    public interface IMetric
    {
        bool IsEnabled { get; set; }

        void ButtonClick(string id);
    }
}
