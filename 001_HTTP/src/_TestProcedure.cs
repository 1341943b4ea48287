/*
 * Spawns pooled shuriken effects around this object every TermPeriod seconds, after one frame and
 * with time slowed to a quarter. Each spawn point lies in a unit circle scaled by a random radius
 * between RndRangeScale.x and RndRangeScale.y.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class _TestProcedure : MonoBehaviour
{
    public Vector2 RndRangeScale = new Vector2(1.0f, 10.0f);
    public float TermPeriod = 1.0f;

    IEnumerator Start()
    {
        yield return 0;

        Time.timeScale = 0.25f;
        var pooler = GetComponent<Lean.LeanPool>();
        while (Application.isPlaying)
        {
            var newEffect = pooler.FastSpawn((UnityEngine.Random.insideUnitCircle * UnityEngine.Random.Range(RndRangeScale.x, RndRangeScale.y)), 
                    Quaternion.identity, transform)
                .GetComponent<LeanPoolAutoDespawnShuriken>();
            newEffect.InitPooler(pooler);

            yield return new WaitForSeconds(TermPeriod);
        }
    }
}
