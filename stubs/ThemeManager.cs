// Stand-in for the WPF.Themes theme library, which neither this machine nor NuGet has. No theme
// dictionaries ship with the program, so there is none to offer.
namespace WPF.Themes
{
    public static class ThemeManager
    {
        public static string[] GetThemes()
        {
            return new string[0];
        }
    }
}
