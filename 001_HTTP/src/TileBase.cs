/*
 * Per-tile component that holds its map ids, layer and grid position. Start caches the child
 * Animator and every child Collider2D, which Action and EnableColl then drive.
 */
using UnityEngine;

public class TileBase : MonoBehaviour 
{
	public int gid;
	public int oid;
	public DEAD_TYPE dead_type;
	public int layer;
	public int x;
	public int y;
	public bool isObject;


	Collider2D[] colls;
	Animator animator;


	private bool _enableColl = true;

	public bool EnableColl
	{
		get{ return _enableColl; }
		set
		{
			_enableColl = value;
			EnableCollider(value);
		}
	}

	int actionHash;

	// Use this for initialization
	void Start () 
	{
		actionHash = Animator.StringToHash("action");
		animator = GetComponentInChildren<Animator>();
		colls = GetComponentsInChildren<Collider2D>();

	}

	public void Action()
	{
		if (animator)
		{			
			animator.SetTrigger(actionHash);
		}
	}

	/// <summary>
	/// colls is filled only in Start, so a call made before Start finds it null.
	/// </summary>
	public void EnableCollider(bool isEnable)
	{
		for (int i = 0; i < colls.Length; ++i)
		{
			colls[i].enabled = isEnable;
		}
	}
}
