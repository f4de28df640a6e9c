/*
 * Defines the effect framework: a data asset creates instance objects, and the manager base keeps
 * each begun instance in one list, in start order. Ending an instance only asks it to stop.
 * CheckForFinished, run from Update and after each bulk end, polls UpdateEffect, calls DoDestroy
 * on instances that report done and removes them. The find and end helpers match instances either
 * by the exact runtime type of their data or by the data asset itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerEffects
{
    //Base data for an effect, effects will create particular instances of the effect
    public abstract class PlayerEffectData : ScriptableObject
    {
        public abstract IPlayerEffectInstance CreateEffectInstance();
    }

    //Base impelementation of a player effect manager
    public abstract class PlayerEffectMgrBase : MonoBehaviour
    {
        /// <summary>
        /// Instances in Begin order. Entries are removed only in CheckForFinished.
        /// </summary>
        private List<IPlayerEffectInstance> m_Effects = new List<IPlayerEffectInstance>();

        protected virtual void Begin(IPlayerEffectInstance aEffect)
        {
            // BeginEffect runs before the instance is tracked, so an instance whose BeginEffect
            // throws is never added.
            aEffect.BeginEffect();

            this.m_Effects.Add(aEffect);
        }

        public void EndAllEffects(bool aImmediate)
        {
            for (int loop = 0; loop < this.m_Effects.Count; loop++)
            {
                this.m_Effects[loop].EndEffect(aImmediate);
            }

            this.CheckForFinished();
        }

		/// <summary>
		/// Returns a List enumerator over the live list. Calling Begin or CheckForFinished while
		/// enumerating changes the list and makes the next MoveNext throw.
		/// </summary>
		public List<IPlayerEffectInstance>.Enumerator GetEffectInstanceEnumerator()
		{
			return this.m_Effects.GetEnumerator();
		}

        public void EndAllEffectOfDataType(Type aDataType, bool aImmediate)
        {
            for (int loop = 0; loop < this.m_Effects.Count; loop++)
            {
                // GetType compares the exact type, so data of a type derived from aDataType does
                // not match.
                if (this.m_Effects[loop].DataBase.GetType() == aDataType)
                {
                    this.m_Effects[loop].EndEffect(aImmediate);
                }
            }

            this.CheckForFinished();
        }

        public void EndEffect(PlayerEffectData aData, bool aImmediate)
        {
            for (int loop = 0; loop < this.m_Effects.Count; loop++)
            {
                if (this.m_Effects[loop].DataBase == aData)
                {
                    this.m_Effects[loop].EndEffect(aImmediate);
                }
            }

            this.CheckForFinished();
        }

        public void CheckForFinished()
        {
            // Walks backwards so RemoveAt doesn't shift entries still to be visited. With 3
            // entries, removing index 2 leaves indices 0 and 1 unchanged for the next steps.
            int loop = this.m_Effects.Count;
            while (--loop >= 0)
            {
                if (this.m_Effects[loop].UpdateEffect())
                {
                    this.m_Effects[loop].DoDestroy();

                    this.m_Effects.RemoveAt(loop);
                }
            }
        }

        protected virtual void Update()
        {
            this.CheckForFinished();
        }

        public IPlayerEffectInstance FindFirstEffectOfDataType(Type aDataType)
        {
            for (int loop = 0; loop < this.m_Effects.Count; loop++)
            {
                if (this.m_Effects[loop].DataBase.GetType() == aDataType)
                {
                    return this.m_Effects[loop];
                }
            }

            return null;
        }

        public IPlayerEffectInstance FindFirstEffectWithData(PlayerEffectData aData)
        {
            for (int loop = 0; loop < this.m_Effects.Count; loop++)
            {
                if (this.m_Effects[loop].DataBase == aData)
                {
                    return this.m_Effects[loop];
                }
            }

            return null;
        }
    }

}
