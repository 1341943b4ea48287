/*
 * Snapshots a 2D physics body's transform and rigidbody state so the level can put it back later.
 * Start registers the object in the game manager's restore list and saves once, so a restore
 * without a later save returns it to its starting pose. SaveStatus and RestoreStatus copy the same
 * fields in opposite directions.
 */
using UnityEngine;

public class ActionBox : MonoBehaviour, ISaveRestore
{
    public Transform thisTransform;
    public Rigidbody2D thisRigid2d;

    Quaternion savetransRotation;
    Vector3 savetransPosition;
    Vector2 saveVelocity;
    float saveAngulaVelocity;
    Vector3 saveposition;
    bool isSleeping;
    bool saveisKinematic;

    // Use this for initialization
    void Start()
    {
        // Inspector references are optional; a missing one falls back to this object's own
        // component.
        if (!thisRigid2d)
        {
            thisRigid2d = this.GetComponent<Rigidbody2D>();
        }
        if (!thisTransform)
        {
            thisTransform = this.transform;
        }
        GameManager.instance.restoreObject.Add(this);
        SaveStatus();
    }

    public void RestoreStatus()
    {
        // Kinematic is switched on while the pose and velocities are written, then replaced by the
        // saved flag.
        thisRigid2d.isKinematic = true;
        thisTransform.rotation = savetransRotation;
        thisTransform.position = savetransPosition;
        thisRigid2d.position = saveposition;
        thisRigid2d.velocity = saveVelocity;
        thisRigid2d.angularVelocity = saveAngulaVelocity;
        thisRigid2d.isKinematic = saveisKinematic;
        // Sleep state is applied after the velocities, so the body resumes asleep or awake as it
        // was when saved.
        if (isSleeping)
        {
            thisRigid2d.Sleep();
        } else
        {
            thisRigid2d.WakeUp();
        }
        
    }

    public void SaveStatus()
    {
        saveisKinematic = thisRigid2d.isKinematic;
        savetransRotation = thisTransform.rotation;
        savetransPosition = thisTransform.position;
        saveposition = thisRigid2d.position;
        saveVelocity = thisRigid2d.velocity;
        saveAngulaVelocity = thisRigid2d.angularVelocity;
        isSleeping = thisRigid2d.IsSleeping();
    }
}
