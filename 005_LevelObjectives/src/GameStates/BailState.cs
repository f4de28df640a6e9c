/*
 * Timed game state. Once it has focus, it waits the BailTime from its data asset, then pops itself
 * and calls its callback with whether the application was paused meanwhile. The callback is
 * attached through CreateState.
 */
using UnityEngine;
using FFStates;

#pragma warning disable 0168

namespace GameStates
{
    public class BailState : GameStateBase
    {
        public delegate void BailStateCompleted(bool passedTooLong);

        /// <summary>
        /// Reset on every focus gain, so losing and regaining focus restarts the wait.
        /// </summary>
        float mBailStartTime;
        BailStateCompleted mExitCallback;
        /// <summary>
        /// Set by OnApplicationPaused and never cleared within this class.
        /// </summary>
        bool mPassedTooLong;

        BailStateData BailData()
        {
            return (BailStateData)Data;
        }

        public static BailState CreateState(StateStack stack, BailStateData data, BailStateCompleted callback)
        {
            BailState newState = CreateState<BailState>(stack, data);

            newState.mExitCallback = callback;
            return newState;
        }

        public override void OnGainFocus(bool haveFocus)
        {
            if(haveFocus)
            {
                mBailStartTime = Time.time;
            }
        }

        public override void OnLostFocus(bool haveFocus)
        {
        }

        public override void OnPop()
        {
        }

        public override void OnPush()
        {
        }

        public override void UpdateState(bool stateIsCurrent)
        {
            if(stateIsCurrent)
            {
                // Time.time is scaled game time. For example, with BailTime 2 and focus gained at
                // 10, the state pops on the first current update after 12.
                if(Time.time - mBailStartTime > BailData().BailTime)
                {
                    // The pop happens before the optional callback runs.
                    PopState();

                    if(mExitCallback != null)
                    {
                        mExitCallback(mPassedTooLong);
                    }
                }
            }
        }

        public override void OnBackButton()
        {
            MoonBug.Log("Listen to it... Listen To what?", false);
        }
        public override void OnApplicationPaused(bool paused)
        {
            base.OnApplicationPaused(paused); // Does nothing
            // Set for both values of paused, so a resume also marks it.
            mPassedTooLong = true;
        }

    }
}
