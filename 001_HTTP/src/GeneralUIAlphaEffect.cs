/*
 * A UI mesh effect that writes rValue into the x component of every vertex normal of the graphic
 * and leaves the other components unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/GeneralUIAlphaEffect")]
public class GeneralUIAlphaEffect : BaseMeshEffect {
	public float rValue;

	private Graphic targetGraphic;

	protected override void Start() {
		targetGraphic = gameObject.GetComponent<Graphic>();
	}

	public override void ModifyMesh(VertexHelper vh) {
		int count = vh.currentVertCount;

		if(!IsActive()||count==0) {
			return;
		}

		List<UIVertex> vertexList = new List<UIVertex>();
		vh.GetUIVertexStream(vertexList);

		UIVertex uiVertex = new UIVertex();
		Vector3 normal = Vector3.zero;

		// Each vertex is read, edited and written back in place by index.
		for(int i=0; count > i; ++i) {
			vh.PopulateUIVertex(ref uiVertex, i);

			normal = uiVertex.normal;
			normal.x = rValue;
			uiVertex.normal = normal;
			vh.SetUIVertex(uiVertex, i);
		}
	}
}
