/*
 * Base for game units that adds owner, class and two type fields to the FunctionList helpers, plus
 * a routine that releases a unit's particle effects.
 */
using UnityEngine;

public class UnitTag : FunctionList
{
    [Header("Definition")]
    public OwningPlayer ut_owner;
    public UnitClass ut_class;
    public SpecifiedTypeA ut_typeA;
    public SpecifiedTypeB ut_typeB;

    /// <summary>
    /// Each particle system found here or in children is moved under "Spawned Objects", stops, and
    /// is removed 2 s later.
    /// </summary>
    public void PlayerMissleBubbleRemove()
    {
        ParticleSystem[] bubbleParticles = GetComponentsInChildren<ParticleSystem>();

        for(int i=0; i<bubbleParticles.Length; i++)
        {
            Transform tempParticleTransform = bubbleParticles[i].transform;

            tempParticleTransform.parent = GameObject.Find("Spawned Objects").transform;

            bubbleParticles[i].Stop();
            Destroy(tempParticleTransform.gameObject, 2.0f);
        }
    }
}
