/*
 * Pairs teleport entrances and exits by type and groupID. Only exits register as receivers. When
 * the player enters any teleport's trigger, each registered exit with the same type and group
 * moves the player's rigidbody onto itself and stops it.
 */
using UnityEngine;

public class ActionTeleport : MonoBehaviour, IActionRecive
{
    public string type = "teleport";
    public int groupID;

    public bool isIN;

    Rigidbody2D playerRigid2d;

    // Use this for initialization
    void Start()
    {
        // Entrances never register, so an entrance cannot send the player to itself. When several
        // exits match, the player ends at the last one in the list.
        if (!isIN)
        {
            ActionRemote.targetAction.Add(this);
        }

        playerRigid2d = GameManager.instance.player.GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public bool FindAction(string type, int groupID)
    {
        if (type == this.type && groupID == this.groupID)
        {
            return true;
        }
        return false;
    }

    public void ReciveAction()
    {
        SoundManager.Instance.PlaySFX("47", 1f); 
        playerRigid2d.position = transform.position;
        playerRigid2d.velocity = Vector2.zero;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SoundManager.Instance.PlaySFX("46", 1f);
            foreach (IActionRecive item in ActionRemote.targetAction)
            {
                if (item.FindAction(type, groupID))
                {
                    item.ReciveAction();
                }
            }
        }
    }
}
