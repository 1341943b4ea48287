/*
 * Despawns a pooled particle effect back to its LeanPool once the system and its children have no
 * live particles left, checking twice a second from each enable.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class LeanPoolAutoDespawnShuriken : MonoBehaviour
{
    private Lean.LeanPool pooler;

    public void InitPooler(Lean.LeanPool newPooler)
    {
        pooler = newPooler;
    }

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        // One wait object is reused by every pass of the loop.
        WaitForSeconds yieldOp = new WaitForSeconds(0.5f);
        
        while(true)
        {
            yield return yieldOp;
            
            if(GetComponent<ParticleSystem>().IsAlive(withChildren: true) == false)
            {
                pooler.FastDespawn(gameObject);
                break;
            }
        }
    }
}
