/*
 * Keeps the linked vortex object inactive at start and after a level reset, and activates it once
 * the switch is triggered.
 */
using UnityEngine;

public class SwitchPairVortex : SwitchThings
{
    public GameObject pairVortex;
    protected override void Awake()
    {
        base.Awake();
        pairVortex.SetActive(false);
    }

    protected override void OnLevelReset()
    {
        base.OnLevelReset();
        pairVortex.SetActive(false);
    }

    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        base.OnTriggerEnter2D(collision);
        pairVortex.SetActive(true);
    }


}
