/*
 * Holds one billing event as AtomHopper.PostEvent reads it: queue id, event id, message body and
 * datacenter.
 */
namespace Dorrevio.Net.Billing
{
    public class BillingEventVM
    {
        public int BillingQueueId { get; set; }
        public string BillingEventId { get; set; }
        public string BillingEventMessage { get; set; }
        public int DomainUsernameId { get; set; }
        public string ServerDatacenter { get; set; }
    }
}
