/*
 * Subscribes an email address to a Mailchimp list through the 2.0 lists/subscribe API. Subscribe
 * is a coroutine: it posts a JSON body built from SubscribeData, waits for the WWW request and
 * then calls Response with Success or Fail. Response starts as an empty callback for the caller to
 * replace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EasyJSON;
using UnityEngine;

namespace TelriRen
{

    public class MailChimp
    {
        private string _apikey;
        private string _listid;

        public class SubscribeData
        {
            public string apikey;
            public string id;

            public SubscriberEmail email;
        }

        public class SubscriberEmail
        {
            public string email;
        }

        public enum MailChimpReponse
        {
            Success,
            Fail,
            NotConnected
        }

        public Action<MailChimpReponse> Response = a => { };

        public MailChimp(string apikey, string listid)
        {
            _apikey = apikey;
            _listid = listid;
        }

        /// <summary>
        /// The domain is the second '-'-separated part of the key, so 'abc-xy1' gives 'xy1'. A key
        /// without '-' throws when index 1 is read.
        /// </summary>
        public IEnumerator Subscribe(string userEmail)
        {
            // Get the domain from the api key
            var domain = _apikey.Split('-')[1];

            // Format the url
            var url = string.Format("https://{0}.api.mailchimp.com/2.0/lists/subscribe", domain);

            // Build the email
            var json = Serializer.Serialize(
                new SubscribeData()
                {
                    apikey = _apikey,
                    id = _listid,
                    email = new SubscriberEmail() {email = userEmail}
                }, false);


            // Send the request and wait for a response from the server
            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            var pData = Encoding.ASCII.GetBytes(json.ToCharArray());
            WWW request = new WWW(url, pData, headers);
            // Yielding the WWW object suspends the coroutine until the request finishes.
            yield return request;

            // Success only means WWW reported no error; the response body is not read.
            if (request.error != null)
            {
                Response(MailChimpReponse.Fail);
            }
            else
            {
                Response(MailChimpReponse.Success);
            }
        }
    }
}
