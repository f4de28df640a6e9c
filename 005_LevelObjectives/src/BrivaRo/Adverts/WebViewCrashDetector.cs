/*
 * Decides whether web view URLs must pass a whitelist, using a flag saved in User settings that
 * stays set if the app does not last five seconds after a check starts. A server trigger index
 * starts a test round when it is above the last tested index saved in settings. setCheckFlag then
 * saves that index and sets NeedWebViewTest, and the beginCheck coroutine clears the flag after
 * five seconds. If the flag is still set at the next Start, the whitelist is enforced until a
 * newer server index or index 0 lifts it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BrivaRo.Adverts
{
  public class WebViewCrashDetector : SingletonMonoBehaviour<WebViewCrashDetector>
{
      List<string> mWhitelist;
      bool mbWhitelistEnforced;
      int mnServerCheckIndex = -1;
      /// <summary>
      /// Starts at -1, and Start also falls back to -1 when nothing is saved, so any positive
      /// server index counts as untested.
      /// </summary>
      int mnLastTestedIndex = -1;
      bool mbServerNotNeedCheck;

      public void Start()
      {
          DontDestroyOnLoad(this.gameObject);

          if (!User.Instance.GetSetting("LastTestedWebViewTest", out mnLastTestedIndex))
          {
              mnLastTestedIndex = -1;
          }

          Debug.Log("Test index="+mnLastTestedIndex);

          bool needTest = false;
          // NeedWebViewTest is true only when an earlier session ran setCheckFlag and did not
          // reach the five-second clear in waitForLoad; a missing setting leaves enforcement off.
          if( User.Instance.GetSetting("NeedWebViewTest", out needTest))
          {
              if (needTest)
              {
                  Debug.Log("Need test webview?-true");
                  mbWhitelistEnforced = true;
              }
              else
              {
                  Debug.Log("Need test webview?-false");
                  mbWhitelistEnforced = false;
              }
          }
          else
          {
              Debug.Log("No Setting file");
          }
      }

      public void setWhitelist(string list)
      {
          if (mWhitelist == null)
          {
              mWhitelist = new List<string>();
          }

          mWhitelist.Clear();

          // Splits on '|' and drops the first piece, e.g. "|a.com|b.com" gives "", "a.com",
          // "b.com" and keeps the last two; entries are stored as given, so only lower-case
          // entries can match isWhitelisted.
          mWhitelist.AddRange(list.Split('|'));
          mWhitelist.RemoveAt(0);
      }

      public void setServerTriggerIndex(int index)
      {
          // Index 0 turns checking off for this session: isWhitelisted then returns true for any
          // URL, and setCheckFlag and beginCheck do nothing.
          if(index==0)
          {
              this.mbServerNotNeedCheck = true;
              this.mnLastTestedIndex = 0;
              this.mnServerCheckIndex = 0;
              User.Instance.SetSetting("NeedWebViewTest", false);
          }
          else
          {
              mnServerCheckIndex = index;
              // A newer index, e.g. 4 after last tested 3, starts a fresh round, so any
              // enforcement loaded in Start is lifted and the saved flag cleared.
              if (mnServerCheckIndex>mnLastTestedIndex)
              {
                  this.mbWhitelistEnforced = false;
                  User.Instance.SetSetting("NeedWebViewTest", false);
              }
          }
      }

      public bool isWhitelisted(string url)
      {
          return mbServerNotNeedCheck || !this.mbWhitelistEnforced || (mWhitelist == null) || mWhitelist.Contains(url.ToLower());
      }

      public void setCheckFlag()
      {
          if (mnLastTestedIndex < mnServerCheckIndex && !this.mbServerNotNeedCheck)
          {
              mnLastTestedIndex = mnServerCheckIndex;
              User.Instance.SetSetting("LastTestedWebViewTest", mnLastTestedIndex);
              User.Instance.SetSetting("NeedWebViewTest", true);
          }
      }

      public void beginCheck()
      {
          // This is the same test setCheckFlag uses before it raises the last tested index to the
          // server index, so beginCheck has to run first or the timer never starts.
          if (this.mnLastTestedIndex < this.mnServerCheckIndex && !this.mbServerNotNeedCheck)
          {
              StartCoroutine(waitForLoad());
          }
      }

      IEnumerator waitForLoad()
      {
          // The flag is cleared only after the wait; if the app stops first, the saved true value
          // remains for the next Start.
          yield return new WaitForSeconds(5.0f);
          User.Instance.SetSetting("NeedWebViewTest", false);
      }

  }

}
