// Stand-in for the game-server client's anonymous identity: the identifier the server gave this device, kept in PlayerPrefs, and its changes on social sign-in.
using System;
using UnityEngine;

namespace SelnoRelClient
{
    public static class AnonymousIdentifierManager
    {
        public delegate void AnonymousIdentifierChangedCallback(string oldIdentifier, string newIdentifier, string deviceIdentifier);

        const string kIdentifierKey = "SelnoRel_AnonymousIdentifier";
        const string kDeviceIdentifierKey = "SelnoRel_DeviceIdentifier";

        public static AnonymousIdentifierChangedCallback OnAnonymousIdentifierChanged;

        /// <summary>Empty until the server has given the device one.</summary>
        internal static string CurrentIdentifier
        {
            get { return PlayerPrefs.GetString(kIdentifierKey, string.Empty); }
        }

        /// <summary>After a social sign-in: an account that already exists for that login replaces this device's identifier.</summary>
        public static void OnSocialNetworkLogin(string existingIdentifier, Action onComplete)
        {
            if (!string.IsNullOrEmpty(existingIdentifier) && existingIdentifier != CurrentIdentifier)
            {
                SetIdentifier(existingIdentifier);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        internal static void SetIdentifier(string identifier)
        {
            string old = CurrentIdentifier;
            if (old == identifier)
            {
                return;
            }
            if (!PlayerPrefs.HasKey(kDeviceIdentifierKey))
            {
                PlayerPrefs.SetString(kDeviceIdentifierKey, identifier);
            }
            PlayerPrefs.SetString(kIdentifierKey, identifier);
            PlayerPrefs.Save();
            if (OnAnonymousIdentifierChanged != null)
            {
                OnAnonymousIdentifierChanged(old, identifier, PlayerPrefs.GetString(kDeviceIdentifierKey));
            }
        }
    }
}
