/*
 * A hazard switched on and off by a remote. When on, its collider is enabled and the action
 * animation plays; when off, the collider is disabled and reset plays. It registers as a receiver
 * only when type is non-empty. Save/restore tracks isOn and reapplies it through UpdateAction.
 */
using UnityEngine;

public class ActionThunder : MonoBehaviour, IActionRecive, ISaveRestore
{
    public string type;
    public int groupID;
    public bool isOn;
    bool startIsOn;

    Collider2D coll;
    Animator anim;
    bool saveIsOn;

    void Awake()
    {
        coll = GetComponent<Collider2D>();
        anim = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start()
    {
        if (type != string.Empty)
        {
            ActionRemote.targetAction.Add(this);
        }
        // Applied before saving, so the collider and animator match the inspector's isOn from the
        // start.
        UpdateAction();
        GameManager.instance.restoreObject.Add(this);
        SaveStatus();
    }

    void UpdateAction()
    {
        if (isOn)
        {
            coll.enabled = true;
            anim.SetTrigger("action");
        }
        else
        {
            coll.enabled = false;
            anim.SetTrigger("reset");
        }
    }

    public bool FindAction(string type, int groupID)
    {
        if(type == this.type && groupID == this.groupID)
        {
            return true;
        }
        return false;
    }

    public void ReciveAction()
    {
        // Each matching press toggles it, so two presses return it to where it was.
        isOn = !isOn;
        UpdateAction();
    }

    public void SaveStatus()
    {
        saveIsOn = isOn;
    }

    public void RestoreStatus()
    {
        isOn = saveIsOn;
        UpdateAction();
    }
}
