/*
 * Drives one bubble on the board: setImg decodes a numeric code into a Type, flags (ice, bomb
 * countdown, slime, thorn, cat-bomb) and a sprite. Countdown and slime growth are advanced from
 * outside through setBombCount and setFillTime, which report to the scene's GameManager object
 * when they end. Looping visuals run on Invoke chains and TweenPosition finish callbacks that name
 * methods by string, so renaming slimeEffect, randomImg, bling2, blingEnd or remove breaks them.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class Bubble : MonoBehaviour
{
    /// <summary>
    /// Sprites are named "bubble_" plus the numeric value, so changing a value changes the sprite
    /// loaded; FIRE, for example, loads bubble_22.
    /// </summary>
    public enum Type
    {
        None = 0,
        Color1,
        Color2,
        Color3,
        Color4,
        Color5,
        Color6,
        Color7,
        Color8,
        Skull,
        Null,
        BUBBLE_THUNDER,
        BUBBLE_RANDOM,
        TARGET = 15,
        Rock,
        SLIME = 18,
        SLIME_SUB,

        RAIN = 21,
        FIRE = 22,
        THUNDER = 23,
        THORN_L = 31,
        THORN_ML = 32,
        THORN_R = 33,
        THORN_MR = 34,
        THORN_COLL = 35,
        BOMB_1 = 41,
        BOMB_2 = 42,
        BOMB_3 = 43,
        BOMB_4 = 44,
        BOMB_5 = 45,
    };

    public GameObject iceEffect;
    public GameObject iceBreak;
    public GameObject thunderEff;
    public GameObject slimeAni;
    public UISprite img;
    public UISprite fill;

    public bool isSlime;
    private float fillTime;
    /// <summary>
    /// Steps a slime needs to fill; fill.fillAmount is fillTime divided by this, so 3 steps show
    /// 0.3.
    /// </summary>
    private float fillTimeFull = 10;
    
    public int score = 100;
    public bool isCatBoom;
    public int CatBoomCout;
    public bool isBomb;
    public int bombCount;
    public UILabel bombTxt;
    public bool isThorn;
    public bool isIce;

    private int imgNum;
    private bool isRed;
    Type _type = Type.None;
    int randomColor;
    int randomCount=8;


    public Type type
    {
        set {
            _type = value;
		}
        get
        {
            return _type;
        }
    }

    public void setScore(int num)
    {
        score = num;
    }
    static int maxNormalColorType = 8;
	/// <summary>
	/// Codes from 0 to 199 and from 1000 up are cast directly, so 22 gives FIRE; negative codes and
	/// 200 to 999 give None.
	/// </summary>
	public static Type CharToType(int ch)
    {
        if (ch >= 1000)
        {
            return (Type)ch;
        }
        if (ch >= 0 && ch <= 199)
        {
            return (Type)ch;
        }
        else if (ch > 100 && ch < 109)
        {
            return (Type)(ch - 100);
        }
        return Type.None;
    }


	public void GetRandomColor()
	{
        int num = Random.Range (1, maxNormalColorType + 1);
		setImg (num);
	}

	public void GetRandomColorFromList(List<Type> all)
	{
		if (all.Count > 0 ) {
			int index = Random.Range (0, all.Count);
			setImg ((int)all [index]);
		} else {
			setImg (1);
		}

	}

    /// <summary>
    /// Codes above 1000 are bombs read digit by digit: for 1052 the digits "05" give bombCount 5
    /// and the last digit "2" gives Color2. Codes 101 to 1000 add the ice overlay and subtract 100,
    /// so 103 is an iced Color3. Any other code is cast as is.
    /// </summary>
    public void setImg(int num)
    {
        if (num > 1000)
        {
            isBomb = true;
            bombCount = int.Parse(num.ToString().Substring(1, 2));
            bombTxt.enabled = true;
            bombTxt.text = bombCount + "";
            type = CharToType(int.Parse(num.ToString().Substring(3, 1)));
        }
        else if (num > 100)
        {
            isIce = true;
            setIce();
            type = CharToType(num - 100);
        }
        else
        {
            type = CharToType(num);
        }

        // Skull appears only while the stage is beyond Vars.clearStage; otherwise it becomes Null
        // and num becomes 10, which also keeps the cat-bomb check below false.
        if (type == Type.Skull && Vars.clearStage >= Vars.stage)
        {
            type = Type.Null;
            num = 10;
        }

        if (type == Type.TARGET)
        {
            score = 3000;
        }

        if (type == Type.Skull)
        {
            score = 2000;
        }

        if (type == Type.Rock)
        {
            score = 300;
        }

        if (type == Type.BUBBLE_THUNDER)
        {
            setThunder();
        }

        // Uses the raw code, so only codes 41 to 45 set cat-bomb, giving CatBoomCout 1 to 5; codes
        // such as 1043 or 143 leave it false.
        if (num >= 41 && num <= 45)
        {
           isCatBoom = true;
           CatBoomCout = num - 40;
        }
        else
        {
            isCatBoom = false;
        }

        img.spriteName = "bubble_" + (int)type;

        if (isBomb)
        {
            img.spriteName = "bomb_bubble_" + (int)type;
        }

        // All four thorn directions share the bubble_31 sprite; removeThorn reads the type to pick
        // which way to slide.
        if (type == Type.THORN_L || type == Type.THORN_R || type == Type.THORN_ML || type == Type.THORN_MR)
        {
            img.spriteName = "bubble_31";
            isThorn = true;
        }

        if (type == Type.SLIME || type == Type.SLIME_SUB)
        {
            img.depth = 2;
            fill.enabled = true;
            fill.fillAmount = fillTime / fillTimeFull;
            isSlime = true;
            img.color = Color.white;
            Invoke("slimeEffect", .1f);
        }
        

        img.MakePixelPerfect();
        img.transform.localScale = new Vector3(1.06f, 1.06f, 1);
    }
    /// <summary>
    /// Steps through frames bubble_18_1 to bubble_18_6 every 0.3 seconds, wrapping from 6 back to
    /// 1. When fillTime is 9, one step short of full, the tint also toggles between red and white
    /// each tick, so the bubble flashes.
    /// </summary>
    void slimeEffect()
    {
        imgNum = imgNum + 1;
        if (imgNum == 7)
        {
            imgNum = 1;
            img.spriteName = "bubble_18_"+ imgNum;
        }
        else
        {
         img.spriteName = "bubble_18_"+ imgNum;
        }
        if (fillTime == 9)
        {
            if (isRed == false)
            {
                img.color = new Color(1,0.7f,0.7f);
                isRed = true;
            }
            else
            {
                img.color = Color.white;
                isRed = false;
            }
        }

        Invoke("slimeEffect", .3f);
    }
    public void setIce()
    {
        GameObject obj = NGUITools.AddChild(gameObject, iceEffect);
        obj.name = "iceEffect";
    }

    public void removeIce()
    {
        isIce = false;
        // Looks up the child that setIce added; the name set there is what lets this lookup find
        // it.
        Destroy(transform.FindChild("iceEffect").gameObject);
        GameObject obj = NGUITools.AddChild(gameObject, iceBreak);
        obj.name = "iceBreak";
    }

    public void setThunder()
    {
        GameObject obj = NGUITools.AddChild(gameObject, thunderEff);
        obj.name = "thunderEffect";
    }

    /// <summary>
    /// Runs once per countdown step. At 5 the warning animation starts. At 0 the bomb state clears,
    /// setImg rebuilds the sprite from the plain type code, and GameManager gets bombEnable with
    /// this bubble's local position.
    /// </summary>
    public void setBombCount()
    {
        bombCount = bombCount - 1;
        bombTxt.text = bombCount + "";
        if (bombCount == 5)
        {
            animation.Play("BombTimeAnim");
            img.depth = 3;
        }


        if (bombCount == 0)
        {
            isBomb = false;
            bombTxt.text = string.Empty;
            setImg((int)type);
            animation.Stop();
            transform.localScale =new Vector3(1.06f, 1.06f, 1);
            GameObject.Find("GameManager").SendMessage("bombEnable", transform.localPosition, SendMessageOptions.DontRequireReceiver);
        }
        
    }

    public void setFillTime()
    {
        // fillTime rises by whole numbers from 0, so the float comparison with fillTimeFull
        // matches exactly on the tenth call.
        fillTime = fillTime + 1;
        fill.fillAmount = fillTime / fillTimeFull;
        animation.Play("blingAnim");
        if (fillTime == fillTimeFull)
        {
            isSlime = false;
            img.color = Color.white;
            GameObject.Find("GameManager").GetComponent<GameManager>().makeSlime(GetComponent<Bubble>());

        }
    }

    public void makeSlime()
    {
        GameObject obj = NGUITools.AddChild(gameObject, slimeAni);
        obj.name = "slimeAni";
        obj.GetComponent<SlimeAni>().parent =GetComponent<Bubble>();
    }



	public Bubble.RemoveType removeType { get; set; }
	public void setRemoveType(RemoveType type)
	{
		removeType = type;
	}

    public void removeThorn()
    {


        Debug.Log(type);
        TweenPosition tw = gameObject.AddComponent<TweenPosition>();
        tw.from = gameObject.transform.localPosition;
        if (type == Type.THORN_L || type == Type.THORN_ML)
        {
            // Thorns slide 700 units toward their own side over 2 seconds, then the remove
            // callback destroys the bubble.
            tw.to = gameObject.transform.localPosition + new Vector3(-700, 0, 0);

        }
        if (type == Type.THORN_R || type == Type.THORN_MR)
        {
            tw.to = gameObject.transform.localPosition + new Vector3(700, 0, 0);

        }

        tw.eventReceiver = gameObject;
        tw.callWhenFinished = "remove";
        tw.duration = 2f;
        tw.enabled = true;
    }
    void remove()
    {
       Destroy(gameObject);
    }

    public void setRandom(int num)
    {
        randomColor = num;
        Invoke("randomImg", 0.07f);
    }

    /// <summary>
    /// With randomCount starting at 8, seven random colors 1 to 8 are shown, one every 0.07
    /// seconds, before the color given to setRandom is set, about 0.56 seconds in all.
    /// </summary>
    void randomImg()
    {
        randomCount--;
        if (randomCount == 0)
        {
            setImg(randomColor);
            animation.Play("blingAnim");
        }
        else
        {
            setImg(Random.Range(1, 9));
            Invoke("randomImg", 0.07f);
        }
    }

    Vector3 pos_ori;
    /// <summary>
    /// Moves the bubble 15 units in one of six directions for num 1 to 6, and bling2 tweens it
    /// back; any other num tweens in place. pos_ori carries the start position between the two
    /// steps, and thorns are skipped.
    /// </summary>
    public void bling(int num)
    {
        if (type == Type.THORN_L || type == Type.THORN_ML)
        {
            return;
        }
        if (type == Type.THORN_R || type == Type.THORN_MR)
        {
            return;
        }
        
        pos_ori = gameObject.transform.localPosition;
        int val = 15;
        Vector3 vec = pos_ori;
        if (num == 1)
        {
            vec = vec + new Vector3(-val, val, 0);
        }
        if (num == 2)
        {
            vec = vec + new Vector3(val, val, 0);
        }
        if (num == 3)
        {
            vec = vec + new Vector3(val, 0, 0);
        }
        if (num == 4)
        {
            vec = vec + new Vector3(val, -val, 0);
        }
        if (num == 5)
        {
            vec = vec + new Vector3(-val, -val, 0);
        }
        if (num == 6)
        {
            vec = vec + new Vector3(-val, 0, 0);
        }
        TweenPosition tw = gameObject.AddComponent<TweenPosition>();
        tw.from = pos_ori;
        tw.to = vec;
        tw.duration = 0.07f;
        tw.method = UITweener.Method.EaseInOut;
        tw.enabled = true;
        tw.eventReceiver = gameObject;
        tw.callWhenFinished = "bling2";
    }
    public void bling2()
    {
        // Removing the outward tween first leaves only the return tween, which blingEnd then
        // destroys.
        Destroy(gameObject.GetComponent<TweenPosition>());
        TweenPosition tw = gameObject.AddComponent<TweenPosition>();
        tw.from = gameObject.transform.localPosition;
        tw.to = pos_ori;
        tw.duration = 0.07f;
        tw.method = UITweener.Method.EaseInOut;
        tw.enabled = true;
        tw.eventReceiver = gameObject;
        tw.callWhenFinished = "blingEnd";
    }

    void blingEnd()
    {
        Destroy(gameObject.GetComponent<TweenPosition>());
    }

    public enum RemoveType
    {
        Linked,
        Unlinked
    };



    public void removeDelay()
    {
        Invoke("removeBubble", 0.5f);
    }

    void removeBubble()
    {
    Destroy(gameObject);
    }

    public void park()
    {
        animation.Play("blingAnim2");
    }

}
