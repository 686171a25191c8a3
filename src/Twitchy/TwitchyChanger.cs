/*
 * Base for objects holding a state index. Setting CurrentStateIndex stores it, has the subclass
 * apply it in ReportState, then sets the same index on each next changer in array order, so a
 * chain of changers follows one change.
 */
using UnityEngine;

namespace Twitchy
{
    public abstract class TwitchyChanger : TwitchyObject
    {
        [SerializeField]
        [Tooltip("Changers that will change concurrently.")]
        protected TwitchyChanger[] nextChangerAry;

        protected int currentStateIndex = 0;

        public int CurrentStateIndex
        {
            get { return currentStateIndex; }
            set
            {
                currentStateIndex = value;
                ReportState();
                ReportRunNextChangers();
            }
        }
        /// <summary>
        /// A plain changer has no animation, so a requested state is reached at once; an animation
        /// moves to it.
        /// </summary>
        public virtual int RequestedStateIndex
        {
            get { return currentStateIndex; }
            set { CurrentStateIndex = value; }
        }
        public TwitchyChanger[] NextChangerAry { get { return nextChangerAry; } }

        protected abstract void ReportState();

        protected virtual void ReportRunNextChangers()
        {
            // A changer with no next array ends the chain.
            if (NextChangerAry == null)
            {
                return;
            }



            for (int i = 0; i < NextChangerAry.Length; i++)
            {
                // Nothing compares old and new indexes, so setting the same index again still
                // reapplies it down the whole chain.
                NextChangerAry[i].CurrentStateIndex = CurrentStateIndex;
            }
        }
    }
}
