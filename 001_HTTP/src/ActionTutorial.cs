/*
 * Shows a tutorial message while the player stands near this object. FixedUpdate clears isShow
 * each physics step, and OnTriggerStay2D sets it again while the player overlaps the trigger, so
 * it stays true only during contact. Update calls show or hide once per change.
 */
using UnityEngine;
using Lean;

public class ActionTutorial : MonoBehaviour
{
    public float contactTime;
    public float offTime = 1;
    public bool isOn = true;
    public string msgKey;
    public string msgKey2;
    public string objectKey;
    public bool isShow;
    public bool lastIsShow;
    public int hashcode;

    CircleCollider2D coll;

    void Awake()
    {
        // The trigger is added at runtime with radius 0.75, so no collider has to be set up on the
        // object.
        coll = gameObject.AddComponent<CircleCollider2D>();
        coll.isTrigger = true;
        coll.radius = 0.75f;
        offTime = 1;
    }

    public void FixedUpdate()
    {
        isShow = false;
    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isShow = true;
        }
    }

    void Update()
    {
        if (lastIsShow != isShow)
        {
            if (isShow)
            {
                GameManager.instance.ShowTutorialMsg(hashcode, msgKey, msgKey2, objectKey);
            }
            else
            {
                GameManager.instance.HideTutorialMsg(hashcode, objectKey);
            }
            lastIsShow = isShow;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The id is hashed from the untranslated keys before they are replaced by their
        // translations, so show and hide use the same id.
        hashcode = (msgKey + msgKey2 + objectKey).GetHashCode();

        msgKey = LeanLocalization.GetTranslationText(msgKey);
        msgKey2 = LeanLocalization.GetTranslationText(msgKey2);
    }
}
