/*
 * Walks a body back and forth. Start gives the kinematic rigidbody a constant velocity of
 * direction times speed. When a ground or breakmove collider touches the trigger collider, the
 * direction reverses. Save/restore covers the transform, the rigidbody's motion and sleep state,
 * and the direction. Each point where direction can change reapplies the model's facing.
 */
using UnityEngine;

public class ActionMove : MonoBehaviour, ISaveRestore
{
    public bool isAutoRotateModel;
    public Transform model;
    public Vector2 direction = Vector2.right;
    public float speed = 1f;
    public float size = 1f;
    public Collider2D triggerCollider;
    public Collider2D basicCollider;
    Rigidbody2D rig2d;
    public Vector2 centerPos;
    RaycastHit2D[] rayhits;
    public Transform thisTransform;
    Quaternion savetransRotation;
    Vector3 savetransPosition;
    Vector2 saveVelocity;
    float saveAngulaVelocity;
    Vector3 saveposition;
    bool isSleeping;
    Vector2 saveDirection;
    float lastHitTime;

    void Awake()
    {
        rayhits = new RaycastHit2D[3];
        rig2d = this.GetComponent<Rigidbody2D>();
        // Kinematic, so the body moves only by the velocity set here and keeps it, unaffected by
        // gravity.
        rig2d.isKinematic = true;
        if (!thisTransform)
        {
            thisTransform = this.transform;
        }
    }

    // Use this for initialization
    void Start()
    {
        GameManager.instance.restoreObject.Add(this);
        // The start-up velocity is set before SaveStatus, so the saved state moves and a retry
        // starts the mover again.
        rig2d.velocity = direction * speed;
        SaveStatus();
        if (isAutoRotateModel && model)
        {
            if (direction.x > 0)
            {
                model.localRotation = Quaternion.Euler(0, 180, 0);
            }
            else
            {
                model.localRotation = Quaternion.Euler(0, 0, 0);
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("ground") || collision.gameObject.layer == LayerMask.NameToLayer("breakmove"))
        {
            // The other collider must touch triggerCollider specifically, so contacts on this
            // object's other colliders do not reverse it.
            if (collision.IsTouching(triggerCollider))
            {
                // Hits within 0.2 s of the last reversal are ignored, so two contacts at once do
                // not flip it twice and send it back the way it came; for example, a hit at 5.10 s
                // after a reversal at 5.00 s is dropped.
                if (Time.time- lastHitTime < 0.2f)
                {
                    return;
                }
                lastHitTime = Time.time;
                // Negating flips both axes, so (1,0) becomes (-1,0), and the velocity is rebuilt
                // from it at the same speed.
                direction *= -1;
                rig2d.velocity = direction * speed;
            }
        }
        // Facing is reapplied on every trigger entry, even one that does not reverse: 180 about y
        // for positive x, identity otherwise.
        if (isAutoRotateModel && model)
        {
            if (direction.x > 0)
            {
                model.localRotation = Quaternion.Euler(0, 180, 0);
            }
            else
            {
                model.localRotation = Quaternion.Euler(0, 0, 0);
            }
        }
    }

    public void RestoreStatus()
    {
        thisTransform.rotation = savetransRotation;
        thisTransform.position = savetransPosition;
        rig2d.position = saveposition;
        rig2d.velocity = saveVelocity;
        rig2d.angularVelocity = saveAngulaVelocity;
        // Direction is restored along with velocity; otherwise the next reversal would negate a
        // value from after the save.
        direction = saveDirection;
        if (isSleeping)
        {
            rig2d.Sleep();
        }
        else
        {
            rig2d.WakeUp();
        }
        if (isAutoRotateModel && model)
        {
            if (direction.x > 0)
            {
                model.localRotation = Quaternion.Euler(0, 180, 0);
            }
            else
            {
                model.localRotation = Quaternion.Euler(0, 0, 0);
            }
        }
    }

    public void SaveStatus()
    {
        savetransRotation = thisTransform.rotation;
        savetransPosition = thisTransform.position;
        saveposition = rig2d.position;
        saveVelocity = rig2d.velocity;
        saveAngulaVelocity = rig2d.angularVelocity;
        isSleeping = rig2d.IsSleeping();
        saveDirection = direction;
    }
}
