/*
 * Moves a remotely controlled opponent between network updates. Each SetTransformInfomation call
 * starts a linear move from the current position to the reported one, and once that window passes,
 * Update extrapolates with the reported velocity. The Force variant shrinks the window so the lerp
 * ends almost at once. SetState handles visibility and skin, and SetAnimation picks animations on
 * track 0 of the cached SkeletonAnimation.
 */
using UnityEngine;

public class OpponentPlayer : MonoBehaviour
{
    private Vector3     _startPos;
    private Vector3     _destinationPos;
    private Quaternion  _startRot;
    private Quaternion  _destinationRot;

    /// <summary>
    /// Interpolation window in seconds. It keeps whatever value the last SetTransformInfomation or
    /// Force call set.
    /// </summary>
    private float       _timePerUpdate = 0.08f;
    public  float       lastUpdateTime {
        get {
            return _lastUpdateTime;
        }
    }
    private float       _lastUpdateTime;
    private Vector3     _lastKnownVel;

    // component
    SkeletonAnimation   anim;
    Renderer            modelrenderer;

    public void SetCarNumber( int carNum )
	{
        
	}

    public void SetTransformInfomation( float posX, float posY, float velX, float velY, float rotY )
    {
        _timePerUpdate = 0.08f;

        _startPos = this.transform.position;
        _startRot = this.transform.rotation;
        _destinationPos = new Vector3(posX, posY, 0.0f);
        _destinationRot = Quaternion.Euler(0.0f, rotY, 0.0f);
        _lastUpdateTime = Time.time;
        _lastKnownVel = new Vector3(velX, velY, 0.0f);
    }

    public void SetTransformInfomationForce( float posX, float posY, float velX, float velY, float rotY )
    {
        // A 1 ms window ends the lerp phase almost immediately.
        _timePerUpdate = 0.001f;

        _startPos = this.transform.position;
        _startRot = this.transform.rotation;
        _destinationPos = new Vector3(posX, posY, 0.0f);
        _destinationRot = Quaternion.Euler(0.0f, rotY, 0.0f);
        _lastUpdateTime = Time.time;
        _lastKnownVel = new Vector3(velX, velY, 0.0f);
    }

    public void SetState( int state )
    {
        if (state == 0) // hide Opponent
        {
            modelrenderer.enabled = false;
        }
        else if (state > 999) // Characterize
        {
            // States above 999 pick a skin by offset, so 1001 gives "booto2". Start values snap to
            // the destination, so no lerp shows as the opponent appears.
            anim.skeleton.SetSkin("booto" + (state - 999).ToString());
            _startPos = _destinationPos;
            _startRot = _destinationRot;
            modelrenderer.enabled = true;
        }
        else if (state == 2) // hide Opponent after a delay
        {
            // LeanTween hides the renderer one second later without blocking this call.
            LeanTween.delayedCall( 1.0f, () => { modelrenderer.enabled = false; } );
        }
        else if (state == 3)
        {
            
        }
    }

    public void SetAnimation( int animID )
    {
        // animation id play setting
        if (animID == 0)
        {
            // Plays jump once, then loops fly after it on the same track.
            anim.state.SetAnimation(0, "jump", false);
            anim.state.AddAnimation(0, "fly", true, 0.0f);
        }
        else if (animID == 1)
        {
            anim.state.SetAnimation(0, "fly", true);
        }
        else if (animID == 2)
        {
            anim.state.SetAnimation(0, "dead", true);
        }
    }

    void Awake()
    {
        anim = GetComponent<SkeletonAnimation>();
        modelrenderer = GetComponent<Renderer>();
    }
    void Start()
    {
        // The opponent stays hidden until SetState receives a value above 999.
        modelrenderer.enabled = false;
        _startPos = this.transform.position;
        _startRot = this.transform.rotation;

        anim.state.SetAnimation(0, "jump", true);
    }

    void Update()
    {
        // Fraction of the window elapsed since the last update. For example, 0.04 s into a 0.08 s
        // window gives 0.5.
        float lerpTime = ( Time.time - _lastUpdateTime ) / _timePerUpdate;
        
        if (lerpTime <= 1.0)
        {
            this.transform.position = Vector3.Lerp(_startPos, _destinationPos, lerpTime);
            this.transform.rotation = _destinationRot;
        } 
        else
        {
            // Past the window, the opponent moves on with the last reported velocity until the
            // next update arrives.
            this.transform.position = this.transform.position +
                                        _lastKnownVel * Time.deltaTime;
        }
    }
}
