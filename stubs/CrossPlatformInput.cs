// Stand-in for Unity Standard Assets' CrossPlatformInputManager: on a desktop it reads the engine's
// input axes, so it hands on to Input.GetAxis.
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name)
        {
            return UnityEngine.Input.GetAxis(name);
        }
    }
}
