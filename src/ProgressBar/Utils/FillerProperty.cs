/*
 * Holds a minimum and maximum width pair set through its constructor.
 */
namespace ProgressBar.Utils
{
    public class FillerProperty
    {
        public float MaxWidth;
        public float MinWidth;

        public FillerProperty(float Min, float Max)
        {
            MinWidth = Min;
            MaxWidth = Max;
        }
    }
}
