/*
 * Callback told whether the Unity view is shown; LoginHandler.OnHideUnity has this shape.
 */
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
