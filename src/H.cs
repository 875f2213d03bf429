/*
 * Loads assets under Resources by folder and name, and reads the left mouse button as the pointer;
 * UIAdapter compares the screen's aspect with a 720x1280 design.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Short helpers for resources and pointer input.
/// </summary>
public class H
{
    public static Object GetResource(string name, string folder)
    {
        // The asset path is folder, a slash, then name: ("Bg3", "GameBg") loads "GameBg/Bg3".
        return Resources.Load(folder + "/" + name);
    }

    public static Sprite GetResourceSprite(string name, string folder)
    {
        return Resources.Load<Sprite>(folder + "/" + name);
    }

    public static bool IsPointerDown()
    {
        // True only in the frame the left button goes down, not while it is held.
        return Input.GetMouseButtonDown(0);
    }

    public static bool IsPointerUp()
    {
        return Input.GetMouseButtonUp(0);
    }

    public static Vector3 PointerPosition
    {
        get { return Input.mousePosition; }
    }

    public static bool IsPointerOverUIObject()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }
}

public class UIAdapter
{
    // Screen aspect against the 720x1280 design: 1 on a design-shaped screen.
    public static float ScreenRatioChangedValue
    {
        // A 1080x2160 screen gives 0.5 / 0.5625, about 0.889.
        get { return ((float)Screen.width / Screen.height) / (720f / 1280f); }
    }
}
