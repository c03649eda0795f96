// Stand-in for MoreMountains.Tools' Animator helpers: parameter checks and updates that skip parameters missing from the given list.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMAnimatorExtensions
    {
        public static bool MMHasParameterOfType(this Animator self, string name, AnimatorControllerParameterType type)
        {
            if (self == null || string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (AnimatorControllerParameter parameter in self.parameters)
            {
                if (parameter.type == type && parameter.name == name)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool UpdateAnimatorBool(this Animator animator, int parameter, bool value, ICollection<int> parameterList, bool performSanityCheck = true)
        {
            if (performSanityCheck && !parameterList.Contains(parameter))
            {
                return false;
            }
            animator.SetBool(parameter, value);
            return true;
        }

        public static bool UpdateAnimatorFloat(this Animator animator, int parameter, float value, ICollection<int> parameterList, bool performSanityCheck = true)
        {
            if (performSanityCheck && !parameterList.Contains(parameter))
            {
                return false;
            }
            animator.SetFloat(parameter, value);
            return true;
        }
    }
}
