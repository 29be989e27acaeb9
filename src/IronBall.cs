/*
 * Plays a sound through SoundManager whenever the ball's 2D collider hits something.
 */
using Game;
using UnityEngine;

public class IronBall : MonoBehaviour
{
	private void OnCollisionEnter2D(Collision2D collision)
	{
		UnitySingleton<SoundManager>.Instance.PlaySound2D("铁球", 1f);
	}
}
