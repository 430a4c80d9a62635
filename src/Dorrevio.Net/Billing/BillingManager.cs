/*
 * Reads and updates the BillingQueue table with Dapper over PostgreSQL, each call opening its own
 * connection from the ConnectionString setting. GetQueuedBillingEvents returns the rows whose
 * Status is Queued, in BillingQueueId order, and UpdateQueueStatus records the outcome of one post
 * on its row.
 */
using Dapper;
using Dorrevio.Net.ExternalAPIs.Gallerel;
using Dorrevio.Net.Models.Billing;
using Dorrevio.Net.Settings;
using Npgsql;
using System.Collections.Generic;
using System.Linq;

namespace Dorrevio.Net.Billing
{
    public static class BillingManager
    {
        public static List<BillingEventNotifier> GetQueuedBillingEvents()
        {
            using var connection = new NpgsqlConnection(AppSetting.Settings[WEBSITE_SETTING.ConnectionString.ToString()]);
            return connection.Query<BillingEventNotifier>(
                "SELECT * FROM BillingQueue WHERE Status = 'Queued' ORDER BY BillingQueueId").ToList();
        }

        public static void UpdateQueueStatus(AtomHopperResponse response)
        {
            using var connection = new NpgsqlConnection(AppSetting.Settings[WEBSITE_SETTING.ConnectionString.ToString()]);
            // Status becomes Sent or Failed from Succeeded, and ProcessedAt takes the database's
            // now(); a BillingQueueId that matches nothing updates no row.
            connection.Execute(
                "UPDATE BillingQueue SET Status = @Status, HttpResponseCode = @HttpResponseCode, ProcessedAt = now() WHERE BillingQueueId = @BillingQueueId",
                new { Status = response.Succeeded ? "Sent" : "Failed", response.HttpResponseCode, response.BillingQueueId });
        }
    }
}
