/*
 * Logs the milliseconds between consecutive calls, but only when two calls in a row pass the same
 * index, and tracks the largest gap seen.
 */
using System;

using UnityEngine;

public static class MyDebug
{
  private static DateTime old = System.DateTime.Now;
  private static double max = 0d;
  private static int index = 0;

  public static void ElapsedTime(int index, string label = "AAAAAAAAAA : ")
  {
    DateTime now = System.DateTime.Now;
    double elapsedMs = (now - MyDebug.old).TotalMilliseconds;
    MyDebug.old = now;

    // Example: calling ElapsedTime(3) twice logs the time between the two calls, while calling
    // with 2 and then 3 logs nothing.
    if(MyDebug.index == index)
    {
      Debug.Log(label + index + " : " + elapsedMs);
      if(MyDebug.max < elapsedMs)
      {
        MyDebug.max = elapsedMs;
        Debug.Log(label + " : MAX : " + index);
      }
    }
    MyDebug.index = index;
  }
}
