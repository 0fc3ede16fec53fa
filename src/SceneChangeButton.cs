/*
 * Button handler that loads the scene chosen in the inspector.
 */
using UnityEngine;

public class SceneChangeButton : MonoBehaviour
{
  [SerializeField]
  protected Scene scene;

  public void OnClick()
  {
    MainManager.LoadScene(null, this.scene);
  }
}
