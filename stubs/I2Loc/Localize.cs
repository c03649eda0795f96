// Stand-in for I2 Localization's Localize component: keeps the term it was given (no translation tables).
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        [SerializeField] private string mTerm = "";

        public string Term
        {
            get { return mTerm; }
            set { mTerm = value; }
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
        }
    }
}
