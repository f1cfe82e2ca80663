using UnityEngine;

/// <summary>
/// Drops a bubble cut loose from the grid in a gravity arc and destroys it once it is below the
/// screen. The caller has already scored it.
/// </summary>
public class FallEffect : MonoBehaviour {
	public float gravity = 5;
	public float initialVelocity = 10;
	public float initialAngle;

	private Vector2 _velocity, _gravity;

	void Start () {
		_velocity = new Vector2 (initialVelocity * Mathf.Cos (initialAngle * Mathf.Deg2Rad), initialVelocity * Mathf.Sin (initialAngle * Mathf.Deg2Rad));
		_gravity = new Vector2 (0, -gravity);
	}

	void Update () {
		transform.MoveBy (_velocity * Time.deltaTime + 0.5f * _gravity * Time.deltaTime * Time.deltaTime);
		_velocity += _gravity * Time.deltaTime;

		// The UI root maps the 1280-unit screen height to 2 world units, so -1 is the bottom edge.
		if (transform.position.y < -1.2f)
		{
			Destroy (gameObject);
		}
	}
}
