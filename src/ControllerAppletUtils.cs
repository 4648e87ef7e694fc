/*
 * Reports the controller applet as shown successfully by always returning true.
 */
using UnityEngine;

public static class ControllerAppletUtils
{
    public  static bool ShowControllerApplet()
    {
        return true;
    }
}
