// Stand-in for Cinemachine: virtual cameras keep their Follow/LookAt targets, the confiner its bounding volume, the target group keeps its transform at its members' centre, the brain keeps its default blend.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public Transform LookAt;
    }

    public class CinemachineConfiner : MonoBehaviour
    {
        public Collider m_BoundingVolume;
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public float m_Time;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend;
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];

        private void LateUpdate()
        {
            // The group's transform sits at the centre of the box around its weighted members.
            bool any = false;
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;
            if (m_Targets == null)
            {
                return;
            }
            foreach (Target t in m_Targets)
            {
                if (!t.target || t.weight <= 0f)
                {
                    continue;
                }
                Vector3 p = t.target.position;
                Vector3 r = new Vector3(t.radius, t.radius, t.radius);
                if (!any)
                {
                    min = p - r;
                    max = p + r;
                    any = true;
                }
                else
                {
                    min = Vector3.Min(min, p - r);
                    max = Vector3.Max(max, p + r);
                }
            }
            if (any)
            {
                transform.position = (min + max) * 0.5f;
            }
        }
    }
}
