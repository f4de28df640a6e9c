/*
 * Metrics module that forwards only purchases, to Facebook's purchase logging. Init, event
 * logging, pause handling and disposal do nothing.
 */
using System.Collections.Generic;
using Facebook.Unity;
using BrivaRo.Metrics;

public class FacebookAnalyticsModule : MetricsModule
{
    #region Metrics Module Implementation

    public override void Init(Dictionary<string, object> settings)
    {
    }

    public override void LogEvent(string eventName, string paramName, Dictionary<string, object> paramDictionary)
    {
    }

    public override void LogTransaction(string sku, string paymentType, decimal price, string currency, string transactionId, string webSaleId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("transaction_id", paymentType);

        // The decimal price is cast to float for the SDK call, so very precise prices can round.
        // Only price, currency and the dictionary are sent.
        FB.LogPurchase(
            (float)price,
            currency,
            parameters
            );
    }

    public override void ApplicationPaused(bool bPaused)
    {
    }

    public override void Dispose()
    {
    }

    #endregion
}
