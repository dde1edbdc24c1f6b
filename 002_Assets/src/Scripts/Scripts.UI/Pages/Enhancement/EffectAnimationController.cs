/*
 * Stops the evolve effect on whichever EvolutionEffectPageController the scene holds, and does
 * nothing when none is found.
 */
using UnityEngine;

public class EffectAnimationController : MonoBehaviour 
{
    public void StopEvolveAnimation()
    {
        EvolutionEffectPageController controller=FindObjectOfType<EvolutionEffectPageController>();
        if (controller!=null)
            controller.StopEvolveEffect();
    }

}
