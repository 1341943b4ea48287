/*
 * Keeps a UI arrow aimed at the post box once it is unlocked. Each LateUpdate projects a point
 * just above the box to screen space; if that point is inside the root canvas the arrow sits 40
 * pixels above it, otherwise it is placed on an inner rectangle of the camera view along the line
 * from the camera centre to the box and turned toward the box. Start caches the camera and arrow
 * image and hides the arrow until the box unlocks.
 */
using UnityEngine;
using UnityEngine.UI;

public class PostArrowFinder : MonoBehaviour
{
    Transform postbox;
    Transform thisTrans;
    Transform playerTrans;

    RectTransform thisRectTrans;
    RectTransform canvasRectTrans;

    Camera  mainCam;
    Transform mainCamTrans;

    Image arrowImage;

    private Quaternion quatInit = Quaternion.identity;

    // Use this for initialization
    void Start()
    {
        thisRectTrans = GetComponent<RectTransform>();
        // The root transform's RectTransform is treated as the canvas, so this object must sit
        // under a canvas at the top of its hierarchy.
        canvasRectTrans = thisRectTrans.root.GetComponent<RectTransform>();
        playerTrans = GameManager.instance.player.transform;
        arrowImage = GetComponentInChildren<Image>();

        mainCam = Camera.main;
        mainCamTrans = mainCam.transform;
        // Stays hidden until LateUpdate finds an unlocked post box.
        arrowImage.enabled = false;
    }

    void LateUpdate()
    {
        // With no post box the arrow keeps whatever state it had.
        if (GameManager.instance.postBox)
        {
            // isUnlock turns true only one second after PostBox.UnLock, so the arrow stays hidden
            // through the unlock animation.
            if(false == GameManager.instance.postBox.isUnlock)
            {
                if(arrowImage.isActiveAndEnabled)
                    arrowImage.enabled = false;
                return;
            }

            if (false == arrowImage.isActiveAndEnabled)
                arrowImage.enabled = true;
            // Read again every frame, so a replaced post box is followed.
            postbox = GameManager.instance.postBox.transform;

            Vector2 postPos = postbox.position;

            float camRangeRight = 0f, camRangeleft = 0f, camRangeUp = 0f, camRangeDown = 0f;

            // Half-extents of the orthographic view, shrunk to 90% of the width and 60% of the
            // height; e.g. size 5 and aspect 16/9 give right about 8.0 and up 3.0.
            camRangeRight = mainCam.orthographicSize * mainCam.aspect * 0.9f;
            camRangeleft = -mainCam.orthographicSize * mainCam.aspect * 0.9f;

            camRangeUp = mainCam.orthographicSize * 0.6f;
            camRangeDown = -mainCam.orthographicSize * 0.6f;

            Vector3 camPos = mainCamTrans.position;
            float worldRight = camPos.x + camRangeRight;
            float worldLeft = camPos.x + camRangeleft;
            float worldUp = camPos.y + camRangeUp;
            float worldDown = camPos.y + camRangeDown;

            // Lifts the target by 1/18 of the view height (orthographicSize * 2); with size 5 that
            // is about 0.56 units.
            postPos.y = postPos.y + 0.055555556f* mainCam.orthographicSize * 2;
            Vector2 screenWorld = RectTransformUtility.WorldToScreenPoint(mainCam, postPos);
            if (false == RectTransformUtility.RectangleContainsScreenPoint(canvasRectTrans, screenWorld))
            {
                Vector2 ResultPos = new Vector2();

                // The line through the camera with this slope also passes through the box, so
                // pinning one coordinate to an edge and solving for the other lands on the box's
                // side.
                Vector2 boxToCamera = (Vector2)mainCamTrans.position - postPos;

                // A box straight above or below gives x = 0 and an infinite slope; only the up and
                // down branches then run, where y / slope yields x = 0.
                float slope = boxToCamera.y / boxToCamera.x;

                //left
                if (postPos.x < worldLeft)
                {
                    ResultPos.x = camRangeleft;
                    ResultPos.y = slope * ResultPos.x;
                    if (ResultPos.y > camRangeUp)
                    {
                        ResultPos.y = camRangeUp;
                        ResultPos.x = ResultPos.y / slope;
                    }
                    else if (ResultPos.y < camRangeDown)
                    {
                        ResultPos.y = camRangeDown;
                        ResultPos.x =  ResultPos.y / slope;
                    }
                }
                //right
                else if (postPos.x > worldRight)
                {
                    ResultPos.x = camRangeRight;
                    ResultPos.y = slope * ResultPos.x;
                    if (ResultPos.y > camRangeUp)
                    {
                        ResultPos.y = camRangeUp;
                        ResultPos.x = ResultPos.y / slope;
                    }
                    else if (ResultPos.y < camRangeDown)
                    {
                        ResultPos.y = camRangeDown;
                        ResultPos.x = ResultPos.y / slope;
                    }
                }
                else if (postPos.y > worldUp)
                {
                    ResultPos.y = camRangeUp;
                    ResultPos.x = ResultPos.y / slope;
                }
                else if (postPos.y < worldDown)
                {
                    ResultPos.y = camRangeDown;
                    ResultPos.x =  ResultPos.y / slope;
                }

                // Converts from camera-relative to world space, then to screen pixels for the UI
                // position.
                ResultPos = ResultPos + (Vector2)mainCamTrans.position;
                thisRectTrans.position = RectTransformUtility.WorldToScreenPoint(mainCam, ResultPos);
                // The angle is the direction from camera to box measured counterclockwise from +x:
                // box right gives 0, above gives 90, below gives -90, matching the fixed -90 used
                // when the box is visible.
                thisRectTrans.localRotation = Quaternion.Euler(0, 0, SignedAngle(boxToCamera.normalized, Vector2.left));
            }
            else
            {
                // Fixed 40 screen pixels, whatever the screen size.
                screenWorld.y = screenWorld.y + 40;
                thisRectTrans.position = screenWorld;
                thisRectTrans.localRotation = Quaternion.Euler(0, 0, -90);
            }
        }
    }

    /// <summary>
    /// Negated unsigned angle, signed by the cross product's z, which for 2D vectors is a.x*b.y -
    /// a.y*b.x; Mathf.Sign(0) is 1, so opposite vectors give -180.
    /// </summary>
    float SignedAngle(Vector2 a, Vector2 b)
    {
        float angle = Vector2.Angle(a, b);
        float sign = Mathf.Sign(Vector3.Cross(a, b).z);
        return angle * sign * (-1);
    }


    /// <summary>
    /// Intersects two lines after flattening both points to z = 0, while the direction vectors keep
    /// their z. Returns false when the lines are not coplanar within 0.00001, or when the hit lies
    /// outside linePoint1 + lineVec1 * [0,1]; the second line is unbounded. Parallel lines give s =
    /// NaN, which fails the range test.
    /// </summary>
    public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
    {
        intersection = Vector3.zero;
        linePoint1.z = 0;
        linePoint2.z = 0;

        Vector3 lineVec3 = linePoint2 - linePoint1;
        Vector3 crossVec1and2 = Vector3.Cross(lineVec1, lineVec2);
        Vector3 crossVec3and2 = Vector3.Cross(lineVec3, lineVec2);

        float planarFactor = Vector3.Dot(lineVec3, crossVec1and2);

        //Not coplanar
        if (Mathf.Abs(planarFactor) >= 0.00001f)
        {
            return false;
        }
        else
        {
            float s = Vector3.Dot(crossVec3and2, crossVec1and2) / crossVec1and2.sqrMagnitude;
            if (s >= 0 && s <= 1)
            {
                intersection = linePoint1 + (lineVec1 * s);
                return true;
            }
            return false;
        }
    }
}
