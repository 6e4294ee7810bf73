/*
 * Maps a kd3 code string to one fixed hex colour string.
 */
namespace zalvoTro.Report.Helpers
{
    public static class Kd3ColorHelper
    {
        /// <summary>
        /// h and H reuse code 1's colour, and f and F match in either case; any other value, null
        /// included, takes the default arm.
        /// </summary>
        public static string GetKd3Color(string kd3) => kd3 switch
        {
            "1" or "h" or "H" => "#8eaadb",
            "2" => "#bdd7ee",
            "3" => "#e2f0d9",
            "4" => "#c6e0b4",
            "5" => "#fbe5d6",
            "6" => "#f7c7ac",
            "7" => "#ffe699",
            "8" => "#c9c9c9",
            "f" or "F" => "#E8EAF6",
            "CW" => "#c55a11",
            _ => a.ho.잿()
        };
    }
}
