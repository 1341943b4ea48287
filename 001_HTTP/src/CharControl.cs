/*
 * Drives a 2D character that bounces on its own. OnCollisionEnter2D records each landing point and
 * sets grounded and jump, Update turns that into the jump animation, and the FixedAfterUpdate
 * coroutine snaps the body back to the landing point and applies the upward force after the
 * physics steps. Left/Right input, with joystick buttons forwarded into CrossPlatformInputManager,
 * becomes force in FixedUpdate with per-step horizontal drag, and a quick double press spends the
 * GameManager's current item. Contacts and triggers with TileBase objects decide deaths, shield
 * hits, higher jumps, timed tile removal, launcher tiles that suspend gravity, sticky walls and
 * side bounces. isDead gates every loop; OnDead sets it and Reset clears it along with the rest of
 * the movement state.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.CrossPlatformInput;

public class CharControl : MonoBehaviour
{
	/// <summary>
	/// Receives 0 when a jump starts, 1 when falling starts, on launch and on Reset, and 2 on
	/// death.
	/// </summary>
	public System.Action<int> animAction;
	public System.Action<int> stateAction;

	public Transform groundCheck;

	public float maxSpeed = 200f;
	public float jumpForce = 3f;
	public float moveForce = 10f;

	public bool isDead = false;
	/// <summary>
	/// Multiplies horizontal velocity once per physics step while drag is on; at 0.96, ten steps
	/// leave about 0.66 of the speed.
	/// </summary>
	public float dragfactor = 0.96f;
	/// <summary>
	/// Impulse for the GID_ITEM_PUSH_SIDE item; x is negated when moving left, so the default gives
	/// (-2.5, 2) or (2.5, 2).
	/// </summary>
	public Vector2 item1Vector = new Vector2(2.5f, 2f);

	public Animator[] effectAnim;

	bool useDrag = true;
	public bool hasShield = false;
	/// <summary>
	/// Seconds of immunity left after a shield absorbs a hit; Update counts it down, and hazards
	/// are ignored while it is above zero.
	/// </summary>
	public float godTime = 0f;

	bool flying = false;

	private bool grounded, jump, left, right, falling, useItemWorking, useItem;
	public Rigidbody2D rid2d;
	BoxCollider2D coll = null;
	public Animator anim = null;
	int animIDFall, animIDJump, animIDDead, animIDFly, animIDBootoFlying, animIDBootoFalling;

	/// <summary>
	/// Set to 0 on an ordinary landing and to 1 on gid 50 or 60 tiles; when it is 1 the next jump
	/// uses 1.6 times jumpForce.
	/// </summary>
	int itemIdx = -1;

	Transform model;

	/// <summary>
	/// Horizontal speed that the coroutine writes after the next physics step and then clears; it
	/// holds the sign of a side contact normal.
	/// </summary>
	float bounceHori = 0f;
	float keylock = 0f;
	/// <summary>
	/// Seconds during which Update holds h at zero after a side bounce; when it expires, h is
	/// rebuilt from whichever button is still held.
	/// </summary>
	float keypanic = 0f;
	float save_h = 0f;

	/// <summary>
	/// Reads facing from the model's y rotation, which the setter, Update and collisions keep at 0
	/// or 180; the setter faces left for any x below zero.
	/// </summary>
	public Vector2 Direction
	{
		get
		{
			if (model.rotation.eulerAngles.y > 0f)
			{
				return Vector2.left;
			}
            return Vector2.right;
		}
		set
		{
			if (value.x < 0f)
			{
				model.rotation = Quaternion.Euler(0f, 180f, 0f);
			}
			else
			{
				model.rotation = Quaternion.identity;
			}
		}
	}

	public Transform Model
	{
		get
		{
			return model;
		}
		set
		{
			model = value;
		}
	}

	public bool Grounded
	{
		get
		{
			return grounded;
		}
		set
		{
			grounded = value;
		}
	}

	public float h = 0f;
	float lastH = 0f;

	float lastLeftDown = 0f;
	float lastRightDown = 0f;

	bool rawLeftDown = false;
	bool rawLeftUp = false;
	bool rawRightDown = false;
	bool rawRightUp = false;

	/// <summary>
	/// Last landing contact point; each jump restarts from here, so a bounce begins at the surface
	/// that was actually hit.
	/// </summary>
	public Vector2 lastPos = Vector2.zero;

	void Awake()
	{
		// Requires a child named "model" carrying the Animator; the facing and animation code use
		// it throughout.
		model = transform.Find("model");
		rid2d = GetComponent<Rigidbody2D>();
		coll = GetComponent<BoxCollider2D>();
		anim = model.GetComponent<Animator>();
	}

	bool cannonFly = false;
	bool stickyWall = false;
	float stickyWallNormal;

	// Use this for initialization
	void Start ()
	{
		// The starting position serves as the landing point until a real contact replaces it.
		lastPos = transform.position;

		animIDJump = Animator.StringToHash("jump");
		animIDDead = Animator.StringToHash("dead");
		animIDFly = Animator.StringToHash("fly");
		animIDBootoFlying = Animator.StringToHash("booto_fly");
		animIDBootoFalling = Animator.StringToHash("booto_fall");
	}

	void OnEnable()
	{
		// Each enable starts the loop that applies jumps and wall bounces after physics steps.
		StartCoroutine(FixedAfterUpdate());
	}

	System.Collections.IEnumerator FixedAfterUpdate()
	{
		while (Application.isPlaying)
		{
			while (isDead == true)
				yield return null;
			yield return new WaitForFixedUpdate();

			// The first wait lets the physics step after the landing run; the body is then pulled
			// back to the contact point so the jump starts from lastPos rather than from wherever
			// that step moved it.
			if (jump == true)
			{
				rid2d.position = lastPos;
				yield return new WaitForFixedUpdate();
				// Checked again because Reset can clear jump during the second wait.
				if (jump == true)
				{
					float jumpMultiply = 1f;
					if (itemIdx == 1)
					{
						jumpMultiply = 1.6f;
					}
					// Vertical speed is replaced by a small positive value so the force doesn't
					// fight a fall; for example, jumpForce 3 with itemIdx 1 gives an upward force
					// of 4.8.
					rid2d.velocity = new Vector2(rid2d.velocity.x, 0.01f);
					rid2d.AddForce(new Vector2(0f, jumpForce * jumpMultiply));
					jump = false;
				}
			}

			if (bounceHori != 0f)
			{
				rid2d.velocity = new Vector2(bounceHori, rid2d.velocity.y);
				bounceHori = 0f;
			}
		}
	}

	void LateUpdate()
	{
		rawLeftDown = false;
		rawLeftUp = false;
		rawRightDown = false;
		rawRightUp = false;
	}
    
	// Update is called once per frame
	void Update ()
	{
		if (isDead == true)
		{
			return;
		}

		// When immunity runs out, the blink started by a shield hit is stopped; Reset's -1 is
		// never counted down, so it fires no trigger.
		if (godTime > 0f)
		{
			godTime -= Time.deltaTime;
			if (godTime <= 0f)
			{
				anim.SetTrigger("blink_stop");
			}
		}

		// Joystick buttons are mirrored into the cross-platform Left and Right buttons, so the
		// checks below see a single input source.
		if (Input.GetButtonDown("JoyLeft"))
		{
			CrossPlatformInputManager.SetButtonDown("Left");
		}
		else if (Input.GetButtonUp("JoyLeft"))
		{
			CrossPlatformInputManager.SetButtonUp("Left");
		}

		if (Input.GetButtonDown("JoyRight"))
		{
			CrossPlatformInputManager.SetButtonDown("Right");
		}
		else if (Input.GetButtonUp("JoyRight"))
		{
			CrossPlatformInputManager.SetButtonUp("Right");
		}

		if (CrossPlatformInputManager.GetButtonDown("Left"))
		{
			// A second press within 0.3 seconds is a double tap: pressing at 5.0 and again at 5.25
			// gives 5.3 >= 5.25, so the item is queued for FixedUpdate if GameManager reports one.
			if (lastLeftDown + 0.3f >= Time.time)
			{
				if (GameManager.instance.lastItem > -1)
				{
					useItem = true;
				}
			}
			left = true;
			right = false;
			lastLeftDown = Time.time;
			h = -1f;
		}
		if (CrossPlatformInputManager.GetButtonUp("Left"))
		{
			left = false;
			// Release clears h only if h still points this way, so letting go of Left after Right
			// was pressed keeps the movement to the right.
			if (h == -1f)
			{
				h = 0f;
			}
		}
		if (CrossPlatformInputManager.GetButtonDown("Right"))
		{
			if (lastRightDown + 0.3f >= Time.time)
			{
				if (GameManager.instance.lastItem > -1)
				{
					useItem = true;
				}
			}
			left = false;
			right = true;
			lastRightDown = Time.time;
			h = 1f;
		}
		if (CrossPlatformInputManager.GetButtonUp("Right"))
		{
			right = false;
			if (h == 1f)
			{
				h = 0f;
			}
		}

		// While the countdown runs, h is forced to zero every frame; on expiry, a button still
		// held restores direction as if it had just been pressed.
		if (keypanic > 0f)
		{
			keypanic -= Time.deltaTime;
			if (keypanic <= 0f)
			{
				if (CrossPlatformInputManager.GetButton("Left"))
				{
					left = true;
					right = false;
					lastLeftDown = Time.time;
					h = -1f;
				}
				else if (CrossPlatformInputManager.GetButton("Right"))
				{
					left = false;
					right = true;
					lastRightDown = Time.time;
					h = 1f;
				}
			}
			else
			{
				h = 0f;
			}
		}

		if (isDead == false)
		{
			// A landing seen by OnCollisionEnter2D is consumed here: the transform moves to the
			// contact point, and grounded is cleared so this fires once, while jump stays set for
			// the coroutine.
			if (grounded == true)
			{
				falling = false;

				transform.position = lastPos;

				grounded = false;
				jump = true;

				anim.SetTrigger(animIDJump);
				if (animAction != null)
					animAction(0);
			}
			else if (rid2d.velocity.y < -3f && falling == false)
			{
				// Falling is reported once per airborne stretch, when downward speed passes 3; the
				// next landing resets it.
				falling = true;

				if (animAction != null)
					animAction(1);
			}

			// Facing follows the last pressed direction.
			if (left == true)
			{
				model.rotation = Quaternion.Euler(0f, 180f, 0f);
			}
			else if (right == true)
			{
				model.rotation = Quaternion.identity;
			}
		}

		// flying is set by a launcher tile in OnCollisionEnter2D and is consumed here once, on the
		// following frame.
		if (flying == true)
		{
			flying = false;
			anim.SetTrigger(animIDFly);
			if (animAction != null)
				animAction(1);
		}
	}

	public void OnDead()
	{
		// Disabling the component stops Update and FixedUpdate; the coroutine keeps running but
		// idles on isDead. The final impulse of (2, 6), with gravity restored, throws the body up
		// and to the right.
		isDead = true;

		enabled = false;

		model.rotation = Quaternion.identity;

        anim.ResetTrigger (animIDJump);
        anim.ResetTrigger (animIDFly);
        anim.SetTrigger(animIDDead);
		if (animAction != null)
			animAction(2);

		rid2d.velocity = Vector2.zero;
		rid2d.gravityScale = 1f;
		rid2d.AddForce(new Vector2(1f, 3f) * 2f, ForceMode2D.Impulse);
	}

	public void Reset()
	{
		// Returns the character to a live, idle state at its current position: it releases both
		// buttons, clears movement and item state, resets the effect in effectAnim[2] and sets
		// godTime below zero. effectAnim must hold at least three animators.
		CrossPlatformInputManager.SetButtonUp("Left");
		CrossPlatformInputManager.SetButtonUp("Right");

        rid2d.velocity = Vector2.zero;
		h = 0f;
		jump = false;
		left = false;
		right = false;
		flying = false;
		itemIdx = -1;
		useItem = false;
		useItemWorking = false;
		useDrag = true;
		isDead = false;
		bounceHori = 0f;
		keylock = 0f;
		keypanic = 0f;
		save_h = 0f;

		lastPos = transform.position;

        anim.ResetTrigger (animIDJump);
        anim.ResetTrigger (animIDFly);
        effectAnim[2].ResetTrigger("reset");
        effectAnim[2].ResetTrigger("action");
        if (animAction != null)
        {
            animAction.Invoke(1);
        }
        effectAnim[2].SetTrigger("reset");

        hasShield = false;
        godTime = -1f;
        rid2d.velocity = Vector2.zero;

		rid2d.gravityScale = 1f;
    }

	void FixedUpdate ()
	{
		if (isDead == true)
		{
			return;
		}

		// Zero gravity marks the launcher state set in OnCollisionEnter2D; the body keeps its
		// launch velocity with no input force or drag until a direction is pressed, which restores
		// gravity.
		if (rid2d.gravityScale == 0f)
		{
			if (h != 0f)
			{
				rid2d.gravityScale = 1f;
			}
			else
			{
				return;
			}
		}
		
		useDrag = true;

		if (jump == true)
		{
			keylock = 0f;
		}

		Vector2 velocity = rid2d.velocity;

		// Input force is added only below maxSpeed, so the cap limits acceleration rather than
		// clamping speed; drag below still applies.
		if (Mathf.Abs(velocity.x) < maxSpeed)
		{
			rid2d.AddForce(Vector2.right * h * moveForce);
		}

        if (useItem == true)
		{
			effectAnim[0].SetTrigger("reset");
			useItem = false;

			// useItem is queued by a double tap in Update; UseItem returns the gid of the item
			// spent, which selects the effect below.
			int itemGid = GameManager.instance.UseItem();
			if (itemGid == GameManager.GID_ITEM_PUSH_SIDE)
			{
				rid2d.velocity = Vector2.zero;
				// Pushes toward the held direction; with no input it pushes right.
				if (left == true)
				{
					rid2d.AddForce(new Vector2(item1Vector.x * -1f, item1Vector.y), ForceMode2D.Impulse);
					keylock = -1f;
					effectAnim[1].transform.rotation = Quaternion.Euler(0f, 180f, 0f);
					effectAnim[1].SetTrigger("action");
				}
				else
				{
					rid2d.AddForce(item1Vector, ForceMode2D.Impulse);
					keylock = 1f;
					effectAnim[1].transform.rotation = Quaternion.Euler(0f, 0f, 0f);
					effectAnim[1].SetTrigger("action");
				}
				// useItemWorking keeps drag off so the impulse isn't damped until the player
				// pushes against the motion.
				useItemWorking = true;
				useDrag = false;
			}
			else if (itemGid == GameManager.GID_ITEM_PUSH_UP)
			{
				effectAnim[1].transform.rotation = Quaternion.Euler(0f, 0f, 90f);
				effectAnim[1].SetTrigger("action");
				rid2d.velocity = Vector2.zero;
				rid2d.AddForce(new Vector2(0f, 5f), ForceMode2D.Impulse);
				useItemWorking = true;
				useDrag = false;
			}
			else if (itemGid == GameManager.GID_ITEM_TELEPORT)
			{
				//텔레포트
				SoundManager.Instance.PlaySFX("53", 1f);
				// Moves to GameManager's lastItemGO without changing velocity.
				rid2d.position = GameManager.instance.lastItemGO.transform.position;
			}
			else if (itemGid == GameManager.GID_ITEM_DASH)
			{
				//대쉬
				SoundManager.Instance.PlaySFX("54", 1f);
				// Moves 0.96 units right when the right flag is set and left otherwise, including
				// when no button is held.
				rid2d.position = rid2d.position + (right == true ? Vector2.right * 0.96f : Vector2.left * 0.96f);
			}
		}
		
		// A sticky wall holds the body: without input it only lets the body slide down at up to
		// 0.2 per second; any input jumps off with an impulse of 3.5 upward and 3.5 along the
		// stored normal sign.
		if (stickyWall == true)
		{
			if (left == true || right == true)
			{
				rid2d.velocity = Vector2.zero;
				rid2d.AddForce(new Vector2(3.5f * stickyWallNormal, 3.5f), ForceMode2D.Impulse);
				keylock = 1f;
				useItemWorking = true;
				useDrag = false;
				stickyWall = false;
			}
			else
			{
				rid2d.velocity = new Vector2(rid2d.velocity.x, Mathf.Max(rid2d.velocity.y, -0.2f));
			}
		}

		if (useItemWorking == true)
		{
			// Mathf.Sign returns 1 for zero, so pressing left while horizontal speed is exactly
			// zero also ends the item effect.
			if (Mathf.Sign(rid2d.velocity.x) != Mathf.Sign(h) && h != 0f)
			{
				useItemWorking = false;
				useDrag = true;
			}
			else
			{
				useDrag = false;
			}
		}

		if (useDrag == true)
		{
			rid2d.velocity = new Vector2(rid2d.velocity.x * dragfactor, rid2d.velocity.y);
		}
    }

	public void OnTriggerEnter2D(Collider2D collision)
	{
		// Only triggers carrying TileBase count. gid 99 tiles and anything on the enemy layer are
		// hazards: a shield absorbs one hit, re-enables the shield buy button and grants a second
		// of immunity, and otherwise GameManager.OnDead gets the tile's dead_type. Every other
		// tile trigger goes to GameManager.GetItem.
		if (isDead == true)
		{
			return;
		}

		TileBase tile = collision.GetComponent<TileBase>();
		if (!tile)
		{
			return;
		}
		if (tile.gid == 99 || collision.gameObject.layer == LayerMask.NameToLayer("enemy"))
		{
			if (hasShield == true)
			{
				GameManager.instance.itemBuyBtnShiled.interactable = true;
				SoundManager.Instance.PlaySFX("22", 1f);
				effectAnim[2].SetTrigger("reset");

				godTime = 1f;
				anim.SetTrigger("blink");
				hasShield = false;
			}
			else
			{
				if (godTime > 0f)
				{
					return;
				}
				GameManager.instance.OnDead(tile.dead_type);
			}
		}
		else
		{
			GameManager.instance.GetItem(collision.gameObject);
		}
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		if (isDead == true)
		{
			return;
		}

		// Any collision ends item momentum and a launcher flight, turning the model toward its
		// horizontal velocity, and releases a sticky wall.
		useDrag = true;
		useItemWorking = false;

		int length = collision.contacts.Length;

		if (cannonFly == true)
		{
			cannonFly = false;

			if (rid2d.velocity.x > 0f)
			{
				model.rotation = Quaternion.identity;
			}
			else
			{
				model.rotation = Quaternion.Euler(0f, 180f, 0f);
			}
		}

		if (stickyWall == true)
		{
			stickyWall = false;
		}

		// Contacts are scanned only while no jump is pending, so touches during the jump windup
		// are ignored.
		if (jump == false)
		{
			for (int i = 0; i < length; i++)
			{
				// Each contacted collider must carry TileBase; non-object tiles look up their
				// neighbour at y - 1 in GameManager's grid, which decides below whether this
				// contact counts as a landing.
				TileBase tile = collision.contacts[i].collider.GetComponent<TileBase>();
				TileBase downTile = null;
				if (tile.isObject == false)
				{
					downTile = GameManager.instance.GetTile(tile.x, tile.y - 1);
				}

				// gid 998 is harmful from any side, and a shield hit here doesn't stop the rest of
				// the contact handling.
				if (tile.gid == 998)
				{
					if (hasShield == true)
					{
						GameManager.instance.itemBuyBtnShiled.interactable = true;
						SoundManager.Instance.PlaySFX("22", 1f);
						effectAnim[2].SetTrigger("reset");

						godTime = 1f;
						anim.SetTrigger("blink");
						hasShield = false;
					}
					else if (godTime <= 0f)
					{
						GameManager.instance.OnDead(tile.dead_type);
						return;
					}
				}

				Vector2 normal = collision.contacts[i].normal;

				// A normal whose y is above 0.4 counts as a landing contact; for a unit normal
				// that is more than about 23.6 degrees above horizontal.
				if (normal.y > 0.4f)
				{
					itemIdx = 0;

                    // gid 50 and 60 give the 1.6x jump and count toward ACC_SPRING_COUNT; gid 50
                    // also disappears: its collision is turned off now, it is recorded for
                    // restoration, and a second later it is deactivated with collision re-enabled.
                    if (tile.gid == 60 || tile.gid == 50)
					{
						itemIdx = 1;

						tile.Action();

						if (tile.gid == 50)
						{
							GameManager.instance.AddRestoreTile(tile.gameObject);
							SoundManager.Instance.PlaySFX("29", 1f);

							SoundManager.Instance.PlaySFX("30", 1f);
							LeanTween.delayedCall(1f, () =>
							{
                                // Unity's null comparison also catches a tile destroyed during the
                                // delay.
                                if (null == tile) {
                                    return;
                                }

								tile.gameObject.SetActive(false);
								tile.EnableColl = true;
							});
							tile.EnableColl = false;
						}
						else if (tile.gid == 60)
						{
							SoundManager.Instance.PlaySFX("29", 1f);
						}

                        PlayerData.increaseAchivementLog (ACHIVEMENT_TYPE.ACC_SPRING_COUNT, 1);
                        PlayerData.CheckAchivement (ACHIVEMENT_TYPE.ACC_SPRING_COUNT);
                    }
					else if (tile.gid == 61)
					{
						// gid 61 gets the same timed removal as gid 50, but no higher jump.
						GameManager.instance.AddRestoreTile(tile.gameObject);
						SoundManager.Instance.PlaySFX("30", 1f);
						LeanTween.delayedCall(1f, () =>
						{
                            if (null == tile) {
                                return;
                            }

							tile.gameObject.SetActive(false);
							tile.EnableColl = true;
						});
						tile.EnableColl = false;
						tile.Action();

						PlayerData.increaseAchivementLog (ACHIVEMENT_TYPE.ACC_GLASSTILE_COUNT, 1);
						PlayerData.CheckAchivement (ACHIVEMENT_TYPE.ACC_GLASSTILE_COUNT);
					}
					else if (tile.gid == 62)
					{
						// gid 62 kills with DEAD_TYPE.THORN unless a shield or immunity absorbs
						// it, and the return skips the bounce.
						if (hasShield == true)
						{
							GameManager.instance.itemBuyBtnShiled.interactable = true;
							SoundManager.Instance.PlaySFX("22", 1f);
							effectAnim[2].SetTrigger("reset");

							godTime = 1f;
							anim.SetTrigger("blink");
							hasShield = false;
						}
						else
						{
							if (godTime <= 0f)
							{
								GameManager.instance.OnDead(DEAD_TYPE.THORN);
								return;
							}
						}
					}
					else if (tile.gid == 95 || tile.gid == 96 || tile.gid == 97)
					{
						SoundManager.Instance.PlaySFX("42", 1f);
						if (tile.gid == 95)
						{
							SoundManager.Instance.PlaySFX("38", 1f);
						}
						else if (tile.gid == 96)
						{
							SoundManager.Instance.PlaySFX("43", 1f);
						}
						else if (tile.gid == 97)
						{
							SoundManager.Instance.PlaySFX("41", 1f);
						}
						tile.GetComponent<ActionRemote>().Action();
					}
					else if (tile.gid == 42)
					{
						tile.GetComponent<ActionFlash>().Action();
					}
					else if (tile.gid == 51)
					{
						tile.GetComponent<ActionFall>().Action();
					}
                    else if (tile.gid == 84)
                    {
                        tile.GetComponent<ActionBoom>().Action();
                    }
                    
					else if (tile.gid == 64 || tile.gid == 63 || tile.gid == 53 || tile.gid == 54 || tile.gid == 55)
					{
						SoundManager.Instance.PlaySFX("33", 1f);
						rid2d.gravityScale = 0f;

						float yAngle = 0f;
						float degree = 0f;
						Vector2 effectOffset = Vector2.right;
						Vector2 dirOffset = Vector2.zero;
						if (tile.gid == 53)
						{
							degree = 45f;
							yAngle = 180f;
						}
						else if (tile.gid == 54)
						{
							degree = 45f;
						}
						else if (tile.gid == 55)
						{
							degree = 90f;
							dirOffset.x = 0.12f;
						}
						else if (tile.gid == 63)
						{
							yAngle = 180f;
						}
						else if (tile.gid == 64)
						{
						
						}

						model.rotation = Quaternion.Euler(0f, yAngle, degree);
						effectOffset = model.rotation * Vector3.right;

						rid2d.velocity = effectOffset * 4f;
						rid2d.position = tile.transform.position + (Vector3)effectOffset * 0.48f + (Vector3)dirOffset;

						transform.position = rid2d.position;

						effectOffset.y += 0.2f;
						GameManager.instance.PlayEffect(0, tile.transform.position + (Vector3)effectOffset * 0.48f);

						cannonFly = true;
						flying = true;

						// Returning skips the remaining contacts and the gravity restore at the
						// end, so gravity stays at zero until FixedUpdate sees input or another
						// collision arrives.
						return;
					}

					if (downTile != null)
					{
						// A neighbour that is a push or shield item, or an object, doesn't block
						// landing; any other tile there does, and this contact then produces no
						// bounce.
						if (downTile.gid == GameManager.GID_ITEM_PUSH_SIDE || downTile.gid == GameManager.GID_ITEM_PUSH_UP || downTile.gid == GameManager.GID_ITEM_SHIELD || downTile.isObject == true)
						{
							downTile = null;
						}
					}

					if (downTile == null)
					{
						// Landing stores the contact point and ends the scan; Update and the
						// coroutine turn grounded and jump into the bounce.
						lastPos = collision.contacts[i].point;
						rid2d.position = lastPos;

						SoundManager.Instance.PlaySFX("14", 1f);
						jump = true;
						grounded = true;
						break;
					}
				}
                    
				if (Mathf.Abs(normal.x) > 0.4f)
				{
					// gid 41 clears h and both direction flags, so leaving the wall needs a fresh
					// press, which FixedUpdate reads as the jump-off.
					if (tile.gid == 41)
					{
						SoundManager.Instance.PlaySFX("48", 1f);
						stickyWallNormal = Mathf.Sign(collision.contacts[i].normal.x);
						stickyWall = true;
						h = 0f;
						left = false;
						right = false;
					}
					else
					{
						// Bounces away from the wall by setting x speed to plus or minus 1 after
						// the next physics step, along this contact's own normal.
						bounceHori = Mathf.Sign(collision.contacts[i].normal.x);
						// After a wall hit, h is held at zero for 0.2 seconds.
						keypanic = 0.2f;

						save_h = h;
					}
				}

				if (Mathf.Abs(collision.contacts[i].normal.y) > 0.4f)
				{
					// Any contact with a normal steeper than 0.4 vertically cancels a side bounce
					// set by this collision.
					bounceHori = 0f;
				}
			}
		}

		// A collision after a launch restores normal gravity.
		if (rid2d.gravityScale == 0f)
		{
			rid2d.gravityScale = 1f;
		}

	}
}
