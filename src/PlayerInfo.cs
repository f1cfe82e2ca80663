/*
 * Fills a player card (icon, flag, grade, name, win, loss and point labels) in one of two ways:
 * for the local player from the Google Play manager and the static Vars values, or for another
 * player from a comma-separated string. reset blanks the card. Icons are downloaded by a coroutine
 * when a URL exists; otherwise a bundled placeholder texture is used.
 */
using UnityEngine;
using System.Collections;

public class PlayerInfo : MonoBehaviour {
	public UISprite flag, grade;
	public UITexture icon;
	public UILabel playerName, win, lose, point;

	public void reset() {
		icon.enabled = false;
		flag.enabled = false;
		grade.enabled = false;
		this.playerName.text = string.Empty;
		this.win.text = "-";
		this.lose.text = "-";
		this.point.text = "-";
	}

	public void setMyIcon() {		
		icon.enabled = true;
				
		GooglePlayerTemplate info = SA_Singleton<GooglePlayManager>.instance.GetPlayerById(SA_Singleton<GooglePlayManager>.instance.player.playerId);

		if(info == null) {
			return;
		}

		if(info.hasIconImage) {
			StartCoroutine(loadImg(info.iconImageUrl));
		} else {
			// The last six characters of the id must be digits. Taken mod 23 they pick unknown_0
			// to unknown_22; for example, "...000050" gives 50 % 23 = 4, so "icon/unknown_4" is
			// loaded.
			int img = int.Parse(info.playerId.Substring(info.playerId.Length-6, 6)) % 23;
			Texture unknown = Resources.Load("icon/unknown_" + img, typeof(Texture)) as Texture;
			icon.mainTexture = unknown;
		}

		this.playerName.trueTypeFont = Vars.fontManager.checkCharTexture(info.name);
		this.playerName.text = info.name;		

		flag.enabled = true;
		// For example, "US" becomes the sprite name "us-hd".
		flag.spriteName = getCountryCode().ToLower() + "-hd";

		grade.enabled = true;
		grade.spriteName = Vars.getGrade(Vars.point);

		this.win.text = Vars.win + "";
		this.lose.text = Vars.lose + "";
		this.point.text = Vars.point + "";
	}

	public void setGuest(string str) {
		// Index 1 holds the country, 2 to 4 hold win, loss and points, 5 the name and 6 the icon
		// URL. Index 0 is not read, and fewer than seven fields throws.
		string[] player = str.Split(",".ToCharArray());
		flag.enabled = true;
		flag.spriteName = player[1].ToLower() + "-hd";
		this.win.text = player[2];
		this.lose.text = player[3];
		this.point.text = player[4];

		grade.enabled = true;
		grade.spriteName = Vars.getGrade(int.Parse(player[4]));

		this.playerName.trueTypeFont = Vars.fontManager.checkCharTexture (player[5]);
		this.playerName.text = player[5];

		icon.enabled = true;

		// A value of five characters or fewer is treated as having no URL.
		if(player[6].Length > 5) {
			StartCoroutine(loadImg(player[6]));
		} else {
			// The integer Random.Range excludes its maximum, so this yields 1 to 23.
			int img = Random.Range(1, 24);
			Texture unknown = Resources.Load("icon_1/unknown_" + img, typeof(Texture)) as Texture;
			icon.mainTexture = unknown;
		}
	}

	private IEnumerator loadImg(string url) {
		WWW www = new WWW(url);

		// Waits for the download to finish before the texture is read.
		yield return www;

		icon.mainTexture = www.texture;
		www.Dispose();
	}

	string getCountryCode() {
		// Queries the default Java locale through JNI, so this works only on Android.
		using(AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale")) {
			//get locale
			using(AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault")) {
				//return country
				return localeObject.Call<string>("getCountry"); 
			}
		}
	}
}
