/// <summary>
/// The grid's bounding rectangle; top is the ceiling's y.
/// </summary>
public class LBRect
{
	public float left;
	public float top;
	public float width;
	public float height;

	public LBRect(float left, float top, float width, float height)
	{
		this.left = left;
		this.top = top;
		this.width = width;
		this.height = height;
	}
}
