/*
 * Provides static text lookup. Initialize loads every TextAsset under the Resources folder
 * "localization" as XML. Each entry is keyed by an upper-cased optional file prefix plus its key,
 * and maps language-named child elements to texts. Texts may contain $name$ placeholders, which
 * AnnotatedLocalization strips and records; Get inserts values from an IAnnotationParser such as
 * SimpleAnnotationParser. Only keys starting with "$" are translated, and the data loads on first
 * use. ChangeLanguage switches the language and notifies ILocalizedObject components under the
 * first root's Canvas.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class SimpleAnnotationParser : IAnnotationParser
{
    private List<Tuple<string, string>> _annotations;

    public SimpleAnnotationParser(string key, string value) {
        _annotations = new List<Tuple<string, string>>();
        _annotations.Add(new Tuple<string, string>(key, value));
    }

    public void AddPair(string key, string value) {
        _annotations.Add(new Tuple<string, string>(key, value));
    }

    /// <summary>
    /// Uses a linear search in which the first matching pair wins. An unknown annotation is
    /// returned as is, so its name appears in the text.
    /// </summary>
    public string ParseAnnotation(string annotation) {
        foreach(var item in _annotations) {
            if(item.First == annotation)
                return item.Second;      
        }        

        return annotation;
    }
}

public class Localization : MonoBehaviour
{
    class AnnotatedLocalization {
        private string _text;
        private List<Tuple<int, string>> _annotations;

        /// <summary>
        /// For "Hi $name$!" the first $ is at 3 and the next at 8, giving len 5. It records (3,
        /// "name") and removes six characters, leaving "Hi !". An unpaired trailing $ is kept.
        /// </summary>
        public AnnotatedLocalization(string text) {
            int index = text.IndexOf('$', 0);
            while(index >= 0)
            {
                int next = text.IndexOf('$', index + 1);
                if(next == -1) break;

                if(_annotations == null) {
                    _annotations = new List<Tuple<int, string>>();
                }

                int len = next - index;                                
                _annotations.Add(new Tuple<int, string>(index, text.Substring(index + 1, len - 1)));
                text = text.Remove(index, len + 1);
                
                // Searching resumes at the same index because the placeholder was removed.
                index = text.IndexOf('$', index);
            }
            
            _text = text;
        }

        public string Get(IAnnotationParser parser = null) {
            string result = _text;
            if(parser != null && _annotations != null) {                
                // Each offset is a position in the stripped text. Inserting from last to first
                // keeps the earlier offsets valid. Without a parser, placeholders simply vanish.
                for(int i = _annotations.Count - 1; i >= 0; i--) {
                    result = result.Insert(_annotations[i].First, parser.ParseAnnotation(_annotations[i].Second));                    
                }
            }
            return result;
        }
    }

    static Language _language = Language.EN;
    static Dictionary<string, Dictionary<Language, AnnotatedLocalization>> _localizations;

    public static Language GetLanguage() { return _language; }

	void Start ()
    {	
	}

	static public void Initialize()
    {
        _localizations = new Dictionary<string, Dictionary<Language, AnnotatedLocalization>>();

        var texts = Resources.LoadAll("localization", typeof(TextAsset));

        foreach (var item in texts)
        {
            XmlNode doc = XmlHelper.LoadXmlFromAsset(item as TextAsset);
            if (doc == null) continue;

            string prefix = XmlHelper.GetAttr(doc, "prefix", null);

            foreach (XmlNode entry in doc)
            {  
                // Get key 
                string key = (prefix + XmlHelper.GetAttr(entry, "key", null)).ToUpper();

                Dictionary<Language, AnnotatedLocalization> local = new Dictionary<Language,AnnotatedLocalization>();

                foreach (XmlNode localization in entry)
                {                    
                    // Each child element's name selects the language slot; a later duplicate
                    // overwrites an earlier one.
                    local[localization.Name.ToEnum<Language>(true, Language.CZ)] = 
                        new AnnotatedLocalization(localization.InnerText);
                }

                // A key repeated across files keeps the value loaded last.
                _localizations[key] = local;                
            }            
        }
    }

    static public string Get(string key, IAnnotationParser parser = null)
    {   
        if (key == null)
            return string.Empty;

        // Is it a key
        if (key.StartsWith("$") == false)
            return key;

        if (_localizations == null)
            Initialize();

        key = key.ToUpper();
        if(_localizations.ContainsKey(key))
        {
            var local = _localizations[key];

            if(local.ContainsKey(_language))
            {
                return local[_language].Get(parser);
            }
            else{
                print("Localization of key: " + key + ", not found fo language: " + _language.ToString());            
            }
        }
        else{
            print("Localization not found fo key: " + key);
        }

        // A missing key or language is logged and yields an empty string.
        return string.Empty;
    }

    static public void ChangeLanguage(Language language)
    {
        _language = language;

        // Get locallized objects        
        GameObject[] roots = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
        // Assumes the first scene root contains the Canvas. Inactive children are included below.
        Canvas canvas = roots[0].transform.GetComponentInChildren<Canvas>();

        var localized = canvas.GetComponentsInChildren<ILocalizedObject>(true);       

        foreach (var item in localized)
        {
            item.OnLocalizationChange();
        }   
    }
}
