/*
 * Fills the tile map's area with randomly chosen background prefabs and scrolls them left at
 * speeds based on depth. Update does nothing until Setup has run, and each later Setup call
 * replaces the previous set.
 */
using UnityEngine;

public class CameraBGManager : MonoBehaviour
{
  private BGObject[] bgObjects;
  public GameObject[] prefabs;
  public int bgCount;
  private float limitX;
  private float limitY;
  private Bounds moveMaxBound;
  private GameObject container;
  Vector3 vecLeft = Vector3.left;


  public class BGObject
  {
    public Transform transform;
    public float speed;
    public float depth;

  }

  void Start()
  {
    limitX = Camera.main.orthographicSize * Camera.main.aspect;
    limitY = Camera.main.orthographicSize;
  }

  public void Setup(TileMapData map)
  {
    if (container)
    {
      Destroy(container);
    }
    // Integer division: for example a 60×30 map gives 1800/30 = 60 objects, and a map with fewer
    // than 30 tiles gives none.
    bgCount = map.width * map.height / 30;
    container = new GameObject("container");
    container.transform.parent = transform;

    // For example, 60 tiles of width 32 give a bound 19.2 units wide.
    moveMaxBound.size = new Vector3(map.width * map.tilewidth * 0.01f, map.height * map.tilewidth * 0.01f, 0f);
    // Sets the center so the bound's left edge sits at x = -6 and its top edge at y = 3.6.
    moveMaxBound.center = new Vector3(-6f + moveMaxBound.extents.x, 3.6f - moveMaxBound.extents.y, 0);

    bgObjects = new BGObject[bgCount];
    int a, b;
    GameObject newObj;

    for (a = 0; a < bgCount; a++)
    {
      bgObjects[a] = new BGObject();
      b = Random.Range(0, prefabs.Length);
      newObj = Instantiate(prefabs[b]);
      bgObjects[a].depth = Random.Range(1f, 2f);
      // Deeper objects move more slowly, so speed ranges from about 0.05 to 1 unit per second.
      bgObjects[a].speed = Random.Range(0.1f, 1f) / bgObjects[a].depth;
      bgObjects[a].transform = newObj.transform;
      newObj.transform.parent = container.transform;
      // Objects spread 3 units past each side so they can enter from off screen; z ranges from 12
      // to 13.
      bgObjects[a].transform.position = new Vector3(Random.Range(moveMaxBound.min.x - 3f, moveMaxBound.max.x + 3f), Random.Range(moveMaxBound.min.y, moveMaxBound.max.y), 11f + bgObjects[a].depth);
    }
  }

  // Update is called once per frame
  void Update()
  {
    if (bgObjects != null)
    {
      for (int a = 0; a < bgCount; a++)
      {
        bgObjects[a].transform.position += vecLeft * bgObjects[a].speed * Time.deltaTime;
        var vec = bgObjects[a].transform.position;
        // Once an object passes 3 units beyond the left edge, it wraps to 3 units past the right
        // edge and keeps its y and z.
        if (vec.x < moveMaxBound.min.x - 3f)
        {
          vec = bgObjects[a].transform.position;
          vec.x = moveMaxBound.max.x + 3f;
          bgObjects[a].transform.position = vec;
        }
      }
    }
  }
}
