/*
 * Runs a one-shot timed object. When triggered directly or through ActionRemote, it animates,
 * plays a tick sound each second for three seconds, then clears with an effect. Its on and cleared
 * state is snapshot for GameManager's restore.
 */
using UnityEngine;
using System;

public class ActionBoom : MonoBehaviour, IActionRecive, ISaveRestore
{
    public string type = string.Empty;
    public int groupID = 0;
    public bool isOn = false;

    private bool isClear = false;

    private bool saveClear = false;
    private bool saveIsOn = false;

    private Animator anim;
    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        GameManager.instance.restoreObject.Add(this);
        SaveStatus();

        if(type != string.Empty) {
            // Only objects with a type can be reached by remote triggers, which FindAction matches
            // on both type and groupID.
            ActionRemote.targetAction.Add(this);
        }
    }

	public void Action()
	{
		// isOn stays set, so later triggers are ignored until a restore.
		if(!isOn) {
            isOn = true;

            anim.SetTrigger("action");

            // Three one-second loops, with the completion callback firing on each repeat, play
            // sound 44 at 1, 2 and 3 seconds.
            LeanTween.value(gameObject, (norm) => {
            }, 0.0f, 1.0f, 1.0f).setLoopCount(3).setOnCompleteOnRepeat(true).setOnComplete(() => {
                SoundManager.Instance.PlaySFX("44");
            });

            LeanTween.delayedCall(gameObject, 3.0f, () => {
                SoundManager.Instance.PlaySFX("45");

                anim.SetTrigger("clear");
                GameManager.instance.PlayEffect(2, transform.position);
                isClear = true;
            });
        }
    }

    public bool FindAction(string type, int groupID)
    {
        return type == this.type && groupID == this.groupID;
    }

    public void ReciveAction()
    {
        Action();
    }

    public void SaveStatus()
    {
        saveIsOn = isOn;
        saveClear = isClear;
    }

    public void RestoreStatus()
    {
        // A countdown still running belongs to the run that is undone.
        LeanTween.cancel(gameObject);
        isOn = saveIsOn;
        isClear = saveClear;

        if(isClear || isOn) anim.SetTrigger("end");
        else anim.SetTrigger("reset");
    }
}
