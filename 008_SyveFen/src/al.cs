/// <summary>
/// The code's string hider: only its called signature, giving back the number as text.
/// </summary>
internal static class al
{
    public static string hf(int id) => id.ToString();
}
