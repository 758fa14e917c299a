/*
 * Serializable language entry that pairs a language code with id–text pairs. GetTextsMap turns the
 * pairs into a dictionary in which a repeated id keeps its last text.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

[Serializable]
public class OfflineLanguage
{
    public string lang;
    public OfflineText[] texts;

    public Dictionary<string, string> GetTextsMap()
    {
        Dictionary<string, string> textMap = new Dictionary<string, string>();
        // A null texts array throws at this loop.
        foreach (OfflineText textData in texts)
        {
            textMap[textData.id] = textData.text;
        }
        return textMap;
    }
}

[Serializable]
public class OfflineText
{
    public string id;
    public string text;
}
