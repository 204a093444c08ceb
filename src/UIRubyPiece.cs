/*
 * Pooled UI ruby fragment launched with a random position, size, tilt, upward force and spin. It
 * is returned to the pool once it falls below a local y of -640.
 */
using GarnoNo;
using UnityEngine;

public class UIRubyPiece : PoolableObject
{
	public override void CleanUp()
	{
	}

	public override void Init()
	{
	}

	void Start()
	{
	}

	void FixedUpdate()
	{
		if (transform.localPosition.y < -640) Deactivate();
		
	}

	public void StartAnimation()
	{
		transform.localPosition = new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-300, 200));
		var scale = UnityEngine.Random.Range(.5f, 1f);
		transform.localScale = new Vector3(scale, scale);
		transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-45f, 45f));
		
		// Horizontal push of 0 to 199 in a random direction; integer Random.Range never returns
		// its maximum.
		var forceX = UnityEngine.Random.Range(0, 200) * (UnityEngine.Random.Range(0,2) == 1?1:-1);
		var forceY = UnityEngine.Random.Range(50, 600);

		rigidbody2d.AddForce(new Vector2(forceX, forceY));
		rigidbody2d.angularVelocity = UnityEngine.Random.Range(-100, 100);
	}
}
