/*
 * Posts one billing event's message as Atom XML to its datacenter's feed and turns the reply into
 * an AtomHopperResponse. The URL is the AtomHopperUrl setting used as a format string, and the
 * token goes in an X-Auth-Token header. The response keeps the queue and event ids so
 * BillingManager.UpdateQueueStatus can record it.
 */
using Dorrevio.Net.Billing;
using Dorrevio.Net.Settings;
using System.Net.Http;
using System.Text;

namespace Dorrevio.Net.ExternalAPIs.Gallerel
{
    public class AtomHopperResponse
    {
        public int BillingQueueId { get; set; }
        public string BillingEventId { get; set; }
        public int HttpResponseCode { get; set; }
        public bool Succeeded { get; set; }
    }

    public static class AtomHopper
    {
        public static AtomHopperResponse PostEvent(BillingEventVM billingEvent, string authToken)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("X-Auth-Token", authToken);
            // The lower-cased datacenter fills {0}, so "DFW" becomes "dfw" in the URL.
            string url = string.Format(AppSetting.Settings[WEBSITE_SETTING.AtomHopperUrl.ToString()], billingEvent.ServerDatacenter.ToLower());
            // .Result blocks until the reply arrives; an error status doesn't throw here but
            // yields Succeeded false.
            using var response = client.PostAsync(url,
                new StringContent(billingEvent.BillingEventMessage, Encoding.UTF8, "application/atom+xml")).Result;
            return new AtomHopperResponse
            {
                BillingQueueId = billingEvent.BillingQueueId,
                BillingEventId = billingEvent.BillingEventId,
                HttpResponseCode = (int)response.StatusCode,
                Succeeded = response.IsSuccessStatusCode
            };
        }
    }
}
