/// <summary>
/// Converts strings to bool, float and int, returning false or 0 whenever parsing fails, including
/// for null input, so callers never get an exception; for example "abc".ToInt() gives 0 and
/// "True".ToBool() gives true.
/// </summary>
public static class Extension
{
    public static bool ToBool(this string value)
    {
        bool result;
        if (bool.TryParse(value, out result))
        {
            return result;
        }
        return false;
    }
    public static float ToFloat(this string value)
    {
        float result;
        if (float.TryParse(value, out result))
        {
            return result;
        }
        return 0;
    }
    public static int ToInt(this string value)
    {
        int result;
        if (int.TryParse(value, out result))
        {
            return result;
        }
        return 0;
    }
}
