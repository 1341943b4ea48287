/*
 * Lays a road of pooled sprites in a straight line between two points and can light it up piece by
 * piece. UpdatePos spawns the pieces and fills roads, AnimateOpenRoad then swaps each to the lit
 * sprite in order, and OnDespawn returns them all to the pool. The animation indexes roads up to
 * the total set by UpdatePos, so UpdatePos must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean;

public class RoadMaker : MonoBehaviour
{
    public Sprite roadspr;
    public Sprite roadsprOff;
    public Vector2 startPos;
    public Vector2 endPos;
    public float currentDistance;
    public int total;
    public float interval = .1f;
    public List<SpriteRenderer> roads = new List<SpriteRenderer>();
    
    [ContextMenu("Update Pos")]
    public void UpdatePos(bool isOn) {
        currentDistance = Vector2.Distance(startPos, endPos);
        // The cast truncates: a distance of 0.35 with interval 0.1 gives 3.5, so 3 pieces.
        total = (int)(currentDistance / interval);
        for (int i = 0; i < total; i++)
        {
            GameObject go = LeanPool.Spawn(WorldMapController.instance.worldmap.basicPrefab);
            go.transform.parent = this.transform;
            // Using (i+1)/(total+1) leaves both endpoints empty: with total 3, pieces sit at 1/4,
            // 2/4 and 3/4 of the way.
            Vector3 vec = Vector2.Lerp(startPos, endPos, (1f / (total + 1)) * (i + 1));
            vec.z = -14;
            go.transform.position = vec;
            go.transform.localScale = Vector3.one;
            roads.Insert(i, go.GetComponent<SpriteRenderer>());
            roads[i].sprite = isOn == false ? roadsprOff : roadspr;
        }
    }

    public void OnDespawn() {
        foreach (var item in roads) {
            LeanPool.Despawn(item.gameObject,0);
        }
        roads.Clear();
    }

    [ContextMenu("Animate")]
    public void AnimateOpenRoad() {
        StartCoroutine(animate());
    }

    IEnumerator animate() {

        for (int i = 0; i < total; i++) {
            yield return new WaitForSeconds(.3f);
            roads[i].sprite = roadspr;
            SoundManager.Instance.PlaySFX("32");//! 스테이지 해금 효과음
        }
    }
}
