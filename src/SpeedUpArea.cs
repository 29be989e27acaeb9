/*
 * Plays a sound clip when any collider enters its trigger.
 */
using Game;
using UnityEngine;

public class SpeedUpArea : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        UnitySingleton<SoundManager>.Instance.PlaySound2D("加速带声音", 1f);
    }
}
