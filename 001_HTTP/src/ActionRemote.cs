/*
 * A switch that toggles its own isOn flag, plays its animation and calls ReciveAction on each
 * receiver in the shared static list whose type and groupID match its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionRemote : MonoBehaviour
{
    public string type;
    public int groupID;
    public bool isOn;
    public static List<IActionRecive> targetAction = new List<IActionRecive>();

    Animator anim;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start()
    {
    }

    public void Action()
    {
        isOn = !isOn;
        anim.SetTrigger("action");
        foreach (IActionRecive item in targetAction)
        {
            if (item.FindAction(type, groupID))
            {
                item.ReciveAction();
            }
        }

    }
}
