// Stand-in for Rewired's UnityUI integration (namespace Rewired.Integration.UnityUI): the input module component (only the namespace and type are used).
using UnityEngine;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
    }
}
