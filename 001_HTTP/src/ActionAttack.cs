/*
 * Turns a shooter on and off and, while it is on, spawns a bullet prefab every `delay` seconds
 * that moves along the normalized `direction` at `speed`. At Start it registers with the
 * GameManager restore list, so its on state and fire timer can be saved and rolled back. It also
 * joins the remote action targets when `type` is not empty, so `ReciveAction` and `FindAction` can
 * toggle it by type and group.
 */
using UnityEngine;

public class ActionAttack : MonoBehaviour , IActionRecive , ISaveRestore {

	public string type = "";
	public int groupID = 0;
	public float delay = 1.0f;
	public float speed = 1.0f;
	public bool isOn = false;
	public Vector2 direction;
	public Sprite onSprite;
	public Sprite offSprite;
	public GameObject bullet; 

	Animator anim;
	private float timer = 0f;
	private bool saveIsOn;
	private float saveTimer;

	private SpriteRenderer sprRender;

	private Vector2 dirNorm;

	void Awake()
	{
		anim = GetComponent<Animator>();
		sprRender = GetComponent<SpriteRenderer>();
	}

	// Use this for initialization
	void Start () {

		GameManager.instance.restoreObject.Add (this);
		SaveStatus ();

		if (type != "") {
			ActionRemote.targetAction.Add(this);
		}

		// The x sign wins over y, so (1,1) gives the 180° Y flip. A zero direction falls through
		// to -90° on Z.
		if (direction.x < 0) {
			transform.localRotation = Quaternion.Euler (0, 0, 0);
		} else if (direction.x > 0) {
			transform.localRotation = Quaternion.Euler (0, 180, 0);
		} else if (direction.y < 0) {
			transform.localRotation = Quaternion.Euler (0, 0, 90);
		} else {
			transform.localRotation = Quaternion.Euler (0, 0, -90);
		}

		dirNorm = direction;
		dirNorm.Normalize ();

		if (isOn) {
			sprRender.sprite = onSprite;
		} else {
			sprRender.sprite = offSprite;
		}
	}
	
	// Update is called once per frame
	void Update () {

		if (isOn)
		{
			timer += Time.deltaTime;
			// The check is strictly greater-than, and the reset drops any overshoot. With delay 1
			// and 0.3 s frames, the shot fires on the fourth frame, when the timer reaches 1.2.
			if (timer > delay)
			{
				timer = 0f;

				GameObject go = Instantiate(bullet);
				go.transform.parent = transform.parent;
				go.transform.localRotation = transform.localRotation;
				go.transform.position = transform.position;

				go.GetComponent<Rigidbody2D>().velocity = dirNorm *  speed;
				// The spawned bullet is given this shooter as its owner object.
				go.GetComponent<Bullet>().parent = this.gameObject;
			}
		}
	}

    public void Action()
    {
        isOn = !isOn;

        if (isOn)
        {
            sprRender.sprite = onSprite;
        }
        else
        {
            sprRender.sprite = offSprite;
        }
    }

	/// <summary>
	/// Both the type string and the group id must match.
	/// </summary>
	public bool FindAction(string type , int groupID)
	{

		return (type == this.type && groupID == this.groupID);
	}

	public void ReciveAction()
	{
		Action ();
	}

	public void SaveStatus()
	{
		saveIsOn = isOn;
		saveTimer = timer;
	}

	public void RestoreStatus()
	{
		isOn = saveIsOn;
		timer = saveTimer;

		// The sprite is reapplied because the restored state may differ from the current one.
		if (isOn) {
			sprRender.sprite = onSprite;
		} else {
			sprRender.sprite = offSprite;
		}
	}
}
