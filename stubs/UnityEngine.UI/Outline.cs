// Stand-in for UnityEngine.UI's Shadow and Outline effects (Unity UI): components the game only
// switches on and off (Behaviour.enabled).
namespace UnityEngine.UI
{
    public class Shadow : MonoBehaviour
    {
    }

    public class Outline : Shadow
    {
    }
}
