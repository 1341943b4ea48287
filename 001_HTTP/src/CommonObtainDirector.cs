/*
 * Lazily creates a scene-persistent singleton from a Resources prefab and records where the latest
 * touch began. It steps its registered enumerators itself in LateUpdate instead of running them as
 * Unity coroutines. StartGeneral registers a flight that moves a target from a randomly offset
 * start to an end point over `period`, swinging sideways according to the curves, and finally
 * calls onComplete.
 */
using System.Collections;
using UnityEngine;

public class CommonObtainDirector : MonoBehaviour {
	private static CommonObtainDirector instance;

	public AnimationCurve WingForceCurve;	
	public AnimationCurve DistCurve;
	public AnimationCurve WeightCurve;
	public AnimationCurve OptAlphaCurve;
	public AnimationCurve OptScaleCurve;

	private System.Collections.Generic.List<IEnumerator> etors = new System.Collections.Generic.List<IEnumerator>();

	public Vector2 LastTouchPoint = Vector2.zero;

	public static CommonObtainDirector Instance {
		get {
			if(null == instance) {
				_init();
			}
			return instance;
		}
	}

	/// <summary>
	/// Instantiating gives the object a "(Clone)" name, so the name is reset to the type name.
	/// </summary>
	private static void _init() {
		instance = (Instantiate(Resources.Load("CommonObtainDirector", typeof(GameObject))) as GameObject).GetComponent<CommonObtainDirector>();
		instance.gameObject.name = typeof(CommonObtainDirector).Name;
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);        
	}

	void Update() {
		if(0 < Input.touchCount && Input.touches[0].phase == TouchPhase.Began) {
			LastTouchPoint = Input.touches[0].position;
		}
	}

	private System.Collections.Generic.List<IEnumerator> lazyRemove = new System.Collections.Generic.List<IEnumerator>();
	void LateUpdate() {
		lazyRemove.Clear();

		// The count is captured first, so enumerators added during this pass are first stepped
		// next frame. Removal is deferred so the list is never changed while it is being indexed.
		int l = etors.Count;

		for(int i=0; l>i; ++i) {
			if(null == etors[i] ||
			   false == etors[i].MoveNext()) {
				lazyRemove.Add(etors[i]);
			}
		}

		int r = lazyRemove.Count;
		for(int i=0; r>i; ++i) {
			etors.Remove(lazyRemove[i]);
		}
	}

	public void Init() {
	}

	/// <summary>
	/// Enumerators are dropped without finishing, so their onComplete callbacks never run.
	/// </summary>
	public void ClearAll() {
		int len = etors.Count;

		for(int i=0; len>i; ++i) {
			etors[i] = null;
		}

		etors.Clear();
	}

	/// <summary>
	/// The returned enumerator is already being advanced by LateUpdate.
	/// </summary>
	public IEnumerator StartGeneral(Transform target, Vector3 startPos, Vector3 endPos, float period, float sphereRadius, System.Action onComplete, System.Action<float> onUpdate = null) {
		var etor = crtGeneral(target, startPos, endPos, period, sphereRadius, onComplete, onUpdate);
		etors.Add(etor);
		return etor;
	}

	private IEnumerator crtGeneral(Transform target, Vector3 startPos, Vector3 endPos, float period, float sphereRadius, System.Action onComplete, System.Action<float> onUpdate = null) {

		// Z 값 강제 기입 사용 할 때, 이 로직 매우 주의 해서 사용 할 것.
		var zOffset = endPos.z;
		startPos.z = zOffset;
		endPos.z = 0f;
		// Both endpoints end up with z 0, so all motion happens in the XY plane.
		startPos.z = 0f;
		
		// The start point is moved by a random offset inside a circle of radius sphereRadius.
		var rndUnit = Random.insideUnitCircle * sphereRadius;
		var newStartPos = startPos + new Vector3(rndUnit.x, rndUnit.y, 0f);

		// CW, CCW
		bool isCW = (0.5f <= Random.value) ? true : false;

		// unit vectors( toward, perp :CW )
		Vector3 v3Start = newStartPos;
		Vector3 v3End = endPos;
		Vector3 towardVectorOrg = v3End - v3Start;
		towardVectorOrg.z = 0f;
		float dist = towardVectorOrg.magnitude;
		Vector3 towardVector = towardVectorOrg.normalized;
		// The cross product with ±Z gives the in-plane perpendicular, with its side picked at
		// random. For example, toward (1,0,0) crossed with forward gives (0,-1,0).
		Vector3 perpVector = Vector3.Cross(towardVector, (!isCW) ? Vector3.back : Vector3.forward).normalized;
		perpVector.z = 0f;

		// rect
		var rtTransTarget = target.GetComponent<RectTransform>();
		bool isRectTransform = (null != rtTransTarget);

		if(true == isRectTransform) {
			rtTransTarget.anchoredPosition = newStartPos;
		} else {
			target.position = newStartPos;
		}

		// Starting at -deltaTime makes the first norm 0. With period 1 and 0.25 s frames, norm
		// takes 0, .25, .5 and .75 before the loop ends.
		float time = (-Time.deltaTime);
		while(period > (time += Time.deltaTime)) {
			float norm = time / period;

			float weight = WeightCurve.Evaluate(norm);
			float wingForce = WingForceCurve.Evaluate(norm);
			float distN = DistCurve.Evaluate(norm);
			bool isNegDist = (0f > distN) ? true : false;

			// 보정된 포지션
			Vector3 distPosition = Vector3.Lerp(newStartPos, endPos, distN);

			// 날개 터는 힘
			Vector3 wingPosition = perpVector * wingForce;
			wingPosition.z = 0f;

			if(true == isRectTransform) {
				// A weight of 0 applies the full sideways wing offset, and a weight of 1 sits on
				// the straight path. Vector3.Lerp clamps its factor to 0..1.
				rtTransTarget.anchoredPosition = Vector3.Lerp(distPosition + wingPosition, distPosition, weight);
			} else {
				target.position = Vector3.Lerp(distPosition + wingPosition, distPosition, weight);
			}
			
			if(null != onUpdate) onUpdate(norm);
			
			yield return 0;
		}

		// The target snaps exactly to endPos, since the loop exits before norm reaches 1.
		if(true == isRectTransform) {
			rtTransTarget.anchoredPosition = endPos;
		} else {
			target.position = endPos;
		}

		if(null != onComplete) onComplete();

		yield break;
	}
}
