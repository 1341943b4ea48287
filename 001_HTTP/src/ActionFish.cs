/*
 * Launches a fish upward in a loop. After startDelay it fires an upward impulse, then checks each
 * frame whether the fish has come back down to or below its local origin. When it has, the fish is
 * snapped to the origin and frozen as kinematic, and after delay seconds it is fired again.
 */
using UnityEngine;
using System.Collections;

public class ActionFish : MonoBehaviour
{
    public float startDelay;
    public Transform fish;
    public Rigidbody2D fishRigid;
    public float power = 4f;
    public float delay = 1f;

    Animator anim;
    Vector3 tempVec;
    float fireTime;

    void Awake()
    {
        fireTime = Time.time;
        anim = GetComponent<Animator>();
    }

    // Use this for initialization
    IEnumerator Start()
    {
        yield return new WaitForSeconds(startDelay);
        Fire();
        while (Application.isPlaying)
        {
            // Both tests are needed: right after Fire the fish is still at y 0 but moving up, so
            // only a downward velocity marks its return.
            if (fish.localPosition.y <= 0f)
            {
                if(fishRigid.velocity.y < 0)
                {
                    anim.SetTrigger("action");
                    tempVec = fish.localPosition;
                    tempVec.x = 0f;
                    tempVec.y = 0f;
                    fish.localPosition = tempVec;
                    fishRigid.isKinematic = true;
                    fishRigid.velocity = Vector2.zero;
                    yield return new WaitForSeconds(delay);
                    Fire();
                }    
            }
            // Yielding 0 waits one frame before the check repeats.
            yield return 0;
        }
    }

    void Fire()
    {
        anim.SetTrigger("action");
        fishRigid.isKinematic = false;
        // An impulse changes momentum at once; for example, power 4 on a body of mass 1 gives an
        // upward speed of 4 units per second.
        fishRigid.AddForce(Vector2.up*power, ForceMode2D.Impulse);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {

    }
}
