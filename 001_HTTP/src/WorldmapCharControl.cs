/*
 * Moves one pooled bonus character across the world map as a bouncing physics body and reports its
 * exit or a tap. Reset places it at the left or right base position shifted by the map offset,
 * sets its skin and forces, and starts a coroutine. That coroutine ends after the character
 * travels 14 units, or when a pending press in WorldMapController's lastPointerDownInfo hits its
 * raycast collider. Each collision stores the contact point; Update then snaps to it and flags a
 * jump, which FixedAfterUpdate applies as an upward force after the physics step. Meanwhile
 * FixedUpdate keeps pushing the body sideways.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldmapCharControl : MonoBehaviour
{
    public Transform groundCheck;
    public Animator[] effectAnim;

    public float maxSpeed = 200f;
    public float jumpForce = 3.0f;
    public float moveForce = 10f;
    public float dragfactor = 0.96f;
    private bool useDrag = true;
    private bool grounded = false;
    private bool jump = false;
    private bool left = false;
    private bool right = false;
    private bool falling = false;
    public float holdingZOffset = 5.1f;
    Rigidbody2D rid2d;
    CircleCollider2D coll;

    public Animator anim;
    private int animIDFall = 0;
    private int animIDJump = 0;
    private int animIDDead = 0;
    private int animIDFly = 0;
    private int animIDBootoFlying = 0;
    private int animIDBootoFalling = 0;
    private int itemIdx = 0;
    Transform model;
    SkeletonAnimator skel;
    MeshRenderer skelMeshRend;

    CircleCollider2D raycastColl;

    bool isInitComponents;
    /// <summary>
    /// Caches components and the first camera on the WorldmapChar layer. It is called from both
    /// Reset and Start, and whichever runs first does the work.
    /// </summary>
    void initComponents()
    {
        if (isInitComponents)
        {
            return;
        }

        skel = model.GetComponent<SkeletonAnimator>();
        skelMeshRend = skel.GetComponent<MeshRenderer>();
        raycastColl = transform.Find("CheckRaycast").GetComponent<CircleCollider2D>();
        coll = GetComponent<CircleCollider2D>();

        int worldMapCharLayer = LayerMask.NameToLayer("WorldmapChar");
        for (int i = 0; Camera.allCamerasCount > i; i++)
        {
            if (Camera.allCameras[i].gameObject.layer == worldMapCharLayer)
            {
                TargetCam = Camera.allCameras[i];
                break;
            }
        }

        isInitComponents = true;
    }

    public Vector3 lastPos;
    public Vector3 posCache;
    public float h;
    float lastH = 0.0f;
    float lastLeftDown;
    float lastRightDown;
    public Vector2 LeftBasePos;
    public Vector2 RightBasePos;
    public Vector2 vec2Cache;
    WorldMap WorldMapInst;
    Camera TargetCam;

    public void Reset(WorldMap worldMapInst, Lean.LeanPool destroyEffPooler, bool isFromLeft,
        character_tableData chDataRawRecord, float yOffset, float jumpForce, float moveForce,
        Action onExit,
        Action<Vector3> onPointerClick)
    {
        initComponents();

        // Stops a coroutine left over from an earlier use of this pooled object before a new one
        // starts.
        if (cetProcedure != null)
        {
            StopCoroutine(cetProcedure);
        }

        coll.enabled = true;

        // Entering from the left moves right (h = 1) and entering from the right moves left (h =
        // -1); the left and right flags set the model's facing in Update.
        if (isFromLeft)
        {
            left = false;
            right = true;

            h = 1.0f;
            rid2d.velocity = Vector2.zero;
            // Spawn x follows the current map offset: with offset 3 and LeftBasePos.x -8, the
            // character starts at x -5.
            vec2Cache.x = worldMapInst.offset;
            vec2Cache.y = yOffset;
            vec2Cache += LeftBasePos;
            transform.position = vec2Cache;
            rid2d.MovePosition(vec2Cache);
        }
        else
        {
            left = true;
            right = false;

            h = -1.0f;
            rid2d.velocity = Vector2.zero;
            vec2Cache.x = worldMapInst.offset;
            vec2Cache.y = yOffset;
            vec2Cache += RightBasePos;
            transform.position = vec2Cache;
            rid2d.MovePosition(vec2Cache);
        }
        skel.Skeleton.SetSkin(chDataRawRecord.Prefab);

        this.moveForce = moveForce;
        this.jumpForce = jumpForce;

        cetProcedure = StartCoroutine(crtProcedure(worldMapInst, destroyEffPooler, onExit, onPointerClick));
    }

    private Coroutine cetProcedure;
    IEnumerator crtProcedure(WorldMap worldMapInst, Lean.LeanPool destroyEffPooler, Action onExit, Action<Vector3> onPointerClick)
    {
        int phaseID = 0;
        while (Application.isPlaying)
        {
            switch (phaseID)
            {
                case 0:
                    // Exits after 14 units of horizontal travel from the spawn x, so from -5 that
                    // is past 9 or below -19. The collider is then disabled, and onExit runs two
                    // seconds later.
                    if (14 < Mathf.Abs(vec2Cache.x - transform.position.x))
                    {
                        phaseID = 1;
                    }
                    break;
                case 1:
                    coll.enabled = false;
                    yield return new WaitForSeconds(2.0f);
                    phaseID = 2;
                    break;
                case 2:
                    if (onExit != null)
                    {
                        onExit();
                    }
                    yield break;
            }

            // Runs each frame while no phase has ended the coroutine. A press whose ray hits marks
            // itself handled, so no other character takes it.
            var lastPointerDownInfo = WorldMapController.instance.lastPointerDownInfo;
            if (!lastPointerDownInfo.IsHandled)
            {
                if (raycastColl.bounds.IntersectRay(RectTransformUtility.ScreenPointToRay(TargetCam, lastPointerDownInfo.Pointer)))
                {
                    lastPointerDownInfo.IsHandled = true;

                    posCache = transform.position;
                    var destroyEffect = destroyEffPooler.FastSpawn(posCache, Quaternion.identity, destroyEffPooler.transform)
                        .GetComponent<LeanPoolAutoDespawnShuriken>();
                    destroyEffect.InitPooler(destroyEffPooler);

                    if (onPointerClick != null)
                    {
                        onPointerClick(posCache);
                    }
                    yield break;
                }
            }

            yield return 0;
        }
    }

    void Awake()
    {
        model = transform.Find("model");
        rid2d = GetComponent<Rigidbody2D>();
        anim = model.GetComponent<Animator>();
    }

    void Start()
    {
        lastPos = transform.position;
        lastPos.z = holdingZOffset;

        animIDFall = Animator.StringToHash("fall");
        animIDJump = Animator.StringToHash("jump");
        animIDDead = Animator.StringToHash("dead");
        animIDFly = Animator.StringToHash("fly");
        animIDBootoFlying = Animator.StringToHash("booto_fly");
        animIDBootoFalling = Animator.StringToHash("booto_fall");
        
        initComponents();
    }

    void OnEnable()
    {
        StartCoroutine(FixedAfterUpdate());
    }

    IEnumerator FixedAfterUpdate()
    {
        while (Application.isPlaying)
        {
            yield return new WaitForFixedUpdate();

            if (jump)
            {
                // Puts the body back on the stored contact point; the jump is applied one physics
                // step later.
                rid2d.position = lastPos;
                yield return new WaitForFixedUpdate();

                if (jump)
                {
                    float jumpMultiply = 1.0f;
                    if (itemIdx == 1)
                    {
                        jumpMultiply = 1.6f;
                    }
                    // Vertical speed is reset to a small upward value, so every bounce gets the
                    // same force, multiplied by 1.6 when itemIdx is 1.
                    rid2d.velocity = new Vector2(rid2d.velocity.x, 0.01f);
                    rid2d.AddForce(new Vector2(0.0f, jumpForce * jumpMultiply));
                    jump = false;
                }
            }
        }
    }

    void FixedUpdate()
    {
        // Horizontal force is added only while the speed is below maxSpeed, which caps the
        // sideways speed the force can build.
        if (Mathf.Abs(rid2d.velocity.x) < maxSpeed)
        {
            rid2d.AddForce(Vector2.right * h * moveForce);
        }
    }

    void Update()
    {
        // A landing from OnCollisionEnter2D becomes one jump request and one jump trigger; falling
        // is cleared so the fall trigger can fire again.
        if (grounded)
        {
            falling = false;
            transform.position = lastPos;
            grounded = false;
            jump = true;
            anim.SetTrigger(animIDJump);
        }
        else if (rid2d.velocity.y < -3 && !falling)
        {
            // The fall trigger fires once per descent, when downward speed passes 3.
            falling = true;
            anim.SetTrigger(animIDFall);
        }

        if (left)
        {
            model.rotation = Quaternion.Euler(0, 180, 0);
        }
        else if (right)
        {
            model.rotation = Quaternion.identity;
        }

        posCache = transform.position;
        posCache.z = holdingZOffset;
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        grounded = true;
        // Only the first contact point is kept, at the fixed z of holdingZOffset.
        lastPos = collision.contacts[0].point;
        lastPos.z = holdingZOffset;
        SoundManager.Instance.PlaySFX("14", 0.8f);
    }
}
