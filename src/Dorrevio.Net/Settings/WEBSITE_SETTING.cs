/*
 * Names appSetting keys; callers pass each member's ToString() text, e.g. "ConnectionString", as
 * the key.
 */
namespace Dorrevio.Net.Settings
{
    public enum WEBSITE_SETTING
    {
        BillingServiceAppUsername,
        BillingServiceAppUserPassword,
        ConnectionString,
        CloudAuthUrl,
        CloudAuthAdminUsername,
        CloudAuthAdminPassword,
        AtomHopperUrl
    }
}
