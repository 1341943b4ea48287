/*
 * Slides an object 0.48 units in its direction each time Action is called, unless ground blocks
 * the spot. Start registers it for save/restore and turns the model to face the direction.
 * Restoring puts the saved position back and clears the busy flag, so a new move can start at
 * once.
 */
using UnityEngine;

public class ActionFlash : MonoBehaviour, ISaveRestore
{
    public bool isAutoRotateModel;
    public Transform model;
    public Vector2 direction = Vector2.right;
    bool saveIsOn;
    bool isWorking;
    Vector3 savePosition;
    Rigidbody2D rig2d;

    void Awake()
    {
        rig2d = GetComponent<Rigidbody2D>();
        // Kinematic, so only the tween moves it, not gravity.
        rig2d.isKinematic = true;
    }
    // Use this for initialization
    void Start()
    {
        GameManager.instance.restoreObject.Add(this);
        SaveStatus();
        // Facing rule: negative x turns 180 about y and positive x keeps the identity rotation.
        // With x zero, negative y turns -90 about z, and anything else, including a zero vector,
        // turns +90.
        if (direction.x < 0)
        {
            model.localRotation = Quaternion.Euler(0, 180, 0);
        }
        else if (direction.x > 0)
        {
            model.localRotation = Quaternion.Euler(0, 0, 0);
        }
        else if (direction.y < 0)
        {
            model.localRotation = Quaternion.Euler(0, 0, -90);
        }
        else
        {
            model.localRotation = Quaternion.Euler(0, 0, 90);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Action()
    {
        if (!isWorking)
        {
            // Casts a circle of radius 0.2 over zero distance at the point 0.48 ahead, on the
            // ground layer only, so it tests what already overlaps the destination.
            RaycastHit2D hit = Physics2D.CircleCast(transform.position+(Vector3)direction * 0.48f, 0.2f, direction, 0f, 1 << LayerMask.NameToLayer("ground"));
            if (hit.collider)
            {
                // A ground hit on this object itself does not block; any other ground collider
                // cancels the move.
                if (hit.collider.gameObject != gameObject)
                {
                    return;
                }
            }
            SoundManager.Instance.PlaySFX("37", 1f);
            // isWorking blocks new moves until the 0.4 s tween completes.
            isWorking = true;
            LeanTween.moveLocal(gameObject, transform.localPosition + (Vector3)direction * 0.48f, 0.4f).setEase(LeanTweenType.easeOutCirc).setOnComplete(()=> {
                isWorking = false;
            });
        }
    }

    public void SaveStatus()
    {
        // Only position is saved; a tween still running is stopped at restore.
        savePosition = transform.position;
    }

    public void RestoreStatus()
    {
        LeanTween.cancel(gameObject);
        isWorking = false;
        transform.position = savePosition;
    }
}
