/*
 * Tests the billing command end to end. xUnit builds a new instance for each test, so the
 * constructor and Dispose give every test a fresh stub cloud service on port 8900 and a database
 * holding one user and four queued events. Each test then runs billing.dll as a child process with
 * the shared YAML config. It checks the exit code, stderr, the BillingQueue statuses and the
 * stub's per-datacenter feeds.
 */
using Dapper;
using Npgsql;
using System;
using System.Diagnostics;
using System.Net.Http;
using Xunit;

namespace Dorrevio.Service.BillingService.Tests
{
    public class BillingServiceTests : IDisposable
    {
        private const string ConnectionString = "Host=localhost;Database=billing;Username=billing;Password=billing";
        /// <summary>
        /// These are expected Statuses() strings for rows e1 to e4. Unchanged leaves all of them
        /// Queued. Sent expects e1 and e4 posted with 201 and e2 ('not xml') refused with 400. It
        /// expects e3, whose HostServerId is InvalidCloudServer, skipped and still Queued.
        /// </summary>
        private const string Unchanged = "Queued,Queued,Queued,Queued";
        private const string Sent = "Sent:201,Failed:400,Queued,Sent:201";
        private readonly Process _mCloud;

        public BillingServiceTests()
        {
            // Reading "listening" as the stub's first output line waits until it is ready, so no
            // request races its startup.
            _mCloud = Process.Start(new ProcessStartInfo("python3", "../../../../stubs/cloud.py 8900 admin admin") { RedirectStandardOutput = true });
            Assert.Equal("listening", _mCloud.StandardOutput.ReadLine());
            // RESTART IDENTITY starts the ids at 1, so e1 to e4 get queue ids 1 to 4, the order
            // Statuses() reports; the user's password is stored as a bcrypt hash of 'billing'.
            Execute(@"TRUNCATE AppUser, BillingQueue RESTART IDENTITY;
                INSERT INTO AppUser VALUES ('billing', crypt('billing', gen_salt('bf')));
                INSERT INTO BillingQueue (BillingEventId, BillingEventMessage, DomainUsernameId, ServerDatacenter, HostServerId) VALUES
                ('e1', '<entry>1</entry>', 1, 'DFW', 's1'), ('e2', 'not xml', 2, 'DFW', 's2'),
                ('e3', '<entry>3</entry>', 3, 'DFW', 'InvalidCloudServer'), ('e4', '<entry>4</entry>', 4, 'ORD', 's4')");
        }

        public void Dispose()
        {
            _mCloud.Kill();
            _mCloud.WaitForExit();
        }

        private static void Execute(string sql)
        {
            using var connection = new NpgsqlConnection(ConnectionString);
            connection.Execute(sql);
        }

        private static string Statuses()
        {
            using var connection = new NpgsqlConnection(ConnectionString);
            // A null HttpResponseCode makes the concatenation null and coalesce turns it into an
            // empty suffix, so a queued row gives "Queued" and a sent one "Sent:201".
            return connection.ExecuteScalar<string>(
                "SELECT string_agg(Status || coalesce(':' || HttpResponseCode, ''), ',' ORDER BY BillingQueueId) FROM BillingQueue");
        }

        private static string Feed(string datacenter)
        {
            // The tests pass lower-case datacenter names because AtomHopper lower-cases
            // ServerDatacenter when building the URL.
            return new HttpClient().GetStringAsync($"http://127.0.0.1:8900/{datacenter}/usagesummary/events").Result;
        }

        private static (int code, string stderr) Run(string args, string input = "")
        {
            var process = Process.Start(new ProcessStartInfo("dotnet", "billing.dll -c ../../../../conf/billing.yaml " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardError = true
            });
            // Closing stdin after the answer gives any further prompt end of input. stderr is read
            // to the end before WaitForExit so a full pipe can't stall the child.
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            string stderr = process.StandardError.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, stderr);
        }

        [Fact]
        public void ForceSendsEachEventWithAHostServerToItsDatacenterFeed()
        {
            Assert.Equal(0, Run("-f").code);
            Assert.Equal(Sent, Statuses());
            Assert.Contains("<entry>1</entry>", Feed("dfw"));
            Assert.Contains("<entry>4</entry>", Feed("ord"));
        }

        [Fact]
        public void DryRunListsWhatItWouldSendAndChangesNothing()
        {
            var (code, stderr) = Run("-n -v");
            Assert.Equal(0, code);
            Assert.Contains("(not) Sending billing event e1", stderr);
            Assert.Contains("Skipping billing event e3", stderr);
            Assert.Equal(Unchanged, Statuses());
            Assert.DoesNotContain("entry", Feed("dfw"));
        }

        [Fact]
        public void PromptSendsOnlyWhenTheUserConfirms()
        {
            // With no mode option the run prompts; "n" must exit 1 and send nothing, and a second
            // run with -i answered "y" must send like -f.
            var (code, stderr) = Run("", "n\n");
            Assert.Equal(1, code);
            Assert.Contains("User didn't confirm", stderr);
            Assert.Equal(Unchanged, Statuses());
            Assert.Equal(0, Run("-i", "y\n").code);
            Assert.Equal(Sent, Statuses());
        }

        [Fact]
        public void ConflictingOptionsAndAWrongPasswordSendNothing()
        {
            // -n together with -f must be rejected before anything is sent.
            var (code, stderr) = Run("-n -f");
            Assert.Equal(1, code);
            Assert.Contains("Conflicting options", stderr);
            // Rehashing with another password makes the seeded 'billing' password fail the crypt
            // check, so the run must stop at authentication.
            Execute("UPDATE AppUser SET PasswordHash = crypt('other', gen_salt('bf'))");
            (code, stderr) = Run("-f");
            Assert.Equal(1, code);
            Assert.Contains("Unable to authenticate Billing service user.", stderr);
            Assert.Equal(Unchanged, Statuses());
        }
    }
}
