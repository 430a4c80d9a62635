/*
 * Defines BillingEventNotifier, onto which Dapper maps each BillingQueue row by column name, and
 * the InvalidCloudServer marker string.
 */
namespace Dorrevio.Net.Models.Billing
{
    public class BillingEventNotifier
    {
        public int BillingQueueId { get; set; }
        public string BillingEventId { get; set; }
        public string BillingEventMessage { get; set; }
        public int DomainUsernameId { get; set; }
        public string ServerDatacenter { get; set; }
        public string HostServerId { get; set; }
    }

    public class BillingEvent
    {
        public const string InvalidCloudServer = "InvalidCloudServer";
    }
}
