/*
 * Returns a pooled object to its LeanPool once its Animator stops reporting the state named in
 * Init. Each enable starts a coroutine that checks once per frame, but the very first enable ends
 * it at once, so checking only happens from the second activation on.
 */
using UnityEngine;
using System.Collections;

public class LeanPoolAutoDespawnAnimator : MonoBehaviour
{
    public Animator Animator;

    private Lean.LeanPool pooler;
    private int animNameHash;
    private bool isInitComponent = false;
    private bool isFirstCheckIfAlive = true;

    public void Init(Lean.LeanPool newPooler, string animName)
    {
        pooler = newPooler;
        animNameHash = Animator.StringToHash(animName);
    }

    void initComponent()
    {
        if (isInitComponent == false)
        {
            isInitComponent = true;
        }
    }
    
    void OnEnable()
    {
        initComponent();

        StartCoroutine("CheckIfAlive");
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator CheckIfAlive()
    {
        if (isFirstCheckIfAlive)
        {
            isFirstCheckIfAlive = false;
            yield break;
        }

        while (Application.isPlaying == true)
        {
            yield return 0;

            // A changed hash on layer 0 is taken to mean the named animation is over, so the
            // object despawns and polling stops.
            if (Animator.GetNameHashImmediatly(0) != animNameHash)
            {
                pooler.FastDespawn(gameObject);
                break;
            }
        }
    }
}
