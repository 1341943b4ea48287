using UnityEngine;

public class mptest : MonoBehaviour
{

  // Use this for initialization
  void Start()
  {
    // Sign-in and match start begin as soon as this scene loads.
    MultiplayerController.Instance.SignInAndStartMPGame();
  }

  // Update is called once per frame
  void Update()
  {

  }
}
