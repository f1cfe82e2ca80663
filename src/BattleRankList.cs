/*
 * Fills one leaderboard row from a rank, a packed score and a player id. init shows a medal sprite
 * for ranks 1 to 3 and the plain number otherwise, then unpacks the flag digits and the points
 * from the score. It takes the name and avatar from the Google Play player cache, and an avatar
 * URL is fetched by the setProfileImg coroutine.
 */
using UnityEngine;
using System.Collections;

public class BattleRankList : MonoBehaviour {

	public UITexture highRankBg;
	public UITexture icon;
	public UISprite highRankImg;
	public UISprite rankGrade;
	public UISprite flag;
	public UILabel rankTxt;
	public UILabel nameTxt;
	public UILabel pointTxt;

	void Start () {

	}

	public void init(int rank, int score, string playerId){
		rankTxt.text = rank.ToString();
		if(rank < 4){
			rankTxt.enabled = false;
			highRankImg.spriteName = "icon_rank_" + rank;
		}else{
			rankTxt.enabled = true;
			rankTxt.text = rank.ToString();
			highRankImg.enabled = false;
		}
		
		// The score packs two values: the last five digits carry flag data, and the leading digits
		// are the points. 1234567 gives flag digits 34567 and 12 points. With zero points the score
		// holds only the five flag digits.
		int flagInt = int.Parse ( score.ToString ().Substring (score.ToString ().Length - 5, 5) );
		// The flag digits reach Vars.BinaryToString as a binary string padded to an even length: 5
		// gives "101", which is sent as "0101".
		string flagbinary = System.Convert.ToString (flagInt, 2);
		if (flagbinary.Length % 2 != 0) {
			flagbinary = "0" + flagbinary;
		}
		string countryCode = Vars.BinaryToString(flagbinary);
		flag.spriteName = countryCode.ToLower() + "-hd";
		
		
		int _point = score / 100000;
		pointTxt.text = "P." + _point.ToString ();
		rankGrade.spriteName = Vars.getGrade (_point);

		GooglePlayerTemplate player = SA_Singleton<GooglePlayManager>.instance.GetPlayerById(playerId);
		if (player != null){
			nameTxt.text = player.name;
			if(player.hasIconImage){
				StartCoroutine(setProfileImg(player.iconImageUrl));
			}else{
				// A player without a picture gets a stock icon picked by the last six digits of
				// the id: an id ending in 000050 gives 50 % 23 = 4 and loads icon/unknown_5.
				int  iconRandNum = int.Parse ( playerId.Substring (playerId.Length-6, 6) ) % 23;
				icon.mainTexture = (Texture)Resources.Load("icon/unknown_" + (iconRandNum + 1) , typeof(Texture));
			}
		}
	}

	IEnumerator setProfileImg(string iconUrl) {
		WWW www = new WWW(iconUrl);
		yield return www;
		// On a failed download the icon keeps its current texture.
		if(www.error == null){
			icon.mainTexture = www.texture;
		}
		www.Dispose();
		yield return new WaitForSeconds(0.1f);
	}

	void Update () {
		
	}
}
