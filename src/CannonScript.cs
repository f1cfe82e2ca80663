/*
 * Draws the aiming guide as a row of dot sprites running from the cannon toward the current angle.
 * setAngle places each dot 50 units further along the aim and mirrors any dot that passes a side
 * bound. It hides every dot after the first one that touches a bubble in _grid. firstShowNum
 * limits how many dots are used: 6 normally, and all of them after useGuide.
 */
using UnityEngine;

public class CannonScript : MonoBehaviour {

	public UISprite[] points;
	public BubbleGrid _grid;
	float posX;
	float posY;
	float curAngle;
	int firstShowNum = 6;
	/// <summary>
	/// Vertical offset from the guide's space to the grid's space; isBattle raises it from 320 to
	/// 520.
	/// </summary>
	float yp = 320;

	void Start () {
		for( int i = 0 ; i < points.Length ; i ++ ){
			if( i >= firstShowNum ) points[i].enabled = false;
		}
		setAngle (curAngle);
	}
	public void check () {
		setAngle (curAngle);
	}

	public void useGuide () {
		firstShowNum = points.Length;
		setAngle (curAngle);
	}
	public void useGuideCancel () {
		firstShowNum = 6;
		// setAngle only touches the first firstShowNum dots, so the extra dots that useGuide
		// showed must be hidden here.
		for( int i = 0 ; i < points.Length ; i ++ ){
			if( i >= firstShowNum )  points[i].enabled = false;
		}
		setAngle (curAngle);
	}
	public void isBattle () {
		yp = 520;
	}

	public void setPointImg (int num){
		string spriteName = "line_bubble_1";
		// Values 1 to 8 pick line_bubble_n_1; any other value keeps line_bubble_1.
		switch (num) {
			case 1 :
			spriteName = "line_bubble_1_1";
				break;
			case 2 :
			spriteName = "line_bubble_2_1";
				break;
			case 3 :
			spriteName = "line_bubble_3_1";
				break;
			case 4 :
			spriteName = "line_bubble_4_1";
				break;
			case 5 :
			spriteName = "line_bubble_5_1";
				break;
			case 6 :
			spriteName = "line_bubble_6_1";
				break;
			case 7 :
			spriteName = "line_bubble_7_1";
				break;
			case 8 :
			spriteName = "line_bubble_8_1";
				break;
		}
		for( int i = 0 ; i < points.Length ; i++ ){
			points[i].spriteName = spriteName;
		}
	}

	public void setAngle(float a){
		curAngle = a;
		// Adds 90 degrees and converts to radians, so an angle of 0 aims straight up and each dot
		// adds about 0 to x and 50 to y.
		float trgAngle = (a+90) * ( (2*3.1415f)/360 );
		float posX_copy = 0;
		posX = 0; posY = 0;
		bool isBreak = false;
		for( int i = 0 ; i < firstShowNum ; i++ ){
			if( isBreak == true){
				points[i].enabled = false;
				continue;
			}else{
				points[i].enabled = true;
			}
			posX += 50.0f * Mathf.Cos(trgAngle);
			posY += 50.0f * Mathf.Sin(trgAngle);
			posX_copy = posX;
			// A dot past a bound is reflected back by its overshoot: a dot 20 past LeftBound is
			// drawn 20 inside it. Only one bounce is drawn.
			if( posX > GameConfig.LeftBound ) posX_copy = GameConfig.LeftBound - (posX - GameConfig.LeftBound);
			if( posX < GameConfig.RightBound ) posX_copy = -GameConfig.LeftBound - (posX + GameConfig.LeftBound);
			points[i].transform.localPosition = new Vector3(posX_copy, posY, 0);
			// The dot that collides stays visible; only the dots after it are hidden.
			if( IsCollidingOthers(new Vector3(posX_copy, posY - yp - 100), 0.8f) ){
				isBreak = true;
			}
		}
	}

	public bool IsCollidingOthers(Vector3 shooterPosition, float epsilon)
	{
		for (int row = GameConfig.rows - 1; row >= 0; row--) {
			for (int column = 0; column < GameConfig.cols; column++) {
				Bubble otherBubble = _grid.Get (row, column);
				if (otherBubble != null) {
					Vector3 otherPos = otherBubble.transform.localPosition;
					if (IsCloseEnough (shooterPosition, otherPos, epsilon)) {
						return  true;
					}
				}
			}
		}
		return false;
	}
	
	bool IsCloseEnough(Vector3 pos1, Vector3 pos2, float collisionEpsilon)
	{
		float dx = pos1.x - pos2.x;
		float dy = (pos1.y-70) - pos2.y;
		float distance2 = dx * dx + dy * dy;
		// It counts as a hit when the centres are within 2 × radius × epsilon, so 0.8 gives 1.6
		// radii.
		float expDistance2 = (2 * GameConfig.radius * collisionEpsilon) * (2 * GameConfig.radius * collisionEpsilon);
		return (distance2 <= expDistance2);
	}
}
