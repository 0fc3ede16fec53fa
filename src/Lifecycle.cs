using System;

using UnityEngine;

#if UNITY_ANDROID && !UNITY_EDITOR
using UnityEngine.Events;
using RuntimePermissions;
#endif

public class Lifecycle : MonoBehaviour
{
  public static Action<bool> OnPause = null;

  private void OnApplicationPause(bool pause)
  {
    if(Lifecycle.OnPause != null)
    {
      Lifecycle.OnPause(pause);
    }
  }
}
