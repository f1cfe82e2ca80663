/*
 * Holds three language fonts and picks the current one when setLanguage runs, then loads a
 * key:value text table from a Lang resource for that language. getFont hands the current font to
 * UILabels. Start registers the component in Vars.fontManager and keeps its object across scene
 * loads. checkCharTexture picks a font separately, by whichever one can render a string's first
 * character.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FontManager : MonoBehaviour
{
    public Font font_kr;
	
    public Font font_jp;
	
    public Font font_en;

    private Font curFont;

    public string languageCode = "Null";

    /// <summary>
    /// Filled by loadTxtFile and replaced with a new, empty dictionary on each setLanguage call.
    /// </summary>
    public Dictionary<string, string> rang = new Dictionary<string, string>();

    // Use this for initialization
    void Start()
    {
		Vars.fontManager = gameObject.GetComponent<FontManager>();
        DontDestroyOnLoad(gameObject);
    }

    public void setCountry(string code) {
        Vars.countryCode = code;

        Debug.Log("Vars.countryCode : " + Vars.countryCode);

        GameObject.Find("AgreedObject").SendMessage("setCountry");
    }

    public void setLanguage(string code) {
		
		Debug.Log("setLanguage : " + code);
		
        languageCode = code;
        string tmpcode = string.Empty;
        // Codes longer than two characters keep only their first two letters, so "ko_KR" becomes
        // "KO"; shorter codes are just uppercased.
        if (languageCode.Length > 2) {
            tmpcode = languageCode.Substring(0, 2);
            languageCode = tmpcode.ToUpper();
            if (languageCode.Contains("zh_TW")) {
                languageCode = languageCode.ToUpper();
            }
        }
        else {
            languageCode = languageCode.ToUpper();
        }
		Debug.Log(languageCode);

        // Chinese shares the Japanese font; any other code falls back to English.
        if (languageCode.Contains("KO"))
            curFont = font_kr;
        else if (languageCode.Contains("JA"))
            curFont = font_jp;
        else if (languageCode.Contains("ZH"))
            curFont = font_jp;
        else
            curFont = font_en;

        loadTxtFile();
    }

    /// <summary>
    /// curFont stays null until setLanguage has run.
    /// </summary>
    public void getFont(UILabel[] labels)
    {
        for (int i = 0; i < labels.Length; ++i)
        {
            labels[i].trueTypeFont = curFont;
        }
    }
	
	private void loadTxtFile() {
		
		rang = new Dictionary<string, string>();
		
		string country = languageCode.ToUpper();
		country = "Lang/" + country;
		
		TextAsset textFile = Resources.Load(country, typeof(TextAsset)) as TextAsset;
		
		if(textFile == null) {
			return;
		}
		
		using (FastStringReader reader = new FastStringReader(textFile.text)) {
            bool end = false;
            while (!end) {
                string line = reader.ReadLine();
                if (line == null) {
                    end = true;
                    reader.Close();
                    break;
                }
                string[] lineSplitData = line.Split(new char[] { ':' });
                // Reading stops at the first line without a colon, so a blank line ends the table.
                // Text after a second colon is dropped, and a repeated key makes Add throw.
                if (lineSplitData.Length < 2) {
                    end = true;
                    reader.Close();
                    break;
                }
				
                rang.Add(lineSplitData[0], lineSplitData[1]);
            }
        }
	}
	
	/// <summary>
	/// Tries the Korean font, then the Japanese one, counting a glyph only if it has non-zero width
	/// and height. An empty string or an unmatched first character yields font_en.
	/// </summary>
	public Font checkCharTexture(string str) {
		
		if(str.Length < 1) {
			return font_en;
		}
		
		string firstChar = str.Substring(0, 1);
		
		CharacterInfo info = new CharacterInfo();		
		
		char c = firstChar.ToCharArray()[0];
		
		font_kr.RequestCharactersInTexture(firstChar);
		if(font_kr.GetCharacterInfo(c, out info) && info.vert.width != 0 && info.vert.height != 0) {
			return font_kr;
		}
		else {
			font_jp.RequestCharactersInTexture(firstChar);
			if(font_jp.GetCharacterInfo(c, out info) && info.vert.width != 0 && info.vert.height != 0) {
				return font_jp;
			}
			else {
				return font_en;
			}
		}
	}
	
}
