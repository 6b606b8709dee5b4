/*
 * Shows the translation of LocalizeKey in the Text or TMP_Text on the same object, taken from
 * GameManager.LocalizeText for GameManager.Language, wrapped in prefix and postfix and optionally
 * upper- or lower-cased. Awake records the component's font and size. SetLanguage restores them,
 * or for kr_KR uses the canvas's first font four points smaller, and then calls SetText. This
 * reruns in Start, on enable, and whenever FixedUpdate sees GameManager.Language differ from the
 * last applied lang.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Localize : MonoBehaviour
{
    [SerializeField] private string LocalizeKey;
    [SerializeField] private string prefix = "";
    [SerializeField] private string postfix = "";
    [SerializeField] private TextStyle textStyle;
    
    private string lang;

    private Text LocalizeText;
    private TMP_Text LocalizeTextTMP;
    private Font _font;
    private TMP_FontAsset _fontTMP;
    private float _fontSize;

    private void Awake()
    {
        // Lookups are in upper case, so table keys must be written in upper case to be found.
        LocalizeKey = LocalizeKey.ToUpper();

        // When both components are present, Text is used; with neither, SetText builds the string
        // but shows it nowhere.
        if (GetComponent<Text>())
        {
            LocalizeText = GetComponent<Text>();
            _font = LocalizeText.font;
            _fontSize = LocalizeText.fontSize;
        }
        else if (GetComponent<TMP_Text>())
        {
            LocalizeTextTMP = GetComponent<TMP_Text>();
            _fontTMP = LocalizeTextTMP.font;
            _fontSize = LocalizeTextTMP.fontSize;
        }
    }

    private void Start()
    {
        SetLanguage();
    }

    private void OnEnable()
    {
        // FixedUpdate does not run while the object is disabled, so a language changed in the
        // meantime is applied here.
        if (lang != GameManager.Language)
        {
            SetLanguage();
        }
    }

    private void FixedUpdate()
    {
        if (lang != GameManager.Language)
        {
            SetLanguage();
        }
    }

    private void SetLanguage()
    {
        lang = GameManager.Language;

        if (lang == "kr_KR")
        {
            if (LocalizeText != null)
            {
                LocalizeText.font = GameManager.CanvasGame.Fonts[0];
                // Sizes are truncated to whole numbers: a stored 30 becomes 26 here, and a TMP
                // size of 24.5 becomes 20 here and 24 in other languages.
                LocalizeText.fontSize = (int)_fontSize - 4;
            }
            else if (LocalizeTextTMP != null)
            {
                LocalizeTextTMP.font = GameManager.CanvasGame.TMPFonts[0];
                LocalizeTextTMP.fontSize = (int)_fontSize - 4;
            }
        }
        else
        {
            if (LocalizeText != null)
            {
                LocalizeText.font = _font;
                LocalizeText.fontSize = (int)_fontSize;
            }
            else if (LocalizeTextTMP != null)
            {
                LocalizeTextTMP.font = _fontTMP;
                LocalizeTextTMP.fontSize = (int)_fontSize;
            }
        }
        
        SetText();
    }

    public void SetLocalizationKey(string key)
    {
        if (LocalizeKey == key.ToUpper())
        {
            return;
        }

        LocalizeKey = key.ToUpper();
        SetText();
    }

    /// <summary>
    /// Neither setter redraws; call SetText afterward, since SetLocalizationKey skips an unchanged
    /// key.
    /// </summary>
    public void SetPrefix(string prefix)
    {
        this.prefix = prefix;
    }

    public void SetPostfix(string postfix)
    {
        this.postfix = postfix;
    }

    public void SetText()
    {
        // Before SetLanguage first sets lang, calls return without output.
        if (string.IsNullOrEmpty(lang))
        {
            return;
        }

        if (string.IsNullOrEmpty(LocalizeKey))
        {
            Debug.LogError("" + LocalizeKey + " ключ локализации пуст");
            return;
        }

        if (!GameManager.LocalizeText.ContainsKey(LocalizeKey))
        {
            Debug.LogError("В словаре нет ключа " + LocalizeKey);
            return;
        }
        
        var newLang = lang;

        if (!GameManager.LocalizeText[LocalizeKey].ContainsKey(lang))
        {
            Debug.LogError("Для ключа локализации " + LocalizeKey + " нет перевода для языка " + lang);
            // Falls back to en_US; if that is missing too, the dictionary lookup below throws
            // KeyNotFoundException.
            newLang = "en_US";
        }

        var text = "";

        switch (textStyle)
        {
            case TextStyle.Upper:
                text = prefix + GameManager.LocalizeText[LocalizeKey][newLang].ToUpper() + postfix;
                break;
            case TextStyle.Lower:
                text = prefix + GameManager.LocalizeText[LocalizeKey][newLang].ToLower() + postfix;
                break;
            default:
                text = prefix + GameManager.LocalizeText[LocalizeKey][newLang] + postfix;
                break;
        }

        if (LocalizeText != null)
        {
            LocalizeText.text = text;
        }
        else if (LocalizeTextTMP != null)
        {
            LocalizeTextTMP.text = text;
        }
    }
}
