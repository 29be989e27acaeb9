/*
 * Adds fan behavior to the base switch. At start and on level reset the fan plays its sleeping
 * animation with particles and the AreaEffector2D switched off. When the switch triggers, the base
 * first swaps the sprite and disables the collider, then the fan animation, particles and effector
 * turn on.
 */
using UnityEngine;

public class SwitchFan : SwitchThings
{
    public Animator an;
    public GameObject particle;
    public AreaEffector2D areaEff;
    public float force = 500f;


    protected override void Awake()
    {
        base.Awake();
        an.Play("Fan_Sleeping");
        particle.SetActive(false);
        areaEff.enabled = false;
    }

    protected override void OnLevelReset()
    {
        base.OnLevelReset();
        an.Play("Fan_Sleeping");
        particle.SetActive(false);
        areaEff.enabled = false;
    }

    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        base.OnTriggerEnter2D(collision);
        an.Play("Fan");
        particle.SetActive(true);
        areaEff.enabled = true;
    }
}
