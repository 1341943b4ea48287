/*
 * Makes a platform drop once when triggered. Action plays the animation, and half a second later
 * it makes the rigidbody dynamic so gravity takes it. Restoring puts back the saved flag and
 * position and sets kinematic from that flag, so an object saved after falling stays dynamic.
 */
using UnityEngine;

public class ActionFall : MonoBehaviour, ISaveRestore
{
    Rigidbody2D rigid;
    Collider2D coll;
    public bool isOn;
    public Animator anim;

    bool saveIsOn;
    Vector3 savePosition;

    void Awake()
    {
        isOn = false;
        coll = GetComponent<Collider2D>();
        rigid = GetComponent<Rigidbody2D>();
    }

	// Use this for initialization
	void Start () {

        GameManager.instance.restoreObject.Add(this);
        SaveStatus();
    }

    public void Action()
    {
        // Calls made while it is already on are ignored, so the fall starts only once.
        if (!isOn)
        {
            isOn = true;
            anim.SetTrigger("action");
            LeanTween.delayedCall(gameObject, 0.5f, () =>
            {
                SoundManager.Instance.PlaySFX("36", 1f);
                rigid.isKinematic = false;
            });
        }
    }

    public void SaveStatus()
    {
        saveIsOn = isOn;
        savePosition = transform.position;
    }

    public void RestoreStatus()
    {
        // A release still pending belongs to the run that is undone.
        LeanTween.cancel(gameObject);
        isOn = saveIsOn;
        rigid.position = savePosition;
        // Velocity is cleared so a body that was falling does not keep its speed after being moved
        // back.
        rigid.velocity = Vector2.zero;
        if (isOn)
        {
            rigid.isKinematic = false;
        }
        else
        {
            rigid.isKinematic = true;
        }

    }
}
