/*
 * Fetches the user's local currency from the Facebook Graph API once and keeps it in static
 * fields. It also posts Open Graph actions for the current user. ConvertCurrencyToLocal answers
 * from the cache at once after the first successful parse. Otherwise it requests the `currency`
 * field and lets GetInfoFromResult overwrite defaults with whatever fields it finds, then stores
 * and reports the result. OpenGraphPost sends the user's token plus the caller's values as POST
 * parameters, ignores the response and only logs network errors.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;

using UnityEngine;

using IxvoDex.Log;

using Bean;
using Commons;
using Net;

namespace IxvoDex
{
    public class FacebookAPI
    {
        private const string FBOG_CURRENCY_URL = "https://graph.facebook.com/me?fields=currency&access_token=";

        /// <summary>
        /// Shared by every caller in the process; null means the currency has not been fetched yet,
        /// and it is the only field checked before serving the cache.
        /// </summary>
        private static string _localCurrency;
        private static decimal _localCurrencyExchange;
        private static int _decimalsQty;

        public FacebookAPI() { }

        public static void ConvertCurrencyToLocal(string facebookToken, Action<string, decimal, int> callback)
        {
            // Calls made before the first response arrives each send their own request, because
            // the cache is filled only inside the response handler.
            if (_localCurrency != null)
            {
                callback(_localCurrency, _localCurrencyExchange, _decimalsQty);
            }
            else
            {
                string url = FBOG_CURRENCY_URL + facebookToken;
                var resultHandlerText = new WebResourceService.ResultHandlerText(
                    (string text, object internalParams) =>
                    {
                        // Defaults used for any field the response lacks: USD, exchange rate 1 and
                        // offset 100.
                        string localCurrency = "USD";
                        decimal localCurrencyExchange = 1;
                        decimal currencyOffset = 100;
                        GetInfoFromResult(text, ref localCurrency, ref localCurrencyExchange, ref currencyOffset);

                        _localCurrency = localCurrency;
                        _localCurrencyExchange = localCurrencyExchange;
                        // The number of decimals is the digit count of the offset minus one, e.g.
                        // offset 100 gives "100".Length - 1 = 2 and offset 1000 gives 3.
                        _decimalsQty = currencyOffset.ToString().Length - 1;
                        callback(_localCurrency, _localCurrencyExchange, _decimalsQty);
                    }
                );
				ServiceProvider.Instance.getWebResourceService().CallForText(url, resultHandlerText, callback);
            }
        }

        public static void OpenGraphPost(string action, Dictionary<string, string> values)
        {
            UserData user = ModelService.getInstance().GetCurrentUser();
            // Without a current user or with a blank Facebook id, nothing is posted and no error
            // is reported.
            if (user == null || user.FacebookId == null || user.FacebookId.Trim().Length == 0)
            {
                return;
            }

            var httpParameters = new Dictionary<string, string>();
            // The caller's values are added after the token, so a key "access_token" in values
            // makes Dictionary.Add throw.
            httpParameters.Add("access_token", user.FacebookToken);
            if (values != null && values.Count > 0)
            {
                foreach (var pair in values)
                {
                    httpParameters.Add(pair.Key, pair.Value);
                }
            }

            // The successful response body is discarded.
            Action<WWW, object> doNothing = (WWW _www, object _obj) => { };

            var builder = new StringBuilder();
            // Builds an URL of the form me/<app name>:<action>.
            builder.Append("https://graph.facebook.com/me/");
            builder.Append(ConfigFactory.Instance.GetGameConfig.GetFacebookAppName());
            builder.Append(":");
            builder.Append(action);

            ServiceProvider.Instance.getHTTPPostService().Call(
                    builder.ToString(),
                    doNothing,
                    httpParameters,
                    null,
                    (AbstractRequest originalRequest, Exception exception, object internalParams) =>
                    {
                        Debug.LogError("OpenGraphPost GenericEmptyNetworkProblemsHandler: exception [" + exception + "].");
                    }
            );
        }

        private static void GetInfoFromResult(
            string JSONResult,
            ref string localCurrency,
            ref decimal localCurrencyExchange,
            ref decimal currencyOffset
        )
        {
            // Scans every JSON token; when a token's value equals one of the three names, the
            // following token is read as its value. Names that never appear leave the caller's ref
            // value unchanged.
            var reader = new JsonTextReader(new StringReader(JSONResult));
            while (reader.Read())
            {
                string current = Convert.ToString(reader.Value);
                if (current == "user_currency")
                {
                    reader.Read();
                    localCurrency = Convert.ToString(reader.Value);
                }
                if (current == "usd_exchange_inverse")
                {
                    reader.Read();
                    localCurrencyExchange = Convert.ToDecimal(reader.Value);
                }
                if (current == "currency_offset")
                {
                    reader.Read();
                    currencyOffset = Convert.ToDecimal(reader.Value);
                }
            }
        }
    }
}
