/*
 * Post box trigger: UnLock plays the unlock animation and sets isUnlock one second later. After
 * that, the first frame a Player-tagged collider stays inside while the player's CharControl is
 * not dead, Clear runs and onTriggerEnter fires; isClear blocks repeats. ResetAnim only fires the
 * reset trigger and leaves the flags set.
 */
using UnityEngine;

public class PostBox : MonoBehaviour
{
    public System.Action onTriggerEnter;
    public bool isUnlocking = false;
    public bool isUnlock = false;

    public bool isClear = false;

	Animator	anim;

    void Awake()
    {
		anim = GetComponentInChildren<Animator> ();
    }

    public void UnLock()
    {
        isUnlocking = true;
		anim.SetTrigger ("unlock");
		// isUnlocking is set at once, isUnlock only when the LeanTween delay ends.
		LeanTween.delayedCall (1.0f, () =>
		{
			isUnlock = true;
		});
    }

    public void Clear()
    {
        isClear = true;
		anim.SetTrigger("clear");
    }

	public void OnTriggerStay2D (Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if(isUnlock)
            {
                if(false == isClear)
                {
					if (GameManager.instance.player.GetComponent<CharControl> ().isDead)
						return;

                    Clear();

                    if (onTriggerEnter != null)
                        onTriggerEnter();
                }
            }
        }
	}

    public void ResetAnim()
    {
        anim.SetTrigger("reset");
    }
}
