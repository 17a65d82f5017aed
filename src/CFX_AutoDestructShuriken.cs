/*
 * Once Deploy is called, checks a particle effect every half second; when the ParticleSystem and
 * its children are no longer alive, the effect is either deactivated or returned to its pool,
 * depending on OnlyDeactivate.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : PoolableObject
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        base.OnEnable();
    }

    public void Deploy()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (!GetComponent<ParticleSystem>().IsAlive(true))
            {
                if (OnlyDeactivate)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    ReturnToPool();
                }
            }
        }


    }

}
