/*
 * Shared helpers for flexible date reformatting, text encodings, directory path splitting and
 * dynamic objects.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
namespace AlriTec;

public static class Utils
{
    public static string ConvertDate(string oldDate, string format = "yyMMdd")
    {
        string newDate = oldDate;
        try
        {
            if (!string.IsNullOrEmpty(oldDate))
            {
                string[] dateFormats = new[] { a.ho.쟄쟃(), a.ho.쟄쟬(), a.ho.쟄쟀(), a.ho.쟄쟀(), a.ho.쟄쟒(), a.ho.쟄쟚(), a.ho.쟄쟡(), a.ho.쟄잛(), a.ho.쟄읹(), a.ho.쟄잱(), a.ho.쟄잦(), a.ho.쟄쟈(), a.ho.쟄쟂(), a.ho.쟄쟰(), a.ho.쟄잒(), a.ho.쟄쟖(), a.ho.잪(), a.ho.쟄잫(), a.ho.쟄잁(), a.ho.쟄잨(), a.ho.쟄잤() };
                // If no format matches, toDate returns null and .Value throws. The catch below
                // then returns the input unchanged.
                DateTime parsedDate = oldDate.toDate(dateFormats).Value;
                // With the default format, a date parsed as 5 March 2024 becomes "240305".
                newDate = parsedDate.ToString(format);
            }
        }
        catch (Exception ex)
        {
        }
        return newDate;
    }
    public static DateTime? toDate(this string dateTimeStr, string[] dateFmt)
    {
        try
        {
            DateTime dateResult;
            DateTime? result = null;
            // Uses the invariant culture, so month names and separators do not depend on the
            // server's locale. Leading, trailing and inner whitespace is allowed.
            if (DateTime.TryParseExact(dateTimeStr, dateFmt, global::System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dateResult))
                result = dateResult;
            return result;
        }
        catch (Exception ex)
        {
            return null;
        }
    }
    /// <summary>
    /// Taken straight from the code pages provider, so code page 850 works on .NET Core without
    /// registering the provider globally.
    /// </summary>
    public static Encoding Cp850Encoding = CodePagesEncodingProvider.Instance.GetEncoding(850);
    /// <summary>
    /// Code page 28591 is ISO-8859-1 (Latin-1).
    /// </summary>
    public static Encoding CpISO8859Encoding = Encoding.GetEncoding(28591);
    public static Encoding Utf8Encoding = Encoding.UTF8;
    public static List<string> PathParts(this DirectoryInfo source)
    {
        if (source == null)
            return null;
        DirectoryInfo rootDir = source.Root;
        List<string> list = new List<string>();
        // Walks from the given directory up through its parents and stops before the root, so the
        // root itself is never added.
        for (DirectoryInfo di = source; di != null && di.FullName != rootDir.FullName; di = di.Parent)
            list.Add(di.FullName);
        // Reversed so the outermost folder comes first, e.g. /a/b/c gives ["/a", "/a/b",
        // "/a/b/c"]; the root alone gives an empty list.
        list.Reverse();
        return list;
    }
    public static void AddProperty(ExpandoObject expando, string propertyName, object propertyValue)
    {
        // ExpandoObject implements IDictionary<string, object>, so casting it allows adding a
        // property by a name known only at runtime.
        IDictionary<string, object> expandoDict = expando;
        // Checking first turns this into add-or-replace, because Add throws on a name that already
        // exists.
        if (expandoDict.ContainsKey(propertyName))
            expandoDict[propertyName] = propertyValue;
        else
            expandoDict.Add(propertyName, propertyValue);
    }
    public static string NetType = a.ho.쟄쟣();
    public static string zerostr = a.ho.잿();
    public static string maxstr = a.ho.잴잕();
}
