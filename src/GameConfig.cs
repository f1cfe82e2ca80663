/*
 * Shared static board, layout and shooting constants; startPosX is five bubble diameters left,
 * -330 with radius 33, and shooting angles span 15 to 165.
 */
using UnityEngine;

public class GameConfig {

    public static float width = 480;
    public static float height = 800;

	public static float radius = 33;
	public static float startPosX = -5*(radius*2);
	public static float startPosY = 0;
	public static float LeftBound = 320;
	public static float RightBound = -320;

	public static int rows=48;
	public static int cols=11;
	public static int rowsInData=42;
	public static int colsInData=11;

	public static int lastLine=0;

    public static float shootingMinAngle = 15;
    public static float shootingMaxAngle = 165;
	public static float bubbleSpeed=25.1f;
}
