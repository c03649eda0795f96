// Stand-in for DOTween Pro's DOTweenAnimation component: the scripts only find it and switch it on and off.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
    }
}
