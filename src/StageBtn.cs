/*
 * Sets up a level-select button from its unlock state and star count, then on stageSelect plays a
 * click sound and the BtnAnim animation and, 0.5 s later, passes the stored stage number to the
 * stored MenuManager. setStageBtn must run first so that manager and stage are set. Until it is
 * called with isUnlocked true, isLocked stays true and stageSelect does nothing.
 */
using UnityEngine;

public class StageBtn : MonoBehaviour {
    
    public MenuManager manager;
	
	public UISprite bg;
	public UISprite starImg;
	public UISprite lockImg;
	public UILabel stageTxt;
	
	private int stage;
    private bool isLocked = true;
	
    /// <summary>
    /// Passing isUnlocked false puts the button in its locked state (isLocked true); passing true makes
    /// it selectable.
    /// </summary>
    public void setStageBtn( bool isUnlocked, int starCount, int stageNum, MenuManager menuManager) {
		
	    manager = menuManager;
        stage = stageNum;

        if (!isUnlocked) {
            starImg.enabled = false;
            stageTxt.enabled = false;

            bg.spriteName = "board_3";
            bg.MakePixelPerfect();

            bg.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            
            isLocked = true;
            stageTxt.enabled = true;
            stageTxt.text = stageNum.ToString();
			stageTxt.depth = 7;
            stageTxt.transform.localPosition = new Vector3(-1f, 16f, 0f);
            stageTxt.fontSize = 25;
            stageTxt.fontSize = 35;
        }
        else {
            lockImg.enabled = false;
			
            if (starCount == 0) {
                starImg.enabled = false;
            }
            else {
                // Builds the sprite name from the count, e.g. 2 stars gives "star_2_fill".
                starImg.spriteName = "star_" + starCount + "_fill";
            }

            starImg.MakePixelPerfect();
            stageTxt.text = stageNum.ToString();

            // Only a full three-star result gets the board_2 background; every other count uses
            // board_1.
            if (starCount == 3) {
                bg.spriteName = "board_2";
            }
            else {
                bg.spriteName = "board_1";
            }

            bg.MakePixelPerfect();

            bg.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            isLocked = false;
        }

    }

    void stageSelect() {

        if (isLocked == false) {
            Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
            this.animation.Play("BtnAnim");
            // Invoke finds the method by name, so renaming delay breaks the call without any
            // error.
            Invoke("delay", 0.5f);

        }
    }

    void delay() {
        manager.selectStage(stage);
    }
}
