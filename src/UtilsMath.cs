public class UtilsMath
{
    /// <summary>
    /// Maps x from the range [x0, x1] linearly onto [y0, y1]; x outside the range is extrapolated.
    /// </summary>
    public static float LinearFunc(float x0, float x1, float y0, float y1, float x)
    {
        if (x1 == x0)
            return y0;
        return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
    }
}
