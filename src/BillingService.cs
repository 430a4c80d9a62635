/*
 * Sends queued billing events through AtomHopper.PostEvent and records each response in the queue.
 * A run logs in the service user from app settings, loads the queued notifiers, may ask for
 * confirmation, fetches one admin token and then walks the events in order. Events with no usable
 * host server id are skipped. In DryRun mode each event is only logged, and in the other modes
 * each post is followed at once by a queue status update. A processing failure is logged as
 * critical and rethrown to the caller.
 */
using Dorrevio.Net.Billing;
using Dorrevio.Net.ExternalAPIs.Gallerel;
using Dorrevio.Net.ExternalAPIs.Gallerel.CloudAuth.V2;
using Dorrevio.Net.Managers.Authentication;
using Dorrevio.Net.Models.Billing;
using Dorrevio.Net.Models.Security.Authentication;
using Dorrevio.Net.Settings;
using Dorrevio.Net.Utility;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Dorrevio.Service.BillingService
{
    public class BillingService
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Default mode asks before sending, Force skips the question and DryRun logs each event
        /// without posting it.
        /// </summary>
        public void RunBillingService(RunMode mode = RunMode.Default)
        {
            using var sl = new ScopeLog();

            // Runs before any queue access; a failed login ends the process with exit code 1
            // inside Authenticate, so nothing below runs without an authenticated user.
            Authenticate();

            log.Debug($"Executing in mode: {mode}");

            try
            {
                log.Info("Scanning queued billing events for processing..");
                List<BillingEventNotifier> billingEvents = BillingManager.GetQueuedBillingEvents();

                // A null list is handled like an empty one: the method returns before any prompt
                // is shown or token requested.
                if (billingEvents == null || billingEvents.Count == 0)
                {
                    log.Info("No billing events to process - Exiting !!");
                    return;
                }

                log.Info($"Found - {billingEvents.Count} billing events for processing");

                // Called only once the count is known, so the prompt can show it; in Default mode
                // a refusal ends the process here.
                CheckPrompt(mode, billingEvents.Count);

                log.Info("Getting auth token for Atom Hopper Service!!");

                // The token is fetched once and reused for every post in the loop. It is requested
                // even in a dry run, where no post is made.
                string authAdminToken = PrivateCloudAuth_v2_0.GetAdminAuthToken(false);

                int pcount = 0;
                foreach (var billingEvent in billingEvents)
                {
                    // pcount rises before the host check, so skipped events still use up a number;
                    // with 10 events the third one is shown as (3/10) whether or not earlier ones
                    // were skipped.
                    pcount += 1;
                    string prefix = $"({pcount}/{billingEvents.Count})";
                    string action = "Sending billing event " + billingEvent.BillingEventId;

                    // This check comes before the mode check, so events with a blank host server
                    // id or the BillingEvent.InvalidCloudServer value are skipped in every mode
                    // and their queue status is not updated.
                    if (string.IsNullOrWhiteSpace(billingEvent.HostServerId) || billingEvent.HostServerId == BillingEvent.InvalidCloudServer)
                    {
                        log.Info("Skipping billing event " + billingEvent.BillingEventId + " (host server id not found)");
                        continue;
                    }

                    if (mode == RunMode.DryRun)
                    {
                        log.Info($"{prefix} (not) {action} (dry run)");
                    }
                    else
                    {
                        log.Info($"{prefix} {action}");

                        // Only these five fields are copied from the notifier into the model that
                        // is posted.
                        BillingEventVM billingEventVm = new BillingEventVM()
                        {
                            BillingQueueId = billingEvent.BillingQueueId,
                            BillingEventMessage = billingEvent.BillingEventMessage,
                            BillingEventId = billingEvent.BillingEventId,
                            DomainUsernameId = billingEvent.DomainUsernameId,
                            ServerDatacenter = billingEvent.ServerDatacenter
                        };

                        AtomHopperResponse ahResponse = AtomHopper.PostEvent(billingEventVm, authAdminToken);
                        // Each response is written back before the next event is sent, so events
                        // already posted keep their status if a later one throws.
                        UpdateStatus(ahResponse);
                    }
                }

                if (mode == RunMode.DryRun)
                {
                    log.Info("Billing events (not) processed successfully (dry run)");
                }
                else
                {
                    log.Info("Billing events processed successfully.");
                }
            }
            catch (Exception E)
            {
                // A failure stops the rest of the loop, and events after it stay queued. The
                // exception is logged as critical and rethrown to Main.
                DorrevioException.LogException("Billing Service | Queue Processing Error", ERROR_CODE.PROVISIONING_SERVICE_QUEUE_PROCESSING_ERROR, ERROR_SEVERITY.CRITICAL, E);
                throw;
            }
        }

        private void Authenticate()
        {
            using var sl = new ScopeLog();

            try
            {
                //Authenticate billing service user before taking anyother action
                AppUserCredentials credential = new AppUserCredentials
                {
                    Username = AppSetting.Settings[WEBSITE_SETTING.BillingServiceAppUsername.ToString()],
                    Password = AppSetting.Settings[WEBSITE_SETTING.BillingServiceAppUserPassword.ToString()],
                };
                var authentication = new AuthenticationManager();
                var loginData = authentication.Authenticate(credential);
                // A null result and a result that is not authenticated are both handled as
                // failure.
                if (loginData != null && loginData.IsAuthenticated)
                {
                    log.Debug("Billing service user successfully authenticated.");
                }
                else
                {
                    log.Fatal("Unable to authenticate Billing service user.");
                    // The process ends here without throwing, so the catch below never logs this
                    // case as an authentication error.
                    Environment.Exit(1);
                }
            }
            catch (Exception E)
            {
                DorrevioException.LogException("Billing Service | Authentication Error", ERROR_CODE.PROVISIONING_SERVICE_AUTHENTICATION_ERROR, ERROR_SEVERITY.CRITICAL, E);
                throw;
            }
        }

        private void UpdateStatus(AtomHopperResponse ahResponse)
        {
            using var sl = new ScopeLog();

            log.Debug(string.Format("Updating Queue Status for {0} | {1} | {2}", ahResponse.BillingEventId, ahResponse.HttpResponseCode, ahResponse.Succeeded));
            BillingManager.UpdateQueueStatus(ahResponse);
        }

        private void CheckPrompt(RunMode mode, int count)
        {
            // Only Default mode asks for confirmation; Force and DryRun return straight away.
            if (mode == RunMode.Default)
            {
                if (DorrevioUtil.confirm($"Found {count} " +
                    "account(s) for billing. Queue billing events ?"))
                {
                    log.Debug("Continuing per user confirmation");
                }
                else
                {
                    string msg = "User didn't confirm; aborting";
                    log.Info(msg);
                    Console.Error.WriteLine(msg);
                    Environment.Exit(1);
                    return;
                }
            }
            return;
        }

    }
}
