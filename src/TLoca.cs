/*
 * Supplies game text by id from per-language text files and connects that lookup to the
 * framework's localization interface. A language file starts with an id line and a name line,
 * followed by alternating id and text lines. TLocaLanguage parses such a file into a dictionary
 * and can write it back. LocalizationManager keeps the active language in static state, registers
 * LocalizationImpl with the framework on its first Update call, and refreshes every LocaText
 * component. A LocaText also fetches its own text in Start once a language is active.
 * TLocaTranslate fetches a machine translation for a string over HTTP.
 */
using System.Collections.Generic;
using System.IO;
using Ralleno.Build;
using Ralleno.Framework20;

// The framework library contains a localizationmanager but no implementation.
// Connect localization component elements with localization manager.

public class LocaEnum : System.Attribute {
}

public class LocaVar : System.Attribute {
    public LocaVar(string sPrepone = "") {
        m_sPrepone = sPrepone;
    }

    public string m_sPrepone = string.Empty;
}

public class LocaMonoName : System.Attribute {
}

public class TLocaData {
    public string m_sId = string.Empty;
    public List<string> m_axLoca = new List<string>();
}

public class TLocaLanguageData {
    public string m_sName = string.Empty;
    public string m_sId = string.Empty;
}

public class TLocaLanguage {
    public string m_sName = string.Empty;
    public string m_sId = string.Empty;

    public Ralleno.Framework20.Language systemLanguage = Ralleno.Framework20.Language.English;
    /// <summary>
    /// Holds the machine's culture until _Load replaces it with the culture of the loaded language.
    /// </summary>
    public System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentCulture;


    // Loca text id | text.
    public Dictionary<string, string> m_dLoca = new Dictionary<string, string>();

    public TLocaLanguage() {
    }

    /// <summary>
    /// Returns null instead of a partly filled object when the file is missing or malformed.
    /// </summary>
    static public TLocaLanguage Load(string sName) {
        TLocaLanguage xLanguage = new TLocaLanguage();
        if (!xLanguage._Load(sName)) return null;

        return xLanguage;
    }

    bool _Load(string sName) {
        // An empty name falls back to the English file.
        if (sName == string.Empty) sName = "English";

        try {
            string[] asText = File.ReadAllLines(Path.Combine(LocalizationManager.m_sDataPath, sName + ".language"));
            // The two header lines plus id/text pairs give an even count of at least 2; e.g. 6
            // lines give the id, the name and two entries, while 5 lines are rejected.
            if (asText.Length < 2) return false;
            if ((asText.Length & 1) != 0) return false; // Must be even.
            m_sId = asText[0];
            m_sName = asText[1];
            for (int i = 2; i < asText.Length; i += 2) {
                // Dictionary.Add throws on a repeated id, and the catch below turns that into a
                // failed load.
                m_dLoca.Add(asText[i], asText[i + 1]);
            }

            // The framework language comes from the requested file name, not from the id or name
            // lines inside the file.
            systemLanguage = GetSystemLanguage(sName);
            currentCulture = systemLanguage.CultureFromLanguage();

            return true;
        } catch (System.Exception xException) {
            UnityEngine.Debug.LogException(xException);
            return false;
        }
    }

    public bool Save() {
        try {
            List<string> asText = new List<string>();
            asText.Add(m_sId);
            asText.Add(m_sName);
            // Writes the layout that _Load reads: the id, the name, then each key followed by its
            // text.
            foreach (KeyValuePair<string, string> pairs in m_dLoca) {
                asText.Add(pairs.Key);
                asText.Add(pairs.Value);
            }

            // The output file is named after m_sName, the second header line, not after the name
            // passed to Load.
            System.IO.File.WriteAllLines(Path.Combine(LocalizationManager.m_sDataPath, m_sName + ".language"), asText.ToArray());
            return true;
        } catch (System.Exception xException) {
            UnityEngine.Debug.LogException(xException);
            return false;
        }
    }

    // not really nice, but ok.
    public static Ralleno.Framework20.Language GetSystemLanguage(string language)
    {
        // Any file name not listed here maps to English.
        switch (language)
        {
            case "English": return Language.English;
            case "Deutsch": return Language.German;
            case "Espanol": return Language.Spanish;
            case "Francais": return Language.French;
            case "Italiano": return Language.Italian;

            default: return Language.English;
        }
    }

    public static string GetLanguage(Ralleno.Framework20.Language systemLanguage) 
    {
        // Regional variants collapse to the base file name, e.g. FrenchCanada gives Francais, and
        // unlisted languages give English.
        switch (systemLanguage)
        {
            case Language.SpanishLatinAmerica:
            case Language.Spanish: return "Espanol";
            case Language.FrenchCanada:
            case Language.French: return "Francais";
            case Language.German: return "Deutsch";
            case Language.Italian: return "Italiano";
            case Language.EnglishUK:
            case Language.EnglishUS:
            case Language.English: return "English";

            default: return "English";
        }
    }
}

// Implements the framework's localization interface.
public class LocalizationImpl : Ralleno.ILocalization {

    public LocalizationImpl() {
    }

    /// <summary>
    /// Falls back to the machine culture while no language is loaded.
    /// </summary>
    public System.Globalization.CultureInfo CurrentCulture => LocalizationManager.m_xActiveLanguage != null ? LocalizationManager.m_xActiveLanguage.currentCulture : System.Globalization.CultureInfo.CurrentCulture;
    public Ralleno.Framework20.Language CurrentSystemLanguage => LocalizationManager.m_xActiveLanguage != null ? LocalizationManager.m_xActiveLanguage.systemLanguage : Language.English;
    public string FormatNumber(double number, string format) {
        return number.ToString(format, this.CurrentCulture);
    }

    public string FormatNumber(string text, string format) {
        // Text that does not parse as a number is returned unchanged; the parse uses the thread's
        // culture, not CurrentCulture.
        if (double.TryParse(text, out var number))
        {
            return FormatNumber(number, format);
        }
        return text;
    }

    public string FormatTime(System.TimeSpan timeSpan) {
        // TimeSpan.ToString separates days with a dot and time parts with colons, so colons become
        // the culture's time separator and every dot, the days dot included, becomes the decimal
        // separator; e.g. 1.02:03:04 turns into 1,02:03:04 where the decimal separator is a comma.
        string text = timeSpan.ToString();
        text = text.Replace(":", this.CurrentCulture.DateTimeFormat.TimeSeparator);
        text = text.Replace(".", this.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        return text;
    }

    public string FormatTime(string text, Ralleno.LocalizationManager.TimeFromNumber timeFromNumber) {
        if (double.TryParse(text, out var number)) {
            System.TimeSpan timeSpan = timeFromNumber(number);
            return FormatTime(timeSpan);
        }
        return text;
    }

    public string GetString(string id) => LocalizationManager.L(id);

    public void Load() {
        if (LocalizationManager.m_xActiveLanguage == null) {
            // Loads a language only when none is active, choosing the file that matches the
            // platform language.
            LocalizationManager.SelectLanguage(TLocaLanguage.GetLanguage(Platform.systemLanguage));
        }
    }

    /// <summary>
    /// Because R returns its argument unchanged, this is true for any non-empty string.
    /// </summary>
    public bool NeedsLocalization(string s) => !string.IsNullOrEmpty(LocalizationManager.R(s));
}

public class LocalizationManager : UnityEngine.MonoBehaviour {
    /// <summary>
    /// When true, Output prefixes '?' to ids missing from the active language and '#' to ids looked
    /// up with no language loaded.
    /// </summary>
    static bool LocaTest = false;
    /// <summary>
    /// Guards the one-time registration of LocalizationImpl in Update.
    /// </summary>
    static bool setImplementation = false;

    [UnityEngine.HideInInspector] public static TLocaLanguage m_xActiveLanguage = null;
    
    public static string m_sDataPath => Path.Combine(UnityEngine.Application.streamingAssetsPath, "Localization");

    public static string[] GetLanguages() {
        string[] asPaths = Directory.GetFiles(m_sDataPath, "*.language");
        for (int i = 0; i < asPaths.Length; i++) asPaths[i] = Path.GetFileNameWithoutExtension(asPaths[i]);
        return asPaths;
    }

    public static bool SelectLanguage(string sLanguage = "English") {
        // A case-insensitive name match skips the reload; a failed load leaves no active language,
        // even if one was active before.
        if (m_xActiveLanguage != null && m_xActiveLanguage.m_sName.ToLower() == sLanguage.ToLower()) return true;

        m_xActiveLanguage = TLocaLanguage.Load(sLanguage);
        return m_xActiveLanguage != null;
    }

    static string Output(string sText, int iType = 0) {
        // <nl> markers become real line breaks whether or not test marking is on.
        sText = sText.Replace("<nl>", "\n");
        if (!LocaTest) {
            return sText;
        }
        switch (iType) {
            case 1:
                return '?' + sText;
            case 2:
                return '#' + sText;
            default:
                return sText;
        }
    }

    /// <summary>
    /// With no language or no matching entry, the id itself is returned, so the screen shows the
    /// key.
    /// </summary>
    public static string FindLocaText(string sId) {
        if (m_xActiveLanguage == null) return Output(sId, 2);
        if (!m_xActiveLanguage.m_dLoca.ContainsKey(sId)) return Output(sId, 1);

        return Output(m_xActiveLanguage.m_dLoca[sId], 0);
    }

    /// <summary>
    /// Enum values are looked up as TypeName.Value, e.g. EVehicleTask.Refuel.
    /// </summary>
    public static string L(System.Enum eValue) => FindLocaText(eValue.GetType().Name + "." + eValue.ToString());
    public static string L(string sId) => FindLocaText(sId);

    public static string L(string sId, string sParam0, string sParam1 = "", string sParam2 = "", string sParam3 = "") {
        sId = FindLocaText(sId);
        // Placeholders are replaced in the translated text; optional parameters default to empty
        // strings, so unused placeholders are removed.
        sId = sId.Replace("{%1}", sParam0);
        sId = sId.Replace("{%2}", sParam1);
        sId = sId.Replace("{%3}", sParam2);
        sId = sId.Replace("{%4}", sParam3);
        return sId;
    }

    public static string R(string sId) => sId;

    static public bool isValid() {
        return m_xActiveLanguage != null;
    }

    static public void Update(string sLanguage = "English") {
        if (!setImplementation) {
            setImplementation = true;
            // The framework receives the implementation once, on the first call, before any
            // language is selected.
            Ralleno.LocalizationManager.SetImpl(new LocalizationImpl());
        }

        if (m_xActiveLanguage == null) SelectLanguage(sLanguage);

        // FindObjectsOfTypeAll also returns components on inactive objects, so hidden texts are
        // refreshed too.
        LocaText[] axTexts = UnityEngine.Resources.FindObjectsOfTypeAll<LocaText>();
        foreach (var text in axTexts) text.UpdateLoca();
    }
}

public static class eLoca {
    public static LocaText CreateLocaText(TMPro.TextMeshProUGUI xText, string sLocaId) {
        var xLoca = xText.GetComponent<LocaText>();
        if (xLoca == null) {
            xLoca = xText.gameObject.AddComponent<LocaText>();
        }
        // Reuses an existing LocaText on the object and marks it as set from code with the given
        // id.
        xLoca.Source = ELocaTextSource.User;
        xLoca.LocaId = sLocaId;
        return xLoca;
    }
}

public class LocaText : UnityEngine.MonoBehaviour {
    public ELocaTextSource Source = ELocaTextSource.Automatic;
    public string LocaId = string.Empty;

    public void UpdateLoca() {
        TMPro.TextMeshProUGUI xText = GetComponent<TMPro.TextMeshProUGUI>();
        if (xText != null) {
            xText.text = LocalizationManager.L(LocaId);
        }
    }

    // Start is called before the first frame update
    void Start() {
        // Texts that start before a language is loaded keep their content until
        // LocalizationManager.Update refreshes them.
        if (!LocalizationManager.isValid()) {
            return;
        }
        UpdateLoca();
    }
}

public class TLocaTranslate {
    public TLocaTranslate() {
    }

    public static string Process(string sSourceText, string sTargetLang, string sSourceLang = "en") {
        string url = "https://translate.googleapis.com/translate_a/single?client=gtx&sl=" + sSourceLang + "&tl=" + sTargetLang + "&dt=t&q=" + UnityEngine.WWW.EscapeURL(sSourceText);
        UnityEngine.WWW www = new UnityEngine.WWW(url);

        // Blocks the calling thread, polling every 100 ms until the request completes.
        while (!www.isDone) {
            System.Threading.Thread.Sleep(100);
        }
        if (www.isDone && string.IsNullOrEmpty(www.error)) {
            // The response is split at quote characters, and every fourth piece starting at index
            // 1 is joined, with escaped newlines turned back into <nl>; on error the raw response
            // text is returned.
            var result = www.text.Split('\"');
            string sResult = string.Empty;
            for (int i = 1; i < result.Length - 2; i += 4) {
                sResult += result[i].Replace("\\n", "<nl>");
            }
            return sResult;
        }
        else {
            return www.text;
        }
    }
}
