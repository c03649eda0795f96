// Stand-in for the Shapes library's Line component: keeps the ends, colours, thickness and dash settings it is given.
using UnityEngine;

namespace Shapes
{
    public enum DashType
    {
        Basic,
        Angled,
        Rounded
    }

    /// <summary>
    /// This stub keeps these values but renders nothing, whereas the Shapes Line draws the line.
    /// </summary>
    public class Line : MonoBehaviour
    {
        [SerializeField] private Vector3 start = Vector3.zero;
        [SerializeField] private Vector3 end = Vector3.right;
        [SerializeField] private Color colorStart = Color.white;
        [SerializeField] private Color colorEnd = Color.white;
        [SerializeField] private float thickness = 0.125f;
        [SerializeField] private DashType dashType = DashType.Basic;
        [SerializeField] private float dashOffset;
        [SerializeField] private float dashSpacing = 1f;

        public Vector3 Start { get { return start; } set { start = value; } }
        public Vector3 End { get { return end; } set { end = value; } }
        public Color ColorStart { get { return colorStart; } set { colorStart = value; } }
        public Color ColorEnd { get { return colorEnd; } set { colorEnd = value; } }
        public float Thickness { get { return thickness; } set { thickness = value; } }
        public DashType DashType { get { return dashType; } set { dashType = value; } }
        public float DashOffset { get { return dashOffset; } set { dashOffset = value; } }
        public float DashSpacing { get { return dashSpacing; } set { dashSpacing = value; } }
    }
}
