using System;
using System.Collections.Generic;
using UnityEngine;
using SelnoRelClient.Store.Core;
using BrivaRo.MiniJSON;

namespace BrivaRo.Store
{
	/// <summary>
	/// Manages the IAPProvider contained in this singleton
	/// Must be attached to a GameObject
	/// </summary>
	public abstract class IAPManager : SingletonMonoBehaviour<IAPManager>
    {
        /// <summary>
        /// Set in Awake, so it is null for anything reading it before then.
        /// </summary>
        public IAPProvider Provider { get; private set; }


        /// <summary>
        /// Should be overridden to attach specific IAP Provider
        /// </summary>
        protected abstract IAPProvider CreateIAPProvider();


        public override void Awake()
        {
            base.Awake();
            // Derived managers choose the provider; it can be null, which StoreManagerBase checks.
            Provider = CreateIAPProvider();
        }

        /// <summary>
        /// convert from raw json receipt string to base 64 encoded receipt string for verification
        /// </summary>
        /// <param name="rawReceiptString">raw json receipt string</param>
        /// <returns>Base64 encoded receipt string for validation</returns>
        public static string GetBase64ReceiptPayload(string rawReceiptString)
        {
            if (String.IsNullOrEmpty(rawReceiptString))
            {
                return string.Empty;
            }

            // Expects a JSON object with a string "Payload" field. If either is missing this
            // throws.
            string payload = (Json.Deserialize(rawReceiptString) as Dictionary<string, object>)["Payload"] as string;

            // Base64 of the payload's UTF-8 bytes, not of the whole receipt.
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(payload));
        }
	}
}
