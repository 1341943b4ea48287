using UnityEngine;

/// <summary>
/// Vanishes on any collision except with the object stored in parent, its shooter.
/// </summary>
public class Bullet : MonoBehaviour
{
  public GameObject parent;

  // Start is called before the first frame update
  void Start()
  {

  }

  // Update is called once per frame
  void Update()
  {

  }

  public void OnCollisionEnter2D(Collision2D collision)
  {
    if(collision.gameObject == parent){
      return;
    }
    Destroy(this.gameObject);
  }
}
