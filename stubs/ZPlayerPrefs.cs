// Stand-in for the ZPlayerPrefs plug-in (encrypted PlayerPrefs): Initialize keeps the password and salt.
public static class ZPlayerPrefs
{
    public static string Password { get; private set; }
    public static string Salt { get; private set; }

    public static void Initialize(string password, string salt)
    {
        Password = password;
        Salt = salt;
    }
}
